/*
 * Turns numeric error codes into localized messages by looking up a string ID through
 * StringUtils.GetStringByID.
 */
using ZalnoVel.Common.Utils;



namespace ZalnoVel.Common.Misc
{
    public class HttpError
    {
        /// <summary>
        /// Any code not listed below, including 0, falls through to SID_Order_SystemError, so every
        /// code yields some message.
        /// </summary>
        public static string GetErrorInfo(int code)
        {
            switch (code)
            {
                case -1070:
                    return StringUtils.GetStringByID("SID_UNKNOWN_USER");
                case -1:
                    return StringUtils.GetStringByID("SID_DESERIALIZE_FAILED");
                case 100001:
                    return StringUtils.GetStringByID("SID_BOOK_NOT_EXIST");
                // The 3000xx codes are matched individually. The unlisted values 300002, 300005
                // and 300009 therefore go to the default message.
                case 300001:
                    return StringUtils.GetStringByID("SID_ORDER_BALANCE_LOW");
                case 300003:
                    return StringUtils.GetStringByID("SID_ORDER_BOOK_FREE");
                case 300004:
                    return StringUtils.GetStringByID("SID_ORDER_WHOLE_BOOK_PAID_ERROR");
                case 300006:
                    return StringUtils.GetStringByID("SID_ORDER_CHAPTER_PAY_ONLY");
                case 300007:
                    return StringUtils.GetStringByID("SID_ORDER_ALL_CHAPTER_PAID");
                case 300008:
                    return StringUtils.GetStringByID("SID_ORDER_PAY_FORBIDDEN");
                case 300010:
                    return StringUtils.GetStringByID("SID_ORDER_BLOCK_OUT");
                case 300011:
                    return StringUtils.GetStringByID("SID_ORDER_UNLOCKCONFIRM_ERROR");
                case 300012:
                    return StringUtils.GetStringByID("SID_ORDER_UNLOCKROLLBACK_ERROR");
                case 300013:
                    return StringUtils.GetStringByID("SID_ORDER_PRELOCK_ERROR");
                case 300014:
                    return StringUtils.GetStringByID("SID_ORDER_BILLINGSERVERBUSY");
                case 300015:
                    return StringUtils.GetStringByID("SID_ORDER_AUTHLOG_ERROR");
                default:
                    return StringUtils.GetStringByID("SID_Order_SystemError");

            }
        }
    }
}
