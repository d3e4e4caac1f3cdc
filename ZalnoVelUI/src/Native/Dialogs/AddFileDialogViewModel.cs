/*
 * View model holding an observable list of LocalFile entries; the list starts empty.
 */
using System.Collections.ObjectModel;
using ZalnoVel.BizModel.Entity;

namespace ZalnoVel.UI.Native.Dialogs
{
    public class AddFileDialogViewModel
    {
        public ObservableCollection<LocalFile> LocalFiles { get; set; }

        public AddFileDialogViewModel()
        {
            LocalFiles = new ObservableCollection<LocalFile>();
        }
    }
}
