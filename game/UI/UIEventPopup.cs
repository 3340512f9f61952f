/*
 * Init takes an EventInfo as data and shows the one inspector-linked decoration whose id matches
 * the event. It also shows the localised title and the image loaded from the event's resource id.
 * The confirm button reports through the confirm callback, while the close button and the backdrop
 * report through the cancel callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Data.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Links an event id to the object shown for that event; the entries are set in the inspector.
    /// </summary>
    [Serializable]
    public class UIEventAssociator
    {
        public int EventId;
        public RectTransform EventTransform;
    }
    
    
    public class UIEventPopup : UIBasePopup
    {
        [SerializeField] private Button confirmButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button shadowButton;
        [SerializeField] private Text popupTitle;
        [SerializeField] private Image image;

        [SerializeField] private List<UIEventAssociator> events;
        private EventInfo info;
        
        public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback,
            Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init(weight, data, confirmCallback, cancelCallback, order);
            // A data object of any other type throws an InvalidCastException here.
            info = (EventInfo)data;

            if (events != null)
            {
                // Everything is hidden first, so at most one decoration is visible: the first
                // entry whose id matches, or none when no entry does.
                foreach (var item in events)
                {
                    item.EventTransform.gameObject.SetActive(false);
                }

                var e = events.FirstOrDefault(x => x.EventId == info.Id);
                if (e != null)
                {
                    e.EventTransform.gameObject.SetActive(true);
                }
            }
            
            popupTitle.text = Locale.Get(info.TitleKey);
            confirmButton.onClick.AddListener(OnConfirmButtonClick);
            closeButton.onClick.AddListener(OnCancelButtonClick);
            shadowButton.onClick.AddListener(OnCancelButtonClick);

            image.sprite = (Sprite) Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(info.ImageURL).GetResource();
        }
        

        private void OnConfirmButtonClick()
        {
            if (confirmCallback != null)
            {
                confirmCallback.Invoke(this);
            }
        }

        private void OnCancelButtonClick()
        {
            if (cancelCallback != null)
            {
                cancelCallback.Invoke(this);
            }
        }
    }
}
