using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriraRo.Tests
{
    /// <summary>
    /// Starts BrowserForm as Program does, in this test program's folder (the entry assembly's,
    /// as BrowserForm reads it), and reaches its private members.
    /// </summary>
    internal static class Tray
    {
        public static readonly string Dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        public static readonly string Settings = Path.Combine(Dir, "Tray", "settings.xml");

        /// <summary>Every URL handed to the system browser: xdg-open on PATH writes it here.</summary>
        public static readonly string Opened = Path.Combine(Dir, "opened.txt");

        /// <summary>
        /// Debian's Mono 6.8 finds xdg-open for Process.Start(url) but never runs it: it throws
        /// Win32Exception instead. Where that is so, what the system browser gets can't be seen.
        /// </summary>
        public static readonly bool SystemBrowserWorks;

        public const string NoSystemBrowser = "Process.Start(url) does not reach xdg-open on this Mono";

        static Tray()
        {
            string bin = Path.Combine(Dir, "xdg");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> '" + Opened + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            try
            {
                Process.Start("http://127.0.0.1:1/");
                SystemBrowserWorks = true;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                SystemBrowserWorks = false;
            }
        }

        /// <summary>
        /// Starts the tray with the given settings (none by default), no error log and nothing
        /// opened.
        /// </summary>
        public static BrowserForm Start(string args, string settings = null)
        {
            File.Delete(Settings);
            File.Delete(Path.Combine(Dir, "Tray", "app_errors.log"));
            File.Delete(Opened);
            if (settings != null)
            {
                File.WriteAllText(Settings, settings);
            }

            return new BrowserForm(args);
        }

        public static void Pump(Func<bool> until, double seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static string WaitOpened(int count = 1)
        {
            Pump(() => File.Exists(Opened) && File.ReadAllLines(Opened).Length >= count);
            return File.ReadAllText(Opened).Trim();
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static void Click(BrowserForm form, string item)
        {
            Get<ToolStripMenuItem>(form, item).PerformClick();
        }
    }
}
