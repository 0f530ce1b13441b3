// Stand-in for CefSharp.WinForms.ChromiumWebBrowser: no Chromium, a read-only text box that shows
// the text of what it loads over HTTP, or the html handed to LoadHtml. A failed load raises
// LoadError; a load that a newer one replaces raises LoadError with Aborted, as Chromium does.
// A key pressed in it goes to KeyboardHandler.OnKeyEvent as RawKeyDown.
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : TextBox, IWebBrowser
    {
        private class MainFrame : IFrame
        {
            public bool IsMain => true;
        }

        private int _loads;
        private string _address;

        public ChromiumWebBrowser()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Both;
        }

        public bool ActivateBrowserOnCreation { get; set; }
        public bool IsBrowserInitialized { get; private set; }
        public IRequestHandler RequestHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }

        public event EventHandler IsBrowserInitializedChanged;
        // No JavaScript runs here, so no page ever writes to the console.
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<LoadErrorEventArgs> LoadError;

        public void Load(string url)
        {
            _address = url;
            int load = Interlocked.Increment(ref _loads);
            SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
            Task.Run(() =>
            {
                string text = null;
                LoadErrorEventArgs error = null;
                try
                {
                    using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        text = client.DownloadString(url);
                    }
                }
                catch (WebException ex)
                {
                    bool refused = ex.Status == WebExceptionStatus.ConnectFailure;
                    error = new LoadErrorEventArgs(new MainFrame(), refused ? CefErrorCode.ConnectionRefused : CefErrorCode.Failed,
                        refused ? "net::ERR_CONNECTION_REFUSED" : "net::ERR_FAILED", url);
                }

                context.Post(_ =>
                {
                    if (load != _loads)
                    {
                        LoadError?.Invoke(this, new LoadErrorEventArgs(new MainFrame(), CefErrorCode.Aborted, "net::ERR_ABORTED", url));
                    }
                    else if (error != null)
                    {
                        LoadError?.Invoke(this, error);
                    }
                    else
                    {
                        Text = text;
                    }
                }, null);
            });
        }

        /// <summary>
        /// base64Encode is ignored and the html is shown as plain text. In CefSharp the flag
        /// chooses how the html is encoded into a data URI that Chromium renders.
        /// </summary>
        public bool LoadHtml(string html, bool base64Encode = false)
        {
            Interlocked.Increment(ref _loads);
            Text = html;
            return true;
        }

        public void Reload()
        {
            if (_address != null)
            {
                Load(_address);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            IsBrowserInitialized = true;
            IsBrowserInitializedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // The browser is null and the modifiers are always None here. CefSharp passes the real
            // browser and the held Shift, Ctrl and Alt flags.
            KeyboardHandler?.OnKeyEvent(this, null, KeyType.RawKeyDown, (int)e.KeyCode, e.KeyValue, CefEventFlags.None, false);
        }
    }
}
