/*
 * Describes one file in an upload list. Its name, extension, size text, UploadStatus and progress
 * are change-notifying, and each setter names its own property explicitly.
 */
using System.IO;
using System.Windows;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.Common.PhoebeGlobal;

namespace ZalnoVel.BizModel.DataModel
{
    public class PrivateBook : BindableBase
    {
        private int id;
        private string bookName;
        private string extName;
        /// <summary>
        /// Size is held as text, so any unit formatting happens before it is assigned.
        /// </summary>
        private string size;
        private UploadStatus status;
        private int uploadProgress;

        public int Id
        {
            get { return id; }
            set { SetProperty<int>(ref id, value, "Id"); }
        }

        public string BookName
        {
            get { return bookName; }
            set { SetProperty<string>(ref bookName, value, "BookName"); }
        }

        public string ExtName
        {
            get { return extName; }
            set { SetProperty<string>(ref extName, value, "ExtName"); }
        }

        public string Size
        {
            get { return size; }
            set { SetProperty<string>(ref size, value, "Size"); }
        }

        public UploadStatus Status
        {
            get { return status; }
            set { SetProperty<UploadStatus>(ref status, value, "Status"); }
        }

        public int UploadProgress
        {
            get { return uploadProgress; }
            set { SetProperty<int>(ref uploadProgress, value, "UploadProgress"); }
        }

        /// <summary>
        /// Path and TargetPath are plain auto-properties that raise no notification, and nothing
        /// here relates the two.
        /// </summary>
        public string Path { get; set; }

        public string TargetPath { get; set; }

    }
}
