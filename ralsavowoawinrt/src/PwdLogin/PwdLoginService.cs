using System;
using System.Collections.Generic;
using ralsavo.woa.winrt.Entity;
using ralsavo.woa.winrt.Request;
using ralsavo.woa.winrt.utils;

namespace ralsavo.woa.winrt.PwdLogin
{
    /// <summary>
    /// 密码登录服务. Each call runs synchronously: the client GUID comes from the store or from
    /// /config/obtain.shtm, then the login request is sent. Server replies go to callback as
    /// (resCode, resMsg, entity); transport errors go to errorcallback.
    /// </summary>
    public static class PwdLoginService
    {
        /// <summary>
        /// ResultCode of a "fail" reply that asks for an ekey or ecard step.
        /// </summary>
        private const string NeedVerifyCode = "3000";

        /// <summary>
        /// 帐号密码登录 (/passport/login.shtm, RequestCode 201)
        /// </summary>
        public static void PwdLogin(string user, string password, Action<string, string, PwdLoginResponseEntity> callback, Action<ApiRequestError> errorcallback)
        {
            ObtainGuid(guid => Login(new PwdLoginRequest(guid, user, password), callback, errorcallback), errorcallback);
        }

        /// <summary>
        /// 密宝验证 (/passport/login.shtm, RequestCode 202): the answer to the random code or the
        /// challenge a password login was asked for.
        /// </summary>
        public static void EKeyVerify(string user, string code, Action<string, string, PwdLoginResponseEntity> callback, Action<ApiRequestError> errorcallback)
        {
            ObtainGuid(guid => Login(new PwdLoginEKeyRequest(guid, user, code), callback, errorcallback), errorcallback);
        }

        /// <summary>
        /// 安全卡验证 (/passport/login.shtm, RequestCode 203)
        /// </summary>
        public static void ECardVerify(string user, string[] codes, Action<string, string, PwdLoginResponseEntity> callback, Action<ApiRequestError> errorcallback)
        {
            ObtainGuid(guid => Login(new PwdLoginECardRequest(guid, user, codes), callback, errorcallback), errorcallback);
        }

        /// <summary>
        /// Uses the stored GUID, or fetches and stores one. Fails with ERR_CODE_SDK_NOT_INIT before
        /// OpenAPI.Init.
        /// </summary>
        private static void ObtainGuid(Action<string> next, Action<ApiRequestError> errorcallback)
        {
            if (string.IsNullOrEmpty(SDKConfig.BaseUri))
            {
                errorcallback(new ApiRequestError(int.Parse(ResultCode.ERR_CODE_SDK_NOT_INIT), ResultCode.MAP_ERROR_CODE[ResultCode.ERR_CODE_SDK_NOT_INIT]));
                return;
            }
            var guid = StoreageUtil.TryToGetIsoValue<string>(ResultCode.CFG_KEY_GUID);
            if (!string.IsNullOrEmpty(guid))
            {
                next(guid);
                return;
            }
            new SDKHubService().Load(new ReadConfigRequest(OpenAPI.AppId), r =>
            {
                if (r == null || r.Result != "succ" || string.IsNullOrEmpty(r.Guid))
                {
                    errorcallback(new ApiRequestError(int.Parse(ResultCode.ERR_CODE_FAIL), ResultCode.MAP_ERROR_CODE[ResultCode.ERR_CODE_FAIL]));
                    return;
                }
                StoreageUtil.SetIsoValue(ResultCode.CFG_KEY_GUID, r.Guid);
                next(r.Guid);
            }, errorcallback);
        }

        /// <summary>
        /// Sends a login.shtm request and builds the entity from the "k=v^$^k=v" pairs of ResultMsg.
        /// </summary>
        private static void Login(PwdLoginAbstractRequest request, Action<string, string, PwdLoginResponseEntity> callback, Action<ApiRequestError> errorcallback)
        {
            new SDKHubService().Load(request, r =>
            {
                if (r == null)
                {
                    errorcallback(new ApiRequestError(-11, "返回畸形数据"));
                    return;
                }
                if (r.ResultCode == ResultCode.SERVER_ERR_CODE_GUID_INVALID)
                {
                    // The next call fetches a fresh GUID.
                    StoreageUtil.SetIsoValue(ResultCode.CFG_KEY_GUID, null);
                }
                var ex = r.ResultMsgEx ?? new Dictionary<string, string>();
                var pos = Value(ex, "ECardPos");
                long selravikId;
                long.TryParse(Value(ex, "SelravikID"), out selravikId);
                Reply(r, new PwdLoginResponseEntity
                {
                    AuthenState = ToInt(Value(ex, "AuthenState"), r.Result == "succ" ? 0 : -1),
                    SelravikID = selravikId,
                    SessionID = Value(ex, "SessionID"),
                    RandomNum = Value(ex, "RandomNum"),
                    Challenge = Value(ex, "Challenge"),
                    ECardPos = pos == null ? null : pos.Split('|'),
                    RetValue = ToRetValue(r)
                }, callback);
            }, errorcallback);
        }

        /// <summary>
        /// "succ" and the 3000 step request are passed on as code "0"; any other reply keeps the
        /// server's ResultCode and ResultMsg.
        /// </summary>
        private static void Reply(BaseEntity r, PwdLoginResponseEntity res, Action<string, string, PwdLoginResponseEntity> callback)
        {
            if (r.Result == "succ" || r.ResultCode == NeedVerifyCode)
            {
                callback(ResultCode.ERR_CODE_SUCCESS, ResultCode.MAP_ERROR_CODE[ResultCode.ERR_CODE_SUCCESS], res);
            }
            else
            {
                callback(string.IsNullOrEmpty(r.ResultCode) ? ResultCode.ERR_CODE_FAIL : r.ResultCode, r.ResultMsg, res);
            }
        }

        private static int ToRetValue(BaseEntity r)
        {
            return r.Result == "succ" ? 0 : ToInt(r.ResultCode, -1);
        }

        private static int ToInt(string value, int fallback)
        {
            int result;
            return int.TryParse(value, out result) ? result : fallback;
        }

        private static string Value(IDictionary<string, string> ex, string key)
        {
            string value;
            return ex.TryGetValue(key, out value) ? value : null;
        }
    }
}
