/*
 * Drives a tray BrowserForm through the handlers attached to its embedded browser, to check key
 * shortcuts, page console messages, popups and navigation, dialogs, downloads, the context menu
 * and load errors. Each test starts a form with Tray.Start and reaches private controls and
 * methods by name through Tray.Get and Tray.Call. Results that the stub browser posts back to the
 * UI thread are awaited with Tray.Pump. Checks that depend on a URL opening in the system browser
 * are skipped unless Tray.SystemBrowserWorks.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Xunit;

namespace PriraRo.Tests
{
    public class BrowserTests
    {
        /// <summary>
        /// A minimal request lets OnBeforeBrowse be called directly with nothing but a URL.
        /// </summary>
        private class Request : IRequest
        {
            public string Url { get; set; }
        }

        /// <summary>
        /// One fake serves as the dialog callback, the download callback and the menu model. Given
        /// records each call's arguments as text and stays null if nothing calls it, which the
        /// prompt check relies on.
        /// </summary>
        private class Answer : IJsDialogCallback, IBeforeDownloadCallback, IMenuModel
        {
            public string Given;

            public void Continue(bool success, string userInput = null)
            {
                Given = success.ToString();
            }

            public void Continue(string downloadPath, bool showDialog)
            {
                Given = downloadPath + " " + showDialog;
            }

            public bool Clear()
            {
                Given = "cleared";
                return true;
            }
        }

        /// <summary>
        /// Port 1 on loopback is expected to refuse connections. The stub maps that ConnectFailure
        /// to LoadError with ConnectionRefused, code -102.
        /// </summary>
        private const string Closed = "http://127.0.0.1:1/";

        /// <summary>
        /// The form's load-error handling writes this log, so its existence and line count show how
        /// many LoadErrors were handled.
        /// </summary>
        private static string ErrorLog => Path.Combine(Tray.Dir, "Tray", "app_errors.log");

        [Fact]
        public void F1OpensHelpF5ReloadsF11TogglesMaximized()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                ChromiumWebBrowser browser = Tray.Get<ChromiumWebBrowser>(form, "browser");
                browser.Load(Closed);
                // Waiting for the log ensures the first failure is handled, and holds one line,
                // before the keys are sent.
                Tray.Pump(() => File.Exists(ErrorLog));

                // The keys go straight to the form's keyboard handler as the stub would pass them,
                // as RawKeyDown with no modifiers.
                browser.KeyboardHandler.OnKeyEvent(browser, null, KeyType.RawKeyDown, (int)Keys.F11, 0, CefEventFlags.None, false);
                browser.KeyboardHandler.OnKeyEvent(browser, null, KeyType.RawKeyDown, (int)Keys.F5, 0, CefEventFlags.None, false);
                browser.KeyboardHandler.OnKeyEvent(browser, null, KeyType.RawKeyDown, (int)Keys.F1, 0, CefEventFlags.None, false);

                Assert.Equal(FormWindowState.Maximized, form.WindowState);
                // F5 reloads the refused address, which fails again and writes the second line.
                Tray.Pump(() => File.ReadAllLines(ErrorLog).Length == 2);
                Assert.Equal(2, File.ReadAllLines(ErrorLog).Length);
                // What F1 opens can only be observed through the system browser, so the remaining
                // check is skipped where none works.
                Assert.SkipUnless(Tray.SystemBrowserWorks, Tray.NoSystemBrowser);
                Assert.Equal("https://www.ftpsuite.example/help/ftpserver/", Tray.WaitOpened());
            }
        }

        [Fact]
        public void PageMessagesToggleMaximizedAndRememberTheUsername()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                // The console-message handler is called by name because no page in the stub runs
                // JavaScript to raise the event.
                Tray.Call(form, "OnBrowserConsoleMessage", null, new ConsoleMessageEventArgs("requestFullscreen"));
                Assert.Equal(FormWindowState.Maximized, form.WindowState);
                Tray.Call(form, "OnBrowserConsoleMessage", null, new ConsoleMessageEventArgs("exitFullscreen"));
                Assert.Equal(FormWindowState.Normal, form.WindowState);

                // Everything after "Remember username: " is stored as the name, colon included.
                Tray.Call(form, "OnBrowserConsoleMessage", null, new ConsoleMessageEventArgs("Remember username: ann:admin"));

                Assert.Contains("<RememberName>ann:admin</RememberName>", File.ReadAllText(Tray.Settings));
            }
        }

        [Fact]
        public void HelpAndProductPopupsGoToTheSystemBrowserAndLeavingTheConsoleToo()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                ChromiumWebBrowser browser = Tray.Get<ChromiumWebBrowser>(form, "browser");
                bool noJavascriptAccess = false;

                Assert.False(browser.LifeSpanHandler.OnBeforePopup(browser, null, null, "http://127.0.0.1:5466/report.html", "", WindowOpenDisposition.NewPopup, true, null, null, null, ref noJavascriptAccess, out _));
                Assert.False(browser.LifeSpanHandler.OnBeforePopup(browser, null, null, "mailto:help@ftpsuite.example", "", WindowOpenDisposition.NewPopup, true, null, null, null, ref noJavascriptAccess, out _));
                Assert.False(browser.RequestHandler.OnBeforeBrowse(browser, null, null, new Request { Url = "http://127.0.0.1:5466/main.html" }, true, false));
                Assert.SkipUnless(Tray.SystemBrowserWorks, Tray.NoSystemBrowser);
                Assert.True(browser.LifeSpanHandler.OnBeforePopup(browser, null, null, "http://127.0.0.1:5466/help/english/index.html", "", WindowOpenDisposition.NewPopup, true, null, null, null, ref noJavascriptAccess, out _));
                Assert.True(browser.RequestHandler.OnBeforeBrowse(browser, null, null, new Request { Url = "https://www.ftpsuite.example/buy.html" }, true, false));

                // Both URLs are expected to have been opened, in this order, separated by a
                // newline.
                Assert.Equal("http://127.0.0.1:5466/help/english/index.html\nhttps://www.ftpsuite.example/buy.html", Tray.WaitOpened(2));
            }
        }

        [Fact]
        public void ConfirmIsAnsweredFromAMessageBoxDownloadsAskWhereAndNoContextMenuShows()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                ChromiumWebBrowser browser = Tray.Get<ChromiumWebBrowser>(form, "browser");
                Answer confirm = new Answer(), prompt = new Answer(), download = new Answer(), menu = new Answer();
                bool suppress = false;
                // MessageBox.Show does not return until the box is closed, so a WinForms timer
                // ticking every 300 ms looks for an open OK button and clicks it, stopping itself
                // once it finds one.
                Timer ok = new Timer { Interval = 300 };
                ok.Tick += (s, e) =>
                {
                    foreach (Button button in Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<Button>()).Where(b => b.Text == "OK").ToList())
                    {
                        ok.Stop();
                        button.PerformClick();
                    }
                };
                ok.Start();

                // The confirm answered with OK leaves "True". The prompt returns false without
                // touching its callback, which leaves null.
                Assert.True(browser.JsDialogHandler.OnJSDialog(browser, null, "", CefJsDialogType.Confirm, "Delete user?", "", confirm, ref suppress));
                Assert.False(browser.JsDialogHandler.OnJSDialog(browser, null, "", CefJsDialogType.Prompt, "Name?", "", prompt, ref suppress));
                // The download continues under its suggested name with showDialog true, recorded
                // as "log.txt True".
                Assert.True(browser.DownloadHandler.OnBeforeDownload(browser, null, new DownloadItem { SuggestedFileName = "log.txt" }, download));
                browser.MenuHandler.OnBeforeContextMenu(browser, null, null, null, menu);

                Assert.Equal(new[] { "True", null, "log.txt True", "cleared" }, new[] { confirm.Given, prompt.Given, download.Given, menu.Given });
            }
        }

        [Fact]
        public void AFailedLoadShowsTheErrorPageAndLogsOneLine()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                ChromiumWebBrowser browser = Tray.Get<ChromiumWebBrowser>(form, "browser");

                browser.Load(Closed);
                // The stub posts the LoadError back to this thread, and the log appears once the
                // form has handled it.
                Tray.Pump(() => File.Exists(ErrorLog));

                // The error page put into the browser names the error code, the failed URL and the
                // console address on port 5466.
                Assert.Contains("Load Page Error (Code: -102)", browser.Text);
                Assert.Contains("<b>Failed URL:</b> " + Closed, browser.Text);
                Assert.Contains("http://127.0.0.1:5466/", browser.Text);
                Assert.Contains("ErrorCode: -102", File.ReadAllText(ErrorLog));
            }
        }

        [Fact]
        public void AnAbortedLoadShowsNothing()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                ChromiumWebBrowser browser = Tray.Get<ChromiumWebBrowser>(form, "browser");

                browser.Load(Closed);
                // LoadHtml advances the stub's load counter, so the pending Load's result is
                // reported as Aborted rather than shown.
                browser.LoadHtml("newer page");
                // The condition never holds, so this only gives the pending load time to finish
                // and post its result.
                Tray.Pump(() => false, 2);

                Assert.Equal("newer page", browser.Text);
                // An aborted load neither replaces the newer page nor writes to the log.
                Assert.False(File.Exists(ErrorLog));
            }
        }
    }
}
