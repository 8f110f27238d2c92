/*
 * Treats the TextMesh's authored text as a localization key. Awake captures the key, and Start
 * subscribes to Lang.OnLanguageUpdate and shows the translation. Each later language change
 * translates again from the stored key, so Lang.Instance must exist before Start runs.
 */
using UnityEngine;

namespace Localization
{
    [RequireComponent(typeof(TextMesh))]
    public class TMTextLocalize : MonoBehaviour
    {
        string languageKey;
        TextMesh tmtext;

        private void Awake()
        {
            tmtext = GetComponent<TextMesh>();

            if (tmtext == null)
            {
                Debug.LogWarning(gameObject.name + "has TextLocalizer but no UI.Text component attached.");
            }
            else
            {
                languageKey = tmtext.text;
            }
        }

        private void Start()
        {
            Lang.OnLanguageUpdate += onUpdateLanguage;
            tmtext.text = Lang.Instance.GetText(languageKey);
        }

        private void OnDestroy()
        {
            Lang.OnLanguageUpdate -= onUpdateLanguage;
        }

        void onUpdateLanguage()
        {
            tmtext.text = Lang.Instance.GetText(languageKey);
        }
    }
}
