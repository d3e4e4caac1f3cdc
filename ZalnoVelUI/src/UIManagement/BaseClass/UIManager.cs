/*
 * Generic registry that maps each key to one control, kept in a dictionary that subclasses can
 * reach directly. Registering an existing key replaces its value, looking up a missing key gives
 * default(C), and unregistering a missing key does nothing.
 */
using System.Collections.Generic;

namespace ZalnoVel.UI.UIManagement.BaseClass
{
    public class UIManager<T, C>
    {
        protected System.Collections.Generic.Dictionary<T, C> _controlDic;

        public UIManager()
        {
            _controlDic = new Dictionary<T, C>();
        }

        //只有控件和页面的键值对应才能正确获取控件
        public C GetControl(T type)
        {
            if (!_controlDic.ContainsKey(type)) return default(C);
                return _controlDic[type];            
        }

        public void RegisterControl(T type, C control)
        {
            // Together with the assignment below, this means the last registration for a key wins
            // and duplicates never throw.
            if (!_controlDic.ContainsKey(type))
                _controlDic.Add(type, default(C));

            _controlDic[type] = control;
        }

        public void UnRegisterControl(T type)
        {
            if (_controlDic.ContainsKey(type))
                _controlDic.Remove(type);
        }


    }
}
