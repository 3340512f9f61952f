/*
 * Drives a two-state language picker: a collapsed view with the current flag and a button, and an
 * expanded view with English and Russian buttons. Init places the views, shows the current
 * language's flag and opens in the collapsed view. The main button expands the picker. A language
 * button collapses it and switches the language through LocalizationManager, unless that language
 * is already current.
 */
using System.Runtime.CompilerServices;
using Core;
using Data.Localization;
using Sound;
using UnityEngine;
using UnityEngine.UI;

public class UILanguageComboBox : MonoBehaviour {
    [SerializeField] private Button mainButton;
    [SerializeField] private Button rusLanguageButton;
    [SerializeField] private Button engLanguageButton;
    [SerializeField] private RectTransform mainRect;
    [SerializeField] private RectTransform fullRect;
    [SerializeField] private Image mainLangImage;
    [SerializeField] private Image rusLangImage;
    [SerializeField] private Image engLangImage;
    [SerializeField] private Sprite rusSprite;
    [SerializeField] private Sprite engSprite;

    public void Init()
    {
        PlaceViews();

        // Languages other than English and Russian leave the main flag unchanged.
        switch (Locale.Current)
        {
            case LocalizationLanguage.English:
                mainLangImage.sprite = engSprite;
                break;
            case LocalizationLanguage.Russian:
                mainLangImage.sprite = rusSprite;
                break;
        }

        mainRect.gameObject.SetActive(true);
        fullRect.gameObject.SetActive(false);
        
        // Listeners are removed before adding, so repeated Init calls leave one handler per
        // button.
        mainButton.onClick.RemoveAllListeners();
        mainButton.onClick.AddListener(OnMainButtonClick);
        
        engLanguageButton.onClick.RemoveAllListeners();
        engLanguageButton.onClick.AddListener(OnEngButtonClick);
        
        rusLanguageButton.onClick.RemoveAllListeners();
        rusLanguageButton.onClick.AddListener(OnRusButtonClick);
    }

    /// <summary>
    /// No prefab is drawn here: the flag and its button go in the collapsed view, the two language
    /// buttons with their flags in the expanded one.
    /// </summary>
    private void PlaceViews()
    {
        // Reparenting runs only while both rects are empty, so it happens at most once even if
        // Init is called again.
        if (mainRect.childCount > 0 || fullRect.childCount > 0)
            return;
        foreach (Component item in new Component[] { mainButton, mainLangImage })
            item.transform.SetParent(mainRect, false);
        foreach (Component item in new Component[] { rusLanguageButton, engLanguageButton, rusLangImage, engLangImage })
            item.transform.SetParent(fullRect, false);
    }

    private void OnMainButtonClick()
    {
        Singleton<SoundManager>.Instance.PlaySound("tap_interface");
        switch (Locale.Current)
        {
            // The current language's flag stays white and the other one is grayed.
            case LocalizationLanguage.English:
                
                rusLangImage.color = Color.gray;
                engLangImage.color = Color.white;
                break;
            case LocalizationLanguage.Russian:
                rusLangImage.color = Color.white;
                engLangImage.color = Color.gray;
                break;
        }
        
        mainRect.gameObject.SetActive(false);
        fullRect.gameObject.SetActive(true);
    }

    private void OnEngButtonClick()
    {
        Singleton<SoundManager>.Instance.PlaySound("tap_interface");
        // Picking the current language only plays the sound and leaves the list open.
        if (Locale.Current == LocalizationLanguage.English)
        {
            return;
        }
        // The flag and the collapsed view are set before the language change is requested.
        mainLangImage.sprite = engSprite;
        
        mainRect.gameObject.SetActive(true);
        fullRect.gameObject.SetActive(false);
        
        Singleton<LocalizationManager>.Instance.ChangeLocalizationLanguage(LocalizationLanguage.English);
    }
    
    private void OnRusButtonClick()
    {
        Singleton<SoundManager>.Instance.PlaySound("tap_interface");
        if(Locale.Current == LocalizationLanguage.Russian)
        {
         return;
        }
        mainLangImage.sprite = rusSprite;
        
        mainRect.gameObject.SetActive(true);
        fullRect.gameObject.SetActive(false);
        
        Singleton<LocalizationManager>.Instance.ChangeLocalizationLanguage(LocalizationLanguage.Russian);
    }   
}
