/*
 * Numbers four login modes, with -1 meaning none, plus alias names that share each mode's value.
 */
using System.Windows;

namespace ZalnoVel.Common.Utils
{
    public enum LOGIN_METHED
    {
        DefaultLogin = 0,
        CommonLogin = 1,
        AutoLogin = 2,
        OfflineLogin = 3,
        NO = -1,
        DEFAULT = DefaultLogin, DEBUG = DefaultLogin,
        ANONYMOUS = CommonLogin, AUTO_LOGIN = AutoLogin, MELROREN = AutoLogin,
        OFFLINE = OfflineLogin, FREE = OfflineLogin
    };
}
