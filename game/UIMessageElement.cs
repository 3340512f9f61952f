/*
 * Fills one message row from static data, looking up the girl and the photo by id. Clicking its
 * button hands the message, girl, photo and lock flag to the callback.
 */
using System;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using Sound;
using UnityEngine;
using UnityEngine.UI;

public class UIMessageElement : MonoBehaviour
{
    [SerializeField] private Image girlIcon;
    [SerializeField] private Text girlName;
    [SerializeField] private Text messageText;
    [SerializeField] private Button nextButton;
    [SerializeField] private Image nextButtonImage;
    [SerializeField] private Image photoIndicatorImage;

    private MessageStaticData info; 
    private GirlStaticData girl;
    private PhotoStaticData photo;

    private Action<MessageStaticData, GirlStaticData, PhotoStaticData, bool> callback;

    private bool isLocked;
    
    public void Init(MessageStaticData info, Action<MessageStaticData, GirlStaticData, PhotoStaticData, bool> callback, bool isLocked)
    {
        this.info = info;
        this.callback = callback;
        this.isLocked = isLocked;

        // A negative PhotoId or GirlId skips the lookup, and the field keeps its current value,
        // which is null on a fresh element. FirstOrDefault also gives null when no id matches, and
        // then the girl's icon and name are left untouched.
        if (info.PhotoId >= 0)
        {
            photo = StaticData.Data.Photos.FirstOrDefault(x => x.Id == info.PhotoId);
        }
        
        if (info.GirlId >= 0)
        {
            girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == info.GirlId);
            if (girl != null)
            {
                girlIcon.sprite = girl.Icon;
                girlName.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(girl.Name);
            }

        }

        if (info != null)
        {
            messageText.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(info.TextKey);
        }
        
        // Only GirlPhoto messages get an interactable button and its arrow; other messages still
        // get the listener but cannot be clicked.
        nextButtonImage.gameObject.SetActive(info.Type == MessageType.GirlPhoto);
        
        nextButton.interactable = (info.Type == MessageType.GirlPhoto);
        nextButton.onClick.AddListener(OnNextButtonClick);
        
        // The indicator shows whenever a photo was found, whatever the message type.
        photoIndicatorImage.gameObject.SetActive(photo != null);
    }

    private void OnNextButtonClick()
    {
        // isLocked is passed through unchanged for the receiver to act on.
        callback?.Invoke(info, girl, photo, isLocked);
    }
}
