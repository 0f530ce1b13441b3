using CefSharp;

namespace PriraRo
{
    /// <summary>
    /// Downloads continue under the suggested file name, with the save dialog shown.
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        public bool OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            callback.Continue(downloadItem.SuggestedFileName, true);
            return true;
        }
    }
}
