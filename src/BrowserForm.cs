/*
 * Runs a tray icon and an embedded Chromium window that open a local web administration page for a
 * server process, and read its live statistics. Status flows in from a shared memory mapping:
 * ReadServerStatus polls ReadFromMapFile, parses the XML into the _str_* fields, and SetHint turns
 * those fields into the tray tooltip, tray icon and status labels every timer tick.
 * StartAdministrator starts the server if needed, waits for that first status, then shows either
 * this form or the system browser at the port from GetPort. User choices (language, system
 * browser, remembered user name, window placement) live in one settings.xml under the Tray folder,
 * which several methods each load, patch and save. Closing the window only hides it; the process
 * ends through the Exit menu item.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

using CefSharp;
using CefSharp.WinForms;
using System.Threading.Tasks;
using PriraRo.Controls;
using PriraRo.Properties;
using System.Linq;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Collections.Generic;
using System.Diagnostics;

using System.Runtime.InteropServices;

namespace PriraRo
{
    public partial class BrowserForm : Form
    {
        /// <summary>
        /// Checked by ServiceManager both to tell whether the server is installed as a service and
        /// whether that service is running.
        /// </summary>
        private const string SERVICE_NAME = "DalmeTor Server";
        /// <summary>
        /// Process names searched by CheckProcess; a process under either name counts as a running
        /// server.
        /// </summary>
        private const string EXE_NAME = "GARRAVIAServer";
        private const string EXE_NAME_D = "GARRAVIAServer_D";
        /// <summary>
        /// Kernel object name opened first; the Global\ prefix places it in the global namespace
        /// shared by all sessions, while the unprefixed name below lives in the caller's session
        /// namespace and is the fallback.
        /// </summary>
        private const string MAP_FILENAME = @"Global\{DALMETORSERVER-MAPFILE-4FDE-0575-51D5AEB5BBBF}";
        private const string MAP_FILENAME_LOCAL = @"{DALMETORSERVER-MAPFILE-4FDE-0575-51D5AEB5BBBF}";

        /// <summary>
        /// Win32 API that maps a string to a message id shared by every process that registers the
        /// same string in the session.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// Any window message carrying this id makes WndProc open the administrator, so another
        /// process can bring this form up by posting it.
        /// </summary>
        private uint _messageId = RegisterWindowMessage("PriraRoMessageIdentifier");
        /// <summary>
        /// When false, SetVisibleCore keeps the form hidden no matter what show request arrives;
        /// StartAdministrator sets it back to true before calling Show.
        /// </summary>
        private bool _allowshowdisplay = true;

        // status info
        private string _str_running_time;
        /// <summary>
        /// These fields hold the latest values parsed by ReadServerStatus, kept as raw text and
        /// shown unchanged by SetHint; they stay null until the first successful read.
        /// </summary>
        private string _str_current_session;
        private string _str_max_session;
        private string _str_last24hour_session;
        private string _str_total_session;
        private string _str_down_speed;
        private string _str_down_bytes;
        private string _str_down_files;
        private string _str_up_speed;
        private string _str_up_bytes;
        private string _str_up_files;
        private string _str_listener_error;
        private string _str_license_type;
        // some server information
        private string _ProgrameLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        /// <summary>
        /// Fallback admin port used until GetPort or the shared mapping supplies another numeric
        /// value; it is also the port shown on the load error page.
        /// </summary>
        private string _str_admin_port = "5466";

        // Language
        private Lang _lang = new Lang();
        // old admin ui
        private string _str_old_ui = "";

        /// <summary>
        /// Remembers whether the window was maximized the last time it was in a non-minimized
        /// state, so restoring from minimized can return to that state.
        /// </summary>
        private bool m_bFullWindow = false;

        /// <summary>
        /// Last non-minimized size seen; Resize compares against it so settings are only written
        /// when the size really changed.
        /// </summary>
        private Size m_oldSize = Size.Empty;

        // 语言文件名到菜单项的映射
        private readonly Dictionary<string, ToolStripMenuItem> _langMenuMap;
        // 菜单项到语言文件的反向映射
        private readonly Dictionary<ToolStripMenuItem, string> _menuLangMap;

        /// <summary>
        /// The command line is searched for the substring "tray"; a match starts the form hidden in
        /// the tray only, and a null value would throw here.
        /// </summary>
        public BrowserForm(string commandLine)
        {
            // Must run first, because every menu item used in the maps below is created by the
            // designer code.
            InitializeComponent();

            StartPosition = FormStartPosition.CenterScreen;

            // Restores saved size and position before the Resize handler is attached, so applying
            // the saved values does not immediately write them back.
            LoadWindowInfo();
            Resize += BrowserForm_Resize;

            KeyPreview = true;

            browser.IsBrowserInitializedChanged += OnIsBrowserInitializedChanged;
            browser.ConsoleMessage += OnBrowserConsoleMessage;
            // Adds F1, F5 and F11 handling inside the browser, where the form's own key preview
            // does not receive keys.
            browser.KeyboardHandler = new KeyBoardHandler(this);
            // Routes selected help links to the system browser instead of a Chromium popup.
            browser.LifeSpanHandler = new NoNewWindowLifeSpanHandler();

            // 构建语言文件名到菜单项的映射缓存
            _langMenuMap = new Dictionary<string, ToolStripMenuItem>(StringComparer.OrdinalIgnoreCase)
            {
                { "english.lng", englishToolStripMenuItem },
                { "schinese.lng", sChineseToolStripMenuItem },
                { "tchinese.lng", tChineseToolStripMenuItem },
                { "japanese.lng", japaneseToolStripMenuItem },
                { "french.lng", frenchToolStripMenuItem },
                { "czech.lng", czechToolStripMenuItem },
                { "romanian.lng", romanianToolStripMenuItem },
                { "german.lng", germanToolStripMenuItem },
                { "italian.lng", italianToolStripMenuItem },
                { "dutch.lng", dutchToolStripMenuItem },
                { "portuguese.lng", portugueseToolStripMenuItem },
                { "spanish.lng", spanishToolStripMenuItem },
                { "turkish.lng", turkishToolStripMenuItem },
                { "korean.lng", koreanToolStripMenuItem },
                { "polish.lng", polishToolStripMenuItem }
            };

            // 构建反向映射
            _menuLangMap = _langMenuMap.ToDictionary(kv => kv.Value, kv => kv.Key);
            // 为所有语言菜单项添加点击事件（只在初始化时绑定一次）
            foreach (ToolStripMenuItem item in _menuLangMap.Keys)
            {
                // Unsubscribing first keeps each item bound exactly once even if this block ran
                // again, so one click never triggers two language loads.
                item.Click -= LanguageMenuItem_Click;
                item.Click += LanguageMenuItem_Click;
            }

            // 加载语言文件并更新 UI
            LoadLanguage(GetLanguage() + ".lng");

            // Either setting makes the form stay hidden: with the system browser option the page
            // opens outside this window, and in tray mode nothing opens until the user asks.
            if (IsSystemBrowser() || commandLine.IndexOf("tray") != -1)
            {
                _allowshowdisplay = false;
            }
            else
            {
                // Otherwise the administrator opens right away, which also starts the server if it
                // is not running.
                StartAdministrator();
            }
        }

        /// <summary>
        /// Saves window info whenever the size changes in the normal or maximized state; minimizing
        /// is ignored so a minimized size is never stored.
        /// </summary>
        private void BrowserForm_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Maximized)
            {
                // Maximizing normally changes Size, so the maximized flag gets written here as
                // well.
                if (m_oldSize != Size)
                {
                    SaveWindowInfo();
                }

                m_bFullWindow = true;
                m_oldSize = Size;
            }
            else if (WindowState != FormWindowState.Minimized)
            {
                if (m_oldSize != Size)
                {
                    SaveWindowInfo();
                }

                m_bFullWindow = false;
                m_oldSize = Size;
            }
        }

        /// <summary>
        /// Switches between maximized and normal rather than a true borderless full screen; it may
        /// be called from a Chromium thread, hence the marshal to the UI thread.
        /// </summary>
        public void ToggleFullScreen()
        {
            this.InvokeOnUiThreadIfRequired(() =>
            {
                if (WindowState == FormWindowState.Maximized)
                {
                    WindowState = FormWindowState.Normal;
                }
                else
                {
                    WindowState = FormWindowState.Maximized;
                }
            });
        }

        // properly hide the window
        protected override void SetVisibleCore(bool value)
        {
            // Passes false while showing is blocked, so the form stays hidden even when the
            // message loop first tries to show it; once allowed, the requested value goes through
            // unchanged.
            base.SetVisibleCore(_allowshowdisplay ? value : _allowshowdisplay);
        }

        #region Functions

        /// <summary>
        /// Opens the administrator when the registered message arrives, then lets the base class
        /// process every message as usual, including this one.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == _messageId)
            {
                StartAdministrator();
            }
            
            base.WndProc(ref m);
        }

        /// <summary>Updates UI strings based on lang file</summary>
        private void LoadLanguage(string lang)
        {
            // Persists the chosen language, then loads its strings and relabels the menus; any
            // failure is swallowed, leaving the previous texts in place.
            try
            {
                // Settings path is built from the entry assembly's folder, so every method below
                // shares the same file.
                string str_setting_file = _ProgrameLocation + @"\Tray\settings.xml";
                if (!File.Exists(str_setting_file))
                {
                    // With no settings file yet, a new one is created holding the language and
                    // UseSystemBrowser set to "0", which makes IsSystemBrowser read false.
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlElement xmlRoot = xmlDoc.CreateElement("GUI_Administrator");
                    XmlElement xmlLang = xmlDoc.CreateElement("Language");
                    xmlLang.InnerText = Path.GetFileNameWithoutExtension(lang);
                    XmlElement xmlUseBrowser = xmlDoc.CreateElement("UseSystemBrowser");
                    xmlUseBrowser.InnerText = "0";
                    xmlRoot.AppendChild(xmlLang);
                    xmlRoot.AppendChild(xmlUseBrowser);
                    xmlDoc.AppendChild(xmlRoot);
                    // create the folder
                    Directory.CreateDirectory(Path.GetDirectoryName(str_setting_file));
                    xmlDoc.Save(str_setting_file);
                }
                else
                {
                    // Existing file: only the Language element is replaced or added, so other
                    // stored values such as window placement survive.
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(str_setting_file);
                    XmlNode node = xmlDoc.SelectSingleNode("GUI_Administrator/Language");
                    if (node == null)
                    {
                        XmlNode rootNode = xmlDoc.SelectSingleNode("GUI_Administrator");
                        if (rootNode == null)
                        {
                            rootNode = xmlDoc.CreateElement("GUI_Administrator");
                            xmlDoc.AppendChild(rootNode);
                        }
                        node = xmlDoc.CreateElement("Language");
                        rootNode.AppendChild(node);
                    }
                    // Stores the name without extension; for "French.lng" the value is "French",
                    // which GetLanguage later returns and the constructor turns back into
                    // "French.lng".
                    node.InnerText = Path.GetFileNameWithoutExtension(lang);
                    xmlDoc.Save(str_setting_file);
                }
                // Strings must be loaded before the menu texts below are read from _lang.
                _lang.LoadLang(lang);
                startAdministratorToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfLaunchAdmin);
                startStopServerToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfStartServer);
                useDefaultBrowserToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfUseSystemBrowser);
                startTrayAutomaticToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfStartAuto);
                languageToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfLanguage);
                knowlegdeBaseToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfKnowledgeBase);
                helpToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfHelp);
                exitToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfExit);

                // Language menu items
                englishToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfEnglish);
                frenchToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfFrench);
                sChineseToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfSChinese);
                tChineseToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfTChinese);
                japaneseToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfJapanese);
                czechToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfCzech);
                romanianToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfRomanian);
                germanToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfGerman);
                italianToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfItalian);
                dutchToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfDutch);
                portugueseToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfPortuguese);
                spanishToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfSpanish);
                turkishToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfTurkish);
                koreanToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfKorean);
                polishToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfPolish);

                // 使用缓存的字典进行查找和勾选
                foreach (ToolStripMenuItem item in _langMenuMap.Values)
                {
                    item.Checked = false;
                }

                // Lowercasing plus the case-insensitive map means "French.lng" finds
                // frenchToolStripMenuItem; an unknown file leaves all items unchecked, and
                // GetLanguageDisplay then falls back to "English".
                if (_langMenuMap.TryGetValue(lang.ToLower(), out ToolStripMenuItem selected))
                {
                    selected.Checked = true;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Reloads the visible administrator page so it picks up the new language through the URL
        /// built in StartAdministrator.
        /// </summary>
        private void ChangeLanguage(string lang)
        {
            LoadLanguage(lang);

            if (this.Visible)
            {
                StartAdministrator();
            }
        }

        /// <summary>
        /// Gives keyboard focus to the page once the Chromium browser has finished initializing;
        /// the event also fires for the reverse change, which is skipped.
        /// </summary>
        private void OnIsBrowserInitializedChanged(object sender, EventArgs e)
        {
            var b = (ChromiumWebBrowser)sender;
            if (!b.IsBrowserInitialized)
            {
                return;
            }
                

            // The event may arrive off the UI thread, and WinForms focus must be set on the thread
            // that owns the control.
            this.InvokeOnUiThreadIfRequired(() => b.Focus());
        }

        /// <summary>
        /// The web page signals the host by writing fixed phrases to the browser console; each
        /// phrase found in a message triggers one action.
        /// </summary>
        private void OnBrowserConsoleMessage(object sender, ConsoleMessageEventArgs args)
        {
            // Both the request and the exit phrase toggle the window state, so each message flips
            // between maximized and normal.
            if (args.Message.IndexOf("requestFullscreen") != -1)
            {
                ToggleFullScreen();
            }
            if (args.Message.IndexOf("exitFullscreen") != -1)
            {
                ToggleFullScreen();
            }
            // The text after the first colon is the language; for "Language changed to: French" it
            // is "French".
            if (args.Message.IndexOf("Language changed to:") != -1)
            {
                this.InvokeOnUiThreadIfRequired(() =>
                {
                    string langText = args.Message.Substring(args.Message.IndexOf(":") + 1).Trim();
                    // The legacy page reports the file base name, so ".lng" is appended directly;
                    // the newer page reports a menu display text instead.
                    if (_str_old_ui == "1")
                    {
                        LoadLanguage(langText + ".lng");
                    }
                    else
                    {
                        // Matches the reported text against the current menu texts to find the
                        // language file; with no match the default entry has a null file name and
                        // nothing is loaded.
                        var entry = _menuLangMap.FirstOrDefault(kv => kv.Key.Text == langText);
                        if (!string.IsNullOrEmpty(entry.Value))
                        {
                            LoadLanguage(entry.Value);
                        }
                    }
                });
            }
            // Stores the user name reported by the page so StartAdministrator can prefill it on
            // the next login page.
            if (args.Message.IndexOf("Remember username:") != -1)
            {
                this.InvokeOnUiThreadIfRequired(() =>
                {
                    string str_name = args.Message.Substring(args.Message.IndexOf(":") + 1).Trim();
                    try
                    {
                        string str_setting_file = _ProgrameLocation + @"\Tray\settings.xml";
                        if (!File.Exists(str_setting_file))
                        {
                            // With no settings file, a new one holding only RememberName is
                            // created.
                            XmlDocument xmlDoc = new XmlDocument();
                            XmlElement xmlRoot = xmlDoc.CreateElement("GUI_Administrator");
                            XmlElement xmlUsername = xmlDoc.CreateElement("RememberName");
                            xmlUsername.InnerText = str_name;
                            xmlRoot.AppendChild(xmlUsername);
                            xmlDoc.AppendChild(xmlRoot);
                            xmlDoc.Save(str_setting_file);
                            return;
                        }

                        // Existing file: the RememberName element is replaced or added while other
                        // elements are kept.
                        XmlDocument _xmlDoc = new XmlDocument();
                        _xmlDoc.Load(str_setting_file);
                        XmlNode node = _xmlDoc.SelectSingleNode("GUI_Administrator/RememberName");
                        if (node == null)
                        {
                            XmlNode rootNode = _xmlDoc.SelectSingleNode("GUI_Administrator");
                            if (rootNode == null)
                            {
                                rootNode = _xmlDoc.CreateElement("GUI_Administrator");
                                _xmlDoc.AppendChild(rootNode);
                            }
                            node = _xmlDoc.CreateElement("RememberName");
                            rootNode.AppendChild(node);
                        }
                        node.InnerText = str_name;
                        _xmlDoc.Save(str_setting_file);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                });
            }
        }

        /// <summary>
        /// Looks up the clicked item in the reverse map; items outside the map are ignored.
        /// </summary>
        private void LanguageMenuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem item && _menuLangMap.TryGetValue(item, out var langFile))
            {
                ChangeLanguage(langFile);
            }
        }

        /// <summary>
        /// Polls the mapping every 50 ms on a pool thread and returns once it yields text or the
        /// server is no longer running. Parsing happens after the await, back on the caller's
        /// context. The fields set here decide the UI mode and port used by StartAdministrator and
        /// SetHint.
        /// </summary>
        private async Task ReadServerStatus()
        {
            string result = await Task.Run(async () =>
            {
                while (true)
                {
                    string info = ReadFromMapFile();
                    if (!string.IsNullOrEmpty(info) || !ServerIsRunning())
                    {
                        return info;
                    }
                    await Task.Delay(50);
                }
            });
            // An empty result means the server stopped before writing any status, so the previous
            // field values are kept.
            if (string.IsNullOrEmpty(result))
            {
                return;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(result);
                // Each missing element yields an empty string, so SetHint never sees null after a
                // successful parse.
                _str_running_time = doc.SelectSingleNode("alldata/statistic/running_time")?.InnerText ?? "";
                _str_current_session = doc.SelectSingleNode("alldata/statistic/current_session")?.InnerText ?? "";
                _str_max_session = doc.SelectSingleNode("alldata/statistic/max_session")?.InnerText ?? "";
                _str_last24hour_session = doc.SelectSingleNode("alldata/statistic/last24hour_session")?.InnerText ?? "";
                _str_total_session = doc.SelectSingleNode("alldata/statistic/total_session")?.InnerText ?? "";
                _str_down_speed = doc.SelectSingleNode("alldata/statistic/down_speed")?.InnerText ?? "";
                _str_down_bytes = doc.SelectSingleNode("alldata/statistic/down_bytes")?.InnerText ?? "";
                _str_down_files = doc.SelectSingleNode("alldata/statistic/down_files")?.InnerText ?? "";
                _str_up_speed = doc.SelectSingleNode("alldata/statistic/up_speed")?.InnerText ?? "";
                _str_up_bytes = doc.SelectSingleNode("alldata/statistic/up_bytes")?.InnerText ?? "";
                _str_up_files = doc.SelectSingleNode("alldata/statistic/up_files")?.InnerText ?? "";
                _str_listener_error = doc.SelectSingleNode("alldata/statistic/listener_error")?.InnerText ?? "";
                _str_license_type = doc.SelectSingleNode("alldata/statistic/license_type")?.InnerText ?? "";
                // Missing old_admin_ui defaults to "0", which selects the newer page layout.
                _str_old_ui = doc.SelectSingleNode("alldata/statistic/old_admin_ui")?.InnerText ?? "0";

                // check admin port
                string admin_port = doc.SelectSingleNode("alldata/statistic/admin_port")?.InnerText ?? "";
                // Only a non-empty, numeric and different port reloads the browser; for example,
                // cached "5466" and reported "8080" store 8080 and load the page at that port.
                if (admin_port != "" && _str_admin_port != admin_port)
                {
                    if (int.TryParse(admin_port, out _))
                    {
                        _str_admin_port = admin_port;
                        if (_str_old_ui == "1")
                        {
                            browser.Load("http://127.0.0.1:" + admin_port + "/main.html");
                        }
                        else
                        {
                            browser.Load("http://127.0.0.1:" + admin_port + "?lang=" + GetLanguageDisplay());
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
        #endregion

        #region Event Handlers

        #region Tray

        /// <summary>
        /// Refreshes the menu each time it opens: the administrator entry is hidden and the toggle
        /// reads as start when no server runs, and both check marks are reread from the registry
        /// and settings.
        /// </summary>
        private void contextMenuTray_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (!ServerIsRunning())
                {
                    startAdministratorToolStripMenuItem.Visible = false;
                    startStopServerToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfStartServer);
                }
                else
                {
                    startAdministratorToolStripMenuItem.Visible = true;
                    startStopServerToolStripMenuItem.Text = _lang.GetLang(Lang.LangItem.rfStopServer);
                }

                startTrayAutomaticToolStripMenuItem.Checked = IsAutoStart();
                useDefaultBrowserToolStripMenuItem.Checked = IsSystemBrowser();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Cancelling the close keeps the process and tray icon alive; the Exit menu item is what
        /// ends the program.
        /// </summary>
        private void BrowserForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                e.Cancel = true;
                this.Hide();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns true when at least one process with either executable name exists.
        /// </summary>
        private bool CheckProcess()
        {
            Process[] processes = System.Diagnostics.Process.GetProcessesByName(EXE_NAME);
            Process[] processes_d = System.Diagnostics.Process.GetProcessesByName(EXE_NAME_D);
            if (processes.Length == 0 && processes_d.Length == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Async void so menu and message handlers can call it without waiting; the form is only
        /// shown after the first status read has finished.
        /// </summary>
        private async void StartAdministrator()
        {
            // Runs first so ReadServerStatus has a server to wait for; StartServer does nothing if
            // one is already running.
            StartServer();

            // Sets _str_old_ui and possibly the port, which decide the URL built below.
            await ReadServerStatus();

            if (IsSystemBrowser())
            {
                StartSystemBrowser();
            }
            else
            {
                _allowshowdisplay = true;
                Show();

                // Restores a minimized window to the state remembered by the Resize handler.
                if (WindowState == FormWindowState.Minimized)
                {
                    if (m_bFullWindow)
                    {
                        WindowState = FormWindowState.Maximized;
                    }
                    else
                    {
                        WindowState = FormWindowState.Normal;
                    }
                }

                Activate();
                this.BringToFront();
                string str_username = "";
                try
                {
                    // A missing file or element throws and leaves the user name empty, giving an
                    // empty name parameter.
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(_ProgrameLocation + @"\Tray\settings.xml");
                    str_username = xmlDoc.SelectSingleNode("GUI_Administrator/RememberName").InnerText;
                }
                catch (Exception)
                {
                    // ignored
                }

                if (_str_old_ui == "1")
                {
                    browser.Load("http://127.0.0.1:" + GetPort() + "/admin_login.html?name=" + Uri.EscapeDataString(str_username) + "&lang=" + GetLanguage());
                }
                else
                {
                    browser.Load("http://127.0.0.1:" + GetPort() + "?name=" + Uri.EscapeDataString(str_username) + "&lang=" + GetLanguageDisplay());
                }
            }
        }

        /// <summary>
        /// Prefers the HttpPort value from the administrator settings file and caches it when
        /// numeric; every failure path returns the cached port.
        /// </summary>
        private string GetPort()
        {
            try
            {
                string str_port_file = _ProgrameLocation + @"\Data\_ADMINISTRATOR\settings.xml";
                if (!File.Exists(str_port_file))
                {
                    return _str_admin_port;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(str_port_file);
                XmlNode node = xmlDoc.SelectSingleNode("Administrator/HttpPort");
                if (node == null || string.IsNullOrEmpty(node.InnerText))
                {
                    return _str_admin_port;
                }

                // A non-numeric entry is ignored, so the cached port is returned unchanged.
                if (int.TryParse(node.InnerText, out _))
                {
                    _str_admin_port = node.InnerText;
                }

                return _str_admin_port;
            }
            catch (Exception)
            {
                return _str_admin_port;
            }
        }

        /// <summary>
        /// Returns the stored language base name, such as "french", or "english" when the file,
        /// element or value is missing or unreadable.
        /// </summary>
        private string GetLanguage()
        {
            try
            {
                string str_setting_file = _ProgrameLocation + @"\Tray\settings.xml";
                if (!File.Exists(str_setting_file))
                {
                    return "english";
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(str_setting_file);
                XmlNode node = xmlDoc.SelectSingleNode("GUI_Administrator/Language");
                if (node == null || string.IsNullOrEmpty(node.InnerText))
                {
                    return "english";
                }

                return node.InnerText;
            }
            catch (Exception)
            {
                return "english";
            }
        }

        /// <summary>
        /// Returns the checked item's current text, which is in the loaded language, so it can
        /// differ from the file name; used as the lang parameter of the newer page.
        /// </summary>
        private string GetLanguageDisplay()
        {
            // 获取当前选中的语言菜单项
            var checkedItem = _langMenuMap.Values.FirstOrDefault(item => item.Checked);
            return checkedItem?.Text ?? "English";
        }

        // Read data from map file
        private string ReadFromMapFile()
        {
            string str_map_info = "";

            try
            {
                // Tries the global name first and the session-local name only when that one is not
                // found.
                using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(MAP_FILENAME))
                using (MemoryMappedViewStream stream = mmf.CreateViewStream())
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // Reads at most the first 4096 bytes and keeps the UTF-8 text before the first
                    // NUL; for "<alldata>...</alldata>" followed by zeros only the XML remains.
                    byte[] buffer = reader.ReadBytes(4096); // Read the first 4KB page
                    str_map_info = Encoding.UTF8.GetString(buffer).Split('\0')[0];
                }
            }
            catch (FileNotFoundException)
            {
                // read mmf when server is running as a Windows service
                try
                {
                    using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(MAP_FILENAME_LOCAL))
                    using (MemoryMappedViewStream stream = mmf.CreateViewStream())
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        byte[] buffer = reader.ReadBytes(4096); // Read the first 4KB page
                        str_map_info = Encoding.UTF8.GetString(buffer).Split('\0')[0];
                    }
                }
                catch (FileNotFoundException) { }
            }

            return str_map_info;
        }

        /// <summary>
        /// Counts the server as running when a matching process exists or the service reports
        /// Running.
        /// </summary>
        private bool ServerIsRunning()
        {
            return (CheckProcess() || ServiceManager.GetServiceStatus(SERVICE_NAME) == ServiceState.Running);
        }

        /// <summary>
        /// Asks the server to stop by writing a command into its mapping, using the global name
        /// only when the service is installed.
        /// </summary>
        private void StopServer()
        {
            string mapFileName = MAP_FILENAME;

            if (!ServiceManager.ServiceIsInstalled(SERVICE_NAME))
            {
                mapFileName = MAP_FILENAME_LOCAL;
            }

            try
            {
                // BinaryWriter.Write(string) writes a length prefix before the UTF-8 bytes,
                // starting at offset zero of the view.
                using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(mapFileName))
                using (MemoryMappedViewStream stream = mmf.CreateViewStream())
                using (BinaryWriter writer = new BinaryWriter(stream))
                    writer.Write("shutdown");
            }
            catch (FileNotFoundException)
            {
                // Memory-mapped file not found
                throw new ApplicationException("Unable to stop the service 'DalmeTor Server', please kill the process 'GARRAVIAServer.exe' manually.");
            }
        }

        /// <summary>
        /// Starts the installed service when there is one, otherwise launches the executable from
        /// the program folder.
        /// </summary>
        private void StartServer()
        {
            // check if server is already running
            if (ServerIsRunning())
            {
                return;
            }

            // if service is installed
            if (ServiceManager.ServiceIsInstalled(SERVICE_NAME))
            {
                ServiceManager.StartService(SERVICE_NAME);
            }
            else
            {
                Process.Start(_ProgrameLocation + @"\GARRAVIAServer.exe");
            }
        }

        #endregion

        #region Menu

        private void startAdministratorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartAdministrator();
        }

        /// <summary>
        /// One item toggles the server; stopping also hides the window, since its page can no
        /// longer load.
        /// </summary>
        private void startStopServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Start server
            if (!ServerIsRunning())
            {
                StartServer();
            }
            else // Stop server
            {
                StopServer();
                Hide();
            }
        }

        /// <summary>
        /// Removes the tray icon before exiting and saves window placement, then ends the process
        /// outright so FormClosing cannot cancel it.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (notifyIconTray != null)
            {
                notifyIconTray.Visible = false;
                notifyIconTray.Dispose();
            }

            SaveWindowInfo();

            Environment.Exit(0);
        }

        /// <summary>
        /// The checked state still shows the old value here, so an unchecked item adds the Run
        /// entry with the "tray" argument and a checked one deletes it; errors are written to the
        /// console.
        /// </summary>
        private void startTrayAutomaticToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (!startTrayAutomaticToolStripMenuItem.Checked)
                {
                    Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "DalmeTorTray", Assembly.GetEntryAssembly().Location + " tray");
                }
                else
                {
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
                    {
                        key?.DeleteValue("DalmeTorTray");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Reports auto start as on unless the Run value reads as an empty string, which is also
        /// the default returned when the value is absent.
        /// </summary>
        private bool IsAutoStart()
        {
            if ((string)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "DalmeTorTray", "") == "")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Left double click opens the administrator when hidden, or restores a minimized window to
        /// its remembered state.
        /// </summary>
        private void notifyIconTray_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (!Visible)
                {
                    StartAdministrator();
                    return;
                }
                
                if (WindowState == FormWindowState.Minimized)
                {
                    if (m_bFullWindow)
                    {
                        WindowState = FormWindowState.Maximized;
                    }
                    else
                    {
                        WindowState = FormWindowState.Normal;
                    }

                    Show();
                    Activate();
                    this.BringToFront();
                }
            }
        }

        /// <summary>
        /// Stores "1" or "0" under UseSystemBrowser, creating the file or element when missing and
        /// leaving other elements intact.
        /// </summary>
        private void SetSystemBrowser(bool use)
        {
            try
            {
                string str_setting_file = _ProgrameLocation + @"\Tray\settings.xml";
                if (!File.Exists(str_setting_file))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlElement xmlRoot = xmlDoc.CreateElement("GUI_Administrator");
                    XmlElement xmlUseBrowser = xmlDoc.CreateElement("UseSystemBrowser");
                    xmlUseBrowser.InnerText = use ? "1" : "0";
                    xmlRoot.AppendChild(xmlUseBrowser);
                    xmlDoc.AppendChild(xmlRoot);
                    xmlDoc.Save(str_setting_file);
                    return;
                }

                XmlDocument _xmlDoc = new XmlDocument();
                _xmlDoc.Load(str_setting_file);
                XmlNode node = _xmlDoc.SelectSingleNode("GUI_Administrator/UseSystemBrowser");
                if (node == null)
                {
                    XmlNode rootNode = _xmlDoc.SelectSingleNode("GUI_Administrator");
                    if (rootNode == null)
                    {
                        rootNode = _xmlDoc.CreateElement("GUI_Administrator");
                        _xmlDoc.AppendChild(rootNode);
                    }
                    node = _xmlDoc.CreateElement("UseSystemBrowser");
                    rootNode.AppendChild(node);
                }
                node.InnerText = use ? "1" : "0";
                _xmlDoc.Save(str_setting_file);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Any failure, including a missing file or element, reads as false, so the embedded
        /// browser is the default.
        /// </summary>
        private bool IsSystemBrowser()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(_ProgrameLocation + @"\Tray\settings.xml");
                return xmlDoc.SelectSingleNode("GUI_Administrator/UseSystemBrowser").InnerText == "1";
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Flips the check mark first and saves the new state; the next StartAdministrator call
        /// then uses it.
        /// </summary>
        private void useDefaultBrowserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            useDefaultBrowserToolStripMenuItem.Checked = !useDefaultBrowserToolStripMenuItem.Checked;
            SetSystemBrowser(useDefaultBrowserToolStripMenuItem.Checked);
        }

        /// <summary>
        /// Opens the administrator page in the default system browser, with the same URL choice as
        /// the embedded case but no user name.
        /// </summary>
        private void StartSystemBrowser()
        {
            if (_str_old_ui == "1")
            {
                Process.Start("http://127.0.0.1:" + GetPort() + "/admin_login.html?lang=" + GetLanguage());
            }
            else
            {
                Process.Start("http://127.0.0.1:" + GetPort() + "?lang=" + GetLanguageDisplay());
            }
        }

        private void knowlegdeBaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Compares against the stored language base name, not the menu display text.
                if (GetLanguage() == "schinese")
                {
                    Process.Start("https://www.ftpsuite.example/zh/faq.htm");
                }
                else
                {
                    Process.Start("https://bbs.ftpsuite.example/viewforum.php?f=5");
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Public so the keyboard handler can call it on F1; a failure to launch the browser is
        /// ignored.
        /// </summary>
        public void DisplayHelp()
        {
            try
            {
                Process.Start("https://www.ftpsuite.example/help/ftpserver/");
            }
            catch (Exception)
            {
                //ignoring
            }
        }

        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DisplayHelp();
        }

        /// <summary>
        /// Updates tray tooltip, tray icon and status labels from the server status; a stopped
        /// server only sets the stop icon and text.
        /// </summary>
        private async void SetHint()
        {
            try
            {
                if (!ServerIsRunning())
                {
                    notifyIconTray.Icon = Resources.stop;
                    notifyIconTray.Text = _lang.GetLang(Lang.LangItem.rfServerStoped);
                    return;
                }
                else
                {
                    // Waits for a fresh status read, so the labels below show the values just
                    // parsed.
                    await ReadServerStatus();
               
                    string str_hint = _lang.GetLang(Lang.LangItem.rfDownload) + ": " + _str_down_speed + " ; " +
                                            _lang.GetLang(Lang.LangItem.rfUpload) + ": " + _str_up_speed + " ; " +
                                            _lang.GetLang(Lang.LangItem.rfSessions) + ": " + _str_current_session;
                    // A tray tooltip holds at most 63 characters.
                    notifyIconTray.Text = str_hint.Length > 63 ? str_hint.Substring(0, 63) : str_hint;

                    label1.Text = string.Format("{0}: {1}", _lang.GetLang(Lang.LangItem.rfRunningTime),
                                                            _str_running_time);

                    label2.Text = string.Format("{0}: {1} {2};  {3} {4};  {5} {6}", _lang.GetLang(Lang.LangItem.rfSessions),
                                                                                    _lang.GetLang(Lang.LangItem.rfCurrent),
                                                                                    _str_current_session,
                                                                                    _lang.GetLang(Lang.LangItem.rf24hrs),
                                                                                    _str_last24hour_session,
                                                                                    _lang.GetLang(Lang.LangItem.rfTotal),
                                                                                    _str_total_session);

                    label3.Text = string.Format("{0}: {1} ({2} {3});  {4}: {5} ({6} {7})", _lang.GetLang(Lang.LangItem.rfDownloaded),
                                                                                    _str_down_bytes,
                                                                                    _str_down_files,
                                                                                    _lang.GetLang(Lang.LangItem.rfFiles),
                                                                                    _lang.GetLang(Lang.LangItem.rfUploaded),
                                                                                    _str_up_bytes,
                                                                                    _str_up_files,
                                                                                    _lang.GetLang(Lang.LangItem.rfFiles));

                    // The icon changes only when all four values are present; otherwise the
                    // previous icon stays.
                    if (!string.IsNullOrEmpty(_str_down_speed) && 
                        !string.IsNullOrEmpty(_str_up_speed) &&
                        !string.IsNullOrEmpty(_str_current_session) &&
                        !string.IsNullOrEmpty(_str_listener_error))
                    {
                        // Any non-zero transfer speed wins; for example, down "0 Bytes/s", up "0
                        // Bytes/s" and sessions "2" fall through to the user icon.
                        if (_str_down_speed != "0 Bytes/s" || _str_up_speed != "0 Bytes/s")
                        {
                            notifyIconTray.Icon = Resources.progress;
                        }
                        else
                        {
                            // Values that do not parse as integers count as zero here.
                            if (int.TryParse(_str_current_session, out int sessions) && sessions > 0)
                            {
                                notifyIconTray.Icon = Resources.user;
                            }
                            else if (int.TryParse(_str_listener_error, out int listenerErrors) && listenerErrors > 0)
                            {
                                notifyIconTray.Icon = Resources.occupancy;
                            }
                            else
                            {
                                notifyIconTray.Icon = Resources.logo;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Called every 500 ms; because SetHint is async void, a tick does not wait for the
        /// previous status read to finish.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            SetHint();
        }
        #endregion

        // save/load window info
        private void SaveWindowInfo()
        {
            // Writes location, size and maximized flag; when maximized, Location and Size are the
            // maximized bounds.
            try
            {
                string str_setting_file = _ProgrameLocation + @"\Tray\settings.xml";
                if (!File.Exists(str_setting_file))
                {
                    // Creating a new file here stores only window info, without language or
                    // browser settings.
                    XmlDocument _xmlDoc = new XmlDocument();
                    XmlElement xmlRoot = _xmlDoc.CreateElement("GUI_Administrator");
                    
                    XmlElement xmlLoc = _xmlDoc.CreateElement("WindowLocation");
                    xmlLoc.InnerText = Location.X.ToString() + "," + Location.Y.ToString();
                    xmlRoot.AppendChild(xmlLoc);

                    XmlElement xmlSize = _xmlDoc.CreateElement("WindowSize");
                    xmlSize.InnerText = Size.Width.ToString() + "," + Size.Height.ToString();
                    xmlRoot.AppendChild(xmlSize);

                    XmlElement xmlMax = _xmlDoc.CreateElement("WindowMaximized");
                    xmlMax.InnerText = "0";
                    if (WindowState == FormWindowState.Maximized)
                    {
                        xmlMax.InnerText = "1";
                    }
                    xmlRoot.AppendChild(xmlMax);

                    _xmlDoc.AppendChild(xmlRoot);
                    _xmlDoc.Save(str_setting_file);
                    return;
                }

                // Existing file: each of the three elements is replaced or added, keeping the
                // other settings.
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(str_setting_file);

                XmlNode node = xmlDoc.SelectSingleNode("GUI_Administrator/WindowLocation");
                if (node == null)
                {
                    XmlNode rootNode = xmlDoc.SelectSingleNode("GUI_Administrator");
                    if (rootNode == null)
                    {
                        rootNode = xmlDoc.CreateElement("GUI_Administrator");
                        xmlDoc.AppendChild(rootNode);
                    }
                    node = xmlDoc.CreateElement("WindowLocation");
                    rootNode.AppendChild(node);
                }
                node.InnerText = Location.X.ToString() + "," + Location.Y.ToString();

                node = xmlDoc.SelectSingleNode("GUI_Administrator/WindowSize");
                if (node == null)
                {
                    XmlNode rootNode = xmlDoc.SelectSingleNode("GUI_Administrator");
                    if (rootNode == null)
                    {
                        rootNode = xmlDoc.CreateElement("GUI_Administrator");
                        xmlDoc.AppendChild(rootNode);
                    }
                    node = xmlDoc.CreateElement("WindowSize");
                    rootNode.AppendChild(node);
                }

                node.InnerText = Size.Width.ToString() + "," + Size.Height.ToString();

                node = xmlDoc.SelectSingleNode("GUI_Administrator/WindowMaximized");
                if (node == null)
                {
                    XmlNode rootNode = xmlDoc.SelectSingleNode("GUI_Administrator");
                    if (rootNode == null)
                    {
                        rootNode = xmlDoc.CreateElement("GUI_Administrator");
                        xmlDoc.AppendChild(rootNode);
                    }
                    node = xmlDoc.CreateElement("WindowMaximized");
                    rootNode.AppendChild(node);
                }

                node.InnerText = "0";
                if (WindowState == FormWindowState.Maximized)
                {
                    node.InnerText = "1";
                }

                xmlDoc.Save(str_setting_file);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Applies saved size, position and maximized state; any missing element or parse failure
        /// stops at that point, keeping what was already applied.
        /// </summary>
        private void LoadWindowInfo()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(_ProgrameLocation + @"\Tray\settings.xml");
                // Accepts two optionally negative integers separated by a comma with optional
                // spaces, such as "-8, 120".
                string pattern = @"(-?\d+)\s*,\s*(-?\d+)";
                Regex regex = new Regex(pattern);

                Match match = regex.Match(xmlDoc.SelectSingleNode("GUI_Administrator/WindowSize").InnerText);
                if (match.Success)
                {
                    int width = int.Parse(match.Groups[1].Value);
                    int height = int.Parse(match.Groups[2].Value);

                    // The size is raised to at least 800 by 600; a saved "640,480" becomes 800 by
                    // 600.
                    if (width < 800)
                    {
                        width = 800;
                    }

                    if (height < 600)
                    {
                        height = 600;
                    }

                    Size = new System.Drawing.Size(width, height);
                }

                match = regex.Match(xmlDoc.SelectSingleNode("GUI_Administrator/WindowLocation").InnerText);
                if (match.Success)
                {

                    int left = int.Parse(match.Groups[1].Value);
                    int top = int.Parse(match.Groups[2].Value);

                    // Clamps so the window stays mostly on the primary screen; with a 1920 wide
                    // screen and a 1000 wide window, a saved left of 2000 becomes 930.
                    if (left > Screen.PrimaryScreen.Bounds.Width - Size.Width + 10)
                    {
                        left = Screen.PrimaryScreen.Bounds.Width - Size.Width + 10;
                    }

                    if (top > Screen.PrimaryScreen.Bounds.Height - Size.Height)
                    {
                        top = Screen.PrimaryScreen.Bounds.Height - Size.Height;
                    }

                    // Allows up to 10 pixels off the left edge but none above the top.
                    if (left < -10)
                    {
                        left = -10;
                    }

                    if (top < 0)
                    {
                        top = 0;
                    }

                    // Manual start position is needed, otherwise the CenterScreen set in the
                    // constructor overrides the restored location.
                    StartPosition = FormStartPosition.Manual;
                    Location = new System.Drawing.Point(left, top);
                }

                if (xmlDoc.SelectSingleNode("GUI_Administrator/WindowMaximized").InnerText == "1")
                {
                    WindowState = FormWindowState.Maximized;
                    m_bFullWindow = true;
                }

                // Seeds the Resize comparison so the first Resize with an unchanged size does not
                // save.
                m_oldSize = Size;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Handles a few function keys inside the embedded browser and forwards them to the form.
        /// </summary>
        private class KeyBoardHandler : IKeyboardHandler
        {
            private readonly BrowserForm _browserForm;

            public KeyBoardHandler(BrowserForm browserForm)
            {
                _browserForm = browserForm;
            }
            
            public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
            {
                // Acting only on the raw key down event runs each action once per press rather
                // than again on character or key up events.
                if (type == KeyType.RawKeyDown)
                {
                    //if F1 pressed
                    if (windowsKeyCode == (int)Keys.F1)
                    {
                        _browserForm.DisplayHelp();
                    }
                    else if (windowsKeyCode == (int)Keys.F5)
                    {
                        chromiumWebBrowser.Reload();
                    }
                    else if (windowsKeyCode == (int)Keys.F11)
                    {
                        _browserForm.ToggleFullScreen();
                    }
                }

                return true;
            }

            /// <summary>
            /// Returning false lets every key continue to the normal key event handling.
            /// </summary>
            public bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
            {
                return false;
            }
        }

        /// <summary>
        /// Decides how popups opened from the page are handled.
        /// </summary>
        public class NoNewWindowLifeSpanHandler : ILifeSpanHandler
        {
            public bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
            {
                newBrowser = null;

                // Returning false lets CefSharp create the popup as usual, which is what happens
                // for unparsable or non-http(s) targets.
                if (!Uri.TryCreate(targetUrl, UriKind.Absolute, out Uri uri)
                    || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                {
                    return false;
                }

                // Matching help targets open in the system browser, and returning true cancels the
                // Chromium popup.
                if (targetUrl.Contains("/help/english/index.html")
                    || targetUrl.Contains("/help/english/index.htm")
                    || targetUrl.Contains("/help/english/server_lua_api.htm")
                    || targetUrl.Contains("ftpsuite.example"))
                {
                    Process.Start(uri.AbsoluteUri);
                    return true;
                }

                return false;
            }

            public void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser)
            {
            }

            /// <summary>
            /// Returning false keeps the default close handling.
            /// </summary>
            public bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
            {
                return false;
            }

            public void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser)
            {
            }
        }

        /// <summary>
        /// Replaces a failed main frame load with a local error page and appends a line to a log
        /// file; sub-frame failures are ignored.
        /// </summary>
        private void OnLoadError(object sender, LoadErrorEventArgs e)
        {
            if (e.Frame.IsMain)
            {
                // Aborted loads are skipped, since they usually come from a navigation being
                // replaced rather than a failure.
                if (e.ErrorCode == CefErrorCode.Aborted)
                {
                    return;
                }

                // The text is a string.Format template, so CSS braces are doubled; {0} to {4}
                // receive the error code, error text, failed URL and the port twice.
                var customErrorMessage = @"
                <html>
                    <body>
                    <title>Load Page Error</title>
                    <style>
                        body {{
                            font-family: 'Segoe UI', Tahoma, Geneva, Verdana, sans-serif;
                            background: linear-gradient(135deg, #DDD 0%, #FFF 100%);
                            height: 100vh;
                            margin: 0;
                            display: flex;
                            align-items: center;
                            justify-content: center;
                        }}
                        .error-container {{
                            background: rgba(255, 255, 255, 0.1);
                            backdrop-filter: blur(10px);
                            padding: 40px;
                            border-radius: 20px;
                            min-width: 400px;
                            max-width: 600px;
                            text-align: left;
                            box-shadow: 0 20px 40px rgba(0, 0, 0, 0.2);
                        }}
                        .error-title {{
                            font-size: 24px;
                            margin-bottom: 25px;
                            font-weight: bold;
                        }}
                        .error-details {{
                            font-size: 16px;
                            margin-bottom: 15px;
                        }}
                        .error-url {{
                            padding: 10px;
                            font-size: 16px;
                            word-break: break-all;
                            white-space: nowrap;
                            overflow: hidden;
                        }}
                        .action-buttons {{
                            display: flex;
                            gap: 15px;
                            justify-content: center;
                            margin-top: 30px;
                        }}
                        .btn {{
                            padding: 12px 30px;
                            border: none;
                            border-radius: 20px;
                            font-size: 16px;
                            cursor: pointer;
                            transition: all 0.3s ease;
                            font-weight: bold;
                            text-decoration: none;
                            display: inline-block;
                        }}
                        .btn-retry {{
                            background: #007BFF;
                            color: white;
                        }}
                    </style>
                </head>
                <body>
                    <div class='error-container'>
                        <div class='error-title'>Load Page Error (Code: {0})</div>
                        <div class='error-url'><b>Error Text:</b> {1}</div>
                        <div class='error-url'><b>Failed URL:</b> {2}</div>
                        <div class='error-url'><b>Now Address:</b> http://127.0.0.1:{3}/</div>
                
                        <div class='action-buttons'>
                            <button class='btn btn-retry' onclick='retry()'>Reload</button>
                        </div>
                    </div>
                    <script>
                        function retry() {{
                            window.location = 'http://127.0.0.1:{4}';
                        }}
                    </script>
                    </body>
                </html>";

                var customErrorMessageString = string.Format(customErrorMessage,
                    (int)e.ErrorCode,
                    e.ErrorText,
                    e.FailedUrl,
                    _str_admin_port,
                    _str_admin_port);

                // The Reload button in the page navigates to the cached admin port.
                browser.LoadHtml(customErrorMessageString, false);

                try
                {
                    string logMessage = string.Format("[{0:yyyy-MM-dd HH:mm:ss}] ErrorText: {1}, ErrorCode: {2}",
                            DateTime.Now,
                            e.ErrorText,
                            (int)e.ErrorCode);

                    // One timestamped line per failure is appended under the Tray folder; logging
                    // errors are ignored.
                    File.AppendAllText(_ProgrameLocation + "/Tray/app_errors.log", logMessage + Environment.NewLine);
                }
                catch (Exception)
                {
                    // ignored
                }
            }
        }
    }
}
