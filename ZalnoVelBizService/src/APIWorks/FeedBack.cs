/*
 * Two Work items send user text to the server through the shared BaseRequest.Context: AddFeedback
 * sends content with channel, version and extra data, and AddSuggest sends content only. Each maps
 * a reply state of 0 to SUCCESS and a nonzero state or a missing reply to FAILURE. Both always
 * return true, so callers read the outcome from Args.Status.
 */
using System;
using Qualarel.Api;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Datas;

namespace ZalnoVel.BizService.APIWorks
{
    /// <summary>
    /// 意见反馈
    /// </summary>
    public class AddFeedback : Work
    {
        public string SuggestContent
        {
            get;
            set;
        }
        public string Channel
        {
            get;
            set;
        }
        public string Version
        {
            get;
            set;
        }
        public string SN
        {
            get;
            set;
        }
        public string ExtraData
        {
            get;
            set;
        }

        /// <summary>
        /// With isPcFeedback true, which is the default, the channel, version and sn arguments are
        /// ignored and the values come from ApiPoolData; only false uses the caller's values.
        /// </summary>
        public AddFeedback(string suggestContent, string channel, string version, string sn, string extraData, bool isPcFeedback = true)
        {
            this.SuggestContent = suggestContent;
            this.ExtraData = extraData;
            if (isPcFeedback)
            {
                this.Channel = ApiPoolData.Channel;
                this.Version = ApiPoolData.Version;
                this.SN = ApiPoolData.Instance.SN;
            }
            else
            {
                this.Channel = channel;
                this.Version = version;
                this.SN = sn;
            }
            
        }

        protected override void ConstructArgs()
        {
            this.Args = new WorkEventArgs();
        }
        /// <summary>
        /// Args must already exist when this runs, because Execute writes Args.Status without
        /// creating it; for example, state 0 gives SUCCESS and state 3 gives FAILURE.
        /// </summary>
        public override bool Execute()
        {
            Qualarel.Api.Request.User_AddFeedback request = new Qualarel.Api.Request.User_AddFeedback();
            request.setContent(this.SuggestContent, Channel, Version, ExtraData);
            BaseRequest.Context.FillResponse(request);
            Qualarel.Api.Entity.Api_State response = request.GetResponse();
            if (response != null)
            {
                this.Args.Status = response.state == 0 ? WorkStatus.SUCCESS : WorkStatus.FAILURE;
            }
            else
            {
                this.Args.Status = WorkStatus.FAILURE;
            }
            return true;

        }
    }

    /// <summary>
    /// 提交建议
    /// </summary>
    public class AddSuggest : Work
    {
        public string SuggestContent
        {
            get;
            set;
        }

        /// <summary>
        /// The text is sent as given, and nothing else is attached to a suggestion.
        /// </summary>
        public AddSuggest(string suggestContent)
        {
            this.SuggestContent = suggestContent;
        }

        protected override void ConstructArgs()
        {
            this.Args = new WorkEventArgs();
        }
        /// <summary>
        /// Follows the same flow as AddFeedback.Execute: Args must exist beforehand, and the return
        /// value is true whatever the reply.
        /// </summary>
        public override bool Execute()
        {
            Qualarel.Api.Request.User_AddSuggest request = new Qualarel.Api.Request.User_AddSuggest();
            request.setContent(this.SuggestContent);
            BaseRequest.Context.FillResponse(request);
            Qualarel.Api.Entity.Api_State response = request.GetResponse();
            if (response != null)
            {
                this.Args.Status = response.state == 0 ? WorkStatus.SUCCESS : WorkStatus.FAILURE;
            }
            else
            {
                this.Args.Status = WorkStatus.FAILURE;
            }
            return true;
        }
    }
}
