/*
 * Fetches unpaid chapter order info for one book, starting at a chapter id fixed at construction,
 * and returns it as an Order in Args.Result. That start id is the only input added to the request.
 * Otherwise Execute follows the whole-book query's path: attach the result and send the request.
 * It returns false on an exception or a null response; otherwise it converts the response and
 * marks the work SUCCESS.
 */
using System;
using Qualarel.Api.Request;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Misc;
using Qualarel.Api.Entity;

namespace ZalnoVel.BizService.APIWorks
{
    public class QueryAllChaptersAfter : QueryBase
    {
        protected int ChapterId { set; get; }
        public QueryAllChaptersAfter(string sdid, int rpId, int bookId, int chapterId)
            : base(sdid, rpId, bookId)
        {
            ChapterId = chapterId;
        }

        /// <summary>
        /// Same as QueryAllChapters but asks for unpaid chapter info from ChapterId onward; returns
        /// false on either failure.
        /// </summary>
        public override bool Execute()
        {
            OrderResult result = new OrderResult();
            result.Succeed = true;
            // The result is attached before any failure path, so it is visible even when Execute
            // returns false.
            Args.Result = result;

            Qualarel.Api.Request.Order_GetUnpaidChapterInfo request = new Qualarel.Api.Request.Order_GetUnpaidChapterInfo(RpId, BookId);
            // The start id narrows the query; the rest of the request matches the whole-book
            // query.
            request.setStartChapterId(ChapterId);
            Context.FillResponse(request);
            Api_List_ChapterOrderInfo response = null;
            try
            {
                response = request.GetResponse();
            }
            catch (Exception e)
            {
                result.Succeed = false;
                result.FailedInfo = HttpError.GetErrorInfo(-1);
                return false;
            }
            if (response == null)
            {
                // The server's own return message is passed through as the failure text.
                result.Succeed = false;
                result.FailedInfo = request.GetReturnMessage();
                return false;
            }

            Order order = ProtoConverter.ChapterOrderInfo_To_Order(response);
            result.SucceedInfo = order;
            Args.Status = WorkStatus.SUCCESS;

            return true;
            
        }
    }
}
