/*
 * Base for API calls: each request collects its call parameters in a ParameterList, which
 * QualarelContext turns into a signed form body, and later receives the server's code, message and
 * payload through FillResponse. All requests share one static QualarelContext, so certificate data
 * set on it applies to every request.
 */
namespace Qualarel.Api
{
    public abstract class BaseRequest
    {
        #region -- fields --

        /// <summary>
        /// Picks how QualarelContext signs the call: 0 uses a salted hash and any other value uses
        /// the certificate signer; 1 also requires a token, and 2 a valid SDID.
        /// </summary>
        internal int securityType = 0;
        internal bool ssl = false;
        internal bool post = false;

        #endregion

        // qualarel context
        public static QualarelContext Context
        {
            get { return context; }
            set { context = value; }
        }

        /// <summary>
        /// Name/value pairs sent as the form body; in a batch, every name except method, format,
        /// lo, reqsig and version is prefixed with the request's index.
        /// </summary>
        internal ParameterList list = new ParameterList();
        internal Response response = new Response();

        internal string format = "protobuf";

        public BaseRequest() { }
        public BaseRequest(string methodName, int securityType, string format, string location,
            string reqsig, bool ssl, bool post) {

            this.securityType = securityType;
            list.Put("method", methodName);
            if (format != null) {
                this.list.Put("format", this.format);
            }
            if (location != null) {
                list.Put("lo", location);
            }
            if (reqsig != null) {
                list.Put("reqsig", reqsig);
            }
            this.ssl = ssl;
            this.post = post;
        }

        public int GetReturnCode()
        {
            return this.response.code;
        }

        public string GetReturnMessage()
        {
            return this.response.message;
        }

        /// <summary>
        /// Any name is accepted and overwrites an existing entry, including method or sig; a preset
        /// sig stops automatic signing.
        /// </summary>
        public void SetExtParameter(string name, string value)
        {
            this.list.Put(name, value);
        }

        internal void FillResponse(int code, int length, string msg, System.IO.MemoryStream result)
        {
            this.response.code = code;
            this.response.length = length;
            this.response.message = msg;
            this.response.result = result;
        }

        protected string ComputeEKeyPwd(string challenge)
        {
            if (context.HasCertificate()) {
                return context.ComputeEKeyPwd(challenge);
            }
            else {
                throw new QualarelException("Qualarel未初始化");
            }
        }

        protected string appid {
            get { return context.appid; }
        }

        protected string deviceType {
            get { return context.deviceType; }
        }

        protected string sn {
            get { return context.sn; }
        }

        private static QualarelContext context = new QualarelContext();
    }
}
