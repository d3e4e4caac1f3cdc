/*
 * Signs the device in to the server as a thread-pool work, either by binding with an auth token or
 * by logging in with an SDID. Execute first makes sure a device certificate is stored, registering
 * the device when none is. It then calls BindDevice when the SDID's local user is missing or
 * unbound, and DevLogin otherwise; with no SDID set it calls DevLogin without one. Both paths
 * store the token and its lifetime in ApiPoolData and recount new coupons. After success the push
 * service is started and LoginSucceed merges the shelf on a first login.
 */
using System;
using System.Collections.Generic;
using Qualarel.Api.Request;
using Qualarel.Api.Entity;
using ZalnoVel.Common.Datas;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.Push;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.BizService.APIWorks
{
	/// <summary>
	/// DeviceLogin APIWorks. Trying DevLogin or BindDevice. 
	/// Caller should provide authtoken for BindDevice or sdid for DevLogin. 
	/// </summary>
	public class DeviceLogin : ThreadPool.Work
	{
		/// <summary>
		/// Set by DevLogin when an SDID was sent but the response carried none; Execute then calls
		/// SetUserUnbind for that SDID.
		/// </summary>
		private bool serverUnbind;

		protected override void ConstructArgs()
		{
			Args = new ThreadPool.WorkEventArgs();
			Args.Result = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="authToken">用于绑定设备的authtoken</param>
		/// <param name="sdid">用于设备登录的SDID</param>
		public DeviceLogin(string authToken = "", string sdid = "")
		{
			AuthToken = authToken;
			SDID = sdid;

			// Called here so Args exists once the object is built; ReConnectWebSocket then
			// defaults to true, so a successful Execute starts the push service.
			ConstructArgs();
			//websocket is centered in DeviceLogin.
			ReConnectWebSocket = true;
		}

		/// <summary>
		/// SDID
		/// </summary>
		public string SDID { get; set; }

		/// <summary>
		/// AuthToken
		/// </summary>
		public string AuthToken { get; set; }

		/// <summary>
		/// Whether to reconnect websocket.
		/// </summary>
		public bool ReConnectWebSocket { get; set; }
		
		/// <summary>
		/// Bind device.
		/// </summary>
		/// <returns></returns>
		public bool BindDevice()
		{
			Device_Bind bindRequest = new Device_Bind("WOA");
			bindRequest.setAuthToken(AuthToken);
			bindRequest.setChannelid(ApiPoolData.Channel);
			// The value FillResponse returns is subtracted from the server's expire below: an
			// expire of 7200 and a return of 3 store a lifetime of 7197.
			long transactionTime = Qualarel.Api.BaseRequest.Context.FillResponse(bindRequest);

			Api_LoginResponse bindResp = bindRequest.GetResponse();
			if (bindResp != null)
			{
				GlobalTrace.CommonLog.Info("DeviceLogin.cs:Device_Bind()成功，bindProto.sdid:" + bindResp.sdid + ",bindProto.userid:" + bindResp.oauserid);
				ApiPoolData.Instance.SetToken(bindResp.token, bindResp.expire - transactionTime);
				ApiPoolData.Instance.SDID = bindResp.sdid;
				ApiPoolData.Instance.UserID = bindResp.oauserid;

				//用户信息存入数据库
				Type type = typeof(User);
				// Copies the bind response into the User table, passing the User IsBinded property
				// and true; Execute reads IsBinded later to choose between binding and SDID login.
				DBService.CopyMsgToTable<Api_LoginResponse>(bindResp, type, type.GetProperty("IsBinded"), true);

				CheckCoupon(bindResp.extension);
				return true;
			}
			GlobalTrace.CommonLog.Error("DeviceLogin.cs:Device_Bind()失败");
			return false;
		}

		/// <summary>
		/// Login using sdid.
		/// </summary>
		/// <param name="sdid"></param>
		/// <returns></returns>
		public bool DevLogin(string sdid = "")
		{
			/**
			 * 获取challenge.
			 */
			Device_GetChallenge getChallengeRequest = new Device_GetChallenge();
			// The challenge code is needed to build the login request, so a failed challenge ends
			// the method before any login is sent.
			Qualarel.Api.BaseRequest.Context.FillResponse(getChallengeRequest);
			Api_Challenge getChallengeProto = getChallengeRequest.GetResponse();
			if (getChallengeProto == null)
			{
				GlobalTrace.CommonLog.Error("DeviceLogin.cs:Device_GetChallenge()失败");
				return false;
			}

			Device_LoginWithSdid devloginReq = new Device_LoginWithSdid(getChallengeProto.code);
			devloginReq.setChannelid(ApiPoolData.Channel);

			// With no SDID the request carries none, which is the path Execute takes when its SDID
			// is empty.
			if (!string.IsNullOrEmpty(sdid))
			{
				devloginReq.setSdid(sdid);
			}
			long transactionTime = Qualarel.Api.BaseRequest.Context.FillResponse(devloginReq);

			Api_LoginResponse devloginProto = devloginReq.GetResponse();
			if (devloginProto == null)
			{
				GlobalTrace.CommonLog.Error("DeviceLogin.cs:Device_LoginWithSdid()失败");
				return false;
			}

			GlobalTrace.CommonLog.Info("DeviceLogin.cs:Device_LoginWithSdid()成功，sourcesdid:" + sdid + ",resp.sdid:" + devloginProto.sdid);
			ApiPoolData.Instance.SetToken(devloginProto.token, devloginProto.expire - transactionTime);
			// Token and coupon count are stored before the SDID check below, so they stay set even
			// when the method reports failure.
			CheckCoupon(devloginProto.extension);
			
			// An SDID was sent but none came back: serverUnbind is raised so Execute can clear the
			// local bound state, and the result is false.
			if (!string.IsNullOrEmpty(sdid) && string.IsNullOrEmpty(devloginProto.sdid))
			{
				this.serverUnbind = true;
				return false;
			}
			else
			{
				return true;
			}
		}

		private void CheckCoupon(ICollection<Api_ExtensionItem> couponItems)
		{
			// A null collection leaves NewCouponCount untouched; otherwise it is reset and
			// recounted, so items couponFlag=1, couponFlag=0, couponFlag=1 give 2.
			if (null != couponItems)
			{
				ApiPoolData.Instance.NewCouponCount = 0;
				foreach (Api_ExtensionItem couponItem in couponItems)
				{
					if ("couponFlag" == couponItem.name && "1" == couponItem.value)
					{
						ApiPoolData.Instance.NewCouponCount += 1;
						GlobalTrace.CommonLog.Info("DeviceLogin.cs:有新礼券消息，数目:" + ApiPoolData.Instance.NewCouponCount);
					}
				}
			}
		}

		/// <summary>
		/// Main.
		/// </summary>
		/// <returns></returns>
		public override bool Execute()
		{
			try
			{
				/**
				 * 注册设备获取cert.
				 */
				string strCert = DBService.GetDeviceCert();
				// An empty stored certificate triggers DeviceRegist first; if registration fails,
				// no bind or login is tried.
				if (string.IsNullOrEmpty(strCert))
				{
					DeviceRegist drWork = new DeviceRegist();
					if (!drWork.Execute())
					{
						Args.Status = ThreadPool.WorkStatus.FAILURE;
						return false;
					}
				}

				if (!string.IsNullOrEmpty(SDID))
				{
					User localUser = DBService.FetchUserBySDID(SDID);
					// A missing or unbound local user is bound using AuthToken; a bound one logs
					// in with its SDID.
					if (localUser == null || !localUser.IsBinded)
					{
						if (!BindDevice())
						{
							Args.Status = ThreadPool.WorkStatus.FAILURE;
							return false;
						}
					}
					else
					{
						if (!DevLogin(this.SDID))
						{
							if (this.serverUnbind)
							{
								DBService.SetUserUnbind(this.SDID);
							}

							Args.Status = ThreadPool.WorkStatus.FAILURE;
							return false;
						}
					}
				}
				else
				{
					if (!DevLogin())
					{
						Args.Status = ThreadPool.WorkStatus.FAILURE;
						return false;
					}
				}

				if (ReConnectWebSocket)
				{
					PushService.GetInstance().StartPushService();
				}

				LoginSucceed();

				Args.Status = ThreadPool.WorkStatus.SUCCESS;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void LoginSucceed()
		{
			if (!string.IsNullOrEmpty(SDID))
			{
				// Looks up by ApiPoolData.Instance.SDID, which BindDevice sets from its response,
				// rather than by the SDID property.
				User user = DBService.FetchUserBySDID(ApiPoolData.Instance.SDID);
				// MergeShelf runs synchronously on the calling thread; the first-login flag is
				// cleared and saved only when a user row exists, so with no row the merge runs on
				// every call.
				if (user == null || user.IsFirstLogin)
				{
					MergeShelf mergeWork = new MergeShelf();
					mergeWork.SDID = ApiPoolData.Instance.SDID;
					mergeWork.Execute();

					if (user != null)
					{
						user.IsFirstLogin = false;
						DBUtils.Update(user);
					}
				}
			}
		}
	}
}
