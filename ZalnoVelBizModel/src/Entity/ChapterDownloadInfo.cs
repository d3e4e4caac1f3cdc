/*
 * Carries what is needed to fetch one chapter: its id, a key string, a download URL and a hash
 * string.
 */
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.BizModel.Entity
{
    public class ChapterDownloadInfo : EntityBase
    {
        public int ChapterId { get; set; }
        public string DecryptKey { get; set; }
        public string DownURL { get; set; }
        public string SnbHash { get; set; }
    }
}
