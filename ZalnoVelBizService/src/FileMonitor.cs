/*
 * Watches shelf directories for created, deleted and renamed entries and keeps the in-memory shelf
 * books and the shelf view model's invalid-book count in step with the disk. RegisterBookData has
 * to run before events arrive, because the handlers read books and ViewModel. AddFileSystemWatcher
 * makes one watcher per directory and stores it twice: in a list for bulk suspend, resume and
 * stop, and in a dictionary for lookup by path. Each event finds its books with GetBook, updates
 * them through UIDispatcher.Invoke_Syn and then recounts invalid books. Renaming a .txt or .pdf
 * file also rebuilds the covers, saves the entity through DBService and passes the change to the
 * registered modify action.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.BizModel.ViewModel;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.Common.PhoebeGlobal;
using ZalnoVel.Common.Utils;
using System.IO;
using System.Threading;



namespace ZalnoVel.BizService
{
    public class FileMonitor
    {
        /// <summary>
        /// Used by StopFileWatcher, SuspendFileWatcher and ResumeFileWatcher to switch every
        /// watcher at once; fileWatchersDic holds the same objects keyed by directory.
        /// </summary>
        private List<FileSystemWatcher> m_arrFileWatchers = new List<FileSystemWatcher>();
        //目录及对应的filewatcher
        private Dictionary<string,FileSystemWatcher> fileWatchersDic=new Dictionary<string,FileSystemWatcher>();

        /// <summary>
        /// Shelf books shared by GetBook and ComputeValidateBooks; it is null until
        /// RegisterBookData runs.
        /// </summary>
        public ICollection<LocalBookEx> books;
        /// <summary>
        /// Invoked from the rename handler with a one-entry dictionary that maps the old file path
        /// to the renamed book.
        /// </summary>
        private Action<Dictionary<string,LocalBookEx>> modifyBookAction;
        private ShelfPageViewModel ViewModel;
        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="viewModel">书架viewmodel</param>
        /// <param name="books">书架的书籍</param>
        public void RegisterBookData(ShelfPageViewModel viewModel, ICollection<LocalBookEx> books)
        {
            this.ViewModel = viewModel;
            this.books = books;
        }

        /// <summary>
        /// 注册修改文件名后需要执行的方法
        /// </summary>
        /// <param name="action"></param>
        public void RegisterModifyAction(Action<Dictionary<string, LocalBookEx>> action)
        {
            this.modifyBookAction = action;
        }

        /// <summary>
        /// 为新增的书架目录添加FileSystemWatcher进行监听
        /// </summary>
        /// <param name="directory"></param>
        public void AddFileSystemWatcher(String directory)
        {
            // A directory that is already watched is ignored, so repeated calls never attach a
            // second watcher or a second set of handlers.
            if (fileWatchersDic.Keys.Contains(directory))
            {
                return;
            }
            //建立文件系统监视:目录缓存发生异步读取，速率更快
            FileSystemWatcher fileSystemWatcher = new FileSystemWatcher();
            // Events stay off while the watcher is configured; turning them on at the end, after
            // Path is set, avoids starting a watcher that has no path.
            fileSystemWatcher.EnableRaisingEvents = false;
            fileSystemWatcher.NotifyFilter = (NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.CreationTime);
            fileSystemWatcher.Created += new FileSystemEventHandler(fileSystemWatcher_Created);
            fileSystemWatcher.Deleted += fileSystemWatcher_Deleted;
            fileSystemWatcher.Renamed += fileSystemWatcher_Renamed;
            // 16 * 1024 = 16384 bytes of buffer for pending notifications.
            fileSystemWatcher.InternalBufferSize = 16 * 1024;//设置通知缓冲区的大小（以字节为单位）
            fileSystemWatcher.Path = directory;
            fileSystemWatcher.IncludeSubdirectories = false;//一级目录下的文件组织方式
            fileSystemWatcher.EnableRaisingEvents = true;

            //记录目录-FileSystemWatcher
            fileWatchersDic[directory]=fileSystemWatcher;
            m_arrFileWatchers.Add(fileSystemWatcher);
        }

        /// <summary>
        /// 退出时停止对文件变化的监听
        /// </summary>
        /// <returns></returns>
        public bool StopFileWatcher()
        {
            // After this the list is null, so the bulk operations that walk it cannot be used
            // again on this instance.
            m_arrFileWatchers.ForEach(f => f.EnableRaisingEvents = false);
            m_arrFileWatchers = null;
            return true;
        }

        /// <summary>
        /// 修改目录或者移动文件位置后，相关文件的watcher也要重新注册
        /// </summary>
        /// <param name="oldPath">原来的目录</param>
        /// <param name="newPath">现在的目录</param>
        public void ModifyFileWatcher(string oldPath,string newPath)
        {
            if (fileWatchersDic.Keys.Contains(oldPath))
            {
                FileSystemWatcher watcher = fileWatchersDic[oldPath];
                // The same watcher object keeps its handlers and stays in m_arrFileWatchers, so
                // suspend and resume still reach it under the new path.
                watcher.Path = newPath;
                fileWatchersDic.Remove(oldPath);
                fileWatchersDic[newPath] = watcher;
            }
        }



        /// <summary>
        /// 临时取消对文件变化的监听
        /// </summary>
        public void SuspendFileWatcher()
        {
            m_arrFileWatchers.ForEach(f => f.EnableRaisingEvents = false);
        }

        /// <summary>
        /// 继续对文件变化的监听
        /// </summary>
        public void ResumeFileWatcher()
        {
            m_arrFileWatchers.ForEach(f => f.EnableRaisingEvents = true);
        }

     

        /// <summary>
        /// FileSystemWatcher raises this on a worker thread, which is why book changes go through
        /// UIDispatcher.
        /// </summary>
        private void fileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            RestoreDeleteBook(e.FullPath);
        }

        /// <summary>
        /// 文件恢复后，书架中的相关书籍也要恢复
        /// </summary>
        /// <param name="path">恢复文件的路径</param>
        private void RestoreDeleteBook(string path)
        {
            List<LocalBookEx> books = new List<LocalBookEx>();
            // GetBook matches by substring, so a created directory restores every book whose URI
            // lies under it.
            books = GetBook(path);
            if (books.Count > 0)
            {
                ThreadStart action = null;

                foreach (var book in books)
                {
                    action = delegate
                    {
                        book.IsBookExist = true;
                        book.UpdateCover(book.CoverImgUrl);
                    };
                    // One delegate per book; each call captures that iteration's book.
                    UIDispatcher.Invoke_Syn(action);
                }
                // The count is rebuilt only when at least one book matched the path.
                ComputeValidateBooks();
            }
        }

        /// <summary>
        /// 文件删除后，相关书籍显示封面和列表字段替换
        /// </summary>
        private void fileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            List<LocalBookEx> books = new List<LocalBookEx>();
            books = GetBook(e.FullPath);
            if (books.Count > 0)
            {
                ThreadStart action = null;

                foreach (var book in books)
                {
                    action = delegate
                    {
                        book.IsBookExist = false;
                        // The book switches to its "deleted" cover and is flagged missing, and
                        // ComputeValidateBooks then counts it as invalid.
                        book.UpdateCover(book.DeleteLocalCoverUrl);
                    };
                    UIDispatcher.Invoke_Syn(action);
                }
                ComputeValidateBooks();
            }


        }

        /// <summary>
        /// 计算有效的书籍，清除书架无效书籍提示
        /// </summary>
        private void ComputeValidateBooks()
        {
            // The count is rebuilt from zero rather than adjusted; with three missing books out of
            // five it ends at 3.
            ViewModel.InvalidateCount = 0;

            // ElementAt walks the collection by index because books is only an ICollection.
            for (int i = 0; i < books.Count; i++)
            {
                LocalBookEx book = books.ElementAt(i);
                if (book != null && book.IsBookExist == false)
                {
                    ThreadStart action = null;
                    if (action == null)
                        action = delegate
                        {
                            this.ViewModel.InvalidateCount = this.ViewModel.InvalidateCount + 1;
                        };

                    UIDispatcher.Invoke_Syn(action);

                }
            }

        }

        /// <summary>
        /// 书架中书籍名称的修改
        /// </summary>
        private void fileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            // The new path is handled first as a creation, so books already pointing at it are
            // marked present again.
            RestoreDeleteBook(e.FullPath);
            // Only acts when the old path was itself a watched directory.
            ModifyFileWatcher(e.OldFullPath, e.FullPath);
            List<LocalBookEx> books = new List<LocalBookEx>();
            // Looks up by the old path, because the books' URIs still hold the name from before
            // the rename.
            books = GetBook(e.OldFullPath);
            if (books.Count <= 0)
                return;
            // The match is case-sensitive, so "a.TXT" takes the else branch and is treated as
            // removed.
            if (e.FullPath.EndsWith(".txt") || e.FullPath.EndsWith(".pdf"))
            {
                try
                {
                    foreach (var book in books)
                    {
                        Dictionary<string, LocalBookEx> dict = new Dictionary<string, LocalBookEx>();

                        //更新文件名
                        string newBookName = Path.GetFileName(e.FullPath).Replace(Path.GetExtension(e.FullPath), string.Empty);
                        // For "D:\Books\notes.txt", newBookName is "notes"; both cover images are
                        // built from it, passing 120 and 150.
                        string cover = ImageUtil.CreateCover(newBookName, e.FullPath, null, 120, 150);
                        string deletecover = ImageUtil.CreateDeleteCover(newBookName, e.FullPath, null, 120, 150);

                        // Cover images are created off the UI thread; only the assignments, the
                        // database update and the callback run inside the dispatcher delegate.
                        UIDispatcher.Invoke_Syn(delegate
                        {
                            if (book != null)
                            {
                                book.BookName = newBookName;
                                book.CoverImgUrl = cover;
                                book.DeleteLocalCoverUrl = deletecover;
                                book.LocalBookEntity.BookName = newBookName;
                                book.LocalBookEntity.CoverImageLocalURL = cover;
                                book.LocalBookEntity.DeleteCoverImageLocalURL = deletecover;
                                book.LocalBookEntity.FilePath = e.FullPath;
                                // The dictionary is created anew for each book, so the callback
                                // sees one entry at a time, and an empty one if book is null.
                                dict[e.OldFullPath] = book;

                                //有可能删过书还会再次新增，重新赋值图片地址以防为空
                                book.UpdateCover(book.CoverImgUrl);

                                // An Id of 0 means the entity was never linked to its stored row,
                                // so the row is found by the old path, which is still the one
                                // stored in the database.
                                if (book.LocalBookEntity.Id == 0)
                                {
                                    book.LocalBookEntity.Id = DBService.GetLocalBook(e.OldFullPath).Id;
                                }
                                // Saves the new name, covers and path under the resolved Id.
                                DBService.UpdateLocalTextBook(book.LocalBookEntity);
                            }
                            if (this.modifyBookAction != null)
                            {
                                this.modifyBookAction(dict);
                            }
                        });
                    }

                }
                catch (Exception)
                {

                }


            }
            else
            {
                // Any other extension counts as the book's file having gone away: it is flagged
                // missing and its cover image is reloaded from CoverUrl.
                ThreadStart action = null;


                foreach (var book in books)
                {
                    action = delegate
                    {
                        book.IsBookExist = false;
                        book.CleanUpCover();
                        book.Cover = new Photo(book.CoverUrl);
                    };
                    UIDispatcher.Invoke_Syn(action);
                }

            }
            // Runs for both branches, after every matched book has been updated.
            ComputeValidateBooks();
        }


        /// <summary>
        /// 根据文件的路径获取相应的书籍
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private List<LocalBookEx> GetBook(string filePath)
        {
            List<LocalBookEx> books = new List<LocalBookEx>();
            if (this.books != null)
            {
                foreach (var bk in this.books)
                {
                    // Substring match: a directory path matches every book stored under it, and a
                    // file path matches any URI that contains it.
                    if (bk.URI.IndexOf(filePath) > -1)
                        books.Add(bk);

                }
                return books;
            }
            // Null, not an empty list, when no shelf data has been registered.
            return null;
        }
    }
}
