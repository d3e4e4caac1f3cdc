/*
 * Fetches the client's configuration resources by tag and stores the merged result in Args.Result.
 * The tag lists four variants built from the product id, the entry assembly's three-part version
 * and the install channel, from the plain default to the version-and-channel one.
 * ProtoConverter.MergeConfigs receives both the returned items and that tag. Status becomes
 * SUCCESS only when items come back, but Execute returns true either way.
 */
using Qualarel.Api.Request;
using ZalnoVel.Common.Datas;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common.Utils;
using System.Reflection;

namespace ZalnoVel.BizService.APIWorks.Common
{
    public class GetConfig : Work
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

            // A channel of "0" maps to DEFAULT; any other is trimmed and uppercased, e.g. " abc "
            // becomes "ABC".
            string tChannel = ApiPoolData.Channel.Trim().Equals("0") ? "DEFAULT" : ApiPoolData.Channel.Trim().ToUpper();
            string tVersionName = ver.ToString(3);

            // tag 规则： [产品ID]_[`DEFAULT`/client发布的版本号三位]_[`DEFAULT`/安装包渠道号]_CONFIG
            string tag = string.Format("{0}_DEFAULT_DEFAULT_CONFIG,{0}_{1}_DEFAULT_CONFIG,{0}_DEFAULT_{2}_CONFIG,{0}_{1}_{2}_CONFIG",
                                       "YOUR_PRODUCT_CLIENT_ID",
                                       tVersionName, tChannel);
            // With version 2.3.1 and channel ABC the last tag is the product id followed by
            // _2.3.1_ABC_CONFIG; all four tags go out comma-joined in one request.
            Util_GetResource req = new Util_GetResource(tag);
            Context.FillResponse(req);
            var apiResults = req.GetResponse();
            if (apiResults != null && apiResults.item != null)
            {
                Args.Result = ProtoConverter.MergeConfigs(apiResults.item, tag);
                Args.Status = WorkStatus.SUCCESS;
            }

            return true;
        }
    }
}
