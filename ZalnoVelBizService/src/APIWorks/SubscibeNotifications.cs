/*
 * Subscribes to a comma-separated list of book ids, each written as rpid_bookid, skipping those
 * already subscribed. Execute stops with FAILURE if the account changed since the work was
 * created. It then fetches the current subscriptions, joins them into an rpid_bookid list and
 * calls Subscribe for each requested id not found in it. Subscribe sends the request with the
 * home-page push flag and logs the outcome, and the work reports SUCCESS once every id has been
 * tried.
 */
using Qualarel.Api.Entity;
using Qualarel.Api.Request;
using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.ThreadPool;
using System.Text;
using Qualarel.Api;
using ZalnoVel.Common.Misc;
using System;
using ZalnoVel.Common.Datas;

namespace ZalnoVel.BizService.APIWorks
{
    public class SubscibeNotifications : Work
    {
        public string AddedBookIds
        {
            get;
            set;
        }

        public string SDID
        {
            get;
            set;
        }

        public SubscibeNotifications(string addedBookIds, string sdid)
        {
            AddedBookIds = addedBookIds;
            SDID = sdid;
            // ConstructArgs only creates Args when none exists, so this instance is kept.
            Args = new WorkEventArgs();
        }

        protected override void ConstructArgs()
        {
            if (Args == null)
            {
                Args = new WorkEventArgs();
            }
        }

        public override bool Execute()
        {
            // The SDID captured at creation must still be the logged-in one; otherwise nothing is
            // subscribed.
            if (SDID != ApiPoolData.Instance.SDID)
            {
                GlobalTrace.CommonLog.Error("Subscribenotifications.cs:用户已经切换账号，原SDID：" + SDID + "，现SDID：" + ApiPoolData.Instance.SDID);

                Args.Status = WorkStatus.FAILURE;
                return false;
            }

            Book_GetSubscribedBooks reqGetSubBooks = new Book_GetSubscribedBooks();
            Context.FillResponse(reqGetSubBooks);
            var ret = reqGetSubBooks.GetResponse();
            var addedIds = AddedBookIds.Split(',');

            var bookIds = new StringBuilder();
            
            // With no reply the list stays empty, so every non-empty requested id is sent as a new
            // subscription.
            if(ret != null)
            {
                foreach (Api_BookID aId in ret.id)
                {
                    // Subscriptions (3,101) and (3,102) give "3_101,3_102" once the trailing comma
                    // is cut.
                    bookIds.Append(aId.rpid + "_" + aId.bookid + ",");
                }
                if (bookIds.Length > 1)
                {
                    bookIds.Length -= 1;
                }    
            }
            

            string allIds = bookIds.ToString();
            foreach (var aId in addedIds)
            {
                // Ids are compared whole: "1_2" is not taken as present when "11_23" is
                // subscribed.
                if (!("," + allIds + ",").Contains("," + aId + ","))
                {
                    Subscribe(aId);
                }
            }

            Args.Status = WorkStatus.SUCCESS;
            return true;
        }

        private bool Subscribe(string item)
        {
            int rpid = 0;
            int bookId = 0;
            var vals = item.Split('_');
            // Both halves must parse as int, e.g. "3_101" subscribes rpid 3 and book 101, while a
            // non-numeric half sends nothing.
            if (int.TryParse(vals[0], out rpid) && int.TryParse(vals[1], out bookId))
            {
                Book_Subscribe req = new Book_Subscribe(rpid, bookId);
                req.setCflag(1); //< 首页推送标记
                Context.FillResponse(req);

                Api_State resp = req.GetResponse();
                
                // A null reply or state -1 or 2 is logged as a failure; any other state is logged
                // as success.
                if (resp == null || resp.state == -1 || resp.state == 2)
                {
                    GlobalTrace.CommonLog.Info("Subscribenotifications.cs/Subscribe():Book_Subscribe " + item + "失败，原因:" + req.GetReturnCode() + "|" + req.GetReturnMessage());
                                
                    return false;
                }
                GlobalTrace.CommonLog.Info("Subscribenotifications.cs/Subscribe():Book_Subscribe " + item + "成功");
            }
            
            return false;
        }
    }
}
