using Newtonsoft.Json;
using System;

namespace ZalnoVel.BizModel.Entity
{
    /// <summary>
    /// 签到提示信息实体类
    /// </summary>
    public class SignInTip : EntityBase
    {
        /// <summary>
        /// 是否开启开关
        /// </summary>
        [JsonProperty(PropertyName = "on")]
        public bool On { set; get; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [JsonProperty(PropertyName = "start_time")]
        public DateTime StartTime { set; get; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [JsonProperty(PropertyName = "end_time")]
        public DateTime EndTime { set; get; }

        /// <summary>
        /// 提示信息
        /// </summary>
        [JsonProperty(PropertyName = "desc")]
        public string Desc { set; get; }
    }
}
