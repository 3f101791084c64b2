using System.Collections.Generic;

namespace DorriLia.Resources
{
    /// <summary>
    /// The texts of the chosen language, by text id.
    /// </summary>
    public static class LocaleDictionary
    {
        private static Dictionary<int, string> _Dictionary = new Dictionary<int, string>();
        private static string _LanguageName = "";
        private static string _LanguageCode = "";
        private static float _Version;

        /// <summary>
        /// Installs the texts of a language pack in place of the ones before.
        /// </summary>
        public static void SetLocaleDictionary(Dictionary<int, string> dictionary, string languageName, string languageCode, float version)
        {
            _Dictionary = dictionary;
            _LanguageName = languageName;
            _LanguageCode = languageCode;
            _Version = version;
        }
    }
}
