// Stand-in for CefSharp: the types and members of the CefSharp API that PriraRo uses, with
// CefSharp's names and parameters. There is no Chromium here; see ChromiumWebBrowser.cs.
namespace CefSharp
{
    public interface IBrowser { }

    /// <summary>
    /// Only IsMain is declared here; CefSharp's IFrame also gives the frame's URL and name and can
    /// run script.
    /// </summary>
    public interface IFrame
    {
        bool IsMain { get; }
    }

    public interface IRequest
    {
        string Url { get; }
    }

    public interface IPopupFeatures { }

    public interface IWindowInfo { }

    public interface IBrowserSettings { }

    public interface IContextMenuParams { }

    public interface IMenuModel
    {
        bool Clear();
    }

    public interface IJsDialogCallback
    {
        void Continue(bool success, string userInput = null);
    }

    public interface IBeforeDownloadCallback
    {
        void Continue(string downloadPath, bool showDialog);
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
    }

    /// <summary>
    /// Only Reload is declared here, while CefSharp's IWebBrowser also declares Load and the
    /// browser's events.
    /// </summary>
    public interface IWebBrowser
    {
        void Reload();
    }

    public enum KeyType
    {
        RawKeyDown = 0
    }

    [System.Flags]
    public enum CefEventFlags
    {
        None = 0
    }

    public enum WindowOpenDisposition
    {
        NewPopup = 7
    }

    public enum CefJsDialogType
    {
        Alert = 0,
        Confirm,
        Prompt
    }

    public enum CefErrorCode
    {
        Failed = -2,
        Aborted = -3,
        ConnectionRefused = -102
    }

    public interface IKeyboardHandler
    {
        bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
        bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
        void OnAfterCreated(IWebBrowser chromiumWebBrowser, IBrowser browser);
        bool DoClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnBeforeClose(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
    }

    public interface IJsDialogHandler
    {
        bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage);
    }

    public interface IDownloadHandler
    {
        bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
    }

    public interface IContextMenuHandler
    {
        void OnBeforeContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model);
    }

    /// <summary>
    /// Only Message is carried here; CefSharp's ConsoleMessageEventArgs also gives the log level,
    /// source and line of the message.
    /// </summary>
    public class ConsoleMessageEventArgs : System.EventArgs
    {
        public ConsoleMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public class LoadErrorEventArgs : System.EventArgs
    {
        public LoadErrorEventArgs(IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IFrame Frame { get; private set; }
        public CefErrorCode ErrorCode { get; private set; }
        public string ErrorText { get; private set; }
        public string FailedUrl { get; private set; }
    }
}
