/*
 * Runs the tray beside a server process and checks starting, stopping and status display through
 * the shared memory under /dev/shm, which SharedMemory.Host maps by name for the tray in this
 * process. The constructor and Dispose both stop any server and delete the server settings, so
 * each test begins with no server and no settings file; Configure writes one before a start. Tests
 * talk to the server as the tray does: StopServer writes "shutdown" into the memory, Publish
 * writes a status document as a server would, and Signal pauses or resumes the server process.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Xunit;

namespace PriraRo.Tests
{
    /// <summary>
    /// Jobs that talk to the server stand-in beside the tray, through /dev/shm as the host holds it.
    /// </summary>
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// The file exists only while a server publishes it, and the tests use its presence to tell
        /// that a server is up.
        /// </summary>
        private static readonly string Shm = "/dev/shm/" + SharedMemory.Host.Name;
        /// <summary>
        /// This file supplies the HttpPort and OldAdminUI values for the next server start.
        /// </summary>
        private static readonly string ServerSettings = Path.Combine(Tray.Dir, "Data", "_ADMINISTRATOR", "settings.xml");

        /// <summary>
        /// The static constructor runs once, before the first test, and starts the thread that maps
        /// the file by name so the tray can open the mapping.
        /// </summary>
        static ServerTests()
        {
            SharedMemory.Host.HoldInBackground();
        }

        public ServerTests()
        {
            StopServer();
            File.Delete(ServerSettings);
        }

        public void Dispose()
        {
            StopServer();
            File.Delete(ServerSettings);
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// Running is judged by process name alone, so any process with that name on the machine
        /// counts.
        /// </summary>
        private static bool Running => Process.GetProcessesByName("GARRAVIAServer").Length > 0;

        /// <summary>Writes "shutdown" into the shared memory as the tray does, and waits for the end.</summary>
        private static void StopServer()
        {
            if (File.Exists(Shm))
            {
                // BinaryWriter.Write(string) writes a length byte before the UTF-8 text, so the
                // memory starts with 8 followed by "shutdown". The sharing flags allow for the
                // host's handle, which is already open.
                using (BinaryWriter writer = new BinaryWriter(new FileStream(Shm, FileMode.Open, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)))
                {
                    writer.Write("shutdown");
                }
            }
            // This waits for both the process and the file to be gone. The 0.3 s pause afterwards
            // gives the host's 100 ms poll time to release the old mapping before another server
            // starts.
            Tray.Pump(() => !Running && !File.Exists(Shm), 5);
            Assert.False(Running, "the server did not end on shutdown");
            Tray.Pump(() => false, 0.3);
        }

        private static void Configure(string administrator)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ServerSettings));
            // The fragment becomes the Administrator element's content, for example
            // "<HttpPort>5477</HttpPort>".
            File.WriteAllText(ServerSettings, "<Administrator>" + administrator + "</Administrator>");
        }

        private static string Page(BrowserForm form)
        {
            ChromiumWebBrowser browser = Tray.Get<ChromiumWebBrowser>(form, "browser");
            // Loads arrive in the stub's text box asynchronously, so this waits until a whole
            // page, ending in </html>, is there.
            Tray.Pump(() => browser.Text.Contains("</html>"));
            return browser.Text;
        }

        private static bool IconIs(BrowserForm form, string name)
        {
            Icon expected = (Icon)typeof(BrowserForm).Assembly.GetType("PriraRo.Properties.Resources")
                .GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The tray's icon is a different Icon object from the resource, so the two are
            // compared by their pixel at (8, 8).
            return Tray.Get<NotifyIcon>(form, "notifyIconTray").Icon.ToBitmap().GetPixel(8, 8) == expected.ToBitmap().GetPixel(8, 8);
        }

        [Fact]
        public void StartWithoutTrayStartsTheServerAndOpensTheConsoleWithTheRememberedName()
        {
            // An empty argument means there is no "tray" flag, so the server starts and the
            // console opens at once with the remembered name in its query.
            using (BrowserForm form = Tray.Start("", "<GUI_Administrator><RememberName>bob</RememberName></GUI_Administrator>"))
            {
                string page = Page(form);

                Assert.True(Running);
                Assert.True(form.Visible);
                Assert.Contains("Path: /</p>", page);
                // The & appears escaped because the query is echoed inside an HTML page.
                Assert.Contains("Query: name=bob&amp;lang=English", page);
            }
        }

        [Fact]
        public void TheOldUiOpensItsLoginPageWithTheFileNameAndTakesItsLanguageMessage()
        {
            // OldAdminUI sends the console to admin_login.html, with the lower-case language file
            // name english as lang.
            Configure("<OldAdminUI>1</OldAdminUI>");
            using (BrowserForm form = Tray.Start(""))
            {
                Assert.Contains("Path: /admin_login.html</p>\n<p>Query: name=&amp;lang=english", Page(form));

                // In the old UI the message carries the language file name, german, rather than a
                // translated label.
                Tray.Call(form, "OnBrowserConsoleMessage", null, new ConsoleMessageEventArgs("Language changed to: german"));

                Assert.Equal("Beenden", Tray.Get<ToolStripMenuItem>(form, "exitToolStripMenuItem").Text);
            }
        }

        [Fact]
        public void WithTheSystemBrowserChosenTheConsoleOpensThere()
        {
            Assert.SkipUnless(Tray.SystemBrowserWorks, Tray.NoSystemBrowser);
            using (BrowserForm form = Tray.Start("tray", "<GUI_Administrator><UseSystemBrowser>1</UseSystemBrowser></GUI_Administrator>"))
            {
                Tray.Click(form, "startAdministratorToolStripMenuItem");

                // The console opens externally with only lang in its query, and the form stays
                // hidden.
                Assert.Equal("http://127.0.0.1:5466?lang=English", Tray.WaitOpened());
                Assert.True(Running);
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void TheRegisteredMessageAndADoubleClickOpenTheConsole()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                // A message with the window-message id registered under the tray's identifier
                // string is handed to WndProc directly.
                Message message = Message.Create(IntPtr.Zero, (int)RegisterWindowMessage("PriraRoMessageIdentifier"), IntPtr.Zero, IntPtr.Zero);
                Tray.Call(form, "WndProc", message);
                Assert.Contains("lang=English", Page(form));
                Assert.True(form.Visible);

                // Closing only hides the form and does not dispose it, so the same form can be
                // reopened.
                form.Close();
                Assert.False(form.Visible);
                Assert.False(form.IsDisposed);
                // Emptying the page lets Page wait for the reload that the double-click causes.
                Tray.Get<ChromiumWebBrowser>(form, "browser").LoadHtml("");

                Tray.Call(form, "notifyIconTray_MouseDoubleClick", null, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));

                Assert.Contains("lang=English", Page(form));
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void TheMenuStopsAndStartsTheServer()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                Tray.Click(form, "startStopServerToolStripMenuItem");
                Tray.Pump(() => File.Exists(Shm));
                Assert.True(Running);

                // The pause gives the new server time to settle before the second click stops it.
                Tray.Pump(() => false, 0.5);
                Tray.Click(form, "startStopServerToolStripMenuItem");
                Tray.Pump(() => !Running);

                Assert.False(Running);
                // The start/stop label is refreshed when the menu opens, so the Opening handler is
                // called before the label is read.
                Tray.Call(form, "contextMenuTray_Opening", null, new System.ComponentModel.CancelEventArgs());
                Assert.Equal("Start Server", Tray.Get<ToolStripMenuItem>(form, "startStopServerToolStripMenuItem").Text);
            }
        }

        [Fact]
        public void StoppingWithoutTheSharedMemoryRaisesTheApplicationException()
        {
            using (BrowserForm form = Tray.Start("tray"))
            {
                // With no server and no shared memory, stopping throws an ApplicationException
                // whose message names the server executable.
                ApplicationException error = Assert.Throws<ApplicationException>(() => Tray.Call(form, "StopServer"));

                Assert.Contains("GARRAVIAServer.exe", error.Message);
            }
        }

        [Fact]
        public void TheStatusShowsInTheLabelsTooltipAndIconAndFollowsThePort()
        {
            using (BrowserForm form = Tray.Start(""))
            {
                Page(form);
                // The console load that has just happened counts as one session and one downloaded
                // file in the statistics.
                Tray.Pump(() => Tray.Get<Label>(form, "label2").Text.EndsWith("Total 1"));

                Assert.StartsWith("Running time: 0:00:", Tray.Get<Label>(form, "label1").Text);
                Assert.Equal("Sessions: Current 0;  24 hrs 1;  Total 1", Tray.Get<Label>(form, "label2").Text);
                Assert.Matches(@"^Downloaded: \d+ Bytes \(1 files\);  Uploaded: \d+ Bytes \(0 files\)$", Tray.Get<Label>(form, "label3").Text);
                Tray.Pump(() => IconIs(form, "logo"));
                // The tooltip combines the down speed, up speed and current session count from the
                // status.
                Assert.Equal("Down: 0 Bytes/s ; Up: 0 Bytes/s ; Sessions: 0", Tray.Get<NotifyIcon>(form, "notifyIconTray").Text);
                Assert.True(IconIs(form, "logo"));

                StopServer();
                Configure("<HttpPort>5477</HttpPort>");
                // Emptying the browser lets Page wait for the console that the restart loads,
                // which comes from port 5477.
                Tray.Get<ChromiumWebBrowser>(form, "browser").LoadHtml("");
                Tray.Click(form, "startStopServerToolStripMenuItem");

                Assert.Contains("Query: lang=English", Page(form));
            }
        }

        /// <summary>Writes a status into the shared memory as a server does, zero bytes after it.</summary>
        private static void Publish(string status)
        {
            // All 4096 bytes, the size the host maps, are written, so zeros overwrite any older
            // and longer status. A status longer than 4096 bytes in UTF-8 throws.
            byte[] bytes = new byte[4096];
            Encoding.UTF8.GetBytes(status, 0, status.Length, bytes, 0);
            using (FileStream shm = new FileStream(Shm, FileMode.Open, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
            {
                shm.Write(bytes, 0, bytes.Length);
            }
        }

        private static void Signal(Process server, string signal)
        {
            // kill -STOP pauses the server so it cannot overwrite what the test publishes, and
            // kill -CONT resumes it.
            Process.Start("kill", "-" + signal + " " + server.Id).WaitForExit();
        }

        [Fact]
        public void TheConsoleWaitsForAStatusInANewMappingAndALongTooltipIsCut()
        {
            using (BrowserForm form = Tray.Start("tray", "<GUI_Administrator><Language>spanish</Language></GUI_Administrator>"))
            {
                Tray.Click(form, "startStopServerToolStripMenuItem");
                Tray.Pump(() => File.Exists(Shm));
                Process server = Process.GetProcessesByName("GARRAVIAServer")[0];
                Signal(server, "STOP");
                try
                {
                    // With an empty status in the memory, the console must not open yet.
                    Publish("");
                    Tray.Click(form, "startAdministratorToolStripMenuItem");
                    Tray.Pump(() => form.Visible, 1);
                    Assert.False(form.Visible);

                    // A status with listener_error 0 lets the console open. Its old_admin_ui value
                    // of 1 leads to the login page checked at the end.
                    Publish("<alldata><statistic><running_time>1:02:03</running_time><current_session>12</current_session>" +
                        "<down_speed>1234567 Bytes/s</down_speed><up_speed>12345678 Bytes/s</up_speed>" +
                        "<listener_error>0</listener_error><old_admin_ui>1</old_admin_ui></statistic></alldata>");

                    Tray.Pump(() => form.Visible && Tray.Get<Label>(form, "label1").Text == "Tiempo activo: 1:02:03");
                    Assert.Equal("Tiempo activo: 1:02:03", Tray.Get<Label>(form, "label1").Text);
                    // The expected tooltip is the Spanish status cut to 63 characters, the
                    // NotifyIcon text limit in .NET Framework.
                    Assert.Equal("Bajada: 1234567 Bytes/s ; Subida: 12345678 Bytes/s ; Sesiones: 12".Substring(0, 63),
                        Tray.Get<NotifyIcon>(form, "notifyIconTray").Text);
                    Assert.True(form.Visible);
                }
                finally
                {
                    // Resuming in finally keeps a failed assertion from leaving a paused server
                    // for StopServer to wait on.
                    Signal(server, "CONT");
                }

                Assert.Contains("Path: /admin_login.html</p>", Page(form));
            }
        }

        [Fact]
        public void TheIconShowsStopProgressUserAndOccupancy()
        {
            // The listener on port 5478 is started only later, to make that port busy when the
            // server tries to use it.
            TcpListener taken = new TcpListener(System.Net.IPAddress.Loopback, 5478);
            using (BrowserForm form = Tray.Start("tray"))
            {
                Tray.Pump(() => IconIs(form, "stop"));
                Assert.True(IconIs(form, "stop"), "stop");

                Tray.Click(form, "startStopServerToolStripMenuItem");
                Tray.Pump(() => File.Exists(Shm));
                Tray.Pump(() => false, 0.3);
                // An open connection to port 5466 is a session. Sending bytes makes the icon show
                // progress, and once sending stops it settles on user.
                using (TcpClient session = new TcpClient("127.0.0.1", 5466))
                {
                    NetworkStream stream = session.GetStream();
                    Tray.Pump(() => { stream.WriteByte(32); return IconIs(form, "progress"); });
                    Assert.True(IconIs(form, "progress"), "progress");

                    Tray.Pump(() => IconIs(form, "user"));
                    Assert.True(IconIs(form, "user"), "user");
                }

                StopServer();
                // Port 5478 is taken before the server starts on it, so the server cannot listen
                // there, and the icon must show occupancy.
                taken.Start();
                Configure("<HttpPort>5478</HttpPort>");
                Tray.Click(form, "startStopServerToolStripMenuItem");
                Tray.Pump(() => IconIs(form, "occupancy"));

                Assert.True(IconIs(form, "occupancy"), "occupancy");
                taken.Stop();
            }
        }
    }
}
