/*
 * Drives BrowserForm's tray mode from the outside. Each test starts the form through Tray.Start,
 * which first clears the settings file, the error log and the record of opened URLs. It then
 * clicks menu items or calls handlers by reflection. Finally it checks the form's visibility, the
 * saved settings XML, the registry Run value, or the URLs that the xdg-open stub wrote down. Tests
 * that read opened URLs are skipped where Process.Start(url) can't reach the stub.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace PriraRo.Tests
{
    public class TrayTests
    {
        [Fact]
        public void TrayArgumentKeepsTheWindowHiddenWithTheTrayMenu()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                // A condition that is never true just runs the message loop for one second, so
                // queued startup work finishes before the asserts.
                Tray.Pump(() => false, 1);

                Assert.False(form.Visible);
                Assert.True(Tray.Get<NotifyIcon>(form, "notifyIconTray").Visible);
                Assert.Equal("Start Administrator", Tray.Get<ToolStripMenuItem>(form, "startAdministratorToolStripMenuItem").Text);
                Assert.Equal(8, Tray.Get<ContextMenuStrip>(form, "contextMenuTray").Items.Count);
            }
        }

        [Fact]
        public void SystemBrowserChoiceIsSavedAndKeepsTheNextStartHidden()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                Tray.Click(form, "useDefaultBrowserToolStripMenuItem");

                Assert.True(Tray.Get<ToolStripMenuItem>(form, "useDefaultBrowserToolStripMenuItem").Checked);
                Assert.Contains("<UseSystemBrowser>1</UseSystemBrowser>", File.ReadAllText(Tray.Settings));
            }

            // Built directly rather than through Tray.Start, so the settings saved above survive.
            // With no tray argument, the saved system-browser choice is expected to keep it hidden
            // and open nothing.
            using (BrowserForm form = new BrowserForm(""))
            {
                Tray.Pump(() => false, 1);

                Assert.False(form.Visible);
                Assert.False(File.Exists(Tray.Opened));
            }
        }

        [Fact]
        public void StartTrayAutomaticallySetsAndRemovesTheRunValue()
        {
            // Ensures the Run key exists before the menu item writes a value under it.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").Dispose();
            using (BrowserForm form = Tray.Start("tray"))
            {
                Tray.Click(form, "startTrayAutomaticToolStripMenuItem");
                string run = (string)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "DalmeTorTray", "");
                Assert.Equal(Assembly.GetEntryAssembly().Location + " tray", run);

                // Calls the Opening handler directly, as opening the menu would, so the check mark
                // is refreshed from the registry.
                Tray.Call(form, "contextMenuTray_Opening", null, new System.ComponentModel.CancelEventArgs());
                Assert.True(Tray.Get<ToolStripMenuItem>(form, "startTrayAutomaticToolStripMenuItem").Checked);
                Tray.Click(form, "startTrayAutomaticToolStripMenuItem");

                Assert.Null(Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "DalmeTorTray", null));
            }
        }

        [Fact]
        public void KnowledgeBaseAndHelpOpenTheirPages()
        {
            Assert.SkipUnless(Tray.SystemBrowserWorks, Tray.NoSystemBrowser);
            using (BrowserForm form = Tray.Start("tray"))
            {
                Tray.Click(form, "knowlegdeBaseToolStripMenuItem");
                // Waiting for the first URL before the second click keeps the two lines in click
                // order in opened.txt.
                Tray.WaitOpened();
                Tray.Click(form, "helpToolStripMenuItem");

                Assert.Equal("https://bbs.ftpsuite.example/viewforum.php?f=5\nhttps://www.ftpsuite.example/help/ftpserver/", Tray.WaitOpened(2));
            }
        }

        [Fact]
        public void KnowledgeBaseInSimplifiedChineseOpensTheChineseFaq()
        {
            Assert.SkipUnless(Tray.SystemBrowserWorks, Tray.NoSystemBrowser);
            using (BrowserForm form = Tray.Start("tray"))
            {
                // Written after startup, so the language is expected to be read when the item is
                // clicked.
                File.WriteAllText(Tray.Settings, "<GUI_Administrator><Language>schinese</Language></GUI_Administrator>");

                Tray.Click(form, "knowlegdeBaseToolStripMenuItem");

                Assert.Equal("https://www.ftpsuite.example/zh/faq.htm", Tray.WaitOpened());
            }
        }

        [Fact]
        public void WindowLayoutIsRestoredAtLeast800x600OnTheScreenAndSavedOnResize()
        {
            using (BrowserForm form = Tray.Start("tray", "<GUI_Administrator><WindowLocation>5000 , -40</WindowLocation>" +
                "<WindowSize>500,400</WindowSize><WindowMaximized>0</WindowMaximized></GUI_Administrator>"))
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                Assert.Equal(new Size(800, 600), form.Size);
                // The saved 500x400 grows to the 800x600 minimum. X 5000 is pulled back to screen
                // width minus 800 plus 10, for example 1130 on a 1920-wide screen, and y -40
                // becomes 0.
                Assert.Equal(new Point(screen.Width - 800 + 10, 0), form.Location);

                form.Size = new Size(900, 700);

                // Resizing is expected to save the new size at once, before the form closes.
                Assert.Contains("<WindowSize>900,700</WindowSize>", File.ReadAllText(Tray.Settings));
            }
        }
    }
}
