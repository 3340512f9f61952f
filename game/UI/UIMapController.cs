/*
 * Handles taps on map zones. An available zone opens the visit popup for a girl there. A locked
 * zone opens the same popup in Locked mode, and its confirm callback asks the server to unlock the
 * zone and then refreshes the map. The lifecycle overrides only bind the window.
 */
using System.Linq;
using Data;
using Data.Localization;
using DG.Tweening;
using Map;
using Server;
using Sound;
using Tutorial;
using UnityEngine;

namespace UI
{
    public class UIMapController : UIBaseController
    {
        private UIMapWindow window;

        protected override UIBaseWindow Window => window;

        public override void InitWindow(GameObject windowInst)
        {
            window = windowInst.GetComponent<UIMapWindow>();
        }

        public override void OnInit()
        {
        }

        public override void OnShowWindow()
        {
        }
        
        public override void OnHideWindow()
        {
        }
        
        public void OnZoneClick(Zone zone, GirlStaticData girl)
        {
            SoundManager.Instance.PlaySound("tap_1");
            
            // Zone state comes from the player's data, keyed by the tapped zone's type.
            var zoneData = MainInterface.Instance.PlayerData.ZonesData[zone.Type];
            if (zoneData.IsAvaliable)
            {
                // When no girl was passed, the first girl id at the zone is looked up in the
                // static girl list; if the zone reports no girls, girl stays null.
                if (girl == null)
                {
                    var girlsAtZone = MapGameplayManager.Instance.GetGirlsAtZone(zone.Type);
                    if (girlsAtZone != null)
                    {
                        var girlId = girlsAtZone.FirstOrDefault();
                        girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == girlId);
                    }
                }
                
                // The popup type comes from the gameplay manager's availability check, and the
                // popup's callback opens the dialog screen.
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.VisitGirlPopup, new VisitGirlPopupInfo()
                {
                    Type = CheckZoneAvaliability(zone),
                    ZoneData = zoneData,
                    Girls = MapGameplayManager.Instance.GetGirlsAtZone(zone.Type),
                    SelectedGirl = girl,
                    From = UIMainMenuButtonType.Map
                }, 1, 
                (p) => 
                {
                    Dialog.DialogGameplayManager.Instance.ShowDialogScreen();
                });
            }
            else
            {
                // A locked zone shows the girl it unlocks, found by the id in its ZoneInfo.
                var girlToUnlock = StaticData.Data.Girls.FirstOrDefault(x => x.Id == zoneData.ZoneInfo.UnlockedGirl);
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.VisitGirlPopup, new VisitGirlPopupInfo()
                {
                    Type = VisitGirlPopupType.Locked,
                    SelectedGirl = girlToUnlock,
                    ZoneData = zoneData,
                    From = UIMainMenuButtonType.Map
                }, 1,
                (p) =>
                {
                    SoundManager.Instance.PlaySound("zone_unlock");
                    // After the server call returns, the map is rebuilt through PrepareMap only
                    // when the zone names a girl to unlock; the window is refreshed in either
                    // case.
                    NewServerManager.Instance.UnlockZone((int)zoneData.ZoneInfo.Id, () =>
                    {
                        if (girlToUnlock != null)
                        {
                            MapGameplayManager.Instance.PrepareMap();
                            window.Refresh();
                        }
                        window.Refresh();
                    });
                });
            }
        }

        /// <summary>
        /// Passes through to MapGameplayManager, which decides the popup type for an available
        /// zone.
        /// </summary>
        private VisitGirlPopupType CheckZoneAvaliability(Zone zone)
        {
            return MapGameplayManager.Instance.CheckZoneAvaliability(zone);
        }
    }
}
