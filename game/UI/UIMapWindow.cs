/*
 * Shows the map screen: a list of zones, each fed the girls currently at it, over a map image
 * whose sprite and tint follow the profile's time of day. Init stores the controller, fills the
 * zone list if it is empty and wires each zone's click to the controller. It then draws everything
 * through Refresh, which can be called again whenever the girls or the time change.
 */
using System;
using System.Collections.Generic;
using Data;
using Data.Localization;
using DG.Tweening;
using Map;
using Sound;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIMapWindow : UIBaseWindow
    {

        [SerializeField] private List<Zone> zones;
        [SerializeField] private Image map;
        
        private UIMainMenuController controller;
        
        public void Init(UIMainMenuController controller)
        {
            // With a null controller nothing is built or wired, so the zones stay uninitialized.
            if (controller == null)
                return;
            this.controller = controller;
            BuildZones();
            foreach (var zone in zones)
            {
                zone.Init(controller.OnZoneClick, MapGameplayManager.Instance.GetGirlsAtZone(zone.Type));
            }
            
            Refresh();
        }
        
        /// <summary>
        /// No prefab is drawn here: a map without zones gets one per ZoneType but None, its button
        /// named after the zone.
        /// </summary>
        private void BuildZones()
        {
            // Zones set in the inspector take precedence; nothing is created when the list already
            // has entries.
            if (zones.Count > 0)
                return;
            foreach (ZoneType type in Enum.GetValues(typeof(ZoneType)))
            {
                if (type == ZoneType.None)
                    continue;
                var zone = new GameObject(type.ToString()).AddComponent<Zone>();
                zone.transform.SetParent(transform, false);
                zone.Type = type;
                zone.transform.Find("button").name = type.ToString();
                zones.Add(zone);
            }
        }

        public override void Refresh()
        {
            foreach (var zone in zones)
            {
                zone.Refresh(MapGameplayManager.Instance.GetGirlsAtZone(zone.Type));
            }

            // Morning, day and evening share the day sprite and differ only in tint: a pink cast
            // for morning (red 1, green and blue about 0.71), plain white for day and a grey of
            // about 0.59 for evening. Night uses its own sprite, untinted. Any other value leaves
            // the map as it was.
            switch (StaticData.Data.Profile.TimeOfDay)
            {
                case DayTimeType.Morning:
                    map.sprite = ResourceManager.Instance.GetResource<BaseResourceData>("map_day").GetResource() as Sprite;
                    map.color = new Color(1f, 0.7058824f, 0.7058824f);
                    break;
                case DayTimeType.Day:
                    map.sprite = ResourceManager.Instance.GetResource<BaseResourceData>("map_day").GetResource() as Sprite;
                    map.color = Color.white;
                    break;
                case DayTimeType.Evening:
                    map.sprite = ResourceManager.Instance.GetResource<BaseResourceData>("map_day").GetResource() as Sprite;
                    map.color = new Color(0.5882353f, 0.5882353f, 0.5882353f);
                    break;
                case DayTimeType.Night:
                    map.sprite = ResourceManager.Instance.GetResource<BaseResourceData>("map_night").GetResource() as Sprite;
                    map.color = Color.white;
                    break;
            }
        }
    }
}
