using System;
using System.Diagnostics;
using CefSharp;

namespace PriraRo
{
    /// <summary>
    /// Navigations that leave the console (an http or https host other than 127.0.0.1) open in the
    /// system browser and are cancelled here.
    /// </summary>
    public class ExternalBrowserRequestHandler : IRequestHandler
    {
        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            if (Uri.TryCreate(request.Url, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && uri.Host != "127.0.0.1")
            {
                Process.Start(uri.AbsoluteUri);
                return true;
            }

            return false;
        }
    }
}
