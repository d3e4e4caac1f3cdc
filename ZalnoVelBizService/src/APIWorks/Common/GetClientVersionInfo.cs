/*
 * Asks the update service whether a newer client exists and turns the answer into a
 * GetClientVersionInfoResult in Args.Result. Execute sends the executing assembly's three-part
 * version and reads the reply's download URL and version. It splits the reply's description on '@'
 * into exactly three fields: MD5, force-update flag and update text. CompareFileVersion sets
 * isHasNewVersion by comparing the entry assembly's full version with the reply's version, one
 * number at a time. A null reply gives a null result but still returns true, while a malformed
 * description or a failed comparison gives a null result and false.
 */
using Qualarel.Api.Request;
using Qualarel.Api.Entity;
using ZalnoVel.BizService.ThreadPool;
using System;
using System.Collections.Generic;
using System.Reflection;
using ZalnoVel.Common.Utils;
using ZalnoVel.Common.Datas;

namespace ZalnoVel.BizService.APIWorks.Common
{
    public class GetClientVersionInfo : Work
    {
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        public override bool Execute()
        {
            // Sent to the service when the assembly version cannot be read; ToString(3) keeps
            // major.minor.build, e.g. 2.3.1.
            string fileVersion = "1.0.0";
            try
            {
                fileVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
            }
            catch (Exception) { }

            Util_CheckAppUpdate req = new Util_CheckAppUpdate("YOUR_PRODUCT_CLIENT_ID", fileVersion);
            Context.FillResponse(req);
            Api_VersionInfo ret = req.GetResponse();

            if (ret != null)
            {
                GetClientVersionInfoResult thisRslt = new GetClientVersionInfoResult();

                thisRslt.downloadUrl = ret.downloadUrl;
                thisRslt.newVersion = ret.version;

                // The description holds three fields joined by '@', e.g. "abc123@1@Fixes" gives
                // MD5 "abc123", force flag "1" and text "Fixes"; RemoveEmptyEntries drops empty
                // fields, so an empty MD5 leaves two parts and fails the check below.
                string[] reStrs = ret.desc.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                if (reStrs.Length != 3)
                {
                    // Any other count, such as a description with no '@' at all, ends the work
                    // with no result and false.
                    Args.Result = null;
                    return false; 
                }

                try
                {
                    string curVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                    thisRslt.isHasNewVersion = CompareFileVersion(curVersion, thisRslt.newVersion);
                }
                catch (Exception)
                {
                    // int.Parse throws on a non-numeric part, so a version such as "2.3.beta" ends
                    // here with no result.
                    Args.Result = null;
                    return false;
                }

                thisRslt.MD5 = reStrs[0];
                // Only the exact string "1" marks a forced update; "0", "true" or anything else
                // means optional.
                thisRslt.isForceUpdate = (reStrs[1] == "1" ? true : false);
                thisRslt.updateDescription = reStrs[2];

                Args.Result = thisRslt;

                return true;
            }

            Args.Result = null;
            return true;
        }

        /// <summary>
        /// 比较新旧文件的版本
        /// </summary>
        /// <param name="oldFileVersion">旧文件版本号</param>
        /// <param name="newFileVersion">新文件版本号</param>
        /// <returns>如果存在新文件时则为true,否则为false</returns>
        bool CompareFileVersion(string oldFileVersion, string newFileVersion)
        {
            string[] oldVersion = oldFileVersion.Split('.');
            string[] newVersion = newFileVersion.Split('.');
            // Both part lists are padded with "0" up to the longer length, so "1.2" and "1.2.0"
            // compare as equal and the method returns false.
            int maxLength = (oldVersion.Length < newVersion.Length) ? newVersion.Length : oldVersion.Length;

            var odVerLists = new List<string>();
            var newVerLists = new List<string>();

            int i = 0;
            for (; i < oldVersion.Length; i++)
            {
                odVerLists.Add(oldVersion[i]);
            }

            // i carries on from the old version's length, so only the missing positions receive
            // zeros.
            for (; i < maxLength; i++)
            {
                odVerLists.Add("0");
            }

            i = 0;
            for (; i < newVersion.Length; i++)
            {
                newVerLists.Add(newVersion[i]);
            }

            for (; i < maxLength; i++)
            {
                newVerLists.Add("0");
            }

            // The first differing part decides, e.g. 1.4.0 against 1.3.9 stops at index 1 with 4 >
            // 3 and returns true; if every part matches, there is no new version.
            for (i = 0; i < maxLength; ++i)
            {
                if (int.Parse(newVerLists[i]) != int.Parse(odVerLists[i]))
                {
                    if (int.Parse(newVerLists[i]) > int.Parse(odVerLists[i]))
                    {
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// 获取客户端最新版本结果
    /// </summary>
    public class GetClientVersionInfoResult
    {
        private bool _isHasNewVersion;
        /// <summary>
        /// 是否有新版本
        /// </summary>
        public bool isHasNewVersion
        {
            get { return _isHasNewVersion; }
            set { _isHasNewVersion = value; }
        }

        private string _newVersion;
        /// <summary>
        /// 客户端最新版本号
        /// </summary>
        public string newVersion
        {
            get { return _newVersion; }
            set { _newVersion = value; }
        }

        private string _downloadUrl;
        /// <summary>
        /// 最新版本下载地址
        /// </summary>
        public string downloadUrl
        {
            get { return _downloadUrl; }
            set { _downloadUrl = value; }
        }

        private string _MD5;
        /// <summary>
        /// 客户端文件MD5值
        /// </summary>
        public string MD5
        {
            get { return _MD5; }
            set { _MD5 = value; }
        }

        private bool _isForceUpdate;
        /// <summary>
        /// 客户端是否强制更新
        /// </summary>
        public bool isForceUpdate
        {
            get { return _isForceUpdate; }
            set { _isForceUpdate = value; }
        }

        private string _updateDescription;
        /// <summary>
        /// 客户端更新说明内容
        /// </summary>
        public string updateDescription
        {
            get { return _updateDescription; }
            set { _updateDescription = value; }
        }
    }
}
