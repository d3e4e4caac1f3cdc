/*
 * Provides WPF helpers. UIDispatcher runs delegates on the UI thread whose dispatcher it captures
 * at first use, and StringUtils relies on it. UIUtil walks visual and logical trees, reads
 * non-public WPF members by reflection, posts Win32 messages and watches dependency properties.
 * MouseUtilities reads the cursor through Win32 calls, FocusVisualTreeChanger is an inheritable
 * attached flag that removes focus visuals, and X509Cert loads a PKCS#12 certificate with
 * BouncyCastle and signs data with its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Reflection;

namespace ZalnoVel.Common.Utils
{
    public static class UIDispatcher
    {
        /// <summary>
        /// Set once in the static constructor, so every call targets the dispatcher of the
        /// application that existed when this class was first used.
        /// </summary>
        private static Dispatcher _coreDispatcher = null;

        static UIDispatcher()
        {
            // The static constructor runs on first use of UIDispatcher, so Application.Current
            // must already exist then or the type fails to initialize.
            _coreDispatcher = Application.Current.Dispatcher;
        }

        public static void Invoke_Syn(ThreadStart func)
        {
            // Off the UI thread this blocks until the dispatcher has run func. On the UI thread
            // func is simply called directly.
            if (Thread.CurrentThread != _coreDispatcher.Thread)
            {
                _coreDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, func);
            }
            else
            {
                func();
            }
        }

        public static void Invoke_Asyn(ThreadStart func)
        {
            // Only a call from another thread is queued. On the UI thread func runs at once,
            // before the caller continues, so code there cannot rely on deferred execution.
            if (Thread.CurrentThread != _coreDispatcher.Thread)
            {
                _coreDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, func);
            }
            else
            {
                func();
            }
        }
    }



    public class UIUtil
    {
        /// <summary>
        /// Raises an event by calling the type's non-public instance method named "On" plus
        /// eventName; for example, "Click" looks up OnClick. A null instance or a missing method
        /// does nothing.
        /// </summary>
        public static void HackCallEvent(object instance, string eventName, EventArgs args)
        {
            if (instance == null)
                return;

            MethodInfo method = instance.GetType().GetMethod("On" + eventName, BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null)
            {
                // The method is invoked with a null argument list, so only a parameterless On
                // method can be called this way.
                method.Invoke(instance, null);
            }
        }

        public static bool IsModel(Window wnd)
        {
            // Reads the non-public Window field _showingAsDialog by reflection and returns its
            // value as the window's modal state.
            FieldInfo fi = typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)fi.GetValue(wnd);
        }

        /// <summary>
        /// Walks upward, starting from child's parent, and returns the nearest ancestor that is a T
        /// (subclasses included), or null once the top of the tree is reached.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child)
        where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = GetParentObject(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return TryFindParent<T>(parentObject);
        }

        /// <summary>
        /// Finds the parent one step up for both kinds of element. A ContentElement is not a
        /// Visual, so VisualTreeHelper.GetParent cannot be used on it and its content or logical
        /// parent is taken instead.
        /// </summary>
        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
                return null;
            ContentElement contentElement = child as ContentElement;

            if (contentElement != null)
            {
                // ContentOperations.GetParent gives the content parent. When that is null, a
                // FrameworkContentElement falls back to its logical Parent.
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null) return parent;

                FrameworkContentElement fce = contentElement as FrameworkContentElement;
                return fce != null ? fce.Parent : null;
            }

            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Searches the visual tree depth-first, parents before children, for the first
        /// FrameworkElement whose Name equals name; the element itself is tested first.
        /// </summary>
        public static Visual GetDescendantByName(Visual element, string name)
        {
            if (element == null)
                return null;
            else if (element is FrameworkElement && (element as FrameworkElement).Name == name)
                return element;

            Visual childern = null;

            // Applying the template first turns templated parts into real visual children, so
            // controls that have not rendered yet can still be searched.
            if (element is FrameworkElement)
                (element as FrameworkElement).ApplyTemplate();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                // A child that is not a Visual becomes null here, and the recursive call returns
                // null for it.
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                childern = GetDescendantByName(visual, name);
                // The first match ends the loop, so later siblings are not searched.
                if (childern != null)
                    break;
            }

            return childern;
        }

        /// <summary>
        /// Walks the tree the same way as GetDescendantByName but matches the exact runtime type,
        /// so searching for Control does not match a Button.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
                return null;
            else if (element.GetType() == type)
                return element;

            Visual childern = null;

            if (element is FrameworkElement)
                (element as FrameworkElement).ApplyTemplate();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                childern = GetDescendantByType(visual, type);
                if (childern != null)
                    break;
            }

            return childern;
        }

        /// <summary>
        /// Posts a Win32 message without waiting for it to be handled. Nothing is posted when the
        /// window is null, has no handle yet (the handle stays zero until its source exists), or
        /// the handle no longer names a window.
        /// </summary>
        public static void PostMsgToWindow(Window window, int msg, int wParam, int lParam)
        {
            if (window == null)
                return;

            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle == IntPtr.Zero || !NativeMethods.IsWindow(handle))
                return;
            NativeMethods.PostMessage(handle, msg, wParam, lParam);
        }

        public static void PostMsgToMainWindow(int msg, int wParam, int lParam)
        {
            // When the application has no main window, nothing is posted.
            Window window = Application.Current.MainWindow;
            if (window == null)
                return;
            PostMsgToWindow(window, msg, wParam, lParam);
        }

        /// <summary>
        /// Watches a dependency property by binding it to a newly registered attached property
        /// whose metadata holds OnCallBack, so the callback fires whenever the bound value changes.
        /// </summary>
        public static void RegisterForNotification(string property, FrameworkElement frameworkElement, PropertyChangedCallback OnCallBack)
        {
            //Bind to a dependency property

            Binding b = new Binding(property) { Source = frameworkElement };
            // Registration is keyed by name and owner type for the whole process, so calling again
            // with the same property name throws. Each property name can therefore be watched this
            // way only once.
            DependencyProperty prop = DependencyProperty.RegisterAttached("ListenAttached" + property,
                typeof(object), typeof(System.Windows.Controls.UserControl),
                new PropertyMetadata(OnCallBack));

            // The binding is set on the same element it reads from, so frameworkElement is both
            // source and target.
            frameworkElement.SetBinding(prop, b);
        }

        /// <summary>
        /// Returns the first visual descendant of type T, found depth-first with each child checked
        /// before its subtree, or null if there is none; parent must be a DependencyObject.
        /// </summary>
        public static T GetVisualChild<T>(object parent) where T : Visual 
        {
            return InternalGetVisualChild<T>(parent as DependencyObject);
        }

        private static T InternalGetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                // The cast expects every child in the subtree to be a 2D Visual.
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    // The recursion goes back through GetVisualChild, which casts v to
                    // DependencyObject again.
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Searches the logical tree depth-first for a UIElement whose Uid equals uid. rootElement
        /// itself is not tested, and logical children that are not UIElements are neither matched
        /// nor searched below.
        /// </summary>
        public static UIElement GetByUid(DependencyObject rootElement, string uid)
        {
            foreach (UIElement element in LogicalTreeHelper.GetChildren(rootElement).OfType<UIElement>())
            {
                if (element.Uid == uid)
                    return element;
                UIElement child = GetByUid(element, uid);
                if (child != null)
                    return child;
            }
            return null;
        }
    }

    public class MouseUtilities
    {
        /// <summary>
        /// Returns the cursor position relative to the top-left corner of relativeTo. GetCursorPos
        /// gives screen coordinates, ScreenToClient turns them into client coordinates of the
        /// hosting window, and the offset of relativeTo within that window's root visual is
        /// subtracted; for example, a cursor at client (300,200) with relativeTo at (100,50) gives
        /// (200,150).
        /// </summary>
        public static Point GetMousePosition(Visual relativeTo)
        {
            NativeMethods.Win32Point mousePosition = new NativeMethods.Win32Point();
            NativeMethods.GetCursorPos(ref mousePosition);
            // relativeTo must be displayed in a window hosted by an HwndSource for this cast to
            // give a source.
            HwndSource presentationSource = PresentationSource.FromVisual(relativeTo) as HwndSource;
            NativeMethods.ScreenToClient(presentationSource.Handle, ref mousePosition);
            GeneralTransform transform = relativeTo.TransformToAncestor(presentationSource.RootVisual);
            Point offset = transform.Transform(new Point(0, 0));
            return new Point(mousePosition.X - offset.X, mousePosition.Y - offset.Y);
        }

        /// <summary>
        /// Returns the cursor's screen position as Win32 reports it, with no conversion to
        /// coordinates relative to any element.
        /// </summary>
        public static Point GetCurMousePosition()
        {
            NativeMethods.Win32Point mousePosition = new NativeMethods.Win32Point();
            NativeMethods.GetCursorPos(ref mousePosition);
            return new Point(mousePosition.X, mousePosition.Y);
        }
    }

    /// <summary>
    /// An attached flag that, once set true on an element, clears FocusVisualStyle on that element.
    /// Because the property inherits, the same happens on each descendant that receives the
    /// inherited value.
    /// </summary>
    public class FocusVisualTreeChanger
    {
        public static readonly DependencyProperty IsChangedProperty =
             DependencyProperty.RegisterAttached("IsChanged", typeof(bool), typeof(FocusVisualTreeChanger),
                                                 new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, IsChangedCallback));

        public static bool GetIsChanged(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsChangedProperty);
        }

        public static void SetIsChanged(DependencyObject obj, bool value)
        {
            obj.SetValue(IsChangedProperty, value);
        }

        private static void IsChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true does anything; setting false later does not restore a focus
            // visual style.
            if ((bool)e.NewValue)
            {
                // Content elements and framework elements each declare their own FocusVisualStyle,
                // so both types are tried.
                FrameworkContentElement frameworkContentElement = d as FrameworkContentElement;
                if (frameworkContentElement != null)
                {
                    frameworkContentElement.FocusVisualStyle = null;
                }
                else
                {
                    FrameworkElement fe = d as FrameworkElement;
                    if (fe != null)
                        fe.FocusVisualStyle = null;
                }
            }
        }
    }

    /// <summary>
    /// X509证书的集合
    /// </summary>
    public class X509Cert
    {
        /// <summary>
        /// 设备的类型
        /// </summary>
        public string DeviceType { get; set; }
        /// <summary>
        /// 设备的序列号
        /// </summary>
        public string SN { get; set; }
        /// <summary>
        /// 设备的ID
        /// </summary>
        public string SDID { get; set; }
        /// <summary>
        /// 设备所属的厂商ID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// public key and corresponding private key
        /// </summary>
        public Object asyEntry { get; set; }

        /// <summary>
        /// signature algorithm
        /// </summary>
        public string sigAlgName { get; set; }

        /// <summary>
        /// Parse the pfx file,return the device cert.
        /// </summary>
        /// <param name="pfx"></param>
        /// <param name="pfxPasswd"></param>
        /// <returns></returns>
        public static X509Cert ParsePfx(byte[] pfx, string pfxPasswd)
        {
            System.IO.MemoryStream pfxMemory = new System.IO.MemoryStream(pfx, false);
            Org.BouncyCastle.Pkcs.Pkcs12Store pfxKeyStore = (new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder()).Build();
            // Errors from Load, such as a wrong password or malformed data, are not caught here.
            pfxKeyStore.Load(pfxMemory, pfxPasswd.ToCharArray());

            // 将证书添加到返回参数里面
            System.Collections.IEnumerator enumerator = pfxKeyStore.Aliases.GetEnumerator();
            // Only the first alias in the store is used, and both the certificate and the key are
            // read under it.
            enumerator.MoveNext();

            Org.BouncyCastle.Pkcs.X509CertificateEntry certEntry = pfxKeyStore.GetCertificate(enumerator.Current as string);

            string subjectDn = certEntry.Certificate.SubjectDN.ToString();

            X509Cert cert = new X509Cert();
            // The subject DN is split on commas and must have at least four parts; each value is
            // the text after the last '=' in its part. With parts A=w, B=x, C=y and D=z, AppID is
            // w, DeviceType is x and SN is "zy", the fourth value followed by the third.
            string[] itemArray = subjectDn.Split(new char[] { ',' });
            cert.AppID = itemArray[0].Substring(itemArray[0].LastIndexOf("=") + 1);
            cert.DeviceType = itemArray[1].Substring(itemArray[1].LastIndexOf("=") + 1);

            string thirdValue = itemArray[2].Substring(itemArray[2].LastIndexOf("=") + 1);
            string fourthValue = itemArray[3].Substring(itemArray[3].LastIndexOf("=") + 1);
            cert.SN = fourthValue + thirdValue;

            // The key entry is stored as a plain object, and Sign casts it back to
            // AsymmetricKeyEntry.
            cert.asyEntry = pfxKeyStore.GetKey(enumerator.Current as string);
            // The certificate's own signature algorithm name is the algorithm that Sign later
            // uses.
            cert.sigAlgName = certEntry.Certificate.SigAlgName;

            return cert;
        }

        /// <summary>
        /// Signature the data with private key.
        /// </summary>
        /// <param name="byteData"></param>
        public string Sign(byte[] byteData)
        {
            // Signs byteData with the stored private key and returns the signature as Base64 text.
            // Any exception returns an empty string, so callers must treat "" as failure.
            try
            {
                Org.BouncyCastle.Crypto.ISigner signer = Org.BouncyCastle.Security.SignerUtilities.GetSigner(sigAlgName);

                // Passing true puts the signer in signing mode with the private key that ParsePfx
                // stored.
                signer.Init(true, ((Org.BouncyCastle.Pkcs.AsymmetricKeyEntry)asyEntry).Key);
                signer.BlockUpdate(byteData, 0, byteData.Length);

                byte[] sigData = signer.GenerateSignature();

                byte[] base64SigData = Org.BouncyCastle.Utilities.Encoders.Base64.Encode(sigData);

                // Base64 output is plain ASCII, so decoding it as UTF-8 gives the same characters.
                return System.Text.Encoding.UTF8.GetString(base64SigData, 0, base64SigData.Length);
            }
            catch (Exception)
            {
                return "";
            }

        }
    }
}
