/*
 * Each handled dialog is shown modally and its callback is continued with the answer before true
 * is returned. Returning false hands any other dialog type back to Chromium's own handling.
 */
using System.Windows.Forms;
using CefSharp;

namespace PriraRo
{
    /// <summary>
    /// JavaScript alert and confirm in WinForms message boxes. Prompt is left to the browser.
    /// </summary>
    public class CustomJsDialogHandler : IJsDialogHandler
    {
        public bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            if (dialogType == CefJsDialogType.Alert)
            {
                MessageBox.Show(messageText);
                // An alert has only one answer, so the callback always continues with true once
                // the box is closed.
                callback.Continue(true);
                return true;
            }

            if (dialogType == CefJsDialogType.Confirm)
            {
                // OK gives true to the page's confirm call; Cancel, or closing the box, gives
                // false.
                callback.Continue(MessageBox.Show(messageText, "", MessageBoxButtons.OKCancel) == DialogResult.OK);
                return true;
            }

            return false;
        }
    }
}
