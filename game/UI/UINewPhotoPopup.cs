/*
 * Shows a popup announcing a newly gained photo or outfit for a girl, filled from the
 * NewPhotoPopupData given to Init. Init casts the data and loads the selected zone's backdrop
 * sprite and the girl's prefab through the ResourceManager. It then fills the texts through
 * ShowPhoto or ShowOutfit. Close and shadow clicks report cancel, and the view button reports
 * confirm.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Data.Localization;
using System.Linq;
using Core;

namespace UI
{
    public class UINewPhotoPopup : UIBasePopup
    {
        [SerializeField] private Button viewButton; 
        [SerializeField] private Button closeButton;
        [SerializeField] private Button shadow;
        [SerializeField] private Text text;
        [SerializeField] private Text title;
        [SerializeField] private Image zoneImage;
        [SerializeField] private RectTransform girlTransform;

        private NewPhotoPopupData photoData;

        public override void Init (int weight, object data, System.Action<UIBasePopup> confirmCallback, System.Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init (weight, data, confirmCallback, cancelCallback, order);

            // The cast is unchecked, so data must be a NewPhotoPopupData; a null value passes the
            // cast but fails on the first photoData member access below.
            photoData = (NewPhotoPopupData)data;

            // With no selected zone, the image keeps the sprite the prefab already had. Example:
            // zone Id 3 loads resource key zone_3_popup_image.
            if (Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedZone != null)
            {
                zoneImage.sprite = (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(string.Format("zone_{0}_popup_image", (int)Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id)).GetResource();
            }

            string girlResource = string.Format("empty_girl_{0}_full_standart", photoData.girl.Id);

            // The girl prefab is created as a child of girlTransform, and passing false keeps its
            // local layout relative to that parent.
            Instantiate ((GameObject)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(girlResource).GetResource(), girlTransform, false);

            // Any type other than newPhoto is shown as an outfit.
            if (photoData.type == NewPhotoPopupType.newPhoto)
            {
                ShowPhoto ();
            } else
            {
                ShowOutfit ();
            }

            closeButton.onClick.AddListener (() => {
                if (cancelCallback != null)
                    cancelCallback (this);
            });

            shadow.onClick.AddListener (() => {
                if (cancelCallback != null)
                    cancelCallback (this);
            }); 

            viewButton.onClick.AddListener (() => {
                if (confirmCallback != null)
                    confirmCallback (this);
            });
        }

        private void ShowPhoto()
        {
            title.text = Locale.Get("new_photo_gained");

            // Takes the first GirlPhoto message whose PhotoId matches this photo; if none matches,
            // the text keeps its previous content and only the title changes.
            var photoMessage = StaticData.Data.Messages.FirstOrDefault (message => 
                message.Type == MessageType.GirlPhoto &&
                message.PhotoId == photoData.photoData.Id); 

            if (photoMessage != null)
            {
                text.text = Locale.Get (photoMessage.TextKey);
            }
        }

        private void ShowOutfit()
        {
            title.text = Locale.Get ("new_outfit_gained");
            text.text = Locale.Get("new_outfit_gained");
        }
    }
}
