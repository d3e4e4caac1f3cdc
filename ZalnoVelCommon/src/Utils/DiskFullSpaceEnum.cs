using System.Windows;
using System.Windows.Controls;
using ZalnoVel.Common.PhoebeGlobal;

// 磁盘空间检测

namespace ZalnoVel.Common.Utils
{
    /// <summary>
    /// Same members as DiskFullSpaceEnum in ZalnoVel.Common.PhoebeGlobal, so the name must be
    /// qualified where both are imported.
    /// </summary>
    public enum DiskFullSpaceEnum
    {
        OnlyShowSuperficialWindow,  // 磁盘空间不足，可继续使用Superficail功能，停止Source
        EndImport,                  // 磁盘空间不足，停止Source和Superficail
    };
}
