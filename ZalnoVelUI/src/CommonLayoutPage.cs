/*
 * Serves as the base for pages that take part in navigation and are managed by the UIMaster
 * singleton. The parameterized constructor records the page identifier and caching flag, then
 * registers the instance with UIMaster; Destroy runs the subclass hook and then unregisters it.
 * OnNavigateTo filters navigation events down to those whose NavigationParams target this page's
 * PageEnum, and hands their deliverParams to OnNavigateToOverride. Leave, Destroy and
 * ReceiveMessage are non-virtual entry points that forward to virtual hooks, which subclasses
 * override.
 */
using System;
using System.Windows.Navigation;
using ZalnoVel.UI.UIManagement;
using ZalnoVel.UI.UIManagement.DataStruct;
using ZalnoVel.Common.Utils;
using System.Windows.Input;

namespace ZalnoVel.UI
{
    public abstract class CommonLayoutPage : PageFunction<Object>
    {
        //页面特征标识符，由Page开发人员定义
        PAGE _pageEnum;
        //页面是否需要被缓存
        private bool _needCached;

        /// <summary>
        /// This constructor leaves PageEnum at its default value and does not call RegisterPage, so
        /// the page is not registered with UIMaster here.
        /// </summary>
        public CommonLayoutPage()
        {

        }

        /// <summary>
        /// 构造器，注册页面
        /// </summary>
        /// <param name="pageEnum"></param>
        /// <param name="needCached"></param>
        public CommonLayoutPage(PAGE pageEnum, bool needCached = false)
        {
            // Both fields are assigned before RegisterPage, so UIMaster already sees the final
            // PageEnum and NeedCached when it receives this instance.
            _needCached = needCached;
            PageEnum = pageEnum;
            UIMaster.GetUIMaster().RegisterPage(this);
        }

        public void OnNavigateTo(object sender, NavigationEventArgs e)
        {
            // ExtraData is the extra object passed along with the navigation; anything that is not
            // a NavigationParams, including null, ends the handler without calling the override.
            NavigationParams data = e.ExtraData as NavigationParams;
            if (data == null)
            {
                return;
            }

            // Navigation events aimed at another page are ignored; only the page whose PageEnum
            // equals targetPageEnum receives deliverParams, which may itself be null.
            if (data.targetPageEnum == this.PageEnum)
            {
                object transfer = null;
                if (data != null)
                {
                    transfer = data.deliverParams;
                }
                OnNavigateToOverride(sender, transfer);
            }
        }

        /// <summary>
        /// 对成NavigatedTo函数，NavigationService.Navigate方法执行后，返回一个新的PageFunction页面，若PageFunction不披缓存，
        /// PageFunction.Navigated会被调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">跳转过程中需要传递的参数</param>
        public virtual void OnNavigateToOverride(object sender, object e)
        {

        }

        /// <summary>
        /// 跳转到页面之后请求数据
        /// </summary>
        protected virtual void RequestPageData()
        {

        }

        /// <summary>
        /// 获得请求的数据
        /// </summary>
        protected virtual void GotPageData()
        {

        }

        /// <summary>
        /// 预览键盘消息
        /// </summary>
        public virtual void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// 定义离开页面后要做的工作，当页面离开时会调用方法此方法
        /// </summary>
        public void Leave()
        {
            // Callers use Leave so the hook always runs through one entry point.
            OnLeave();
        }

        /// <summary>
        /// 定义离开页面后要做的工作，当页面离开时会调用方法此方法
        /// </summary>
        public virtual void OnLeave()
        {

        }

        /// <summary>
        /// 定义页面销毁工作，例如当程序退出时
        /// </summary>
        public void Destroy()
        {
            // OnDestroy runs while the page is still registered; unregistration follows it.
            OnDestroy();
            UIMaster.GetUIMaster().UnRegisterPage(this);
        }

        /// <summary>
        /// 定义页面销毁工作，例如当程序退出时
        /// </summary>
        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// 定义页面处理外界消息的方法，一般情况下，页面管理器会调用次方法向页面投送消息
        /// </summary>
        /// <param name="message"></param>
        public void ReceiveMessage(PageMsg message)
        {
            // Forwards the message unchanged to the overridable handler.
            OnReceiveMessage(message);
        }

        /// <summary>
        /// 响应页面接收到的消息
        /// </summary>
        /// <param name="message"></param>
        public virtual void OnReceiveMessage(PageMsg message)
        {

        }

        /// <summary>
        /// 设置和获得页面特征标识符属性
        /// </summary>
        public PAGE PageEnum
        {
            get { return _pageEnum; }
            set { _pageEnum = value; }
        }

        /// <summary>
        /// 设置和获得任务是否被缓存的属性
        /// </summary>
        public bool NeedCached
        {
            get { return _needCached; }
            set { _needCached = value; }
        }
    }
}
