using UnityEngine;
using TMPro;

namespace Lean
{
    /// <summary>This component allows you to display LeanLocalization translations using a TextMeshProUGUI component.</summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    [AddComponentMenu("Lean/Localized TMP")]
    [ExecuteInEditMode]
    public class LeanLocalizedTMP : LeanLocalizedBehaviour
    {
        public bool AllowFallback;
        public string FallbackText;

        public override void UpdateTranslation(LeanTranslation translation)
        {
            var text = GetComponent<TextMeshProUGUI>();

            if (translation != null)
            {
                text.text = translation.Text;
            }
            else if (AllowFallback == true)
            {
                // With no translation and no fallback, the current text stays.
                text.text = FallbackText;
            }
        }

        /// <summary>
        /// Switches the label to another phrase and shows it at once in the current language; a
        /// later language change follows the new phrase.
        /// </summary>
        public void SetPhraseName(string phraseName)
        {
            PhraseName = phraseName;

            GetComponent<TextMeshProUGUI>().text = LeanLocalization.GetTranslationText(phraseName);
        }
    }
}
