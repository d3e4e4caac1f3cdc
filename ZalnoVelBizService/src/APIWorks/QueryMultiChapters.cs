/*
 * Looks up the order info of a chosen set of chapters in one book and returns it as an Order in
 * Args.Result. The constructor turns the chapter id array into the comma-separated string, which
 * is the only chapter input the request receives. Execute attaches the result and sends one
 * request. It returns false on an exception or a null response; otherwise it converts the response
 * and marks the work SUCCESS.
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
    public class QueryMultiChapters : QueryBase
    {
        /// <summary>
        /// Builds a comma list, e.g. {3,4,7} gives "3,4,7"; an empty array leaves ChaptersStr null.
        /// </summary>
        public QueryMultiChapters(string sdid, int rpId, int bookId, Int32[] chapters)
            : base(sdid, rpId, bookId)
        {
            Chapters = chapters;
            // The chapters array must not be null, because Length is read without a guard.
            if (chapters.Length > 0)
            {
                // ChaptersStr starts null, and C# concatenation treats null as empty, so the first
                // += yields just the first id; each later id gets a leading comma.
                ChaptersStr += Chapters[0];
                for (int i = 1; i < Chapters.Length; ++i)
                {
                    ChaptersStr += "," + Chapters[i];
                }
            }
        }

        protected Int32[] Chapters { set; get; }
        protected string ChaptersStr { set; get; }

        #region SetChapterInfo
        /// <summary>
        /// Stored only; Execute does not use these values.
        /// </summary>
        public int StartCharpterId { set; get; }
        public int ChapterCount { set; get; }
        public void SetChapterInfo(int startCharpterId, int count)
        {
            StartCharpterId = startCharpterId;
            ChapterCount = count;
        }
        #endregion

        /// <summary>
        /// Returns false on failure; Args.Status is set to SUCCESS only when a response arrives.
        /// </summary>
        public override bool Execute()
        {
            OrderResult result = new OrderResult();
            result.Succeed = true;
            Args.Result = result;

            // With an empty array, ChaptersStr is still null when it is passed here.
            Qualarel.Api.Request.Order_GetChapterOrderInfo request = new Qualarel.Api.Request.Order_GetChapterOrderInfo(RpId, BookId, ChaptersStr);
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

            Order order = ProtoConverter.ChapterOrderInfo_To_Order(response);
            result.SucceedInfo = order;
            Args.Status = WorkStatus.SUCCESS;

            return true;
        }
    }
}
