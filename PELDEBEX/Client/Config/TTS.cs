using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PELDEBEX.Client.Config
{
    /// <summary>
    /// The text-to-speech reader: an outside program (appSettings TextToSpeechProgram) that reads the
    /// selected text aloud when it gets its play keys (TextToSpeechPlayKeys, TextToSpeechStopKeys:
    /// virtual key codes, comma separated).
    /// </summary>
    public class TTS
    {
        private static readonly TTS instance = new TTS();

        public static TTS instanceOf() { return instance; }

        private static string Program { get { return ConfigurationManager.AppSettings["TextToSpeechProgram"]; } }

        public bool IsTextToSpeechInstalled() { return !string.IsNullOrEmpty(Program) && File.Exists(Program); }

        public bool IsTextToSpeechRunning()
        {
            return IsTextToSpeechInstalled() && Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Program)).Length > 0;
        }

        public int[] PlayKeyCodes { get { return Keys("TextToSpeechPlayKeys"); } }

        public int[] StopKeyCodes { get { return Keys("TextToSpeechStopKeys"); } }

        private static int[] Keys(string setting)
        {
            string value = ConfigurationManager.AppSettings[setting];
            return string.IsNullOrEmpty(value) ? new int[0] : value.Split(',').Select(k => int.Parse(k.Trim())).ToArray();
        }
    }
}
