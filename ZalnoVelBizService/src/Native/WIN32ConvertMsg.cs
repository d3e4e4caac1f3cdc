using System.Runtime.InteropServices;

namespace ZalnoVel.BizService.Native
{
    /// <summary>
    /// 转换到PDF消息
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WIN32ConvertMsg
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public int BookIndex;
        /// <summary>
        /// 消息类型
        /// </summary>
        public int Msg;
        /// <summary>
        /// 转换进度
        /// </summary>
        public int Progress;
        /// <summary>
        /// 转换返回状态
        /// </summary>
        public int RetCode;
    }
}
