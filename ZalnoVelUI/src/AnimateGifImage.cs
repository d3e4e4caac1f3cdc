/*
 * Plays GIF animations in a WPF Image by decoding the file with System.Drawing and copying one
 * frame at a time into Source. LoadImage opens the URI as a stream (a local file, an application
 * pack resource, or a site-of-origin path under the app folder), builds a Bitmap, counts its
 * frames and shows the first one through the UI dispatcher. For multi-frame images, BeginAnimation
 * registers OnFrameChanged with ImageAnimator, and each callback hands UpdateSource to the UI
 * thread to show the next frame. StopAnimation unregisters the callback, disposes the bitmap and
 * closes the stream, and LoadImage calls it first. Setting IsPlayAnimation to true reloads
 * ImageUri and starts playback, and setting it to false stops playback.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.UI
{
    /// <summary>
    /// 支持逐帧播放GIF动画的控件
    /// </summary>
    public class AnimateGifImage : System.Windows.Controls.Image
    {
        /// <summary>
        /// Has no change callback, so setting it alone loads nothing; LoadImage writes the URI back
        /// after a successful open, so a later IsPlayAnimation toggle reloads the same image.
        /// </summary>
        public static readonly DependencyProperty ImageUriProperty = DependencyProperty.Register(
           "ImageUri",
           typeof(Uri),
           typeof(AnimateGifImage),
           new PropertyMetadata(null));

        /// <summary>
        /// 图片Uri
        /// </summary>
        public Uri ImageUri
        {
            get { return (Uri)GetValue(ImageUriProperty); }
            set { SetValue(ImageUriProperty, value); }
        }

        /// <summary>
        /// 是否需要调整图片大小，和控件保持一致
        /// </summary>
        public static readonly DependencyProperty ImageAdjustProperty = DependencyProperty.Register(
            "IsImageAdjust",
            typeof(bool),
            typeof(AnimateGifImage),
            new PropertyMetadata(false));

        /// <summary>
        /// 图片调整属性
        /// </summary>
        public bool IsImageAdjust
        {
            get { return (bool)GetValue(ImageAdjustProperty); }
            set { SetValue(ImageAdjustProperty, value); }
        }
        
        public static readonly DependencyProperty IsPlayAnimationProperty = DependencyProperty.Register(
            "IsPlayAnimation",
            typeof(bool),
            typeof(AnimateGifImage),
            new PropertyMetadata(false, IsPlayAnimation_ValueChanged));
       
        /// <summary>
        /// Every switch to true reloads the image, so playback restarts from frame 0. True with a
        /// null ImageUri does nothing, and false always stops.
        /// </summary>
        public static void IsPlayAnimation_ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AnimateGifImage gifImg = sender as AnimateGifImage;
                        
            if ((bool)e.NewValue && gifImg.ImageUri != null)
            {
                // LoadImage's result is ignored here; if loading failed, m_GifImage is null and
                // BeginAnimation returns false without doing anything.
                gifImg.LoadImage(gifImg.ImageUri);
                gifImg.BeginAnimation();
            }
            else if (!(bool)e.NewValue)
            {
                gifImg.StopAnimation();
            }
        }
        /// <summary>
        /// 播放属性
        /// </summary>
        public bool IsPlayAnimation
        {
            get { return (bool)GetValue(IsPlayAnimationProperty); }
            set { SetValue(IsPlayAnimationProperty, value); }
        }
        
        /// <summary>
        /// GIF动画流
        /// </summary>
        private Bitmap m_GifImage = null;
        /// <summary>
        /// Stays open for as long as m_GifImage exists, because a GDI+ Bitmap created with
        /// Image.FromStream needs its source stream open. StopAnimation closes it.
        /// </summary>
        private Stream m_GifStream = null;
        /// <summary>
        /// 当前帧的位置
        /// </summary>
        private int m_CurrentFrame = 0;

        /// <summary>
        /// 总得帧数
        /// </summary>
        private int m_nFrameCount = 0;

        /// <summary>
        /// Taken from the first entry of FrameDimensionsList and used both to count frames and to
        /// select them.
        /// </summary>
        private System.Drawing.Imaging.FrameDimension m_oDimension;

        public bool LoadImage(Uri imageUri)
        {
            // Releases the previous bitmap, stream and animator registration before the fields are
            // overwritten.
            StopAnimation();
            byte[] buf = null;
            Stream gifStream;
            try
            {
                if (imageUri.IsFile)
                {
                    // The whole file is read into memory, so the bitmap's stream does not keep the
                    // file open.
                    buf = File.ReadAllBytes(imageUri.LocalPath);
                    gifStream = new MemoryStream(buf);
                }
                else if (imageUri.Authority == "application:,,,")
                {
                    var resourceStream = System.Windows.Application.GetResourceStream(imageUri);
                    gifStream = resourceStream.Stream;
                }
                else if (imageUri.Authority == "siteoforigin:,,,")
                {
                    buf = File.ReadAllBytes(ZalnoVel.Common.Utils.GlobalUtil.GetAppPath() + imageUri.AbsolutePath);
                    gifStream = new MemoryStream(buf);
                }
                else
                {
                    return false;
                }

                ImageUri = imageUri;
                m_GifStream = gifStream;
                if (m_GifStream != null)
                {
                    // The frame count is read with the same dimension that UpdateSource later uses
                    // to select frames.
                    m_GifImage = (Bitmap)System.Drawing.Image.FromStream(m_GifStream);
                    m_oDimension = new System.Drawing.Imaging.FrameDimension(m_GifImage.FrameDimensionsList[0]);
                    m_nFrameCount = m_GifImage.GetFrameCount(m_oDimension);
                    m_CurrentFrame = 0;
                    // Source is a dependency property, so the first frame is set through the UI
                    // dispatcher. This also advances m_CurrentFrame to 1 (modulo the frame count).
                    UIDispatcher.Invoke_Syn(() =>
                    {
                        UpdateSource();
                    });
                }

            }
            catch (Exception ex)
            {
                // Zeroing the counters makes CanAnimation report false after a failed load.
                StopAnimation();
                m_nFrameCount = 0;
                m_CurrentFrame = 0;

                ZalnoVel.Common.Utils.GlobalTrace.CommonLog.Error("[ERROR][When Begin Gif Animation]: " + ex.Message);
                return false;
            }
            finally
            {
                if (buf != null)
                    buf = null;
            }

            return true;
        }

        /// <summary>
        /// Load followed by start; returns false if either step fails.
        /// </summary>
        public bool BeginAnimation(Uri imageUri)
        {
            if(!LoadImage(imageUri))
            {
                return false;
            }

            return BeginAnimation();
        }

        /// <summary>
        /// 开始播放动画
        /// </summary>
        public bool BeginAnimation()
        {
            // A single-frame image returns true without using ImageAnimator, because LoadImage has
            // already shown its only frame.
            if (null == m_GifImage)
            {
                return false;
            }

            if (1 == m_nFrameCount)
            {
                return true;
            }
            
            bool bRet = true;
            try
            {
                if (1 < m_nFrameCount)
                {
                    // ImageAnimator raises OnFrameChanged from its own timer thread at the GIF's
                    // frame delays, not on the UI thread.
                    System.Drawing.ImageAnimator.Animate(m_GifImage, OnFrameChanged);
                }
                else 
                {
                    UIDispatcher.Invoke_Syn(() =>
                    {
                        bRet = UpdateSource();
                    });
                }
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error("[ERROR][When Begin Gif Animation]: " + e.Message);
                
                return false;
            }

            
            return bRet;
        }

        /// <summary>
        /// 停止动画
        /// </summary>
        public void StopAnimation()
        {
            // Only multi-frame images were registered with ImageAnimator, so only those are
            // unregistered. The frame counters are kept, so CanAnimation still describes the last
            // loaded image. Calling this again is harmless because each field is null-checked.
            try
            {
                if (null != m_GifImage)
                {
                    if (1 < m_nFrameCount)
                    {
                        System.Drawing.ImageAnimator.StopAnimate(m_GifImage, OnFrameChanged);
                    }
                    m_GifImage.Dispose();
                    m_GifImage = null;
                }
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error("[ERROR][When Stop Gif Animation]: " + e.Message);
            }
            finally
            {
                // Runs in finally so the stream is closed even if disposing the bitmap throws.
                if (null != m_GifStream)
                {
                    m_GifStream.Close();
                    m_GifStream = null;
                }

                if (null != m_oDimension)
                {
                    m_oDimension = null;
                }
            }
        }

        /// <summary>
        /// 是否可以动画
        /// </summary>
        /// <returns></returns>
        public bool CanAnimation()
        {
            // True only when the last load found more than one frame.
            if (m_nFrameCount <= 1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 帧数发生变化
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {   
            // Runs on the animator thread and posts the work asynchronously to the UI thread.
            // Exceptions are swallowed, for example when the bitmap was disposed before the posted
            // callback ran.
            UIDispatcher.Invoke_Asyn(() =>
            {
                try
                {
                    UpdateSource();
                    // The displayed frame comes from m_CurrentFrame through SelectActiveFrame in
                    // UpdateSource. UpdateFrames is called only after that frame has been
                    // converted.
                    System.Drawing.ImageAnimator.UpdateFrames(m_GifImage);
                }
                catch 
                { 
                    //ignor
                }
            });
        }

        /// <summary>
        /// 更新图像
        /// </summary>
        private bool UpdateSource()
        {
            // Selects m_CurrentFrame (multi-frame only), converts it to a frozen BitmapSource and
            // assigns it to Source. A failed conversion stops the animation and returns false, and
            // exceptions are logged and return false.
            try
            {
                if (null != m_GifImage)
                {
                    if (1 < m_nFrameCount)
                    {
                        m_GifImage.SelectActiveFrame(m_oDimension, m_CurrentFrame);
                    }
                    BitmapSource bs = GlobalUtil.ConvertBitmapToBitmapSource(m_GifImage);
                    if (null == bs)
                    {
                        StopAnimation();
                        return false;
                    }

                    Source = bs;
                    Source.Freeze();
                    // Example with 3 frames: the counter goes 0→1→2→0, so playback loops forever.
                    m_CurrentFrame = (++m_CurrentFrame) % m_nFrameCount;
                }
            }
            catch (Exception e)
            {
                GlobalTrace.CommonLog.Error("[ERROR][When Update Gif Image]: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取选中图片的大小
        /// </summary>
        public System.Windows.Size GetImageSize()
        {
            // Size of the frame currently shown, in WPF units, or Size.Empty before any frame is
            // set.
            if (null == Source)
            {
                return System.Windows.Size.Empty;
            }

            return new System.Windows.Size(Source.Width, Source.Height);
        }
    }

}
