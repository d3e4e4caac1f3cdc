/*
 * Exercises local text books from file to database. A .txt file is split into chapters, and a
 * chapter's lines are read back. Progress and a bookmark are then stored and read back, and shelf
 * entries are added with their cover files and removed. Both tests write into the temporary folder
 * and databases that TestEnvironment sets up.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZalnoVel.BizModel.Entity;
using ZalnoVel.BizService.DataBase;
using ZalnoVel.BizService.TextSplit;
using ZalnoVel.Common.Utils;

namespace ZalnoVel.Tests
{
    public class LocalTextBookTests
    {
        [Fact]
        public void TxtBookIsSplitIntoChaptersAndItsProgressAndBookmarkAreKept()
        {
            // Init is empty; calling it forces TestEnvironment's static constructor, which creates
            // the folders and opens the databases before any DBService call.
            TestEnvironment.Init();
            string file = Path.Combine(TestEnvironment.Folder, "三国.txt");
            // The file is written as UTF-8 without a byte-order mark.
            File.WriteAllText(file, string.Join("\n", new[]
            {
                "前言，一段开头。", "第一章 桃园结义", "刘备、关羽、张飞结为兄弟。", "第二回 三英战吕布",
                "三人大战吕布。", "Chapter IV", "An English chapter.", "It ends here."
            }), new UTF8Encoding(false));

            var chapters = TxtChapterSpliter.Splite(file);
            // The lines before the first heading become a chapter named after the file, "三国".
            // Headings in both 第…章/第…回 form and as "Chapter IV" start chapters.
            Assert.Equal(new[] { "三国", "第一章 桃园结义", "第二回 三英战吕布", "Chapter IV" }, chapters.Select(c => c.ChapterName));
            var last = chapters.Last();
            // Each line of the chapter, the last included, comes back ending in the platform
            // newline.
            Assert.Equal("Chapter IV\r\nAn English chapter.\r\nIt ends here.\r\n".Replace("\r\n", System.Environment.NewLine),
                TxtChapterSpliter.GetContent(file, last.StartLineNumber, last.EndLineNumber));

            DBService.AddLocalBook(new LocalBook { FilePath = file, BookName = "三国", ChapterCount = chapters.Count });
            // Per the asserts below, 50 is stored as the read progress and 2 as the last read
            // chapter id.
            Assert.True(DBService.UpdateLocalBookReadProgress(file, 50, 2, 4, 10));
            // Chapter index 2 is "第二回 三英战吕布", since index 0 holds the preface; 7 comes back as the
            // bookmark's document offset.
            Assert.True(DBService.AddLocalBookmark(file, 2, "三人大战吕布。", chapters[2].ChapterName, 7, "day", 4, 10) > 0);

            LocalBook stored = DBService.GetLocalBook(file);
            Assert.Equal("三国", stored.BookName);
            Assert.Equal(50, stored.ReadProgress);
            Assert.Equal(2, stored.LastReadChapterId);
            // Single also checks that exactly one bookmark is stored for this file.
            var bookmark = DBService.FetchAllBookmarks_LocalText(file).Single();
            Assert.Equal("第二回 三英战吕布", bookmark.ChapterName);
            Assert.Equal(7, bookmark.DocumentOffset);
        }
    
        [Fact]
        public void LocalShelfKeepsABookWithItsCoversUntilItIsRemoved()
        {
            TestEnvironment.Init();
            string file = Path.Combine(TestEnvironment.Folder, "红楼梦.txt");
            File.WriteAllText(file, "第一回 甄士隐梦幻识通灵\n", new UTF8Encoding(false));

            // As the shelf page makes a local book for an added file.
            var book = new LocalBook { FilePath = file, BookName = "红楼梦", AddedTime = System.DateTime.Now };
            // The cover helpers return file names relative to GlobalData.CoverPath, and the two
            // covers must be distinct files.
            book.CoverImageLocalURL = ImageUtil.CreateCover(book.BookName, file, null);
            book.DeleteCoverImageLocalURL = ImageUtil.CreateDeleteCover(book.BookName, file, null);
            DBService.AddLocalBook(book);

            Assert.True(File.Exists(Path.Combine(GlobalData.CoverPath, book.CoverImageLocalURL)));
            Assert.True(File.Exists(Path.Combine(GlobalData.CoverPath, book.DeleteCoverImageLocalURL)));
            Assert.NotEqual(book.CoverImageLocalURL, book.DeleteCoverImageLocalURL);
            Assert.Contains(DBService.FetchAllLocalBook(), b => b.FilePath == file && b.BookName == "红楼梦");

            Assert.True(DBService.RemoveLocalUserBook(file));
            // After removal the book is gone, so GetLocalBook returns null.
            Assert.Null(DBService.GetLocalBook(file));
        }
    }
}
