/*
 * Buys a batch of chapters of one book, identified by ChapterId and a ChapterNum count, and puts
 * an OrderResult into Args.Result. The flow follows the whole-book order. Execute sends the
 * request, records the code, message and response, and reports statistics. It then checks three
 * failure cases: an exception, a null response, and an order where no chapter ended in NO_PAY or
 * HAS_PAY. On success it stores the ordered chapters locally. Execute returns true on every path,
 * so callers must read OrderResult.Succeed.
 */
using System;
using System.Linq;
using Qualarel.Api.Request;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.Utils;
using ZalnoVel.Common.Misc;
using ZalnoVel.BizService.DataCollect;
using Qualarel.Api.Entity;
using ZalnoVel.Common.Datas;

namespace ZalnoVel.BizService.APIWorks
{
    public class OrderMultiChapters : OrderChaptersBase
    {
        public int ChapterId { set; get; }
        public int ChapterNum { set; get; }

        public OrderMultiChapters(string sdid, int rpid, int bookId, int chapterId, int chapterNum, string billingType)
            : base(sdid, rpid, bookId, billingType)
        {
            ChapterId = chapterId;
            ChapterNum = chapterNum;
        }

        public override bool Execute()
        {
            OrderResult result = new OrderResult();
            Args.Result = result;

            Qualarel.Api.Request.Order_OrderMultiChapter request_order = new Qualarel.Api.Request.Order_OrderMultiChapter(RpId, BookId);
            // ChapterId is sent as the chapter id string and ChapterNum as the order count.
            request_order.setChapterIds(ChapterId.ToString());
            request_order.setOrderNum(ChapterNum);
			request_order.setChannelid(ZalnoVel.Common.Datas.ApiPoolData.Channel);
            Context.FillResponse(request_order);
            Api_List_ChapterOrderResp response_order = null;
            try
            {
                response_order = request_order.GetResponse();
                result.Code = request_order.HandleError();
                result.Msg = request_order.GetReturnMessage();
                result.OrderResponse = response_order;
                // Inside the try block, so a reporting exception also becomes the generic network
                // error.
                SaveOrderStat(result);
            }
            catch (Exception e)
            {
                result.Succeed = false;
                result.FailedInfo = HttpError.GetErrorInfo(-1);
                return true;
            }
            if (response_order == null)
            {
                result.Succeed = false;
                // Unlike the whole-book order, a low balance has no special message here; the
                // server's return message is shown as it is.
                result.FailedInfo = request_order.GetReturnMessage();
                return true;
            }

            Order order = ProtoConverter.ChapterOrderList_To_Order(response_order);
            // Success needs at least one chapter in NO_PAY or HAS_PAY. For example, three chapters
            // all in another status give the "poor for any chapter" failure.
            if (!order.Chpaters.Any(c => c.Status == (int)ChapterOrderStatus.NO_PAY || c.Status == (int)ChapterOrderStatus.HAS_PAY))
            {
                result.Succeed = false;
                result.FailedInfo = StringUtils.GetStringByID("SID_Order_PoorForAnyChapter"); 
                return true;
            }
            result.Succeed = true;
            result.SucceedInfo = order;

            // Saved under the SDID held in ApiPoolData, not the constructor's SDID.
            DBService.SaveIsOrderedUserChapter(ApiPoolData.Instance.SDID, RpId, BookId, order.Chpaters);

            return true;
        }

        /// <summary>
        /// 记录订单统计信息
        /// </summary>
        /// <param name="result"></param>
        private void SaveOrderStat(OrderResult result)
        {
            // Reports ChapterId, ChapterNum and the count of NO_PAY or HAS_PAY items, along with a
            // summary string counting items per status 0 to 3. A null response reports zeros.
            DataCollectSDK.Instance.ReportMultiChapterBuy(this.SDID, this.BillingType, RpId, BookId, ChapterId, ChapterNum,
                result.OrderResponse != null ? result.OrderResponse.item.Count(i => i.status == (int)ChapterOrderStatus.NO_PAY || i.status == (int)ChapterOrderStatus.HAS_PAY) : 0,
                string.Format("code:{0};msg:{1};total:{2},chpaters status count:0={3},1={4},2={5},3={6}",
                result.Code, result.Msg,
                result.OrderResponse != null ? result.OrderResponse.item.Count : 0,
                result.OrderResponse != null ? result.OrderResponse.item.Count(c => c.status == 0) : 0,
                result.OrderResponse != null ? result.OrderResponse.item.Count(c => c.status == 1) : 0,
                result.OrderResponse != null ? result.OrderResponse.item.Count(c => c.status == 2) : 0,
                result.OrderResponse != null ? result.OrderResponse.item.Count(c => c.status == 3) : 0
                ));
        }
    }
}
