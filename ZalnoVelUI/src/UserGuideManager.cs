/*
 * Shows first-run guide overlays for the shelf and reader screens until the user dismisses them.
 * The constructor reads a show flag per screen from UserConfig. Only if at least one flag is true
 * does it create guideDict, so overlays are registered only then. ShowLabel adds a registered
 * overlay to its parent Grid on the UI thread and hooks its close button. A click finds the
 * overlay by its Canvas and calls CloseLabel, which removes the overlay and by default stores a
 * false flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ZalnoVel.Common.Datas;
using ZalnoVel.Common.Utils;
using ZalnoVel.UI.Common;

namespace ZalnoVel.UI
{
    /// <summary>
    /// 使用引导，管理使用引导逻辑
    /// </summary>
    public class UserGuideManager
    {
        private Dictionary<string, GuideData> guideDict;
        /// <summary>
        /// Holds flags for "shelf" and "reader"; ShowLabel treats keys missing here as showable.
        /// </summary>
        private Dictionary<string, bool> showDict;
        private static UserGuideManager _instance = null;
        public static UserGuideManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserGuideManager();
                }

                return _instance;
            }
        }

        private bool needLoad = true;

        private UserGuideManager()
        {
            showDict = new Dictionary<string, bool>();
            // The ini key joins the screen name with ApiPoolData.Version, so a different Version
            // reads a different key, which defaults to "true". A stored value other than true or
            // false makes bool.Parse throw.
            showDict.Add("shelf", bool.Parse(UserConfig.Instance.GetItem("Userguide", "shelf" + ApiPoolData.Version, "true")));
            showDict.Add("reader", bool.Parse(UserConfig.Instance.GetItem("Userguide", "reader" + ApiPoolData.Version, "true")));

            // When false, guideDict stays null and RegisterLabel and ShowLabel do nothing.
            needLoad = showDict.Values.Any(s => s == true);
            if (needLoad)
            {
                guideDict = new Dictionary<string, GuideData>();
            }
        }

        public void RegisterLabel(string key, UIElement guide, UIElement parent)
        {
            if (needLoad)
            {
                // Dictionary.Add throws if the key is already registered.
                guideDict.Add(key, new GuideData() { GuideObj = guide, Parent = parent });
            }
        }

        public void UnRegisterLabel(string key)
        {
            if (guideDict != null)
            {
                guideDict.Remove(key);
            }
        }
        /// <summary>
        /// 读取到Label时，使其可见
        /// </summary>
        public void ShowLabel(string key)
        {
            ThreadStart ts = null;
            if (needLoad)
            {
                // Skips keys never registered and keys whose flag is false.
                if (!guideDict.ContainsKey(key) || (showDict.ContainsKey(key) && showDict[key] == false))
                {
                    return;
                }

                ts = new ThreadStart(() =>
                    {
                        // Any exception is swallowed, for example when the parent is not a Grid or
                        // the overlay has no Button descendant; the overlay is then not added.
                        try
                        {
                            var parent = guideDict[key].Parent as Grid;
                            // A z-index of 999 and a span of three rows from its row let the
                            // overlay cover the screen's content.
                            Panel.SetZIndex(guideDict[key].GuideObj, 999);
                            Grid.SetRowSpan(guideDict[key].GuideObj, 3);
                            var closeBtn = UIUtil.GetDescendantByType(guideDict[key].GuideObj, typeof(Button)) as Button;
                            closeBtn.Click += closeBtn_Click;
                            parent.Children.Add(guideDict[key].GuideObj);
                        }
                        catch (Exception)
                        {

                        }
                    });
                UIDispatcher.Invoke_Syn(ts);
            }
        }

        /// <summary>
        /// 关闭按钮的点击事件
        /// </summary>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            var parentCanvas = UIUtil.TryFindParent<Canvas>(sender as DependencyObject);
            foreach (var data in guideDict)
            {
                // The break matters: a persistent CloseLabel removes this entry, and continuing to
                // enumerate guideDict after that change would throw.
                if (data.Value.GuideObj as Canvas == parentCanvas)
                {
                    CloseLabel(data.Key);
                    break;
                }
            }
        }

        /// <summary>
        /// 点击按钮，关闭Guide
        /// </summary>
        /// <param name="key">要关闭的Guide的key</param>
        /// <param name="persistent">是否永久关闭，true = 不再提示</param>
        public void CloseLabel(string key, bool persistent = true)
        {
            if (guideDict == null || !guideDict.ContainsKey(key))
            {
                return;
            }

            UIDispatcher.Invoke_Syn(new ThreadStart(() =>
                {
                    var parent = guideDict[key].Parent as Grid;
                    var closeBtn = UIUtil.GetDescendantByType(guideDict[key].GuideObj, typeof(Button)) as Button;
                    // Unhooking keeps a later ShowLabel of the same key from subscribing the
                    // handler twice.
                    closeBtn.Click -= closeBtn_Click;
                    parent.Children.Remove(guideDict[key].GuideObj);
                }));
            // A persistent close clears the flag in memory and in the ini file and drops the
            // registration. A non-persistent close keeps both, so ShowLabel can show the overlay
            // again.
            if (persistent)
            {
                showDict[key] = false;
                UserConfig.Instance.SetItem("Userguide", key + ApiPoolData.Version, "false");
                guideDict.Remove(key);
            }
        }

        private class GuideData
        {
            public UIElement GuideObj { get; set; }
            public UIElement Parent { get; set; }
        }


       
    }
}
