/*
 * Fetches typed data from an HTTP API relative to a base address. Get may consult CacheProvider
 * first, then builds an absolute URI and passes it to ExecuteAsync, which wraps SendRequest.
 * SendRequest makes a blocking HttpWebRequest, ResponseCallback checks the status code, and
 * ExtractResponseData reads and gunzips the body. The raw HttpResponse then returns through
 * callbacks to ExecuteAsync, which picks a deserializer by content type and maps each failure kind
 * to a negative return code. Every step runs on the caller's thread, so Get's callbacks have
 * already fired and its result is set by the time it returns.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ralsavo.woa.winrt.Interfaces;
using ralsavo.woa.winrt.utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace ralsavo.woa.winrt.Request
{
    /// <summary>
    /// 缓存 Client
    /// </summary>
    internal class CacheClient
    {
        /// <summary>
        /// 网络错误
        /// </summary>
        public event EventHandler NetWorkError;

        /// <summary>
        /// 连接发生错误
        /// </summary>
        public event EventHandler ConnectionError;

        /// <summary>
        /// 缓存提供者
        /// </summary>
        public CacheProvider CacheProvider { get; private set; }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="baseUri"></param>
        public CacheClient(string baseUri)
        {
            // new Uri throws if baseUri is not an absolute URI; BuildUri later joins request paths
            // onto its string form.
            this.BaseUrl = new Uri(baseUri);
            // Starts empty. AddHandler fills it, and ExecuteAsync falls back to its first entry
            // when no content type matches.
            this.Deserializer = new Dictionary<string, IDeserializer>();
            this.CacheProvider = new CacheProvider(OpenAPI.AppId);
        }

        /// <summary>
        ///  基础Url
        /// </summary>
        public Uri BaseUrl { get; private set; }

        /// <summary>
        /// 反序列化程序
        /// </summary>
        public Dictionary<string, IDeserializer> Deserializer { get; private set; }

        /// <summary>
        /// 添加反序列化处理
        /// </summary>
        /// <param name="contentType"></param>
        /// <param name="deserializer"></param>
        public void AddHandler(string contentType, IDeserializer deserializer)
        {
            ThrowHelper.ThrowIfNull(contentType, "contentType");
            ThrowHelper.ThrowIfNull(deserializer, "deserializer");
            // Uses indexer assignment, so registering the same content type again replaces the
            // earlier handler instead of throwing. ExecuteAsync picks this handler only if the key
            // equals the response's full Content-Type value.
            this.Deserializer[contentType] = deserializer;
        }

        /// <summary>
        /// Gets data from the API synchronously.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="uri"></param>
        /// <param name="callback"></param>
        /// <param name="errorcallback"></param>
        /// <param name="useCache"></param>
        /// <returns></returns>
        public T Get<T>(string uri, Action<T, ApiRequestError> callback = null, Action<ApiRequestError> errorcallback = null, bool useCache = false) where T : new()
        {
            // With useCache false this yields default(T), which for a reference type T is null, so
            // a network request always follows.
            var result = useCache ? this.CacheProvider.Get<T>(uri) : default(T);
            if (result == null)
            {
                // Pre-filled with a fresh instance so that on any failure the caller gets an empty
                // T rather than null; only a successful response replaces it.
                result = new T();
                var requestUri = this.BuildUri(uri);
                // ExecuteAsync invokes this lambda before it returns, so the assignment to result
                // inside it is visible at the return statement.
                this.ExecuteAsync<T>(requestUri, (r) =>
                {
                    if (r != null)
                    {
                        // Zero means success, because HttpResponse<T> starts at 0 and only failure
                        // paths set a negative code. A completed response with no usable
                        // deserializer also stays 0, so result becomes default(T) and callback
                        // still reports success.
                        if (r.Api_ReturnCode == 0)
                        {
                            result = r.Data;
                            if (callback != null)
                            {
                                callback(r.Data, new ApiRequestError(r.Api_ReturnCode, r.ErrorMessage));
                            }
                            if (useCache)
                            {
                                // Stored under the caller's relative uri string, the same key used
                                // for the lookup above, not the absolute URI.
                                this.CacheProvider.Save(uri, r.Data);
                            }
                        }
                        else
                        {
                            if (errorcallback != null)
                            {
                                errorcallback(new ApiRequestError(r.Api_ReturnCode, r.Api_ReturnMessage));
                            }
                        }
                    }
                    else
                    {
                        if (errorcallback != null)
                        {
                            errorcallback(new ApiRequestError(-11, "返回畸形数据"));
                        }
                    }
                });
            }
            else
            {
                if (callback != null)
                {
                    // Cache hit: the callback gets the cached value with code 0, and no request is
                    // sent.
                    callback(result, new ApiRequestError(0, "成功"));
                }
            }
            return result;
        }

        /// <summary>
        /// 清除所有缓存
        /// </summary>
        public void ClearCache()
        {
            this.CacheProvider.Clear();
        }
        #region private method
        /// <summary>
        /// Converts the raw response from SendRequest into HttpResponse&lt;T&gt; and invokes
        /// callback in every branch. Completed gives deserialized Data, or -10 if parsing fails.
        /// Aborted gives -1, Error gives -2, TimedOut gives -3, and anything else gives -4.
        /// </summary>
        private void ExecuteAsync<T>(Uri requestUri, Action<HttpResponse<T>> callback) where T : new()
        {
            SendRequest(requestUri, r =>
            {
                var response = new HttpResponse<T>(r);
                if (r.ResponseStatus == ResponseStatus.Completed)
                {
                    if (!string.IsNullOrEmpty(r.ContentType))
                    {
                        IDeserializer handler = null;
                        // Case-sensitive match on the full Content-Type. For example,
                        // 'application/json; charset=utf-8' does not match a handler registered as
                        // 'application/json', so it uses the fallback.
                        if (!this.Deserializer.TryGetValue(r.ContentType, out handler))
                        {
                            // The fallback is the first handler in dictionary enumeration order.
                            // With no handlers, the default pair has a null Value and Data stays
                            // default with code 0.
                            handler = this.Deserializer.FirstOrDefault().Value;
                        }
                        if (handler != null)
                        {
                            try
                            {
                                response.Data = handler.Deserialize<T>(r.Content);
                            }
                            catch
                            {
                                // Any exception from the deserializer becomes code -10, with Data
                                // reset to default.
                                response.Api_ReturnCode = -10;
                                response.Api_ReturnMessage = "无法识别的数据";
                                response.Data = default(T);
                            }
                        }
                    }
                    callback(response);
                }
                else if (r.ResponseStatus == ResponseStatus.Aborted)
                {
                    response.Api_ReturnCode = -1;
                    response.Api_ReturnMessage = "服务器出错，请您重新尝试";
                    response.Data = default(T);
                    callback(response);
                }
                else if (r.ResponseStatus == ResponseStatus.Error)
                {
                    // ConnectionError is raised before the callback, so subscribers see it ahead
                    // of the caller's error callback.
                    if (this.ConnectionError != null) this.ConnectionError(this, new EventArgs());
                    response.Api_ReturnCode = -2;
                    response.Api_ReturnMessage = "发生错误，请求异常";
                    response.Data = default(T);
                    callback(response);
                }
                else if (r.ResponseStatus == ResponseStatus.TimedOut)
                {
                    if (this.ConnectionError != null) this.ConnectionError(this, new EventArgs());
                    response.Api_ReturnCode = -3;
                    response.Api_ReturnMessage = "发生错误，连接超时";
                    response.Data = default(T);
                    callback(response);
                }
                else
                {
                    // Covers ResponseStatus.None and any other value; this is the only branch that
                    // raises NetWorkError.
                    if (this.NetWorkError != null) this.NetWorkError(this, new EventArgs());
                    response.Api_ReturnCode = -4;
                    response.Api_ReturnMessage = "发生错误，未知错误";
                    response.Data = default(T);
                    callback(response);
                }
            });
        }

        private Uri BuildUri(string requestUrl)
        {
            var url = requestUrl;
            if (!string.IsNullOrEmpty(url) && url.StartsWith("/"))
                url = url.Substring(1);

            var baseUrl = this.BaseUrl.ToString();
            if (!string.IsNullOrEmpty(baseUrl))
                url = string.Format("{0}/{1}", this.BaseUrl, url);

            // A UriFormatException thrown here escapes Get, because BuildUri runs outside
            // SendRequest's try.
            return new Uri(url);
        }

        /// <summary>
        /// Sends the request synchronously on the calling thread. Any exception from creating or
        /// sending it becomes an Error response for the callback, including the WebException
        /// HttpWebRequest throws for non-success statuses.
        /// </summary>
        private void SendRequest(Uri requestUri, Action<HttpResponse> callback)
        {
            try
            {
                HttpWebResponse response = null;
                try
                {
                    HttpWebRequest request = WebRequest.Create(requestUri) as HttpWebRequest;
                    // Timeout (10 s) bounds GetResponse; ReadWriteTimeout (5 s) bounds each read
                    // of the body stream in ExtractResponseData.
                    request.Timeout = 10000;
                    request.ReadWriteTimeout = 5000;
                    // Advertises gzip; ExtractResponseData decompresses only when the server
                    // answers with Content-Encoding gzip.
                    request.Headers.Add("Accept-Encoding: gzip");
                    // No-cache headers ask intermediate caches to fetch a fresh response.
                    request.Headers["Cache-Control"] = "no-cache";
                    request.Headers["Pragma"] = "no-cache";
                    response = request.GetResponse() as HttpWebResponse;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                this.ResponseCallback(response, callback);
            }
            catch (Exception ex)
            {
                ExecuteCallback(new HttpResponse
                {
                    ErrorMessage = ex.Message,
                    ErrorException = ex,
                    ResponseStatus = ResponseStatus.Error
                }, callback);
            }
        }

        /// <summary>
        /// Copies headers and the fully read body into response, keeping any parameters in
        /// ContentType. The status is set to Completed only after the body is read, so a failed
        /// read never reports Completed; ResponseCallback's catch turns it into Error.
        /// </summary>
        private void ExtractResponseData(HttpResponse response, HttpWebResponse webResponse)
        {
            var headers = webResponse.Headers;
            if (webResponse.ContentType != null)
                response.ContentType = webResponse.ContentType.ToString();

            response.ContentLength = webResponse.ContentLength;
            string headerName = "Content-Encoding";
            if (headers[headerName] != null && string.Equals(headers[headerName], "gzip", StringComparison.OrdinalIgnoreCase))
            {
                // The gzip stream wraps the response stream and is read to the end into RawBytes.
                response.RawBytes = RequestUtils.ReadAsBytes(new GZipStream(webResponse.GetResponseStream(), CompressionMode.Decompress));
            }
            else
            {
                response.RawBytes = RequestUtils.ReadAsBytes(webResponse.GetResponseStream());
            }
            response.ContentEncoding = RequestUtils.GetContentEncoding(webResponse);
            response.StatusCode = webResponse.StatusCode;
            response.ResponseUri = webResponse.ResponseUri;
            response.ResponseStatus = ResponseStatus.Completed;
        }

        /// <summary>
        /// Treats status codes 200 through 206 inclusive as success and reads their bodies; any
        /// other code becomes an Error response carrying the status description.
        /// </summary>
        private void ResponseCallback(HttpWebResponse result, Action<HttpResponse> callback)
        {
            var response = new HttpResponse
            {
                ResponseStatus = ResponseStatus.None
            };

            // The try also covers the callback chain. An exception from ExtractResponseData or
            // from the downstream callbacks lands in the catches below and is reported through
            // callback as an Error response.
            try
            {
                if (result.StatusCode >= HttpStatusCode.OK && result.StatusCode <= (HttpStatusCode.PartialContent))
                {
                    this.GetRawResponseAsync(result, (webResponse) =>
                    {
                        this.ExtractResponseData(response, webResponse);
                        ExecuteCallback(response, callback);
                    });
                }
                else
                {
                    response.ErrorMessage = result.StatusDescription;
                    response.StatusCode = result.StatusCode;
                    response.ResponseStatus = ResponseStatus.Error;
                    ExecuteCallback(response, callback);
                }
            }
            catch (WebException webEx)
            {
                // A cancelled request is reported as Aborted, which ExecuteAsync maps to -1; other
                // web failures become Error, mapped to -2.
                if (webEx.Status == WebExceptionStatus.RequestCanceled)
                {
                    response.ResponseStatus = ResponseStatus.Aborted;
                    ExecuteCallback(response, callback);
                    return;
                }
                response.ErrorMessage = webEx.Message;
                response.ErrorException = webEx;
                response.ResponseStatus = ResponseStatus.Error;
                ExecuteCallback(response, callback);
            }
            catch (Exception ex)
            {
                response.ErrorMessage = ex.Message;
                response.ErrorException = ex;
                response.ResponseStatus = ResponseStatus.Error;
                ExecuteCallback(response, callback);
            }
        }

        /// <summary>
        /// Invokes callback synchronously with the open response and closes it afterwards, so the
        /// body must be read inside callback.
        /// </summary>
        private void GetRawResponseAsync(HttpWebResponse result, Action<HttpWebResponse> callback)
        {
            callback(result);
            result.Close();
        }

        /// <summary>
        /// Tolerates a null callback, so callers may omit it.
        /// </summary>
        private static void ExecuteCallback(HttpResponse response, Action<HttpResponse> callback)
        {
            if (callback != null)
                callback(response);
        }
        #endregion
    }
}
