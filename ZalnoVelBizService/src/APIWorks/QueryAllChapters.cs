/*
 * Asks the server for the book's unpaid chapter order info and returns it as an Order in
 * Args.Result. Execute creates the result first and sends one request. On an exception or a null
 * response it records failure info and returns false; otherwise the converted Order becomes
 * SucceedInfo and the work status is set to SUCCESS.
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
    public class QueryAllChapters : QueryBase
    {
        public QueryAllChapters(string sdid, int rpId, int bookId)
            : base(sdid, rpId, bookId)
        {
        }

        /// <summary>
        /// Returns false on failure, unlike the order works, and sets SUCCESS status only on a
        /// non-null response.
        /// </summary>
        public override bool Execute()
        {
            OrderResult result = new OrderResult();
            // Starts as succeeded and is only flipped on the two failure paths below.
            result.Succeed = true;
            // Attaching the result before the request lets a caller reading Args.Result see the
            // failure info even after the early returns.
            Args.Result = result;

            Qualarel.Api.Request.Order_GetUnpaidChapterInfo request = new Qualarel.Api.Request.Order_GetUnpaidChapterInfo(RpId, BookId);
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
                result.Succeed = false;
                result.FailedInfo = request.GetReturnMessage();
                return false;
            }
            
            // Callers get only the Order built from the response, not the raw response object.
            Order order = ProtoConverter.ChapterOrderInfo_To_Order(response);
            result.SucceedInfo = order;
            Args.Status = WorkStatus.SUCCESS;

            return true;
        }
    }
}
