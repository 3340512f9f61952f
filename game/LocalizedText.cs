/*
 * Fills the sibling Text from a localization key in the chosen letter case and refreshes it when
 * the language changes. The handler added in Awake is removed in OnDestroy, and both steps need
 * LocalizationManager.Instance to exist.
 */
using Data.Localization;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
    [SerializeField]
    private LocalizedTextType Type;

    [SerializeField]
    private string localizationKey;

    private Text text;

    private void Awake()
    {
        text = GetComponent<Text>();
        LocalizationManager.Instance.OnLocalizationLanguageChanged += OnLocalizationLanguageChanged;
    }

    private void OnLocalizationLanguageChanged()
    {
        // As in OnEnable, an empty key leaves the authored text.
        if (!string.IsNullOrEmpty(localizationKey))
        {
            SetLocalizationKey(localizationKey);
        }
    }

    /// <summary>
    /// Reapplies the stored key on every enable, including a key passed to SetLocalizationKey while
    /// the object was inactive.
    /// </summary>
    private void OnEnable()
    {
        if (text == null)
        {
            text = GetComponent<Text>();
        }

        if (!string.IsNullOrEmpty(localizationKey))
        {
            SetLocalizationKey(localizationKey);
        }
    }

    /// <summary>
    /// The key is stored even while text is null, so a later OnEnable or language change applies
    /// it. A Type outside the three cases leaves the text unchanged.
    /// </summary>
    public void SetLocalizationKey(string key)
    {
        localizationKey = key;
        if (text != null)
        {
            string newText = Locale.Get(key);

            switch (Type)
            {
                case LocalizedTextType.None:
                    text.text = newText;
                    break;
                case LocalizedTextType.LowerCase:
                    text.text = newText.ToLower();
                    break;
                case LocalizedTextType.UpperCase:
                    text.text = newText.ToUpper();
                    break;
            }
        }
    }

    private void OnDestroy()
    {
        LocalizationManager.Instance.OnLocalizationLanguageChanged -= OnLocalizationLanguageChanged;
    }
}
