/*
 * Extends the base login result with a dictionary view of ResultMsg. The view is parsed into
 * key=value pairs, split on ^$^, the first time ResultMsgEx is read, and is cached afterwards.
 */
using System;
using System.Collections.Generic;

namespace ralsavo.woa.winrt.Entity
{
    /// <summary>
    /// 密码登录实体
    /// </summary>
    public class PwdLoginEntity : BaseEntity
    {
        private IDictionary<string, string> _ResultMsgEx;

        /// <summary>
        /// 返回扩展值(当Result == "fail" && ResultCode=="3000"时)
        /// </summary>
        public IDictionary<string, string> ResultMsgEx
        {
            get
            {
                // A null or empty ResultMsg yields null here. Once built, the cache is not rebuilt
                // if ResultMsg changes later.
                if (_ResultMsgEx == null &&
                    (!string.IsNullOrEmpty(this.ResultMsg)))
                {
                    var pairs = this.ResultMsg.Split(new[] {"^$^"}, StringSplitOptions.RemoveEmptyEntries);
                    if (pairs == null || pairs.Length <= 0)
                    {
                        this._ResultMsgEx = new Dictionary<string, string>(0);
                    }
                    else
                    {
                        var msg = new Dictionary<string, string>(pairs.Length);
                        foreach (string v in pairs)
                        {
                            // For example, a=1^$^b=2 gives {a:1, b:2}. A piece with no text on one
                            // side of = is skipped, text after a second = is dropped, and a
                            // repeated key keeps its last value.
                            var keyvalue = v.Split(new[] {"="}, StringSplitOptions.RemoveEmptyEntries);
                            if (keyvalue != null && keyvalue.Length >= 2)
                            {
                                msg[keyvalue[0]] = keyvalue[1];
                            }
                        }
                        this._ResultMsgEx = msg;
                    }
                }

                return this._ResultMsgEx;
            }
        }
    }
}
