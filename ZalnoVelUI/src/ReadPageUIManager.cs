/*
 * Keeps one shared ReadPageUIManager, created on the first request, which stores a
 * GroupedObservableCollection reference in GOC so that other code can read it back.
 */
using ZalnoVel.BizModel.DataModel;

namespace ZalnoVel.UI
{
    public class ReadPageUIManager
    {
        private static ReadPageUIManager _readPageUIManager = null;

        public GroupedObservableCollection GOC;

        public void SetGroupedObservableCollectionRef(GroupedObservableCollection goc)
        {
            GOC = goc;
        }

        public static ReadPageUIManager GetReadPageUIManagerInstance()
        {
            if (_readPageUIManager == null)
            {
                _readPageUIManager = new ReadPageUIManager();
            }

            return _readPageUIManager;
        }
    }
}
