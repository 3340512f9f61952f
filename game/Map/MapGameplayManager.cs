/*
 * Builds per-zone runtime data from static zone definitions and keeps a table of which girl ids
 * stand in which zone for the map to read. Init runs PrepareMap once: PrepareZones replaces
 * PlayerData.ZonesData, then GetNewGirlPositions fills the table from each girl's CurrentZone, so
 * zones must be prepared before girls are placed. UpdateGirlPosition and PrepareGirls also rebuild
 * the table and report zone changes through NewServerManager. Girls whose first dialog is
 * unfinished go to their default zone, and the others may get a weighted random zone holding fewer
 * than two girls. Update counts every zone's profit timer down each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using DG.Tweening;
using Server;
using UI;
using UI.Tooltip;
using UnityEngine;

namespace Map
{
    public class MapGameplayManager : Singleton<MapGameplayManager>
    {
        /// <summary>
        /// Maps each zone that is open now (available and open at the current time of day) to the
        /// ids of the girls placed there. Closed zones have no key, and the field stays null until
        /// one of the rebuild methods runs.
        /// </summary>
        private Dictionary<ZoneType, List<int>> zoneGirls;

        private bool isInited = false;

        public void Init()
        {
            if (!isInited)
            {
                PrepareMap();
                isInited = true;
            }
        }

        public void PrepareMap()
        {
            PrepareZones();
            GetNewGirlPositions();   
        }

        public void UpdateMap()
        {
            
        }

        public void UpdateGirlPosition()
        {
            // This query is lazy, so each foreach below re-evaluates it against
            // StaticData.Data.Girls.
            var avaliableGirls = StaticData.Data.Girls.Where(x => x.State == GirlState.Avaliable || x.State == GirlState.Tired);
            // ToList evaluates the open zones once. A zone counts as open when it is flagged
            // available and its OpenDayTime contains the profile's current TimeOfDay.
            var avaliableZones = Singleton<MainInterface>.Instance.PlayerData.ZonesData.Values.Where(x=> x.IsAvaliable && x.ZoneInfo.OpenDayTime.Contains(StaticData.Data.Profile.TimeOfDay)).ToList();

            zoneGirls = new Dictionary<ZoneType, List<int>>();
            
            foreach (var zoneType in Enum.GetValues(typeof(ZoneType)))
            {
                if (avaliableZones.Exists(x => x.ZoneInfo.Id == (ZoneType) zoneType))
                {
                    zoneGirls.Add((ZoneType)zoneType, new List<int>());
                }
            }

            // Girls who have not finished their first dialog are set to DefaultZone on the server.
            // Locally they are listed only if that default zone is open now, whatever their
            // CurrentZone holds.
            foreach (var girl in avaliableGirls.Where(x => !x.IsFirstDialogFinished))
            {
                NewServerManager.Instance.UpdateGirlZone(girl.Id, (int)girl.DefaultZone);
                if (girl.CurrentZone != ZoneType.None)
                {
                    if (zoneGirls.ContainsKey(girl.DefaultZone))
                    {
                        zoneGirls[girl.DefaultZone].Add(girl.Id);
                    }
                }
                else if (zoneGirls.ContainsKey(girl.DefaultZone))
                {
                    zoneGirls[girl.DefaultZone].Add(girl.Id);
                }
            }

            // Runs after the default-zone girls, so those take slots first. The fewer-than-two
            // filter is re-evaluated for each girl, so a zone that fills up stops being offered.
            // The server gets the chosen zone even when it has no key here, as with the Beach
            // fallback.
            foreach (var girl in avaliableGirls.Where(x => x.IsFirstDialogFinished))
            {
                var newZone = GetGirlRandomZone(girl, zoneGirls.Where(x => x.Value.Count < 2));
                if (zoneGirls.ContainsKey(newZone))
                {
                    zoneGirls[newZone].Add(girl.Id);
                }
                NewServerManager.Instance.UpdateGirlZone(girl.Id, (int)newZone);
            }
        }

        /// <summary>
        /// Checks in order: locked, closed at this time of day, then girls present. A zone that
        /// passes both earlier checks is expected to have a key in zoneGirls from the last rebuild,
        /// because the indexer throws otherwise.
        /// </summary>
        public VisitGirlPopupType CheckZoneAvaliability(Zone zone)
        {
            if (!zone.Data.IsAvaliable)
            {
                return VisitGirlPopupType.Locked;
            }

            if (!zone.Data.ZoneInfo.OpenDayTime.Contains(StaticData.Data.Profile.TimeOfDay))
            {
                return VisitGirlPopupType.DayTimeLocked;
            }
            
            if (zoneGirls[zone.Type].Count > 0)
            {
                return VisitGirlPopupType.VisitGirl;
            }

            return VisitGirlPopupType.NoGirlsAvaliable;
        }

        /// <summary>
        /// For a listed zone this returns the live list shared with zoneGirls. A zone without a
        /// key, or a call before any rebuild, gets a fresh empty list.
        /// </summary>
        public List<int> GetGirlsAtZone(ZoneType type)
        {
            if (zoneGirls != null && zoneGirls.ContainsKey(type))
            {
                return zoneGirls[type];
            }
            
            return new List<int>();
        }

        /// <summary>
        /// Falls back to DefaultZone and writes it into the girl's CurrentZone, so the call changes
        /// the static girl data. The ZonesData indexer throws if that zone has no entry.
        /// </summary>
        public ZoneData GetGirlZone(GirlStaticData girl)
        {
            if (girl.CurrentZone == ZoneType.None)
            {
                girl.CurrentZone = girl.DefaultZone;
            }

            return Singleton<MainInterface>.Instance.PlayerData.ZonesData[girl.CurrentZone];
        }

        public void PrepareZones()
        {
            // Replacing the dictionary drops the earlier ZoneData objects and their running
            // ProfitTimer countdowns. The timers restart from CheckProfitTimeForZone.
            Singleton<MainInterface>.Instance.PlayerData.ZonesData = new Dictionary<ZoneType, ZoneData>();
            
            foreach (var zone in StaticData.Data.Zones)
            {
                var zoneData = new ZoneData()
                {
                    ZoneInfo = zone,
                    Conditions = CheckZoneConditions(zone),
                    ProfitTimer = CheckProfitTimeForZone(zone),
                };
                
                zoneData.IsAvaliable = zone.IsAvaliable;
                // Add throws if two static zones share an Id.
                Singleton<MainInterface>.Instance.PlayerData.ZonesData.Add(zone.Id, zoneData);
            }

            // Refreshes the main menu so it reads the new ZonesData.
            Singleton<UIManager>.Instance.RefreshWindow<UIMainMenuController>();
        }

        private List<ZoneOpenCondition> CheckZoneConditions(ZoneStaticData zone)
        {
            var result = new List<ZoneOpenCondition>();

            // Returns a new list holding the same condition objects, so adding to or removing from
            // ZoneData.Conditions leaves the static list alone. An empty source yields an empty
            // list.
            if (zone.OpenConditions.Count <= 0) return result;
            
            foreach (var condition in zone.OpenConditions)
            {
                result.Add(condition);
            }

            return result;
        }

        /// <summary>
        /// The Mall's timer comes from the profile's gacha roll time, and every other zone uses its
        /// static TimeToProfit.
        /// </summary>
        private int CheckProfitTimeForZone(ZoneStaticData zone)
        {
            switch (zone.Id)
            {
                case ZoneType.Mall:
                    return StaticData.Data.Profile.GatchaRollNextTime;
                default:
                    return zone.TimeToProfit;
            }
        }
        
        /// <summary>
        /// Rebuilds only the local table from each girl's stored CurrentZone. It sends nothing to
        /// the server and applies no two-girl cap. Girls in closed zones, or with CurrentZone None,
        /// are left out.
        /// </summary>
        public void GetNewGirlPositions()
        {
            var avaliableGirls = StaticData.Data.Girls.Where(x => x.State == GirlState.Avaliable || x.State == GirlState.Tired);
            var avaliableZones = Singleton<MainInterface>.Instance.PlayerData.ZonesData.Values.Where(x=> x.IsAvaliable && x.ZoneInfo.OpenDayTime.Contains(StaticData.Data.Profile.TimeOfDay)).ToList();

            zoneGirls = new Dictionary<ZoneType, List<int>>();
            
            foreach (var zoneType in Enum.GetValues(typeof(ZoneType)))
            {
                if (avaliableZones.Exists(x => x.ZoneInfo.Id == (ZoneType) zoneType))
                {
                    zoneGirls.Add((ZoneType)zoneType, new List<int>());
                }
            }

            foreach (var girl in avaliableGirls)
            {
                if (zoneGirls.ContainsKey(girl.CurrentZone))
                {
                    zoneGirls[girl.CurrentZone].Add(girl.Id);
                }
            }
        }

        /// <summary>
        /// Unlike UpdateGirlPosition, this keeps a finished-dialog girl in her CurrentZone while it
        /// is open and holds fewer than two, and re-rolls and reports only the others. Unfinished
        /// girls with no zone get CurrentZone set to their default when that zone is open.
        /// </summary>
        public void PrepareGirls()
        {
            var avaliableGirls = StaticData.Data.Girls.Where(x => x.State == GirlState.Avaliable || x.State == GirlState.Tired);
            var avaliableZones = Singleton<MainInterface>.Instance.PlayerData.ZonesData.Values.Where(x=> x.IsAvaliable && x.ZoneInfo.OpenDayTime.Contains(StaticData.Data.Profile.TimeOfDay)).ToList();

            zoneGirls = new Dictionary<ZoneType, List<int>>();
            
            foreach (var zoneType in Enum.GetValues(typeof(ZoneType)))
            {
                if (avaliableZones.Exists(x => x.ZoneInfo.Id == (ZoneType) zoneType))
                {
                    zoneGirls.Add((ZoneType)zoneType, new List<int>());
                }
            }

            foreach (var girl in avaliableGirls.Where(x => !x.IsFirstDialogFinished))
            {
                NewServerManager.Instance.UpdateGirlZone(girl.Id, (int)girl.DefaultZone);
                if (girl.CurrentZone != ZoneType.None)
                {
                    if (zoneGirls.ContainsKey(girl.DefaultZone))
                    {
                        zoneGirls[girl.DefaultZone].Add(girl.Id);
                    }
                }
                else if (zoneGirls.ContainsKey(girl.DefaultZone))
                {
                    girl.CurrentZone = girl.DefaultZone;
                    zoneGirls[girl.DefaultZone].Add(girl.Id);
                }
            }

            foreach (var girl in avaliableGirls.Where(x => x.IsFirstDialogFinished))
            {
                if (zoneGirls.ContainsKey(girl.CurrentZone) && zoneGirls[girl.CurrentZone].Count < 2)
                {
                    zoneGirls[girl.CurrentZone].Add(girl.Id);
                }
                else
                {
                    var newZone = GetGirlRandomZone(girl, zoneGirls.Where(x => x.Value.Count < 2));
                    if (zoneGirls.ContainsKey(newZone))
                    {
                        zoneGirls[newZone].Add(girl.Id);
                    }
                    NewServerManager.Instance.UpdateGirlZone(girl.Id, (int)newZone);
                }
            }
        }

        /// <summary>
        /// Chooses among the offered zones by the girl's per-zone weights. Zones missing from
        /// ZoneWeights are skipped in both passes, so they act as weight 0.
        /// </summary>
        private ZoneType GetGirlRandomZone(GirlStaticData girl, IEnumerable<KeyValuePair<ZoneType, List<int>>> zones)
        {
            // Beach is returned when no zone is offered, whether or not Beach is open.
            if (zones == null || !zones.Any())
            {
                return ZoneType.Beach;
            }
            
            var weightSum = 0;
            var lastWeight = 0;
            
            foreach (var zone in zones)
            {
                var girlZoneData = girl.ZoneWeights.FirstOrDefault(x => x.ZoneType == zone.Key);
                if (girlZoneData != null)
                {
                    weightSum += girlZoneData.Weight;
                }
            }

            // The int overload excludes the upper bound. If weightSum is 0, Range returns 0, no
            // zone matches and the Beach fallback below is used.
            var rand = UnityEngine.Random.Range(0, weightSum);
            
            foreach (var zone in zones)
            {
                var girlZoneData = girl.ZoneWeights.FirstOrDefault(x => x.ZoneType == zone.Key);
                if (girlZoneData != null)
                {
                    // The upper bound is exclusive, so each zone gets as many values as its
                    // weight. With weights 3 and 5: rand 0 to 2 picks the first zone and 3 to 7
                    // the second; a zone of weight 0 is never picked.
                    if (girlZoneData.Weight + lastWeight > rand && lastWeight <= rand)
                    {
                        return girlZoneData.ZoneType;
                    }

                    lastWeight += girlZoneData.Weight;
                }
            }
            
            return ZoneType.Beach;
        }

        /// <summary>
        /// Counts every zone's ProfitTimer down by frame time while it is above zero, so it can end
        /// slightly negative. Zone truncates it to int when starting its UI timer.
        /// </summary>
        private void Update()
        {
            if (Singleton<MainInterface>.Instance.PlayerData != null && Singleton<MainInterface>.Instance.PlayerData.ZonesData != null)
            {
                foreach (var zone in Singleton<MainInterface>.Instance.PlayerData.ZonesData)
                {
                    if (zone.Value.ProfitTimer > 0)
                    {
                        zone.Value.ProfitTimer -= Time.deltaTime;
                    }
                }
            }
        }
    }
}
