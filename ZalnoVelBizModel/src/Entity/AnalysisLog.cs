/*
 * Table row for one analysis log entry in the log database, tied to a user SDID, with its payload
 * and package type kept as text.
 */
using System.Linq;
using ZalnoVel.Common.Attributes;

namespace ZalnoVel.BizModel.Entity
{
   [Table("AnalysisLog",Alias="Log")]//from AnalysisLog Log
   [DB("log")]
   public class AnalysisLog:TableBase
    {
       
       public AnalysisLog() { }

       /// <summary>
       /// Fills all three columns and leaves Id at its default.
       /// </summary>
       public AnalysisLog(string sdid, string data, string type)
       {
           this.SDID = sdid;
           this.Data = data;
           this.PackageType = type;
       }
       [Column("i_sdid", false)]
       public string SDID
       {
           get;
           set;
       }

       [Column("s_data", false)]
       public string Data
       {
           get;
           set;
       }

       [Column("s_pac_type", false)]
       public string PackageType
       {
           get;
           set;
       }
    }
}
