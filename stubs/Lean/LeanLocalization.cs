// Stand-in for Lean Localization: phrases with one translation per language, the current language, SetLanguage telling every LeanLocalizedBehaviour to update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
    [Serializable]
    public class LeanTranslation
    {
        public string Language;
        public string Text;
    }

    [Serializable]
    public class LeanPhrase
    {
        public string Name;
        public List<LeanTranslation> Translations = new List<LeanTranslation>();
        public LeanTranslation FindTranslation(string language) { return Translations.Find(t => t.Language == language); }
    }

    public class LeanLocalization : MonoBehaviour
    {
        public List<string> Languages = new List<string>();
        public List<LeanPhrase> Phrases = new List<LeanPhrase>();

        static LeanLocalization instance;
        static string currentLanguage;
        public static event Action OnLocalizationChanged;

        public static LeanLocalization Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("LeanLocalization");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<LeanLocalization>();
                }
                return instance;
            }
        }

        // The language set by SetLanguage; before any, the system language if it is one of Languages, else the first.
        public static string CurrentLanguage
        {
            get
            {
                if (!string.IsNullOrEmpty(currentLanguage)) return currentLanguage;
                var langs = Instance.Languages;
                string sys = Application.systemLanguage.ToString();
                return langs.Contains(sys) ? sys : langs.Count > 0 ? langs[0] : null;
            }
            set { Instance.SetLanguage(value); }
        }

        void Awake() { if (instance == null) instance = this; }
        void OnDestroy() { if (instance == this) instance = null; }

        public void SetLanguage(string newLanguage)
        {
            currentLanguage = newLanguage;
            OnLocalizationChanged?.Invoke();
        }

        // The host fills the phrases from the game's language_table with this, one call per row and language column.
        public static void AddPhrase(string language, string phraseName, string text)
        {
            var loc = Instance;
            if (string.IsNullOrEmpty(language) || string.IsNullOrEmpty(phraseName)) return;
            if (!loc.Languages.Contains(language)) loc.Languages.Add(language);
            if (text == null) return;
            var phrase = loc.Phrases.Find(p => p.Name == phraseName);
            if (phrase == null) { phrase = new LeanPhrase { Name = phraseName }; loc.Phrases.Add(phrase); }
            if (phrase.FindTranslation(language) == null) phrase.Translations.Add(new LeanTranslation { Language = language, Text = text });
        }

        public static LeanTranslation GetTranslation(string phraseName)
        {
            var phrase = Instance.Phrases.Find(p => p.Name == phraseName);
            return phrase == null ? null : phrase.FindTranslation(CurrentLanguage);
        }

        public static string GetTranslationText(string phraseName)
        {
            var t = GetTranslation(phraseName);
            return t == null ? null : t.Text;
        }
    }

    public abstract class LeanLocalizedBehaviour : MonoBehaviour
    {
        [SerializeField] string phraseName;

        public string PhraseName
        {
            get { return phraseName; }
            set { if (phraseName != value) { phraseName = value; UpdateLocalization(); } }
        }

        public abstract void UpdateTranslation(LeanTranslation translation);

        public void UpdateLocalization() { UpdateTranslation(LeanLocalization.GetTranslation(phraseName)); }

        protected virtual void OnEnable()
        {
            LeanLocalization.OnLocalizationChanged += UpdateLocalization;
            UpdateLocalization();
        }

        protected virtual void OnDisable() { LeanLocalization.OnLocalizationChanged -= UpdateLocalization; }
    }
}
