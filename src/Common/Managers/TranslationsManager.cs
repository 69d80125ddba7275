// Gives the translated text for a key from the loaded table, or the caller's fallback when no
// table holds the key.
using System;
using System.Collections.Generic;

namespace Common.Managers
{
    public class TranslationsManager : Manager
    {
        [Serializable]
        public class Translation
        {
            public string key;
            public string text;
        }

        public List<Translation> translations = new List<Translation>();

        public string GetText(string key, string fallback)
        {
            Translation found = translations.Find(translation => translation.key == key);
            return found != null ? found.text : fallback;
        }

        public string GetConnectionErrorText()
        {
            return GetText("error.connection", "Check your internet connection and try again.");
        }
    }
}
