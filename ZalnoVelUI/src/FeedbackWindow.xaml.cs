/*
 * Collects user feedback and submits it in the background, reporting progress in an animated tip
 * strip. On submit, empty input is rejected. The app and OS versions are read, and the description
 * string is built inside a queued work item. For device feedback, that work item first asks a
 * local device URL for a serial number. It then queues an AddSuggest job, whose Ended handler
 * reports the result and re-enables the submit button. The text change handler caps the feedback
 * at 300 characters, and tipVisible keeps the tip's show and hide storyboards from being restarted
 * when the tip is already in that state.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Newtonsoft.Json.Linq;

using ZalnoVel.Common.Utils;
using ZalnoVel.BizService.ThreadPool;
using ZalnoVel.BizService.APIWorks;

namespace ZalnoVel.UI
{
    public partial class FeedbackWindow : AnimationWindow
    {
        /// <summary>
        /// Last accepted feedback text of at most 300 characters; the change handler compares
        /// against it to skip events where the text is unchanged.
        /// </summary>
        private string lastSuggest = "";
        /// <summary>
        /// True after the show storyboards have run and until the hide storyboards run.
        /// </summary>
        bool tipVisible = false;

        /// <summary>
        /// The enum name itself, through ToString, becomes the client= value in the submitted
        /// description.
        /// </summary>
        private enum FeecBackType
        {
            PCClient,   // pc 客户端反馈
            Bambook     // 书机反馈
        }

        public FeedbackWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every render pass moves focus back to the feedback box.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            PART_FeedbackContent.Focus();
        }

        /// <summary>
        /// Marshals onto the UI thread synchronously. The storyboards start only when visibility
        /// actually changes, while the message text is set on every call and cleared on hide.
        /// </summary>
        private void ShowTip(bool show, string msg = "")
        {
            UIDispatcher.Invoke_Syn(delegate()
            {
                if (show)
                {
                    if (!tipVisible)
                    {
                        Storyboard showTipStoryboard = Resources["ShowTipStoryboard"] as Storyboard;
                        Storyboard showTipWinStoryboard = Resources["ShowTipWinStoryboard"] as Storyboard;
                        showTipStoryboard.Begin(TipContainer);
                        showTipWinStoryboard.Begin(this);

                        tipVisible = true;
                    }

                    PART_TipInfo.Text = msg;
                }
                else
                {
                    if (tipVisible)
                    {
                        Storyboard hideTipStoryboard = Resources["HideTipStoryboard"] as Storyboard;
                        Storyboard hideTipWinStoryboard = Resources["HideTipWinStoryboard"] as Storyboard;
                        hideTipStoryboard.Begin(TipContainer);
                        hideTipWinStoryboard.Begin(this);

                        tipVisible = false;
                    }

                    PART_TipInfo.Text = "";
                }
            });
        }

        private void BtnCommitClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.PART_FeedbackContent.Text.Trim()))
            {
                ShowTip(true, StringUtils.GetStringByID("SID_Feedback_PlsEnterContent"));
                return;
            }

            ShowTip(true, StringUtils.GetStringByID("SID_Feedback_Submitting"));

            // These placeholders are kept if reading either version throws; the exception is only
            // logged.
            string verStr = "unkown";
            string osver = "unkown";

            try
            {
                Assembly ass = Assembly.GetEntryAssembly();
                verStr = ass.GetName().Version.ToString();

                // The builder's capacity of 255 is the buffer size handed to GetOSVersion.
                StringBuilder sb = new StringBuilder(255);
                GlobalUtil.GetOSVersion(sb);

                osver = sb.ToString();
            }
            catch (Exception ex)
            {
                GlobalTrace.CommonLog.Error(ex);
            }

            // Control values are read here on the UI thread, because the work item below runs on a
            // pool thread and must not touch controls.
            string feedcontent = PART_FeedbackContent.Text;
            string contact = PART_ContactInfo.Text;
            FeecBackType feedbackType;


            // Only the item whose content equals the localized PC text counts as PC feedback;
            // every other selection is treated as device feedback.
            if (!(PART_CBox_FeedbackType.SelectedItem as ComboBoxItem).Content.Equals(StringUtils.GetStringByID("SID_Feedback_PCFAQ")))
            {
                feedbackType = FeecBackType.Bambook;
            }
            else
            {
                feedbackType = FeecBackType.PCClient;
            }

            DelegateWork dw = new DelegateWork(() =>
            {
                string description = string.Empty;
                if (feedbackType == FeecBackType.Bambook)
                {
                    string bbSN = string.Empty;

                    // A null result, from a timeout or any request failure, leaves the serial
                    // number empty.
                    byte[] retData = RequestGet(ZalnoVel.Common.Misc.BambookAdapterUtil.DeviceUrl + "/deviceinfo");

                    if (retData != null)
                    {
                        string strResult = Encoding.UTF8.GetString(retData);
                        try
                        {
                            JObject jsonObj = JObject.Parse(strResult);

                            // The serial is taken only when retcode is 0.
                            if (jsonObj != null && ((int)jsonObj["retcode"]) == 0)
                            {
                                bbSN = (string)jsonObj["data"]["sn"];
                            }
                        }
                        catch (Exception ex)
                        {
                            // A reply that is no JSON or lacks a field leaves bbsn empty, as no
                            // reply does.
                            GlobalTrace.CommonLog.Error(ex);
                        }
                    }
                    description = string.Format("{0}(client={1}||appver={2}||osver={3}||contact={4}||bbsn={5})",
                            feedcontent, feedbackType.ToString(), verStr, osver, contact, bbSN);
                }
                else
                {
                    description = string.Format("{0}(client={1}||appver={2}||osver={3}||contact={4})",
                            feedcontent, feedbackType.ToString(), verStr, osver, contact);
                }

                // Submission is queued as a second job from inside this one, so the device lookup
                // finishes before the suggestion is sent.
                AddSuggest addSuggest = new AddSuggest(description);
                addSuggest.Ended += addSuggest_Ended;
                ThreadPoolUtils.AddToCommon(addSuggest);

            });
            ThreadPoolUtils.AddToCommon(dw);
            // Stays disabled until addSuggest_Ended runs, which blocks a second submit while one
            // is in flight.
            this.BtnSubmit.IsEnabled = false;
        }
        
        /// <summary>
        /// Returns the whole response body, or null if the request or the read throws. The short
        /// timeouts, 1000 ms to get the response and 500 ms per read, keep an absent device from
        /// holding up the work item for long.
        /// </summary>
        static byte[] RequestGet(string url)
        {
            byte[] responseBytes = null;
            HttpWebRequest webAdressRequest = (HttpWebRequest)WebRequest.Create(url);
            webAdressRequest.Method = "GET";


            webAdressRequest.Timeout = 1000;
            webAdressRequest.ReadWriteTimeout = 500;
            //发起请求获得返回值
            try
            {
                HttpWebResponse response = (HttpWebResponse)(webAdressRequest.GetResponse());
                Stream serverReadStream = response.GetResponseStream();

                using (MemoryStream serverMemStrmWriter = new MemoryStream())
                {
                    byte[] buffer = new byte[2048];
                    int byteCount = 0;

                    // Copies the body in 2048-byte chunks until Read returns 0.
                    while ((byteCount = serverReadStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        serverMemStrmWriter.Write(buffer, 0, byteCount);
                    }

                    responseBytes = serverMemStrmWriter.ToArray();
                }
            }
            catch (Exception)
            {
            }
            return responseBytes;
        }

        private void addSuggest_Ended(object sender, WorkEventArgs args)
        {
            UIDispatcher.Invoke_Syn(delegate()
            {
                // Only success clears the feedback text. On failure the text is kept, and the
                // message depends on whether the network is reported as connected.
                if (args.Status == WorkStatus.Suceeded)
                {
                    ShowTip(true, StringUtils.GetStringByID("SID_Feedback_SubmitSuccess"));
                    PART_FeedbackContent.Text = "";
                }
                else
                {
                    if (GlobalData.NetworkConnected)
                    {

                        ShowTip(true, StringUtils.GetStringByID("SID_Feedback_SubmitFail"));
                    }
                    else
                    {
                        ShowTip(true, StringUtils.GetStringByID("SID_Feedback_SubmitFail_LostNet"));
                    }
                }

                this.BtnSubmit.IsEnabled = true;
            });
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            HideWindowAnimation();
        }

        /// <summary>
        /// Assigning the truncated text raises this handler again; in that nested call the
        /// 300-character text takes the else branch and becomes lastSuggest.
        /// </summary>
        private void SuggestTxtChanged(object sender, TextChangedEventArgs e)
        {
            if (lastSuggest == PART_FeedbackContent.Text)
                return;

            if (PART_FeedbackContent.Text.Length > 300)
            {
                PART_FeedbackContent.Text = PART_FeedbackContent.Text.Substring(0, 300);
                PART_FeedbackContent.Select(lastSuggest.Length + 1, 0);

                ShowTip(true, StringUtils.GetStringByID("SID_Feedback_TextLengthLimit"));
            }
            else
            {
                lastSuggest = PART_FeedbackContent.Text;

                // A nonzero ActualHeight means the tip is laid out; editing hides it unless it is
                // showing the success message.
                if (TipContainer.ActualHeight != 0
                    && PART_TipInfo.Text != StringUtils.GetStringByID("SID_Feedback_SubmitSuccess"))
                {
                    ShowTip(false, "");
                }
            }
        }
    }
}
