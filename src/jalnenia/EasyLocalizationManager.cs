using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace jalnenia
{
    /// <summary>
    /// The translation table, Data/Localization/Translations.tsv: one column per language (the
    /// header names them, English first), one row per English text. Setting a language loads its
    /// column; a text with no entry in it stays English.
    /// </summary>
    public static class EasyLocalizationManager
    {
        public const string DefaultLanguage = "English";

        private static Dictionary<string, string> translations = new Dictionary<string, string>();

        public static string Language { get; private set; } = DefaultLanguage;

        public static string TablePath => Path.Combine(AppContext.BaseDirectory, "Data", "Localization", "Translations.tsv");

        /// <summary>
        /// False, leaving the language as it was, when the table has no column of that name. The
        /// table is small and read at once, so the task is complete when it is returned: texts
        /// shown right after setting the language are already translated.
        /// </summary>
        public static Task<bool> TrySetLanguage(string languageKey)
        {
            return Task.FromResult(SetLanguage(languageKey));
        }

        private static bool SetLanguage(string languageKey)
        {
            if (string.IsNullOrEmpty(languageKey) || !File.Exists(TablePath))
                return false;

            string[] lines = File.ReadAllLines(TablePath);
            if (lines.Length == 0)
                return false;

            string[] header = lines[0].Split('\t');
            int column = Array.IndexOf(header, languageKey);
            if (column < 0)
                return false;

            var table = new Dictionary<string, string>();
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Split('\t');
                if (cells.Length <= column || cells[0].Length == 0 || cells[column].Length == 0)
                    continue;
                table[cells[0]] = cells[column];
            }

            translations = table;
            Language = languageKey;
            return true;
        }

        public static string GetLocalizedString(string text)
        {
            if (text == null)
                return null;
            return translations.TryGetValue(text, out string translated) ? translated : text;
        }
    }
}
