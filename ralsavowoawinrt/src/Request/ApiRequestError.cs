/*
 * Carries an integer error code and an optional message for a failed request. The one-argument
 * constructor leaves ErrorMsg null, and ToString prints both values.
 */
namespace ralsavo.woa.winrt.Request
{
    public class ApiRequestError
    {
        public int ErrorCode { get; set; }
        public string ErrorMsg { get; set; }

        public ApiRequestError(int errorcode)
        {
            this.ErrorCode = errorcode;
        }

        public ApiRequestError(int errorcode, string errormessage)
        {
            this.ErrorCode = errorcode;
            this.ErrorMsg = errormessage;
        }

        public override string ToString()
        {
            return string.Format("[ApiRequestError ErrorCode:{0}, ErrorMsg:{1}]", this.ErrorCode, this.ErrorMsg);
        }
    }
}
