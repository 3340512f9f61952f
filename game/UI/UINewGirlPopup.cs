/*
 * Init takes a GirlStaticData and shows the background of the zone matching the girl's default
 * zone, if one exists. It also shows her localised description and an instance of her standard
 * figure prefab, both looked up from her id. The close button is wired to the cancel callback and
 * the visit button to the confirm callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UINewGirlPopup : UIBasePopup
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button shadow;
        [SerializeField] private Image zoneBackground;
        [SerializeField] private Text description;
        [SerializeField] private RectTransform girlTransform;
        [SerializeField] private Button visitButton;
        
        [SerializeField] private List<GirlPositionAssociator> zonePositions;
        
        
        public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback,
            Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init(weight, data, confirmCallback, cancelCallback, order);

            var girlData = (GirlStaticData) data;

            var zone = StaticData.Data.Zones.FirstOrDefault(x => x.Id == girlData.DefaultZone);

            // With no matching zone, the background keeps its current sprite.
            if (zone != null)
            {
                zoneBackground.sprite = (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(zone.BackgroundResId).GetResource();
            }

            description.text = Locale.Get($"girl_{girlData.Id}_description");

            // Resource keys are built from the girl id; for example, id 7 gives
            // "girl_7_description" and "empty_girl_7_full_standart".
            var girlResources = $"empty_girl_{girlData.Id}_full_standart";
            Instantiate((GameObject)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(girlResources).GetResource(), girlTransform, false);
            
            closeButton.onClick.AddListener(() =>
            {
                if (cancelCallback != null)
                {
                    cancelCallback.Invoke(this);
                }
            });
            
            visitButton.onClick.AddListener(() =>
            {
                if (confirmCallback != null)
                {
                    confirmCallback.Invoke(this);
                }
            });
        }
        

        [Serializable]
        private class GirlPositionAssociator
        {
            public ZoneType ZoneType;
            public Vector2 Position;
        }
    }

    /// <summary>
    /// Data passed to UIPhotoPopup. type picks photo or outfit mode, photoData is the photo to open
    /// within photosData, and girl with outfitData drive the outfit preview.
    /// </summary>
    public class NewPhotoPopupData
    {
        public NewPhotoPopupType type;
        public GirlStaticData girl;
        public PhotoStaticData photoData;
        public List<PhotoStaticData> photosData;
        /// <summary>
        /// notShowedPhotoCount and isLockedExist feed the photo slots' swipe availability, and they
        /// decide when buySlotsAction runs after a refused leftward swipe.
        /// </summary>
        public int notShowedPhotoCount;
        public bool isLockedExist;
        public GirlOutfitInfo outfitData;
        public Action buySlotsAction;
    }
}
