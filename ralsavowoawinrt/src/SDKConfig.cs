/*
 * Holds the SDK's fixed settings and its mutable server selection. SetServer chooses one of the
 * built-in base URIs and a matching prefix by index, and an optional PassportUrl from the
 * application's appSettings replaces the base URI. BaseUri and Prefix are empty strings until
 * SetServer runs. The relative request paths all begin with "/", while the built-in base URIs have
 * no trailing slash.
 */
using System;

namespace ralsavo.woa.winrt
{
    class SDKConfig
    {
        public const string Version = "2.3.0";
        public const string ConfigVersion = "0";
        public const string IMSI = "469999999999999";
        public const string PtKey = "12345678901234567890";
        public static string PtDynamicKey = "ABCDEFGH";
        public const string EndPointOS = "PCClient";
        public const string PubKeyVersion = "1.0.0";
        public const string DESKey = "YOUR_DES_KEY_PLACEHOLDER";
        public const string BaseUri_Prep = "http://prep.auth.example/woa";
        public const string BaseUri_Dev = "http://192.168.90.22:10090/woa";
        public const string BaseUri_Test = "http://test.auth.example/woa";
        public const string BaseUri_Product = "http://auth.example/woa";
        public const string BaseUri_Youni = "http://alt.auth.example/woa";

        public static string BaseUri = string.Empty;
        public static string Prefix = string.Empty;
        /// <summary>
        /// appSettings "PassportUrl"; when set, SetServer uses it as BaseUri for every index.
        /// </summary>
        public static string PassportUrl = System.Configuration.ConfigurationManager.AppSettings["PassportUrl"];

        public const string ReadConfigUri = "/config/obtain.shtm";
        public const string VerifySMSUri = "/autologin/receiveVerificationSms.shtm";
        public const string VerifyClientUri = "/autologin/verifyClientEx.shtm";
        public const string DataCollectUri = "/datacollect/sendBase64.shtm";
        public const string GetGuidUri = "/accquirguid/guid.shtm";
        public const string PwdRedirUri = "/passport/login.shtm";

        internal static void SetServer(int ServerIndex){

            // Example: index 3 selects the test URI with prefix "TESTWOSL". Zero, negative numbers
            // and anything above 4 fall to the product URI. Index 2 and the default both use
            // prefix "WOSL".
            switch(ServerIndex){
                case 1:
                    BaseUri = BaseUri_Prep;
                    Prefix = "PREPWOSL";
                    break;
                case 2:
                    BaseUri = BaseUri_Dev;
                    Prefix = "WOSL";
                    break;
                case 3:
                    BaseUri = BaseUri_Test;
                    Prefix = "TESTWOSL";
                    break;
                case 4:
                    BaseUri = BaseUri_Youni;
                    Prefix = "YOSL";
                    break;
                default:
                    BaseUri = BaseUri_Product;
                    Prefix = "WOSL";
                    break;
            }
            // The override replaces BaseUri only; Prefix keeps the value the index chose, whatever
            // URL PassportUrl holds.
            if (!string.IsNullOrEmpty(PassportUrl))
            {
                BaseUri = PassportUrl;
            }
            
        }

    }

}
