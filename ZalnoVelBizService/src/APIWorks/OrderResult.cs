/*
 * Holds an order work's outcome. Succeed tells the caller whether to read FailedInfo or
 * SucceedInfo. Code, Msg and OrderResponse keep the raw server reply.
 */
using Qualarel.Api.Entity;

namespace ZalnoVel.BizService.APIWorks
{
    public class OrderResult
    {
        public OrderResult()
        {
            
        }
        
        public bool Succeed { get; set; }
        public string FailedInfo { get; set; }
        /// <summary>
        /// The order works set this to an Order built from the response.
        /// </summary>
        public object SucceedInfo { get; set; }
        public int Code { get; set; }
        public string Msg { get; set; }
        public Api_List_ChapterOrderResp OrderResponse{get;set;}
    }
}
