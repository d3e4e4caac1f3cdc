/*
 * Buys all chapters of one book in a single server request and puts an OrderResult into
 * Args.Result. The request asks for the book to be added to the shelf and carries the channel.
 * Execute records the raw code, message and response, then reports statistics. It then checks
 * three failure cases: an exception, a null response, and an order where nothing was paid and no
 * chapter is marked ordered. On success it stores the ordered chapters in the local database.
 * Execute returns true on every path, so callers must read OrderResult.Succeed.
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
    public class OrderAllChapter : OrderChaptersBase
    {
        public OrderAllChapter(string sdid, int rpid, int bookid, string billingType)
            : base(sdid, rpid, bookid, billingType)
        {
        }

        public override bool Execute()
        {
            OrderResult result = new OrderResult();
            // The result is attached before the request is sent, so the caller always finds an
            // OrderResult, even on early returns.
            Args.Result = result;            

            Qualarel.Api.Request.Order_OrderAllChapter request_order = new Qualarel.Api.Request.Order_OrderAllChapter(RpId, BookId);
			request_order.setAddtoshelf(1);
			request_order.setChannelid(ZalnoVel.Common.Datas.ApiPoolData.Channel);
            Qualarel.Api.BaseRequest.Context.FillResponse(request_order);
            Api_List_ChapterOrderResp response_order = null;
            try
            {
                response_order = request_order.GetResponse();
                result.Code = request_order.HandleError();
                result.Msg = request_order.GetReturnMessage();
                result.OrderResponse = response_order;
                // SaveOrderStat sits inside the try block, so an exception thrown while reporting
                // also ends in the generic network error, even when a response was received.
                SaveOrderStat(result);

            }
            catch (Exception e) 
            {
                result.Succeed = false;
                // Code -1 gives the generic request-failure text; result.Code and result.Msg may
                // be unset here.
                result.FailedInfo = HttpError.GetErrorInfo(-1);
                return true;
            }
            if (response_order == null)
            {
                result.Succeed = false;
                // A low balance gets a local message written for whole-book purchases; any other
                // error shows the server's return message.
                if (request_order.HandleError() == ApiCode.ORDER_BALANCE_LOW)
                {
                    result.FailedInfo = StringUtils.GetStringByID("SID_ORDER_NOT_ENOUGH_FOR_WHOLE");
                }
                else
                {
                    result.FailedInfo = request_order.GetReturnMessage(); 
                }
                return true;
            }

            Order order = ProtoConverter.ChapterOrderList_To_Order(response_order);
            // Fails only when both checks fail. With paidAmount 0 and every chapter at IsOrdered
            // 0, nothing was bought. With paidAmount 0 but one chapter at IsOrdered 1, the order
            // still counts as a success.
            if (response_order.paidAmount <= 0 && !order.Chpaters.Any(c => c.IsOrdered == 1))
            {
                result.Succeed = false;
                result.FailedInfo = StringUtils.GetStringByID("SID_Order_PoorForAnyChapter"); 
                return true;
            }
            result.Succeed = true;
            result.SucceedInfo = order;
            // Saved under the SDID given to the constructor, not the one held in ApiPoolData.
            DBService.SaveIsOrderedUserChapter(SDID, RpId, BookId, order.Chpaters);        

            return true;
        }

        /// <summary>
        /// 记录包本订购操作
        /// </summary>
        /// <param name="orderResult"></param>
        private void SaveOrderStat(OrderResult orderResult)
        {
            // Reports the total item count and the number of items in NO_PAY or HAS_PAY, plus a
            // summary string with a count per status value. For example, 10 items with 7 at status
            // 1 and 3 at status 3 give "total:10,...0=0,1=7,2=0,3=3". A null response reports
            // zeros.
            DataCollectSDK.Instance.ReportWholeBookBuy(this.SDID, this.BillingType, this.RpId, this.BookId,
                orderResult.OrderResponse != null ? orderResult.OrderResponse.item.Count : 0,
                orderResult.OrderResponse != null ? orderResult.OrderResponse.item.Count(i => i.status == (int)ChapterOrderStatus.NO_PAY || i.status == (int)ChapterOrderStatus.HAS_PAY) : 0,
                string.Format("code:{0};msg:{1};total:{2},chpaters status count:0={3},1={4},2={5},3={6}",
                orderResult.Code, orderResult.Msg,
                orderResult.OrderResponse != null ? orderResult.OrderResponse.item.Count : 0,
                orderResult.OrderResponse != null ? orderResult.OrderResponse.item.Count(c => c.status == 0) : 0,
                orderResult.OrderResponse != null ? orderResult.OrderResponse.item.Count(c => c.status == 1) : 0,
                orderResult.OrderResponse != null ? orderResult.OrderResponse.item.Count(c => c.status == 2) : 0,
                orderResult.OrderResponse != null ? orderResult.OrderResponse.item.Count(c => c.status == 3) : 0
                ));
        }
    }
}
