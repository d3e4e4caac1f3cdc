/*
 * Cancels subscriptions for a comma-separated list of book ids, each written as rpid_bookid.
 * Execute refuses to run if the account changed since the work was created. It then fetches the
 * current subscriptions, joins them into the same rpid_bookid list and cancels only the requested
 * ids found in it. UnSubscribe sends one cancel request per id and logs the outcome, and the work
 * reports SUCCESS once every id has been tried.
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

namespace ZalnoVel.BizService.APIWorks.Common
{
    public class UnSubscribeNotifications : Work
    {
        public string RemovedBookIds
        {
            get;
            set;
        }

        public string SDID
        {
            get;
            set;
        }

        public UnSubscribeNotifications(string removedBookIds, string sdid)
        {
            RemovedBookIds = removedBookIds;
            SDID = sdid;
            // ConstructArgs only creates Args when it is still null, so the instance made here is
            // kept.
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
            // cancelled.
            if (SDID != ApiPoolData.Instance.SDID)
            {
                GlobalTrace.CommonLog.Error("UnSubscribeNotifications.cs:用户已经切换账号，原SDID：" + SDID + "，现SDID：" + ApiPoolData.Instance.SDID);

                Args.Status = WorkStatus.FAILURE;
                return false;
            }

            Book_GetSubscribedBooks reqGetSubBooks = new Book_GetSubscribedBooks();
            Context.FillResponse(reqGetSubBooks);
            var ret = reqGetSubBooks.GetResponse();
            var removedIds = RemovedBookIds.Split(',');

            var bookIds = new StringBuilder();
            // With no reply the subscribed list stays empty, so no cancel request is sent.
            if (ret != null)
            {
                foreach (Api_BookID aId in ret.id)
                {
                    // Two subscriptions give e.g. "3_101,3_102," and the trailing comma is then
                    // cut.
                    bookIds.Append(aId.rpid + "_" + aId.bookid + ",");
                }
                if (bookIds.Length > 1)
                {
                    bookIds.Length -= 1;
                }    
            }
            

            string allIds = bookIds.ToString();
            foreach (var aId in removedIds)
            {
                // Ids are compared whole, so a shorter id inside a longer subscribed one is not
                // cancelled with it.
                if (("," + allIds + ",").Contains("," + aId + ","))
                {
                    UnSubscribe(aId);
                }
            }

            Args.Status = WorkStatus.SUCCESS;
            return true;
        }

        private bool UnSubscribe(string item)
        {
            int rpid = 0;
            int bookId = 0;
            // Both halves must parse as int for a request to go out, e.g. "3_101" cancels rpid 3
            // and book 101, while "x_101" sends nothing.
            var vals = item.Split('_');
            if (int.TryParse(vals[0], out rpid) && int.TryParse(vals[1], out bookId))
            {
                Book_CancelSubscribe canSubReq = new Book_CancelSubscribe(rpid, bookId);
                Context.FillResponse(canSubReq);

                Api_State canSubResp = canSubReq.GetResponse();
                
                // A null reply or state -1 or 2 is logged as a failure; any other state is logged
                // as success.
                if (canSubResp == null || canSubResp.state == -1 || canSubResp.state == 2)
                {
                    GlobalTrace.CommonLog.Info("UnSubscribeNotifications.cs/UnSubscribe():Book_CancelSubscribe " + item + "失败，原因:" + canSubReq.GetReturnCode() + "|" + canSubReq.GetReturnMessage());
                                            
                    return false;
                }
                GlobalTrace.CommonLog.Info("UnSubscribeNotifications.cs/UnSubscribe():Book_CancelSubscribe " + item + "成功");
            }

            return false;
        }
    }
}
