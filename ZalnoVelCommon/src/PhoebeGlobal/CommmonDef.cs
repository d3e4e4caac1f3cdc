using System.Windows;
using Ionic.Zlib;

namespace ZalnoVel.Common.PhoebeGlobal
{
    /// <summary>
    /// Same members as DiskFullSpaceEnum in ZalnoVel.Common.Utils, so files importing both
    /// namespaces must qualify the name.
    /// </summary>
    public enum DiskFullSpaceEnum
    {
        OnlyShowSuperficialWindow,  // 磁盘空间不足，可继续使用Superficail功能，停止Source
        EndImport,                  // 磁盘空间不足，停止Source和Superficail
    };
    public delegate void PhotoIdleCallBack();
}


// THUMBNAIL related Functions

namespace ZalnoVel.Common.PhoebeGlobal
{
    enum CODE_FORMAT { CODE_FORMAT_ORIGINAL, CODE_FORMAT_PNG, CODE_FORMAT_JPEG };
    enum THUMBNAIL_CFG { THUMBNAIL_CFG_VERSION, THUMBNAIL_CFG_PLATTE, THUMBNAIL_CFG_EXIFANGLE, THUMBNAIL_CFG_CODEFORMAT };
}
