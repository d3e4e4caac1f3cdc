/*
 * Binds the generic registry to CONTROL keys and WPF Control values.
 */
using System.Windows.Controls;

namespace ZalnoVel.UI.UIManagement
{
    class ControlManager : ZalnoVel.UI.UIManagement.BaseClass.UIManager<CONTROL, Control>
    {
    }
}
