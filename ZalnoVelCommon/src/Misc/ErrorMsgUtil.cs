/*
 * Declares ErrorMsgUtil, an empty class visible only inside this assembly.
 */
namespace ZalnoVel.Common.Misc
{
    class ErrorMsgUtil
    {
    }
}
