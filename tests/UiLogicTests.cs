/*
 * Covers helpers behind the shelf and reader pages. The tests check the pinyin-initial keys used
 * by shelf search and INI config reads and writes under GlobalData.ConfigPath. They also check
 * that reader settings start from defaults and keep saved values.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalnoVel.BizModel.DataModel;
using ZalnoVel.Common.Utils;
using ZalnoVel.UI;
using ZalnoVel.UI.Common;

namespace ZalnoVel.Tests
{
    public class UiLogicTests
    {
        [Fact]
        public void ShelfSearchFindsBooksByPinyinInitialsAndByName()
        {
            // The first key of a Chinese title is its pinyin initials in upper case. For Latin
            // text the letters are upper-cased, digits kept and the hyphen dropped.
            Assert.Equal("SGYY", SearchBookHelper.GetFirstNames("三国演义").Dequeue());
            Assert.Equal("HL2", SearchBookHelper.GetFirstNames("Hl-2").Dequeue());

            var books = new List<Book>();
            foreach (var name in new[] { "三国演义", "水浒传", "Harry Potter" })
            {
                // Each book gets the key the search matches against, in the same way the shelf
                // sets it.
                books.Add(new Book { BookName = name, BookNamePinyin = SearchBookHelper.GetFirstNames(name).Dequeue() });
            }
            // The lower-case "sg" still finds the book keyed SGYY.
            Assert.Equal(new[] { "三国演义" }, SearchBookHelper.FindBookInCollection("sg", books).Select(b => b.BookName));
            // An English title is found by a word inside it, in a different case.
            Assert.Equal(new[] { "Harry Potter" }, SearchBookHelper.FindBookInCollection("potter", books).Select(b => b.BookName));
        }

        [Fact]
        public void ConfigFilesAreReadAndWrittenThroughIniConfig()
        {
            TestEnvironment.Init();
            Directory.CreateDirectory(GlobalData.ConfigPath);
            // The file has spaces around "=" and a ";" comment line. The value still reads back as
            // "Text".
            File.WriteAllText(Path.Combine(GlobalData.ConfigPath, "SystemConfig.ini"), "[ReadSection]\nLastReadBookType = Text\n; a comment\n");
            Assert.Equal("Text", SystemConfig.Instance.GetItem("ReadSection", "LastReadBookType"));
            // A missing key yields the supplied default.
            Assert.Equal("none", SystemConfig.Instance.GetItem("ReadSection", "Missing", "none"));

            UserConfig.Instance.SetItem("Userguide", "shelf1.0", "false");
            Assert.Equal("false", UserConfig.Instance.GetItem("Userguide", "shelf1.0", "true"));
            // SetItem writes to UserConfig.ini at once, as key=value with no spaces.
            Assert.Contains("shelf1.0=false", File.ReadAllText(Path.Combine(GlobalData.ConfigPath, "UserConfig.ini")));
        }
    
        [Fact]
        public void ReadingSettingsStartFromDefaultsAndKeepWhatIsSaved()
        {
            TestEnvironment.Init();
            var config = ReadConfig.Instance.GetConfig("reader-settings");
            // An unsaved key starts from the defaults: font size 18 and flip style "NoStyle".
            Assert.Equal(18, config.FontSize);
            Assert.Equal("NoStyle", config.FlipStyle);

            config.FontSize = 24;
            config.PageBackGround = "green";
            Assert.True(ReadConfig.Instance.SaveConfig(config));
            var stored = ReadConfig.Instance.GetConfig("reader-settings");
            Assert.Equal(24, stored.FontSize);
            Assert.Equal("green", stored.PageBackGround);
        }
    }
}
