/*
 * Shows one photo thumbnail with a lock shade, a favorite star and a play icon for animated
 * photos. A click on the photo hands the photo and lock flag to one callback. The star toggles the
 * favorite flag and reports it to a second callback.
 */
using System;
using Core;
using Data;
using Sound;
using UnityEngine;
using UnityEngine.UI;

public class UIPhotoElement : MonoBehaviour
{
    [SerializeField] private Image photo;
    [SerializeField] private Image starIcon;
    [SerializeField] private Image playIcon;
    [SerializeField] private Button button;
    [SerializeField] private Button starButton;
    [SerializeField] private Sprite favoriteStar;
    [SerializeField] private Sprite notFavoriteStar;
    [SerializeField] private Image lockedShadow;
    
    private PhotoStaticData info;

    private Action<PhotoStaticData, bool> callback;
    private Action<int, bool> starButtonCallback;
    private bool isLocked;
    
    public void Init(PhotoStaticData info, Action<PhotoStaticData, bool> callback, bool isLocked, Action<int, bool> starButtonCallback)
    {
        this.info = info;
        this.callback = callback;
        this.starButtonCallback = starButtonCallback;
        this.isLocked = isLocked;
        
        lockedShadow.gameObject.SetActive(isLocked);
        starIcon.sprite = info.IsFavorite ? favoriteStar : notFavoriteStar;
        photo.sprite = info.Icon;
        
        button.onClick.AddListener(OnPhotoClick);
        starButton.onClick.AddListener(OnStarButtonClick);

        if (info.IsAnimated)
        {
            playIcon.gameObject.SetActive(true);
        }
        else
        {
            playIcon.gameObject.SetActive(false);   
        }
    }

    private void OnStarButtonClick()
    {
        Singleton<SoundManager>.Instance.PlaySound("tap_interface");
        // IsFavorite is changed on the PhotoStaticData object passed to Init, so other holders of
        // that object see the new value; the callback gets the id and the new state.
        info.IsFavorite = !info.IsFavorite;
        starIcon.sprite = info.IsFavorite ? favoriteStar : notFavoriteStar;
        
        starButtonCallback?.Invoke(info.Id, info.IsFavorite);
    }

    private void OnPhotoClick()
    {
        // Clicks are reported even for locked photos, and the receiver decides what a locked click
        // does.
        callback?.Invoke(info, isLocked);
    }
}
