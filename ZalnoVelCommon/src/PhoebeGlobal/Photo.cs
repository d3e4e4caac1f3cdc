/*
 * Loads image files lazily on background threads and hands each decoded image to the WPF UI
 * thread. Reading PhotoImage returns the cached image, or queues the photo with the static
 * PhotoLoadThreadManager and returns the shared default image. The manager deals photos
 * round-robin to its worker threads, each with its own queue. A worker reads the file, decodes and
 * freezes a BitmapImage, and posts it to the dispatcher, which stores it and raises
 * PropertyChanged for "PhotoImage" so bindings read the property again.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using log4net;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Media.Animation;

namespace ZalnoVel.Common.PhoebeGlobal
{
    public class Photo : DependencyObject, INotifyPropertyChanged
    {
        //To store the image from path
        public ImageSource m_ImageSource;

        private string m_sPath = "";

        /// <summary>
        /// Set when the photo is queued and not cleared after a load, so a photo is queued at most
        /// once until ResetImage or CleanUp clears it.
        /// </summary>
        private bool m_loading;
        /// <summary>
        /// Workers load the photo only while this is true; CleanUp clears it and reading PhotoImage
        /// sets it again.
        /// </summary>
        public bool m_bImageNeedCreate = true;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Static and shared by every photo; the getter returns it while the real image is pending,
        /// so it may be null if never assigned.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage m_defaultimageSource;

        public static PhotoLoadThreadManager m_loadPhotoThreadManager;

        public static PhotoIdleCallBack m_SilentCallback;
        /// <summary>
        /// Starts the worker threads once, before any Photo can be queued.
        /// </summary>
        static Photo()
        {
            m_loadPhotoThreadManager = new PhotoLoadThreadManager();
            m_loadPhotoThreadManager.StartManager();
        }
        public Photo(string path)
        {
            FilePath = path;
        }
        #region load and unload image

        //load the image from file path, virtual means overridable
        public virtual void DoLoadImage()
        {
            // Returns early when CleanUp or ResetImage cleared the flag after the photo was
            // queued, so a cancelled request is not decoded.
            if (!m_loading)
                return;
            if (System.IO.File.Exists(FilePath))
            {
                try
                {
                    BitmapImage image = new BitmapImage();

                    // The whole file is copied into memory and decoded with OnLoad caching, so all
                    // data is read at EndInit; IgnoreImageCache makes a changed file at the same
                    // path decode again rather than reuse a cached bitmap.
                    MemoryStream stream = new MemoryStream();
                    byte[] myFile = System.IO.File.ReadAllBytes(FilePath);
                    stream.Write(myFile, 0, myFile.Length);
                    stream.Position = 0;

                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.BeginInit();
                    image.StreamSource = stream;
                    image.EndInit();

                    if (image != null)
                    {
                        // Freezing lets the UI thread use a bitmap that was created on this worker
                        // thread; an unfrozen one would throw when accessed there.
                        if (image.CanFreeze)
                            image.Freeze();

                        // With no running Application the decoded image is dropped and
                        // m_ImageSource stays null.
                        if (Application.Current != null)
                        {
                            //use dispather to send the image to UI thread
                            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                                              new ThreadStart(delegate
                                              {
                                                  // Runs on the UI thread, so the field and the change
                                                  // notification are updated there.
                                                  this.m_ImageSource = image;
                                                  image = null;
                                                  this.RaisePropetyChanged("PhotoImage");
                                              }));
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        public bool IsLoading
        {
            get { return m_loading; }
        }
        /// <summary>
        /// The m_loading guard keeps repeated reads of PhotoImage from queuing the same photo many
        /// times before its image arrives.
        /// </summary>
        internal void LoadImage()
        {
            if (m_loading)
                return;

            m_loading = true;

            m_loadPhotoThreadManager.AddPhoto(this);
        }

        /// <summary>
        /// Forces a fresh load: clearing m_loading first lets LoadImage queue the photo again.
        /// </summary>
        public void ResetImage()
        {
            m_loading = false;
            m_ImageSource = null;
            LoadImage();
        }

        /// <summary>
        /// Photos still queued are skipped: the worker checks m_bImageNeedCreate, and DoLoadImage
        /// also returns because m_loading is false.
        /// </summary>
        public void CleanUp()
        {
            m_loading = false;
            m_ImageSource = null;
            m_bImageNeedCreate = false;
        }

        public void SetNeedCreate(bool bNeedCreate)
        {
            m_bImageNeedCreate = bNeedCreate;
        }
        //when new image path is set then send message to notify data change
        private void RaisePropetyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region property

        public override string ToString()
        {
            return m_sPath;
        }
        public string FilePath
        {
            get { return m_sPath; }
            set { m_sPath = value; }
        }
        public ImageSource PhotoImage
        {
            get 
            {
                // A read re-enables loading. Example: after CleanUp the flag is false and the
                // image null; a binding read sets the flag, finds no image, queues the photo and
                // returns the default image.
                m_bImageNeedCreate = true;
                if (m_ImageSource == null)
                {
                    LoadImage();
                    return m_defaultimageSource;
                }
                else
                {
                    return m_ImageSource;
                }
            }
            set
            {
                m_ImageSource = value;
                RaisePropetyChanged("PhotoImage");
            }
        }

        #endregion
    }

    //图片加载线程管理器
    public class PhotoLoadThreadManager : IDisposable
    {
        /// <summary>
        /// Static, so every manager shares one round-robin position. With two threads, the photos
        /// go to threads 0, 1, 0, 1 in turn.
        /// </summary>
        private static int m_nIndex;
        //最大线程数为2个
        private int m_nMaxThreads = 2;
        //线程池
        private System.Collections.ArrayList m_clThreadsArrayList = new System.Collections.ArrayList(1);

        private bool m_bInit = false;



        public void SetMaxThreads(int nNum)
        {
            m_nMaxThreads = nNum;
        }

        public void AddPhoto(Photo thePhoto)
        {
            // StartManager must have run first; with an empty list this index throws.
            LoadPhotoThread loadPhotoThread = (LoadPhotoThread)m_clThreadsArrayList[m_nIndex];
            m_nIndex = (m_nIndex + 1) % m_nMaxThreads;
            loadPhotoThread.AddPhoto(thePhoto);
        }

        public void StartManager()
        {
            //创建2个线程
            LoadPhotoThread loadPhotoThread = null;

            for (int nIndex = 0; nIndex < m_nMaxThreads; ++nIndex)
            {
                loadPhotoThread = new LoadPhotoThread();
                loadPhotoThread.m_pManager = this;
                m_clThreadsArrayList.Add(loadPhotoThread);

                //both threads are running
                loadPhotoThread.StartThread(System.Threading.ThreadPriority.AboveNormal);

            }
            m_bInit = true;
        }

        public void Dispose()
        {
            LoadPhotoThread loadPhotoThread = null;

            for (int nIndex = 0; nIndex < m_nMaxThreads; ++nIndex)
            {
                loadPhotoThread = (LoadPhotoThread)m_clThreadsArrayList[nIndex];
                loadPhotoThread.StopThread();
            }
        }

        /// <summary>
        /// True only after StartManager and while every worker is waiting for work.
        /// </summary>
        public bool IsLoadThreadsFree()
        {
            if (m_bInit == false)
                return false;

            

            LoadPhotoThread loadPhotoThread = null;

            for (int nIndex = 0; nIndex < m_nMaxThreads && nIndex<m_clThreadsArrayList.Count; ++nIndex)
            {
                loadPhotoThread = (LoadPhotoThread)m_clThreadsArrayList[nIndex];
                if (loadPhotoThread.m_bFree == false)
                    return false;
            }

            return true;
        }
        public void InfoFree()
        {
            if (m_bInit)
                IsLoadThreadsFree();
        }

    }
    /// <summary>
    /// One background thread with its own queue, woken through an AutoResetEvent whenever a photo
    /// is added.
    /// </summary>
    public class LoadPhotoThread : System.Windows.Threading.DispatcherObject
    {
        public PhotoLoadThreadManager m_pManager;
        /// <summary>
        /// True while the thread is blocked in suspend waiting for work.
        /// </summary>
        public bool m_bFree;
        public bool m_bStop;


        protected AutoResetEvent m_clResumeResetEvent = new AutoResetEvent(false);
        protected readonly object m_queueLock = new object();
        protected readonly System.Collections.Generic.Queue<Photo> m_loadQueue =
             new System.Collections.Generic.Queue<Photo>();

        public System.Threading.Thread m_thread;

        /// <summary>
        /// Marks the thread free and blocks until resume signals; during shutdown it returns at
        /// once so the loop can exit.
        /// </summary>
        public virtual void suspend()
        {
            if (m_bStop)
                return;

            m_bFree = true;
            m_pManager.InfoFree();
            m_clResumeResetEvent.WaitOne();
            m_clResumeResetEvent.Reset();
        }

        /// <summary>
        /// While stopping it signals only a waiting thread; a busy one sees m_bStop at its next
        /// check.
        /// </summary>
        public void resume()
        {
            if (m_bStop)
            {
                if (m_bFree)
                {
                    m_clResumeResetEvent.Set();
                }
                return;
            }

            m_bFree = false;

            m_clResumeResetEvent.Set();
        }

        /// <summary>
        /// Enqueue happens under the lock before resume; an AutoResetEvent stays signalled when no
        /// thread waits, so a photo added just before the worker waits is not missed.
        /// </summary>
        public void AddPhoto(Photo thePhoto)
        {
            lock (m_queueLock)
            {
                m_loadQueue.Enqueue(thePhoto);
            }

            resume();
        }

        public void StartThread(System.Threading.ThreadPriority p)
        {
            m_thread = new System.Threading.Thread(new System.Threading.ThreadStart(this.aThread));
            m_thread.IsBackground = true;
            m_thread.Priority = p;
            m_thread.Name = Guid.NewGuid().ToString();
            m_thread.Start();
        }

        public void StopThread()
        {
            m_bStop = true;
            resume();
        }

        /// <summary>
        /// The unlocked count check only decides whether to wait; the count is checked again under
        /// the lock, and an empty queue loops back to wait, or exits when stopping.
        /// </summary>
        public virtual void aThread()
        {
            Photo photo=null;
            while (true)
            {
                if (m_loadQueue.Count == 0)
                {
                    suspend();
                }

                lock (m_queueLock)
                {
                    if (m_loadQueue.Count == 0)
                    {
                        if (m_bStop)
                            return;
                        continue;
                    }

                    photo = m_loadQueue.Dequeue();
                }

                // Checked after dequeue, so photos still queued at shutdown are abandoned.
                if (m_bStop)
                    return;

                // Skips photos that were cleaned up or that already hold an image.
                if (photo.m_bImageNeedCreate == true)
                {
                    if (photo.m_ImageSource == null)
                    {
                        photo.DoLoadImage();
                    }
                }
            }
        }
    }
}
