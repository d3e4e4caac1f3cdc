/*
 * A bindable view model for the caption bar; LocalMode raises change notification through
 * SetProperty.
 */
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.UI
{
    public class CaptionBarViewModel : BindableBase
    {
        private bool localMode;
        public bool LocalMode
        {
            get { return localMode; }
            set
            {
                SetProperty(ref localMode, value, "LocalMode");
            }
        }
    }
}
