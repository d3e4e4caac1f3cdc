/*
 * Runs a single GET through a CacheClient built fresh for each call. The client's network and
 * connection error events are re-raised as this service's own events, with this service as the
 * sender. A request's own settings supply the base domain and register a deserializer for its
 * content type; without settings, SDKConfig.BaseUri is used.
 */
using ralsavo.woa.winrt.Request;
using ralsavo.woa.winrt.Interfaces;

namespace ralsavo.woa.winrt
{
    public class SDKHubService
    {
        public event System.EventHandler NetWorkError;
        public event System.EventHandler ConnectionError;
        private CacheClient _createClient(string baseUri)
        {
            CacheClient client = new CacheClient(baseUri);
            client.NetWorkError += delegate
            {
                if (NetWorkError != null)
                {
                    NetWorkError(this, new System.EventArgs());
                }
            };
            client.ConnectionError += delegate
            {
                if (ConnectionError != null)
                {
                    ConnectionError(this, new System.EventArgs());
                }
            };

            return client;
        }
        public T Load<T>(ISingleRequest<T> request, System.Action<T> callback = null, System.Action<Request.ApiRequestError> errorcallback = null) where T : new()
        {
            CacheClient client = null;
            if (request != null && request.RequestSetting != null)
            {
                client = _createClient(request.RequestSetting.BaseDomain);

                client.AddHandler(request.RequestSetting.ContentType, request.RequestSetting.Deserializer);
            }
            else
            {
                client = _createClient(SDKConfig.BaseUri);
            }

            // Result is written twice: from Get's return value and inside the callback. If the
            // callback runs before Get returns, the return value overwrites it; otherwise the
            // callback's value replaces it later.
            request.Result = client.Get<T>(request.Uri, (r,s) => {
                request.Result = r;
                if (callback != null)
                {
                    callback(r);
                }
            }, errorcallback, true);
            return request.Result;
        }
    }
}
