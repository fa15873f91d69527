// Stand-in for the I2 Localization plug-in (I2.Loc): LocalizationManager and the language data, read once from Localization.csv next to the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string currentLanguage = "English";

        // The current language; only a language the data has is taken (matched as HasLanguage does), others are ignored.
        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                string language = LanguageData.Find(value, true);
                if (language != null)
                    currentLanguage = language;
            }
        }

        // Case-insensitive; with AllowDiscartingRegion "English (Canada)" also matches "English".
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true)
        {
            // Initialize is ignored in this stub, whose data loads on first access; in I2
            // Localization it makes the manager initialize its language sources first.
            return LanguageData.Find(Language, AllowDiscartingRegion) != null;
        }

        public static List<string> GetAllLanguages()
        {
            return new List<string>(LanguageData.Languages);
        }

        // The term's text in the current language, or null when the term or its text is unknown.
        public static string GetTermTranslation(string Term)
        {
            string[] texts;
            if (Term == null || !LanguageData.Terms.TryGetValue(Term, out texts))
                return null;
            int index = LanguageData.Languages.IndexOf(currentLanguage);
            if (index < 0 || index >= texts.Length || string.IsNullOrEmpty(texts[index]))
                return null;
            return texts[index];
        }
    }

    // The game's language data: Localization.csv, header "Key,<language>,<language>...", a row per term.
    static class LanguageData
    {
        public const string FileName = "Localization.csv";

        static List<string> languages;
        static Dictionary<string, string[]> terms;

        public static List<string> Languages
        {
            get { Load(); return languages; }
        }

        public static Dictionary<string, string[]> Terms
        {
            get { Load(); return terms; }
        }

        static void Load()
        {
            if (languages != null)
                return;
            List<string> names = new List<string>();
            Dictionary<string, string[]> table = new Dictionary<string, string[]>();
            // This stub reads its terms from this CSV file beside the program, while I2
            // Localization reads them from its LanguageSource assets.
            string path = Path.Combine(AppContext.BaseDirectory, FileName);
            if (File.Exists(path))
            {
                List<List<string>> rows = ParseCsv(File.ReadAllText(path, Encoding.UTF8));
                if (rows.Count > 0)
                {
                    for (int i = 1; i < rows[0].Count; i++)
                        names.Add(rows[0][i].Trim());
                    for (int r = 1; r < rows.Count; r++)
                    {
                        List<string> row = rows[r];
                        if (row.Count == 0 || row[0].Length == 0)
                            continue;
                        string[] texts = new string[names.Count];
                        for (int i = 0; i < names.Count; i++)
                            texts[i] = i + 1 < row.Count ? row[i + 1] : string.Empty;
                        table[row[0]] = texts;
                    }
                }
            }
            else
            {
                UnityEngine.Debug.LogError("I2 Localization: " + path + " not found.");
            }
            terms = table;
            languages = names;
        }

        // The data's spelling of language, or null when it has none.
        public static string Find(string language, bool allowDiscardingRegion)
        {
            if (string.IsNullOrEmpty(language))
                return null;
            foreach (string name in Languages)
            {
                if (string.Equals(name, language.Trim(), StringComparison.OrdinalIgnoreCase))
                    return name;
            }
            if (allowDiscardingRegion)
            {
                string bare = WithoutRegion(language);
                foreach (string name in Languages)
                {
                    if (string.Equals(WithoutRegion(name), bare, StringComparison.OrdinalIgnoreCase))
                        return name;
                }
            }
            return null;
        }

        static string WithoutRegion(string language)
        {
            int paren = language.IndexOf('(');
            return (paren >= 0 ? language.Substring(0, paren) : language).Trim();
        }

        // RFC 4180 CSV: comma-separated fields; a quoted field may hold commas, line breaks and "" for a quote.
        public static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            bool rowHasData = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                        quoted = false;
                }
                else if (c == '"')
                {
                    quoted = true;
                    rowHasData = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    rowHasData = true;
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    if (rowHasData || field.Length > 0)
                    {
                        row.Add(field.ToString());
                        rows.Add(row);
                    }
                    row = new List<string>();
                    field.Clear();
                    rowHasData = false;
                }
                else if (c != '\uFEFF' || i > 0)
                {
                    field.Append(c);
                }
            }
            if (rowHasData || field.Length > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
