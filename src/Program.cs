/*
 * Runs the tray form on an STA thread, with its arguments joined by spaces.
 */
using System;
using System.Windows.Forms;

namespace PriraRo
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.Run(new BrowserForm(string.Join(" ", args)));
        }
    }
}
