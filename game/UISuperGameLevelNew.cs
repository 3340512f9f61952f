/*
 * Shows one super date level. Its photo comes from the Photos entry matching the level's PhotoId,
 * and the button reads "start_match" when the level is open or "unlock" otherwise. The button
 * stays interactable in both states, so the callback receives open and locked levels alike.
 */
using System;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class UISuperGameLevelNew : MonoBehaviour
{
    [SerializeField] private Image photo;
    [SerializeField] private Button button;
    [SerializeField] private Text buttonText;

    private SuperDateStaticData data;
    private Action<SuperDateStaticData> callback;
    
    public void Init(SuperDateStaticData data, Action<SuperDateStaticData> callback)
    {
        this.callback = callback;
        this.data = data;

        // When no photo matches PhotoId, the previous sprite stays.
        var superPhoto = StaticData.Data.Photos.FirstOrDefault(x => x.Id == data.PhotoId);
        if (superPhoto != null)
        {
            photo.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(superPhoto.IconPhotoResId)
                .GetResource() as Sprite;
        }
        
        if (data.IsOpen)
        {
            buttonText.text = LocalizationManager.Instance.GetLocalizedText("start_match");
        }
        else
        {
            buttonText.text = LocalizationManager.Instance.GetLocalizedText("unlock");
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
