/*
 * Base for bindable objects: subclasses call Notify with a property name to raise PropertyChanged.
 * The call does nothing while no handler is attached, and Notify is virtual so subclasses can
 * override it.
 */
using System.ComponentModel;

namespace ZalnoVel.Common.Misc
{
    public abstract class BindBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Notify(string propName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
