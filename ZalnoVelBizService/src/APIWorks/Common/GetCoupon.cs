/*
 * Downloads the user's coupons, gives each one the owning SDID, saves them through DBService and
 * returns them in Args.Result. The caller passes the SDID to the constructor and may change the
 * request flag with SetFlag before the work runs. On a null reply the work sets FAILURE and uses
 * the FillResponse return value to tell a server error from a network error. An exception also
 * ends in FAILURE and false.
 */
using Qualarel.Api;
using Qualarel.Api.Entity;
using Qualarel.Api.Request;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.ThreadPool;
using System;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizModel.Entity;
using System.Collections.Generic;
using System.Linq;
using ZalnoVel.Common.Misc;

namespace ZalnoVel.BizService.APIWorks.Common
{
    public class GetCoupon : Work
    {
        /// <summary>
        /// The flag sent with the request: 0 asks for the coupons only, 1 also for the counts.
        /// </summary>
        public enum Flag { afterLogin, openView }

        /// <summary>
        /// Starts as openView, the value 1; SetFlag stores any int as given, not only the two enum
        /// values.
        /// </summary>
        private int _flag = (int)Flag.openView;
        
        public GetCoupon(string sdid)
        {
            SDID = sdid;
        }

        #region 外部调用

        public void SetFlag(int flag)
        {
            _flag = flag;
        }

        #endregion 外部调用

        public string SDID
        {
            get;
            set;
        }

        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = null;
        }

        public override bool Execute()
        {
            try
            {
                User_GetCoupon req = new User_GetCoupon();
                req.setFlag(_flag);
                var ret = Context.FillResponse(req);
                Api_List_CouponItem resp = req.GetResponse();

                if (resp != null)
                {
                    Args.Status = WorkStatus.SUCCESS;

                    var couponResults = ProtoConverter.CouponItemList_To_CouponList(resp.item);
                    ICollection<Coupon> results = new List<Coupon>();

                    for (int i = 0; i < couponResults.Count; i++)
                    {
                        var current = couponResults.ElementAt(i);
                        results.Add(current);
                        if (string.IsNullOrEmpty(current.SDID)) //在返回的结果中,不含sdid,此处填充它,以便插入到数据库成功
                        {
                            current.SDID = SDID;
                        }
                    }

                    // Coupons are stored under the SDID given to the constructor, not under
                    // whichever account is current when the work runs.
                    DBService.AddCoupons(SDID, results);
                    Args.Result = results;
                    return true;
                }
                else
                {
                    Args.Status = WorkStatus.FAILURE;
                    // A positive FillResponse result means the server answered, so a null body
                    // then counts as ServerError; zero or less counts as NetworkError.
                    Args.ErrorEnum = (ret > 0) ? ErrorDef.ServerError : ErrorDef.NetworkError;
                }

                return false;
            }
            catch (Exception)
            {
                // No ErrorEnum is set on this path, so callers see FAILURE without an error kind.
                Args.Status = WorkStatus.FAILURE;
                return false;
            }


        }
    }
}
