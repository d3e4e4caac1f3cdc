/*
 * Presents a stored local file book as a Book, marking it local and returning the file's path as
 * its URI.
 */
using ZalnoVel.BizModel.Entity;

namespace ZalnoVel.BizModel.DataModel
{
    public class LocalBookEx : Book
    {
        private LocalBook localBookEntity;
        public LocalBook LocalBookEntity
        {
            get { return localBookEntity; }
        }


        /// <summary>
        /// Copies the name and reading position once, so later changes to the LocalBook show only
        /// through URI. A null argument throws.
        /// </summary>
        public LocalBookEx(LocalBook localBookEntity)
        {
            this.IsLocalBook = true;

            this.localBookEntity = localBookEntity;
            this.LastReadChapterId = localBookEntity.LastReadChapterId;
            this.LastReadTime      = localBookEntity.LastReadTime;
            this.BookName          = localBookEntity.BookName;
        }

        public override string URI
        {
            get
            {
                return localBookEntity.FilePath;
            }
        }

    }
}
