/*
 * Keeps the client's session state on one shared instance: the token, user ids, certificate fields
 * and tip flags. It also builds web-page URLs from that state. Instance is created on first read
 * and then reused, so every caller sees the same token and user. SetCertificate copies fields out
 * of a certificate, and one SetToken overload starts a one-shot timer that raises the static
 * OnTokenTimeout handler. BuildURL picks a base address by URL_BUILD_TYPE, adds the token and
 * Version as query values for the account pages, and at the end swaps the URL_MAIN_PAGE host for
 * WebUrl.
 */
using System;
using System.Text;
using ZalnoVel.Common.Utils;
using System.Timers;

namespace ZalnoVel.Common.Datas
{
    public class ApiPoolData
    {
        public enum URL_BUILD_TYPE
        {
            URL_BUILD_MAIN_PAGE = 0,
            URL_BUILD_SUPPLEMENT,
            URL_BUILD_SEARCH_BOOK,
            URL_BUILD_FEEDBACK,
            URL_BUILD_CONSOLE,
            URL_BUILD_REGISTER,
            URL_BUILD_FINDPWD,
            URL_BUILD_BAMBOOK,
            URL_BUILD_ANDROIDAPP,
            URL_BUILD_IOSAPP,
            URL_BUILD_WPAPP,
            URL_BUILD_UPDATE_BBVER,
            URL_BUILD_UPDATE_BBPKG,
            URL_BUILD_BB_MGR,
            /// <summary>
            /// The names on these last lines are aliases of earlier values, so a switch on an alias
            /// lands in the same case as the value it equals. For example, PAY_URL and
            /// URL_RECHARGE_TYPES both equal URL_BUILD_SUPPLEMENT and so build the same URL.
            /// </summary>
            ZALNOVEL = URL_BUILD_MAIN_PAGE, APP_ANDROID = URL_BUILD_ANDROIDAPP, APP_IOS = URL_BUILD_IOSAPP,
            APP_MORE = URL_BUILD_WPAPP, APP_BB = URL_BUILD_BAMBOOK, GET_BAMBOOK = URL_BUILD_BAMBOOK,
            PAY_URL = URL_BUILD_SUPPLEMENT, URL_RECHARGE_TYPES = URL_BUILD_SUPPLEMENT, ACCOUNT_CENTER = URL_BUILD_CONSOLE,
            BBMgrPkgVerCheck = URL_BUILD_UPDATE_BBVER, BBMgrPkgDown = URL_BUILD_UPDATE_BBPKG,
        }
        public const string APP_ID = "YOUR_APP_ID";
        public const string APP_KEY = "YOUR_APP_KEY";
        public const string APP_SECRET_KEY = "YOUR_APP_SECRET_KEY";
        public const string DEVICE_TYPE = "PCClient";
        public const string AUTH_TYPE_WOA = "WOA";
        public const string AUTH_TYPE_QUALAREL = "QUALAREL";
        public const string DEVICE_INFO = "info";

        public const string FormalUrl = "http://api.ereader.example/s.api";
        public const string TestUrl = "http://203.0.113.10:8097/s.api";
        public const int TIME_OUT = 15;
        public static string Channel = "0";

        private const string URL_MAIN_PAGE = "https://www.ereader.example";
        private const string URL_BAMBOOK_PAGE = "https://www.ereader.example/go/to/115";
        private const string URL_SUPPLEMENT = "https://www.ereader.example/pay";
        private const string URL_FEEDBACK = "https://www.ereader.example/feedback.aspx";
        private const string URL_CONSOLE = "https://www.ereader.example/my";
        private const string URL_REGISTER = "http://register.passport.example/gaea/phone_default.aspx?from=200508300&zone=web";
        private const string URL_FINDPWD = "http://pwd.passport.example/ptinfo/safecenter/ScIndex/PwdFind.aspx";
        private const string URL_ANDROIDAPP = "https://www.ereader.example/go/to/95";
        private const string URL_IOSAPP = "https://www.ereader.example/go/to/124";
        private const string URL_WP7APP = "https://www.ereader.example/go/to/125";
        private const string URL_BBPKG_VER = "https://www.ereader.example/bblite/ver";
        private const string URL_BBPKG_PKG = "https://www.ereader.example/bb_local.xml";
        private const string URL_BB_MGR = "https://www.ereader.example/bblite";
        /// <summary>
        /// Put in place of URL_MAIN_PAGE's host in every URL BuildURL gives; appSettings "WebUrl".
        /// </summary>
        public static string WebUrl = System.Configuration.ConfigurationManager.AppSettings["WebUrl"] ?? URL_MAIN_PAGE;

        public int Balance
        {
            set;
            get;
        }
        /// <summary>
        /// True when SDID equals "000000", the same value as Constants.DefaultUserSdid. A null SDID
        /// gives false.
        /// </summary>
        public bool IsDefaultUser
        {
            get
            {
                return SDID == "000000";
            }
        }

        /// <summary>
        /// Makes the same test as IsDefaultUser, but on a given id instead of this instance's SDID.
        /// </summary>
        public bool IsDefaultSDID(string sdid)
        {
            return sdid == "000000";
        }

        public int NewCouponCount
        {
            get;
            set;
        }

        private X509Cert certificate;
        private string _nickName;
        public bool bSSL
        {
            set;
            get;
        }

        public bool IsPost
        {
            set;
            get;
        }

        /// <summary>
        /// Setting this also copies the certificate's fields into SigAlgName, DeviceType, AppId and
        /// SN. Setting null stores null but leaves those four as they were.
        /// </summary>
        public X509Cert Certificate
        {
            set
            {
                this.certificate = value;
                this.SetCertificate(value);
            }
            get
            {
                return certificate;
            }
        }

        /// <summary>
        /// The Certificate setter calls this. A direct call copies the fields without changing the
        /// stored certificate.
        /// </summary>
        public void SetCertificate(X509Cert cert)
        {
            if (cert != null)
            {
                SigAlgName = cert.sigAlgName;
                DeviceType = cert.DeviceType;
                AppId = cert.AppID;
                SN = cert.SN;
            }
        }

        /// <summary>
        /// Readable anywhere, but written only through the two SetToken overloads.
        /// </summary>
        public string Token
        {
            private set;
            get;
        }

        /// <summary>
        /// Replaces only the token. A timer started by the other overload keeps running and will
        /// still raise its handler.
        /// </summary>
        public void SetToken(string token)
        {
            Token = token;
        }

        /// <summary>
        /// Holds the timer from the latest SetToken(token, interval) call. Each such call stops and
        /// closes the previous timer first, so at most one is pending.
        /// </summary>
        private System.Timers.Timer _timer;
        /// <summary>
        /// interval is in seconds, so 3600 gives a Timer of 3,600,000 ms. The Timer constructor
        /// throws ArgumentException for an interval of zero or less. AutoReset set to false makes
        /// the timer fire only once.
        /// </summary>
        public void SetToken(string token, long interval)
        {
            Token = token;
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Close();
            }
            _timer = new System.Timers.Timer(interval * 1000);
            _timer.AutoReset = false;
            _timer.Enabled = true;
            // The handler is attached at this moment, so OnTokenTimeout must be assigned before
            // SetToken is called. Assigning it later leaves the running timer with no handler.
            // Elapsed is raised on a thread-pool thread, not on the UI thread.
            if (OnTokenTimeout != null)
            {
                _timer.Elapsed += OnTokenTimeout;
            }
        }

        /// <summary>
        /// Static, so one handler serves every timer. It is read only when SetToken(token,
        /// interval) runs.
        /// </summary>
        public static System.Timers.ElapsedEventHandler OnTokenTimeout = null;

        public string SigAlgName
        {
            set;
            get;
        }

        /// <summary>
        /// BuildURL appends this, URL-encoded, to the query of each account page. The feedback page
        /// also gets it unencoded as appver.
        /// </summary>
        public static string Version = "";
        public bool AdClosed
        {
            set;
            get;
        }
        public string SN
        {
            set;
            get;
        }
        public string DeviceType
        {
            set;
            get;
        }
        public string AppId
        {
            set;
            get;
        }
        public string SDID
        {
            set;
            get;
        }
        public string UserID
        {
            set;
            get;
        }
        public bool CouponTipOn
        {
            set;
            get;
        }
        public bool SigninTipOn
        {
            set;
            get;
        }
        public string NickName
        {
            set
            {
                // The server sends the nickname as \uXXXX escapes; plain text (the default user's
                // "Default") is kept as it is.
                if (!value.StartsWith("\\u"))
                {
                    this._nickName = value;
                    return;
                }
                byte[] utf16Bytes = new byte[2];
                string decoded = "";
                string hexPair = "";
                char[] chrArray = value.ToCharArray();
                for (int i = 0; i < chrArray.Length; i++)
                {
                    // The ++i steps inside the loop consume the four digits, so the loop's own i++
                    // lands on the next group's backslash. A trailing group shorter than six
                    // characters indexes past the end and throws IndexOutOfRangeException.
                    if ((i % 6 != 0) && ((i % 6) != 1))
                    {
                        hexPair = "";
                        hexPair = hexPair + chrArray[i];
                        hexPair = hexPair + chrArray[++i];
                        utf16Bytes[0] = (byte)Convert.ToInt32(hexPair, 0x10);
                        hexPair = "";
                        hexPair = hexPair + chrArray[++i];
                        hexPair = hexPair + chrArray[++i];
                        utf16Bytes[1] = (byte)Convert.ToInt32(hexPair, 0x10);
                        decoded = decoded + System.Text.Encoding.BigEndianUnicode.GetString(utf16Bytes);
                    }
                }
                this._nickName = decoded;
            }
            get
            {
                return _nickName;
            }
        }
        private static ApiPoolData _instance = null;
        /// <summary>
        /// Created on the first read and kept for the life of the process. BuildURL reads its
        /// Token, SDID and AppId.
        /// </summary>
        public static ApiPoolData Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ApiPoolData();
                }
                return _instance;
            }
        }

        public static string BuildURL(URL_BUILD_TYPE buildType, string strParam = null)
        {
            string accessTokenStr = string.Empty;
            string url = string.Empty;
            accessTokenStr = "pctoken=";

            // The pctoken key is always written into the account-page URLs. Its value stays empty
            // when there is no token or the user is the default one, e.g. URL_MAIN_PAGE +
            // "?pctoken=&version=1.0" when Version is "1.0".
            if (!string.IsNullOrEmpty(Instance.Token) && !Instance.IsDefaultUser)
            {
                accessTokenStr += CommonUtils.UrlEncode(Instance.Token);
            }

            // Every enum value has a case. Only the main page, feedback, supplement and console
            // get query strings, and the rest return the bare constant. An int cast to the enum
            // outside its values leaves url empty, and an empty string is returned.
            switch (buildType)
            {
                case URL_BUILD_TYPE.URL_BUILD_MAIN_PAGE:
                    url = URL_MAIN_PAGE;
                    url += "?" + accessTokenStr;
                    url += "&version=";
                    url += CommonUtils.UrlEncode(Version);
                    break;
                case URL_BUILD_TYPE.URL_BUILD_FEEDBACK:
                    {
                        string appStr = "&rcid=";
                        appStr += ApiPoolData.Instance.AppId;
                        appStr += "&appver=";
                        appStr += Version;
                        appStr += "&osver=";
                        // osver is the OS version text encoded in the system's default code page
                        // and then in Base64. The rcid and appver values are added without URL
                        // encoding.
                        appStr += Convert.ToBase64String(Encoding.Default.GetBytes(GlobalUtil.GetOSVersion()));

                        url = URL_FEEDBACK;
                        url += "?" + accessTokenStr;
                        url += "&version=";
                        url += CommonUtils.UrlEncode(Version);
                        url += appStr;
                    }
                    break;
                case URL_BUILD_TYPE.URL_BUILD_SUPPLEMENT:
                    url = URL_SUPPLEMENT;
                    url += "?" + accessTokenStr;
                    url += "&version=";
                    url += CommonUtils.UrlEncode(Version);
                    break;
                case URL_BUILD_TYPE.URL_BUILD_CONSOLE:
                    url = URL_CONSOLE;
                    url += "?" + accessTokenStr;
                    url += "&version=";
                    url += CommonUtils.UrlEncode(Version);
                    break;
                case URL_BUILD_TYPE.URL_BUILD_FINDPWD:
                    url = URL_FINDPWD;
                    break;
                case URL_BUILD_TYPE.URL_BUILD_REGISTER:
                    url = URL_REGISTER;
                    break;
                case URL_BUILD_TYPE.URL_BUILD_BAMBOOK:
                    url = URL_BAMBOOK_PAGE;
                    break;
                case URL_BUILD_TYPE.URL_BUILD_ANDROIDAPP:
                    url = URL_ANDROIDAPP;
                    break;
                case URL_BUILD_TYPE.URL_BUILD_IOSAPP:
                    url = URL_IOSAPP;
                    break;
                case URL_BUILD_TYPE.URL_BUILD_WPAPP:
                    url = URL_WP7APP;
                    break;
                case URL_BUILD_TYPE.URL_BUILD_UPDATE_BBPKG:
                    url = URL_BBPKG_PKG;
                    break;
                case URL_BUILD_TYPE.URL_BUILD_UPDATE_BBVER:
                    url = URL_BBPKG_VER;
                    break;
                case URL_BUILD_TYPE.URL_BUILD_BB_MGR:
                    url = URL_BB_MGR;
                    break;
            }
            // Only addresses that contain URL_MAIN_PAGE change, so URL_REGISTER and URL_FINDPWD
            // pass through as they are. While WebUrl keeps its fallback value, the call changes
            // nothing.
            return url.Replace(URL_MAIN_PAGE, WebUrl);
        }
    }
}
