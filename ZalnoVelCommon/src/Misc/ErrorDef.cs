/*
 * Numbers error codes from zero, with alias names that reuse the general and network error values.
 */
namespace ZalnoVel.Common.Misc
{
    public enum ErrorDef : int
    {
        /*NONE*/
        NONE = 0,

        /*Local Shelf Error*/
        COMMON_ERROR,

        NET_ERROR,

        ANOTHER_SYNCSHELFTASK_ALREADY_STARTED,//同步架子存在多个一起启动的错误

        ServerError = COMMON_ERROR, NetworkError = NET_ERROR, ERROR_CONNECT_FAILED = NET_ERROR,
    }

}
