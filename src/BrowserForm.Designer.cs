namespace PriraRo
{
    partial class BrowserForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowserForm));
            this.notifyIconTray = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.startAdministratorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startStopServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startTrayAutomaticToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.useDefaultBrowserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.languageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.englishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.frenchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sChineseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tChineseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.japaneseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.czechToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.romanianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.germanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.italianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dutchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.portugueseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.spanishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.turkishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.koreanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.polishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.knowlegdeBaseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusPanel = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.browser = new CefSharp.WinForms.ChromiumWebBrowser();
            this.browser.RequestHandler = new ExternalBrowserRequestHandler();
            this.browser.JsDialogHandler = new CustomJsDialogHandler();
            this.browser.DownloadHandler = new DownloadHandler();
            this.browser.MenuHandler = new MenuHandler();
            this.browser.LoadError += new System.EventHandler<CefSharp.LoadErrorEventArgs>(this.OnLoadError);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.contextMenuTray.SuspendLayout();
            this.statusPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIconTray
            // 
            this.notifyIconTray.ContextMenuStrip = this.contextMenuTray;
            this.notifyIconTray.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconTray.Icon")));
            this.notifyIconTray.Text = "DalmeTor Server";
            this.notifyIconTray.Visible = true;
            this.notifyIconTray.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIconTray_MouseDoubleClick);
            // 
            // contextMenuTray
            // 
            this.contextMenuTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startAdministratorToolStripMenuItem,
            this.startStopServerToolStripMenuItem,
            this.startTrayAutomaticToolStripMenuItem,
            this.useDefaultBrowserToolStripMenuItem,
            this.languageToolStripMenuItem,
            this.knowlegdeBaseToolStripMenuItem,
            this.helpToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenuTray.Name = "contextMenuStrip1";
            this.contextMenuTray.Size = new System.Drawing.Size(214, 180);
            this.contextMenuTray.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuTray_Opening);
            // 
            // startAdministratorToolStripMenuItem
            // 
            this.startAdministratorToolStripMenuItem.Name = "startAdministratorToolStripMenuItem";
            this.startAdministratorToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.startAdministratorToolStripMenuItem.Text = "Start Administrator";
            this.startAdministratorToolStripMenuItem.Click += new System.EventHandler(this.startAdministratorToolStripMenuItem_Click);
            // 
            // startStopServerToolStripMenuItem
            // 
            this.startStopServerToolStripMenuItem.Name = "startStopServerToolStripMenuItem";
            this.startStopServerToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.startStopServerToolStripMenuItem.Text = "StartStopServer";
            this.startStopServerToolStripMenuItem.Click += new System.EventHandler(this.startStopServerToolStripMenuItem_Click);
            // 
            // startTrayAutomaticToolStripMenuItem
            // 
            this.startTrayAutomaticToolStripMenuItem.Name = "startTrayAutomaticToolStripMenuItem";
            this.startTrayAutomaticToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.startTrayAutomaticToolStripMenuItem.Text = "Start Tray Automatically";
            this.startTrayAutomaticToolStripMenuItem.Click += new System.EventHandler(this.startTrayAutomaticToolStripMenuItem_Click);
            // 
            // useDefaultBrowserToolStripMenuItem
            // 
            this.useDefaultBrowserToolStripMenuItem.Name = "useDefaultBrowserToolStripMenuItem";
            this.useDefaultBrowserToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.useDefaultBrowserToolStripMenuItem.Text = "Use Default Browser";
            this.useDefaultBrowserToolStripMenuItem.Click += new System.EventHandler(this.useDefaultBrowserToolStripMenuItem_Click);
            // 
            // languageToolStripMenuItem
            // 
            this.languageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.englishToolStripMenuItem,
            this.frenchToolStripMenuItem,
            this.sChineseToolStripMenuItem,
            this.tChineseToolStripMenuItem,
            this.japaneseToolStripMenuItem,
            this.czechToolStripMenuItem,
            this.romanianToolStripMenuItem,
            this.germanToolStripMenuItem,
            this.italianToolStripMenuItem,
            this.dutchToolStripMenuItem,
            this.portugueseToolStripMenuItem,
            this.spanishToolStripMenuItem,
            this.turkishToolStripMenuItem,
            this.koreanToolStripMenuItem,
            this.polishToolStripMenuItem});
            this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
            this.languageToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.languageToolStripMenuItem.Text = "Language";
            // 
            // englishToolStripMenuItem
            // 
            this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
            this.englishToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.englishToolStripMenuItem.Text = "English";
            // 
            // frenchToolStripMenuItem
            // 
            this.frenchToolStripMenuItem.Name = "frenchToolStripMenuItem";
            this.frenchToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.frenchToolStripMenuItem.Text = "French";
            // 
            // sChineseToolStripMenuItem
            // 
            this.sChineseToolStripMenuItem.Name = "sChineseToolStripMenuItem";
            this.sChineseToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.sChineseToolStripMenuItem.Text = "SChinese";
            // 
            // tChineseToolStripMenuItem
            // 
            this.tChineseToolStripMenuItem.Name = "tChineseToolStripMenuItem";
            this.tChineseToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.tChineseToolStripMenuItem.Text = "TChinese";
            // 
            // japaneseToolStripMenuItem
            // 
            this.japaneseToolStripMenuItem.Name = "japaneseToolStripMenuItem";
            this.japaneseToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.japaneseToolStripMenuItem.Text = "Japanese";
            // 
            // czechToolStripMenuItem
            // 
            this.czechToolStripMenuItem.Name = "czechToolStripMenuItem";
            this.czechToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.czechToolStripMenuItem.Text = "Czech";
            // 
            // romanianToolStripMenuItem
            // 
            this.romanianToolStripMenuItem.Name = "romanianToolStripMenuItem";
            this.romanianToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.romanianToolStripMenuItem.Text = "Romanian";
            // 
            // germanToolStripMenuItem
            // 
            this.germanToolStripMenuItem.Name = "germanToolStripMenuItem";
            this.germanToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.germanToolStripMenuItem.Text = "German";
            // 
            // italianToolStripMenuItem
            // 
            this.italianToolStripMenuItem.Name = "italianToolStripMenuItem";
            this.italianToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.italianToolStripMenuItem.Text = "Italian";
            // 
            // dutchToolStripMenuItem
            // 
            this.dutchToolStripMenuItem.Name = "dutchToolStripMenuItem";
            this.dutchToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.dutchToolStripMenuItem.Text = "Dutch";
            // 
            // portugueseToolStripMenuItem
            // 
            this.portugueseToolStripMenuItem.Name = "portugueseToolStripMenuItem";
            this.portugueseToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.portugueseToolStripMenuItem.Text = "Portuguese";
            // 
            // spanishToolStripMenuItem
            // 
            this.spanishToolStripMenuItem.Name = "spanishToolStripMenuItem";
            this.spanishToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.spanishToolStripMenuItem.Text = "Spanish";
            // 
            // turkishToolStripMenuItem
            // 
            this.turkishToolStripMenuItem.Name = "turkishToolStripMenuItem";
            this.turkishToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.turkishToolStripMenuItem.Text = "Turkish";
            // 
            // koreanToolStripMenuItem
            // 
            this.koreanToolStripMenuItem.Name = "koreanToolStripMenuItem";
            this.koreanToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.koreanToolStripMenuItem.Text = "Korean";
            // 
            // polishToolStripMenuItem
            // 
            this.polishToolStripMenuItem.Name = "polishToolStripMenuItem";
            this.polishToolStripMenuItem.Size = new System.Drawing.Size(142, 22);
            this.polishToolStripMenuItem.Text = "Polish";
            // 
            // knowlegdeBaseToolStripMenuItem
            // 
            this.knowlegdeBaseToolStripMenuItem.Name = "knowlegdeBaseToolStripMenuItem";
            this.knowlegdeBaseToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.knowlegdeBaseToolStripMenuItem.Text = "Knowledge Base";
            this.knowlegdeBaseToolStripMenuItem.Click += new System.EventHandler(this.knowlegdeBaseToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.helpToolStripMenuItem.Text = "Help";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // statusPanel
            // 
            this.statusPanel.Controls.Add(this.label3);
            this.statusPanel.Controls.Add(this.label2);
            this.statusPanel.Controls.Add(this.label1);
            this.statusPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusPanel.Location = new System.Drawing.Point(0, 741);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Size = new System.Drawing.Size(1049, 26);
            this.statusPanel.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label3.Location = new System.Drawing.Point(632, 3);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(855, 20);
            this.label3.TabIndex = 2;
            this.label3.Text = "Download";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.Location = new System.Drawing.Point(270, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(358, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "Session";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(263, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Time";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // browser
            // 
            this.browser.ActivateBrowserOnCreation = true;
            this.browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.browser.Location = new System.Drawing.Point(0, 0);
            this.browser.Name = "browser";
            this.browser.Size = new System.Drawing.Size(1049, 741);
            this.browser.TabIndex = 2;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // BrowserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1049, 767);
            this.Controls.Add(this.browser);
            this.Controls.Add(this.statusPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "BrowserForm";
            this.Text = "DalmeTor Server Administration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BrowserForm_FormClosing);
            this.contextMenuTray.ResumeLayout(false);
            this.statusPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.NotifyIcon notifyIconTray;
        private System.Windows.Forms.ContextMenuStrip contextMenuTray;
        private System.Windows.Forms.ToolStripMenuItem startAdministratorToolStripMenuItem;
        private System.Windows.Forms.Panel statusPanel;
        private CefSharp.WinForms.ChromiumWebBrowser browser;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolStripMenuItem startStopServerToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startTrayAutomaticToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem useDefaultBrowserToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem languageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem englishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem frenchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sChineseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tChineseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem japaneseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem czechToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem romanianToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem germanToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem italianToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dutchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem portugueseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem spanishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem turkishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem koreanToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem polishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem knowlegdeBaseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
    }
}
