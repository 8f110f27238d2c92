/*
 * Localizes a UI Text by keeping its authored text as the key. The key is read in Awake and
 * translated through Lang.Instance in Start, and again whenever Lang.OnLanguageUpdate fires until
 * OnDestroy unsubscribes. Lang.Instance must be set before Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Localization
{
    [RequireComponent(typeof(Text))]
    public class UITextLocalize : MonoBehaviour
    {
        string languageKey;
        Text uitext;

        private void Awake()
        {
            uitext = GetComponent<Text>();

            if (uitext == null)
            {
                Debug.LogWarning(gameObject.name + "has TextLocalizer but no UI.Text component attached.");
            }
            else
            {
                languageKey = uitext.text;
            }
        }

        private void Start()
        {
            Lang.OnLanguageUpdate += onUpdateLanguage;
            uitext.text = Lang.Instance.GetText(languageKey);
        }

        private void OnDestroy()
        {
            Lang.OnLanguageUpdate -= onUpdateLanguage;
        }

        void onUpdateLanguage()
        {
            uitext.text = Lang.Instance.GetText(languageKey);
        }
    }
}
