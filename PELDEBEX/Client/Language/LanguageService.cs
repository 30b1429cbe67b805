using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace PELDEBEX.Client.Language
{
    public delegate void LanguageChangedDlg(object sender, string newLanguage);

    /// <summary>
    /// The user interface strings, read from the language file shipped beside the program
    /// (Language/&lt;language&gt;.xml: &lt;string key="..."&gt;text&lt;/string&gt;); a key that the file lacks stands for itself.
    /// </summary>
    public static class LanguageService
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        private static string language;

        /// <summary>The gap, in pixels, that screens leave between a label and the value placed after it.</summary>
        public static int LabelSpace = 4;

        public static event LanguageChangedDlg OnLanguageChanged;

        static LanguageService()
        {
            Load("en");
        }

        /// <summary>True once a language file has been read; controls then take their captions from it.</summary>
        public static bool Enabled { get; private set; }

        public static string Language { get { return language; } }

        /// <summary>Reads the language file and tells every listener.</summary>
        public static void Load(string newLanguage)
        {
            string file = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language"), newLanguage + ".xml");
            lock (strings)
            {
                strings.Clear();
                if (File.Exists(file))
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(file);
                    foreach (XmlElement element in document.SelectNodes("/strings/string"))
                        strings[element.GetAttribute("key")] = element.InnerText;
                }
                Enabled = File.Exists(file);
            }
            language = newLanguage;
            LanguageChangedDlg handler = OnLanguageChanged;
            if (handler != null)
                handler(null, newLanguage);
        }

        public static string GetString(string key)
        {
            if (key == null)
                return string.Empty;
            string text;
            lock (strings)
                return strings.TryGetValue(key, out text) ? text : key;
        }
    }
}
