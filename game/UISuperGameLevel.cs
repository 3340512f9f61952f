/*
 * Shows one super date level for a girl. The photo is loaded by a resource id built from the girl
 * id and level. The button's label and state depend on whether the level is open and how it
 * compares with the girl's CurrentSuperDate. A click passes the level data to the callback.
 */
using System;
using Core;
using Data;
using Data.Localization;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UISuperGameLevel : MonoBehaviour
{
    [SerializeField] private Image photo;
    [SerializeField] private Button button;
    [SerializeField] private Text buttonText;
    [SerializeField] private Image bluredPhoto;
    [SerializeField] private Image lockImage;
    [SerializeField] private Sprite lockedSprite;
    [SerializeField] private Sprite unlockedSprite;

    private SuperDateStaticData data;
    private GirlStaticData girlInfo;
    private Action<SuperDateStaticData> callback;
    
    public void Init(GirlStaticData girlInfo, SuperDateStaticData data, Action<SuperDateStaticData> callback)
    {
        this.callback = callback;
        this.data = data;
        this.girlInfo = girlInfo;
        
        // For example, girl 4 and level 2 give the resource id "girl_4_super_date_2_image".
        photo.sprite = ResourceManager.Instance
            .GetResource<BaseResourceData>($"girl_{girlInfo.Id}_super_date_{data.Level}_image")
            .GetResource() as Sprite;
        
        // Re-enabled on every Init because the branches below only ever turn it off.
        button.interactable = true;
        if (data.IsOpen)
        {
            bluredPhoto.gameObject.SetActive(false);
            lockImage.gameObject.SetActive(false);
            
            // Open levels at or below the current one are completed and disabled, except the last
            // level. For example, with MAX_SUPER_DATE_LEVEL 5 and current 5, level 5 still offers
            // a date.
            if (data.Level <= girlInfo.CurrentSuperDate && data.Level < StaticConsts.MAX_SUPER_DATE_LEVEL)
            {
                buttonText.text = LocalizationManager.Instance.GetLocalizedText("completed").ToUpper();
                button.interactable = false;
            }
            else
            {
                buttonText.text = LocalizationManager.Instance.GetLocalizedText("dialog_date_title").ToUpper();
            }
        }
        else
        {
            bluredPhoto.gameObject.SetActive(true);
            lockImage.gameObject.SetActive(true);
            
            // Only the level right after the current one can be unlocked. For example, with
            // current 2, level 3 shows "unlock", while level 4 shows "lock" and is disabled.
            if (data.Level - girlInfo.CurrentSuperDate == 1)
            {
                lockImage.sprite = unlockedSprite;
                buttonText.text = LocalizationManager.Instance.GetLocalizedText("unlock").ToUpper();
            }
            else
            {
                lockImage.sprite = lockedSprite;
                buttonText.text = LocalizationManager.Instance.GetLocalizedText("lock").ToUpper();
                button.interactable = false;
            }
        }
        
        button.onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        if (callback != null)
        {
            callback(data);
        }
    }
}
