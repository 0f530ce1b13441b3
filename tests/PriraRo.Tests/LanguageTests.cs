/*
 * Checks the language files and the tray's language switching. Every shipped .lng file must supply
 * every LangItem, and a menu pick relabels the tray and is kept for a new form. The page can
 * switch the language by a translated menu label. A missing file leaves the texts as they were
 * while the choice is still saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using Xunit;

namespace PriraRo.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void EveryLanguageFileHasEveryItem()
        {
            string[] files = Directory.GetFiles(Path.Combine(Tray.Dir, "Tray", "lang"), "*.lng");
            // Fifteen files are expected, one for each language item in LangItem, so adding or
            // removing a file breaks this count.
            Assert.Equal(15, files.Length);
            foreach (string file in files)
            {
                Lang lang = new Lang();
                lang.LoadLang(Path.GetFileName(file));

                // GetLang gives an empty string for an item the file lacks, so a non-empty result
                // shows the key was present with a text.
                Assert.All(Enum.GetValues(typeof(Lang.LangItem)).Cast<Lang.LangItem>(), item => Assert.NotEqual("", lang.GetLang(item)));
            }
        }

        [Fact]
        public void GermanThenJapaneseFromTheMenuRelabelAndAreBackAtTheNextStart()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                Tray.Click(form, "germanToolStripMenuItem");
                Assert.Equal("Server starten", Tray.Get<ToolStripMenuItem>(form, "startStopServerToolStripMenuItem").Text);

                Tray.Click(form, "japaneseToolStripMenuItem");

                Assert.Equal("終了", Tray.Get<ToolStripMenuItem>(form, "exitToolStripMenuItem").Text);
                Assert.True(Tray.Get<ToolStripMenuItem>(form, "japaneseToolStripMenuItem").Checked);
                Assert.False(Tray.Get<ToolStripMenuItem>(form, "germanToolStripMenuItem").Checked);
                Assert.Contains("<Language>japanese</Language>", File.ReadAllText(Tray.Settings));
            }

            // A second form built on the same settings file must show the Japanese labels saved by
            // the first.
            using (BrowserForm form = new BrowserForm("tray"))
            {
                Assert.Equal("日本語", Tray.Get<ToolStripMenuItem>(form, "japaneseToolStripMenuItem").Text);
            }
        }

        [Fact]
        public void ThePageChangesTheLanguageByTheTranslatedMenuLabel()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                Tray.Click(form, "frenchToolStripMenuItem");

                // With the French texts loaded, "Allemand" matches the German menu item's label,
                // which selects German; the label then reads Deutsch.
                Tray.Call(form, "OnBrowserConsoleMessage", null, new ConsoleMessageEventArgs("Language changed to: Allemand"));
                Assert.Equal("Deutsch", Tray.Get<ToolStripMenuItem>(form, "germanToolStripMenuItem").Text);

                // An unknown label changes nothing, and German stays checked.
                Tray.Call(form, "OnBrowserConsoleMessage", null, new ConsoleMessageEventArgs("Language changed to: Klingon"));
                Assert.True(Tray.Get<ToolStripMenuItem>(form, "germanToolStripMenuItem").Checked);
            }
        }

        [Fact]
        public void AMissingLanguageFileKeepsTheTextsButTheChoiceIsSaved()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                // klingon.lng does not exist, so the English texts and check mark stay as they
                // were, yet the name without .lng is still written to the settings.
                Tray.Call(form, "LoadLanguage", "klingon.lng");

                Assert.Equal("Exit", Tray.Get<ToolStripMenuItem>(form, "exitToolStripMenuItem").Text);
                Assert.True(Tray.Get<ToolStripMenuItem>(form, "englishToolStripMenuItem").Checked);
                Assert.Contains("<Language>klingon</Language>", File.ReadAllText(Tray.Settings));
            }
        }
    }
}
