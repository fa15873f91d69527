// Stand-in for the I2 Localization plug-in (I2.Loc): LanguageSource, Localize and ScriptLocalization over the game's language data.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource : MonoBehaviour
    {
        // The languages of the game's data (Localization.csv), in its column order.
        public List<string> GetLanguages()
        {
            return LocalizationManager.GetAllLanguages();
        }
    }

    public class Localize : MonoBehaviour
    {
        // The text being localized, for callbacks that modify it (see CallbackNotification).
        public static string MainTranslation;
    }

    public static class ScriptLocalization
    {
        // The term's text in the current language, or the term itself when there is none.
        public static string Get(string Term)
        {
            return LocalizationManager.GetTermTranslation(Term) ?? Term;
        }
    }
}
