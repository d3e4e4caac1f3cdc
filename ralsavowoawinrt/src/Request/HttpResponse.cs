/*
 * Carries the outcome of one HTTP exchange from CacheClient: transport status, headers, raw body
 * bytes and any error, with the body decoded to text on demand. The generic subclass copies a raw
 * response and adds the API return code, message and typed data that CacheClient.ExecuteAsync
 * fills in.
 */
using System;
using System.Net;
using System.Text;
using ralsavo.woa.winrt.utils;
namespace ralsavo.woa.winrt.Request
{
    internal class HttpResponse
    {
        private string _content;

        public string ContentType { get; set; }
        public long ContentLength { get; set; }
        public Uri ResponseUri { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
        public string ErrorMessage { get; set; }
        public Exception ErrorException { get; set; }
        public byte[] RawBytes { get; set; }
        public Encoding ContentEncoding { get; set; }
        public string Content
        {
            get
            {
                // Decoded once on first access using ContentEncoding and then cached, so changing
                // RawBytes or ContentEncoding afterwards does not change Content.
                if (this._content == null)
                    this._content = RequestUtils.AsString(this.RawBytes, this.ContentEncoding);
                return this._content;
            }
        }
        public override string ToString()
        {
            return string.Format("[HttpResponse StatusCode:{0} ResponseStatus:{1} ResponseUri:{2}]", this.StatusCode, this.ResponseStatus, this.ResponseUri);
        }
    }

    internal class HttpResponse<T> : HttpResponse
    {
        /// <summary>
        /// Starts at 0, which CacheClient treats as success; only failure paths assign a negative
        /// code.
        /// </summary>
        public int Api_ReturnCode { get; set; }
        public string Api_ReturnMessage { get; set; }
        public T Data { get; set; }
        /// <summary>
        /// Copies the transport fields from the raw response; Content is decoded again lazily from
        /// the copied RawBytes.
        /// </summary>
        public HttpResponse(HttpResponse response)
        {
            this.ContentEncoding = response.ContentEncoding;
            this.ContentLength = response.ContentLength;
            this.ContentType = response.ContentType;
            this.ErrorMessage = response.ErrorMessage;
            this.RawBytes = response.RawBytes;
            this.ResponseStatus = response.ResponseStatus;
            this.ResponseUri = response.ResponseUri;
            this.StatusCode = response.StatusCode;
        }
    }
}
