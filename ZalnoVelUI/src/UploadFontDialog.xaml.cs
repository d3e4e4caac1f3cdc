/*
 * Lets the user pick one installed font and upload its file to a server as a multipart form post.
 * The constructor scans the Windows font folder into FontDict, keyed by a display name, and binds
 * that dictionary to LBoxFontList. Selecting an entry previews it in TxtDemo once the font passes
 * a measuring test. The upload button disables the controls and sends the file on a pool thread
 * through UploadSingleFile. Through UIDispatcher, it then maps the server's JSON retcode to a
 * Status message and re-enables the controls. CanUpload, CanCancel and Status notify bindings
 * through SetProperty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using ZalnoVel.BizService.APIWorks;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.Common;
using ZalnoVel.Common.Utils;
using System.Linq;

namespace ZalnoVel.UI
{
    /// <summary>
    /// Interaction logic for UploadFontDialog.xaml
    /// </summary>
    public partial class UploadFontDialog : AnimationWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// 上传地址
        /// </summary>
        /// <remarks>
        /// 用于上传的地址
        /// </remarks>
        public string UploadUrl { get; set; }

        public UploadFontDialog(string uploadUrl)
        {
            InitializeComponent();
            this.DataContext = this;

            UploadUrl = uploadUrl;

            CanUpload = true;
            CanCancel = true;
            // OnCloseBtnClicked, which always returns true, is assigned to the base window's
            // close-button delegate.
            m_dCloseButtonDelegate = OnCloseBtnClicked;
            LoadSystemFonts();
        }

        /// <summary>
        /// Pairs a font family with the file it came from; Path is what gets uploaded, and
        /// FontFamily is what gets previewed.
        /// </summary>
        private class FontData
        {
            public string Path
            {
                get;
                set;
            }
            public FontFamily FontFamily
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Maps display name to font and is the list box's item source. Names read in zh-cn are
        /// added during the scan, and all other names are added after it.
        /// </summary>
        private Dictionary<string, FontData> FontDict = new Dictionary<string, FontData>();

        bool OnCloseBtnClicked()
        {
            return true;
        }
        /// <summary>
        /// Scans C:\Windows\Fonts directly. Only the first family each file reports is looked at,
        /// because every branch of the inner loop ends in break.
        /// </summary>
        void LoadSystemFonts()
        {
            try
            {
                //载入系统默认字体路径
                string[] fonts = System.IO.Directory.GetFiles(@"C:\Windows\Fonts");
                Dictionary<string, FontData> FontDictTmp = new Dictionary<string, FontData>();
                foreach (string path in fonts)
                {
                    ICollection<FontFamily> fonFamilyColl = Fonts.GetFontFamilies(path);
                    // A family that has a zh-cn name is listed under that name. Any other family
                    // uses its first listed name and waits in FontDictTmp until the scan ends.
                    XmlLanguage culture = XmlLanguage.GetLanguage("zh-cn");
                    foreach (FontFamily fontFamily in fonFamilyColl)
                    {
                        string fontname = "";
                        if (fontFamily.FamilyNames.ContainsKey(culture))
                        {
                            bool bGetVal = fontFamily.FamilyNames.TryGetValue(culture, out fontname);
                            if (!bGetVal)
                            {
                                break;
                            }
                            // The first file to claim a name keeps it; later files with the same
                            // zh-cn name are skipped.
                            if (FontDict.ContainsKey(fontname))
                                break;
                            FontDict.Add(fontname, new FontData { FontFamily = fontFamily, Path = path });
                            break;
                        }
                        fontname = fontFamily.FamilyNames.Count > 0 ? fontFamily.FamilyNames.Values.ElementAt(0) : fontname.Remove(0, fontname.IndexOf('#') + 1);
                        // Duplicates among the non-zh-cn names are skipped the same way, keeping
                        // the first file found.
                        if (FontDictTmp.ContainsKey(fontname))
                            break;
                        FontDictTmp.Add(fontname, new FontData { FontFamily = fontFamily, Path = path });
                        break;
                    }
                }
                // Non-zh-cn entries are added only after the scan, so zh-cn names are entered
                // first. An exception here, or anywhere in the scan, is swallowed below, and the
                // list keeps whatever was added before it.
                foreach (KeyValuePair<string, FontData> pair in FontDictTmp)
                {
                    FontDict.Add(pair.Key, pair.Value);
                }
            }
            catch (Exception)
            {
            }


            // Each pair's Key is displayed and its FontData becomes SelectedValue. Setting index 0
            // after subscribing lets the handler run for the first font.
            LBoxFontList.ItemsSource = FontDict;
            LBoxFontList.SelectedValuePath = "Value";
            LBoxFontList.DisplayMemberPath = "Key";
            LBoxFontList.SelectionChanged += LBoxFontList_SelectionChanged;
            LBoxFontList.SelectedIndex = 0;
        }

        /// <summary>
        /// 弹出提示
        /// </summary>
        /// <param name="msg">弹出内容</param>
        /// <param name="title">弹出框标题</param>
        private void ShowMessage(string msg, string title = "")
        {
            // any UI op must work on the main thread.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var dlg = new CommonMessageDialog
                {
                    Owner = System.Windows.Application.Current.MainWindow
                };
                dlg.SetMessageContent(msg, title);
                dlg.ShowWindowAnimation(true);
            }));
        }

        private void LBoxFontList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LBoxFontList.SelectedItem == null)
                return;
            // SelectedItem is a KeyValuePair from FontDict. A font that fails TestFont falls back
            // to the application's Font_Default resource, and the user gets a notice.
            KeyValuePair<string, FontData> fontData = (KeyValuePair<string, FontData>)LBoxFontList.SelectedItem;

            //检查文字宽度,字体不完整的字体宽度获取报错,系统为了容错一般做此类字体对不需要的字符会使用其他字体代替,往往会导致宽度与实际情况不符.
            if (TestFont(fontData.Value.FontFamily))
            {
                TxtDemo.FontFamily = fontData.Value.FontFamily;
            }
            else
            {
                TxtDemo.FontFamily = Application.Current.Resources["Font_Default"] as FontFamily;
                ShowMessage(StringUtils.GetStringByID("SID_UploadFont_CanNotPreview"), StringUtils.GetStringByID("SID_Public_Tip"));
            }
        }

        /// <summary>
        /// Returns false when laying out and measuring a 32-unit "test" string in the family's
        /// normal face throws, and true otherwise.
        /// </summary>
        private bool TestFont(FontFamily fontFamily)
        {
            try
            {
                Typeface Face = new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
                FormattedText text = new FormattedText("test", CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, Face, 32, Brushes.Black);
                double w = text.Width;
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #region 可上传可取消语言设置变更
        /// <summary>
        /// Equal values return false without raising PropertyChanged.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, string propertyName)
        {
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied before the null check so a subscriber removed meanwhile can't
            // cause a null invocation.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public bool CanUpload
        {
            get
            {
                return canUpload;
            }
            set
            {
                SetProperty(ref canUpload, value, "CanUpload");
            }
        }

        public bool CanCancel
        {
            get
            {
                return canCancel;
            }
            set
            {
                SetProperty(ref canCancel, value, "CanCancel");
            }
        }

        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                SetProperty(ref status, value, "Status");
            }
        }

        bool canUpload;
        bool canCancel;
        string status;
        #endregion
        /// <summary>
        /// 点击上传
        /// </summary>
        /// <remarks>
        /// 禁用"上传"按钮,创建uploadWork工作项加入ThreadPoolUtils队列进行处理.
        /// </remarks>
        private void BtnUploadClicked(object sender, RoutedEventArgs e)
        {
            // The font and its name are read here on the UI thread because the list box can't be
            // read from the pool thread that runs the upload.
            if (LBoxFontList.SelectedItem == null)
                return;
            var font = LBoxFontList.SelectedValue as FontData;
            var fontName = ((KeyValuePair<string, FontData>)LBoxFontList.SelectedItem).Key;

            // Upload, cancel and the close button stay disabled until UploadCompleted restores
            // them, so a second upload can't be started from the button mid-transfer.
            CanUpload = false;
            Status = StringUtils.GetStringByID("SID_UploadFont_Uploading");
            CloseButtonVisibility = Visibility.Hidden;
            CanCancel = false;

            DelegateWork uploadWork = new DelegateWork(() =>
            {
                try
                {
                    // The file is uploaded under the display name plus its own extension; for
                    // example, a font listed as "Name" from "font.ttf" is saved as "Name.ttf". No
                    // progress callback is passed.
                    var ret = UploadSingleFile(UploadUrl, font.Path, fontName + System.IO.Path.GetExtension(font.Path), null);
                    UIDispatcher.Invoke_Syn(() =>
                    {
                        JObject jobj_ret = null;
                        // UploadSingleFile returns null when sending or reading the reply failed,
                        // which falls through to the failed status.
                        if (ret != null)
                        {
                            jobj_ret = JObject.Parse(ret);
                        }
                        // retcode 0 sets the success status and closes the dialog, and -2 reports
                        // low disk space. Any other code, or a null reply, reports failure.
                        // UploadCompleted runs in every case, including after Close.
                        if (jobj_ret != null && (int)jobj_ret["retcode"] == 0)
                        {
                            Status = StringUtils.GetStringByID("SID_UploadFont_UploadSuccess");
                            Close();
                        }
                        else if (jobj_ret != null && (int)jobj_ret["retcode"] == -2)
                        {
                            Status = StringUtils.GetStringByID("SID_UploadFont_DiskSpaceNotEnough");
                        }
                        else
                        {
                            Status = StringUtils.GetStringByID("SID_UploadFont_UploadFailed");
                        }
                        UploadCompleted();
                    });
                }
                catch (Exception ex)
                {
                    // Errors thrown before UploadSingleFile's own try block, such as failing to
                    // open the font file, end up here and report failure.
                    GlobalTrace.CommonLog.Error("error occurred in upload font", ex);
                    UIDispatcher.Invoke_Syn(() =>
                    {
                        Status = StringUtils.GetStringByID("SID_UploadFont_UploadFailed");
                        UploadCompleted();
                    });
                }
            });

            ThreadPoolUtils.AddToCommon(uploadWork);

        }

        /// <summary>
        /// 上传完成(成功/失败取决于服务器响应)
        /// </summary>
        private void UploadCompleted()
        {
            // Restores the controls disabled in BtnUploadClicked; Status keeps the last result
            // message.
            CanUpload = true;
            CloseButtonVisibility = Visibility.Visible;
            CanCancel = true;
        }

        /// <summary>
        /// 点击取消
        /// </summary>
        /// <remarks>
        /// 关闭对话框(视图)
        /// </remarks>
        private void BtnCancelClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Receives upload progress as a whole percentage.
        /// </summary>
        public delegate void UploadCallback(int nValue);
        /// <summary>
        /// 上传单个文件
        /// </summary>
        /// <remarks>
        /// 上传"字体文件"到服务器,并返回服务器响应.
        /// </remarks>
        private string UploadSingleFile(string addr, string filePath, string saveName, UploadCallback callback)
        {

            // Returns the reply body, or null when writing the request or reading the reply fails.
            // Opening the file and creating the request happen before the try block, so errors
            // there reach the caller.
            string ret = null;
            // With Expect: 100-continue off, the body is sent with the headers instead of waiting
            // for the server's go-ahead. It is turned off globally here and again on the request.
            ServicePointManager.Expect100Continue = false;

            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read); //取得文件的大小
            BinaryReader binaryReader = new BinaryReader(fs);
            // The boundary comes from the current tick count in hex, so it changes per call. The
            // body is this part header, then the raw file bytes, then end_boundary.
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            byte[] end_boundary = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            StringBuilder builder = new StringBuilder();
            builder.Append("--");
            builder.Append(boundary);
            builder.Append("\r\n");
            // The file goes in form field upload_book with saveName as its filename; the whole
            // part header is UTF-8 encoded below.
            builder.Append("Content-Disposition: form-data; name=\"upload_book\"; filename=\"");
            builder.Append(saveName);
            builder.Append("\"");

            builder.Append("\r\n");
            builder.Append("Content-Type: ");
            builder.Append("application/octet-stream");
            builder.Append("\r\n");
            builder.Append("\r\n");
            byte[] headerBytes = Encoding.UTF8.GetBytes(builder.ToString());

            //设置上传服务器
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(addr));
            request.Method = "POST";
            request.ServicePoint.Expect100Continue = false;
            // Five minutes, in milliseconds.
            request.Timeout = 300000;
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            // The progress base is the file bytes plus the part header, leaving out end_boundary.
            // For example, an 8192-byte file with a 200-byte header gives 8392. The first
            // 4096-byte chunk then reports 409600/8392 = 48, and the last chunk reports 97, not
            // 100.
            long length = fs.Length + headerBytes.Length;//需要上传的文件大小

            long filesize = fs.Length;
            try
            {
                //一次上传的大小
                int bufferLength = 1024 * 4;
                //实际已上传的文件大小
                byte[] b = new byte[bufferLength];
                long uploadedBytes = 0;
                // Reads in 4 KB chunks; Read returns 0 at end of file, which ends the loop after
                // the last partial chunk.
                int i = binaryReader.Read(b, 0, bufferLength);//一次读的大小
                Stream stream = request.GetRequestStream();
                stream.Write(headerBytes, 0, headerBytes.Length);
                while (i > 0)
                {
                    uploadedBytes += i;
                    stream.Write(b, 0, i);//已上传的大小
                    //自定义一个进度函数。实现在窗口显示值

                    if (callback != null)
                    {
                        try
                        {
                            // A throwing callback is logged and skipped, so it can't stop the
                            // transfer.
                            callback((int)((uploadedBytes * 100) / length));
                        }
                        catch (Exception e)
                        {
                            GlobalTrace.CommonLog.Info("Exception occurred in upload snb callback", e);
                        }
                    }
                    i = binaryReader.Read(b, 0, bufferLength);//剩余的大小
                }
                // The closing boundary must follow the last chunk, and the request stream must be
                // closed before GetResponse sends the request and waits for the reply.
                stream.Write(end_boundary, 0, end_boundary.Length);
                //释放资源
                stream.Close();
                WebResponse webRespone = request.GetResponse();
                Stream s = webRespone.GetResponseStream();
                StreamReader sr = new StreamReader(s);
                ret = sr.ReadToEnd();
                s.Close();
                sr.Close();
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error("error occurred in upload snb", e);
            }
            finally
            {
                // The file and its reader are closed whatever happened; the response stream and
                // its reader are closed only when the reply is read without error.
                fs.Close();
                binaryReader.Close();
            }
            return ret;
        }
    }
}
