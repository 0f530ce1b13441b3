/*
 * Parses a language file of key=value lines into a map from LangItem to text, and answers lookups
 * from that map. Any item the file lacks gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace PriraRo
{
    /// <summary>
    /// The tray's texts, read from Tray\lang\&lt;file&gt; beside the program: one "rfItem=Text"
    /// line per item, UTF-8.
    /// </summary>
    public class Lang
    {
        /// <summary>
        /// Each member name must match a key in the language files exactly, because LoadLang maps
        /// keys with Enum.TryParse, which is case-sensitive here; renaming a member drops that line
        /// from every file.
        /// </summary>
        public enum LangItem
        {
            rfLaunchAdmin,
            rfStartServer,
            rfStopServer,
            rfUseSystemBrowser,
            rfStartAuto,
            rfLanguage,
            rfKnowledgeBase,
            rfHelp,
            rfExit,
            rfEnglish,
            rfFrench,
            rfSChinese,
            rfTChinese,
            rfJapanese,
            rfCzech,
            rfRomanian,
            rfGerman,
            rfItalian,
            rfDutch,
            rfPortuguese,
            rfSpanish,
            rfTurkish,
            rfKorean,
            rfPolish,
            rfServerStoped,
            rfDownload,
            rfUpload,
            rfSessions,
            rfRunningTime,
            rfCurrent,
            rf24hrs,
            rfTotal,
            rfDownloaded,
            rfUploaded,
            rfFiles
        }

        private Dictionary<LangItem, string> _texts = new Dictionary<LangItem, string>();

        /// <summary>
        /// Reads the file, such as "english.lng". A missing file throws and keeps the texts loaded
        /// before.
        /// </summary>
        public void LoadLang(string file)
        {
            string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\Tray\lang\" + file;
            // The whole file is parsed into a fresh map that is assigned only at the end, so a
            // read that throws leaves the earlier texts in place.
            Dictionary<LangItem, string> texts = new Dictionary<LangItem, string>();
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int equal = line.IndexOf('=');
                // equal > 0 skips lines with no '=' and lines that start with one. The text after
                // the first '=' may itself contain '='. For "rfExit = Exit" the key trims to
                // rfExit and the text to Exit. A repeated key keeps its last value, and unknown
                // keys are dropped.
                if (equal > 0 && Enum.TryParse(line.Substring(0, equal).Trim(), out LangItem item))
                {
                    texts[item] = line.Substring(equal + 1).Trim();
                }
            }

            _texts = texts;
        }

        public string GetLang(LangItem item)
        {
            return _texts.TryGetValue(item, out string text) ? text : "";
        }
    }
}
