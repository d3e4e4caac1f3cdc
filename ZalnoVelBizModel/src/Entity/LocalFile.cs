/*
 * Describes a file found on the device, with a readable size string that SetFileSize builds from a
 * byte count.
 */
namespace ZalnoVel.BizModel.Entity
{
    public class LocalFile
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary> 
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 文件形式
        /// </summary>
        public string FileForm { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 是否为口令本
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 可读字符格式的大小
        /// </summary>
        public string FileSizeCount { get; set; }

        /// <summary>
        /// Sizes under 1024 are raised to 1024, so the text never shows less than 1.00KB. Up to
        /// 1048576 it gives KB with two decimals, and above that MB; e.g. 1536 gives 1.50KB and
        /// 3145728 gives 3.00MB. FileSize is left unchanged.
        /// </summary>
        public void SetFileSize(long size)
        {
            if (size < 1024)
                size = 1024;

            FileSizeCount = string.Format("{0}字节", size);
            FileSizeCount = size <= (1048576) ? string.Format("{0:0.00}KB", size * 1.0 / 1024) : string.Format("{0:0.00}MB", size * 1.0 / (1024 * 1024));
        }
    }
}
