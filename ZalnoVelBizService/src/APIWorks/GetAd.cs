/*
 * Fetches advertisement resources by tag and stores them in Args.Result, converted by
 * ProtoConverter.AdGroup_To_AdItemExtList. The tag uses the same four-variant pattern as the
 * configuration request with the ADITEM suffix, from the plain default to the version-and-channel
 * one. Status becomes SUCCESS only when items come back, and Execute returns true either way, so
 * callers check Args.Status.
 */
using Qualarel.Api.Request;
using ZalnoVel.Common.Datas;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Utils;
using System.Reflection;

namespace ZalnoVel.BizService.APIWorks
{
    public class GetAd : Work
    {
        protected override void ConstructArgs()
        {
            Args = new WorkEventArgs();
        }

        public override bool Execute()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            AssemblyName assemblyName = assembly.GetName();
            System.Version ver = assemblyName.Version;

            // Channel "0" becomes DEFAULT; any other is trimmed and uppercased, e.g. " abc "
            // becomes "ABC".
            string tChannel = ApiPoolData.Channel.Trim().Equals("0") ? "DEFAULT" : ApiPoolData.Channel.Trim().ToUpper();
            string tVersionName = ver.ToString(3);

            // tag 规则： [产品ID]_[`DEFAULT`/client发布的版本号三位]_[`DEFAULT`/安装包渠道号]_ADITEM
            string tag = string.Format("{0}_DEFAULT_DEFAULT_ADITEM,{0}_{1}_DEFAULT_ADITEM,{0}_DEFAULT_{2}_ADITEM,{0}_{1}_{2}_ADITEM",
                                       "YOUR_PRODUCT_CLIENT_ID",
                                       tVersionName, tChannel);
            // With version 2.3.1 and channel ABC the last of the four tags is the product id
            // followed by _2.3.1_ABC_ADITEM.
            Util_GetResource req = new Util_GetResource(tag);
            Context.FillResponse(req);
            var apiResults = req.GetResponse();
            if (apiResults != null && apiResults.item != null)
            {
                Args.Result = ProtoConverter.AdGroup_To_AdItemExtList(apiResults.item);
                Args.Status = WorkStatus.SUCCESS;
            }

            return true;
        }
    }
}
