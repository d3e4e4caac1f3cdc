/*
 * Makes sure the device has a certificate and sets up request signing with it. When the database
 * holds no certificate, Execute generates a key pair, registers a new random device ID with the
 * public key and channel, stores the returned token and writes the reply to the Device table. It
 * then decodes the Base64 PFX certificate, keeps it in ApiPoolData and gives the shared
 * BaseRequest.Context the SN, device type, app ID and a signing delegate. Any exception sets
 * FAILURE and returns false.
 */
using System;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.Native;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using Qualarel.Api.Request;
using Qualarel.Api;
using Qualarel.Api.Entity;
using System.Security.Cryptography.X509Certificates;

namespace ZalnoVel.BizService.APIWorks
{
    public class DeviceRegist : Work
    {
        /// <summary>
        /// Building Args here lets callers such as AutoLogin run Execute right after construction.
        /// </summary>
        public DeviceRegist()
        {
            ConstructArgs();
        }

        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
            Args.Result = null;
        }

        public override bool Execute()
        {
            if (Args == null)
            {
                ConstructArgs();
            }

            try
            {
                string cert = DBService.GetDeviceCert();
                if (string.IsNullOrEmpty(cert))
                {
                    QualarelContext context = new QualarelContext();

                    string publicKey = SnbEngine.Instance.GenerateKeyPair();
                    if (string.IsNullOrEmpty(publicKey))
                    {
                        GlobalTrace.CommonLog.Error("DeviceRegist.cs:GenerateKeyPair()失败，生成公钥为空");
                        Args.Status = WorkStatus.FAILURE;
                        return false;
                    }

                    // A new GUID is made for each registration, so every successful run registers
                    // a different device ID.
                    string deviceId = Guid.NewGuid().ToString();

                    Device_Regist request = new Device_Regist("YOUR_APP_ID", deviceId, @"PCClient", @"QUALAREL");
                    request.setContentKey(publicKey);
                    request.setDeviceInfo("info");
                    request.setChannelid(ApiPoolData.Channel);
                    long returnServerStamp = context.FillResponse(request);

                    Api_RegistResponse response = request.GetResponse();

                    if (response != null)
                    {
                        GlobalTrace.CommonLog.Info("DeviceRegist.cs:Device_Regist成功，DeviceID:" + deviceId + ",ChannelID:" + ApiPoolData.Channel);

                        // The token's lifetime is expire minus the server stamp from FillResponse,
                        // and the certificate in the reply becomes the value decoded below.
                        ApiPoolData.Instance.SetToken(response.token, response.expire - returnServerStamp);

                        cert = response.certificate;

                        DBService.CopyMsgToTable(response, typeof(Device));
                    }
                    else
                    {
                        GlobalTrace.CommonLog.Error("DeviceRegist.cs:Device_Regist失败，原因：" + request.GetReturnCode() + "|" + request.GetReturnMessage());
                        Args.Status = WorkStatus.FAILURE;
                        return false;
                    }
                }
                // This step runs for a stored certificate and a newly issued one alike; a Base64
                // or PFX parse failure throws into the catch below.
                ApiPoolData.Instance.Certificate = X509Cert.ParsePfx(Convert.FromBase64String(cert), "PFX_PASSWORD_PLACEHOLDER");
                // The signing delegate reads ApiPoolData.Instance.Certificate on each call, so
                // replacing that certificate later changes what signs requests without another
                // registration.
                BaseRequest.Context.SetCertificateInfo(ApiPoolData.Instance.SN, ApiPoolData.Instance.DeviceType, ApiPoolData.Instance.AppId, new SignString((data) =>
                {
                    return ApiPoolData.Instance.Certificate.Sign(data);
                }));
                Args.Status = WorkStatus.SUCCESS;
                return true;
            }
            catch (Exception ex)
            {
                Args.Status = WorkStatus.FAILURE;
                return false;
            }
        }
    }
}
