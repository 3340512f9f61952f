/*
 * Holds the game's catalog and the player's state as one ScriptableObject asset, reached through
 * the lazily loaded static Data property, and fills it from server responses.
 * ParseServerStaticData rebuilds the catalog lists (items, messages, girls, photos, gems, skills,
 * zones, quests, shop packs and others) with default player state. The profile parsers then find
 * entries in those lists by id and only set state on them, so the catalog has to be parsed first
 * for them to match anything. ParseServerProfileData copies scalar profile values, handles the
 * current event and the daily calendar, then passes the same response to ParseServerDynamicData,
 * which marks owned items, open photos, facts, quests, promos and zone timers. Along the way the
 * results are pushed into other singletons such as SoundManager, MapGameplayManager, QuestManager
 * and ShopManager.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Core;
using Sound;
using Map;
using Dialog;
using Server;
using Shop;
using UnityEngine.Purchasing;

namespace Data
{
    /// <summary>
    /// The menu attribute only lets the asset be created in the editor. At run time the instance in
    /// use is the one that Data loads from Resources under FILE_NAME.
    /// </summary>
    [CreateAssetMenu]
    public class StaticData : ScriptableObject
    {
        /// <summary>
        /// Resources path, without extension, that the Data getter loads the asset from.
        /// </summary>
        private const string FILE_NAME = "StaticDatabase";
        private const string SETTINGS_FILE_NAME = "settings.ini";

        /// <summary>
        /// Each data member below carries both SerializeField and JsonProperty, so it is stored in
        /// the Unity asset and is also written and read when the object goes through
        /// Newtonsoft.Json.
        /// </summary>
        [SerializeField, JsonProperty]
        public ConstsData Consts;

        /// <summary>
        /// Only PassionLevels inside this object is replaced by the static parser. Its other
        /// contents come from the asset.
        /// </summary>
        [SerializeField, JsonProperty]
        public Match3StaticData Match3Data;

        /// <summary>
        /// Receives the scalar values from ParseServerProfileData. Each field is overwritten only
        /// when the response carries a value for it, so absent values keep whatever the profile
        /// held before.
        /// </summary>
        [SerializeField, JsonProperty]
        public ProfileStaticData Profile;

        /// <summary>
        /// Rebuilt with every photo closed. ParseServerDynamicData then opens the photos the player
        /// has and sets their order and favourite flag.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<PhotoStaticData> Photos;

        /// <summary>
        /// Rebuilt by ParseServerStaticData with every girl Locked. ParseServerDynamicData then
        /// writes the player's state into the matching entries.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<GirlStaticData> Girls;

        /// <summary>
        /// Catalog of all messages, every one closed. The messages the player has received are kept
        /// as separate objects in MainInterface's PlayerData.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<MessageStaticData> Messages;

        [SerializeField, JsonProperty]
        public List<Gem> Gems;

        [SerializeField, JsonProperty]
        public List<TooltipData> Tooltips;

        /// <summary>
        /// Besides the rewards from the static response, each zone's ZoneRewards can gain a
        /// zero-count entry for the active event's drop item, added by ParsePlayerEventData.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<ZoneStaticData> Zones;

        /// <summary>
        /// Item catalog whose Count doubles as the player's owned amount. Affection rewards,
        /// outfits and shop packs find their items here by id, so it must be filled before them.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<ItemStaticData> Items;

        [SerializeField, JsonProperty]
        public List<UserSkillStaticData> UserSkills;

        /// <summary>
        /// IsSoundOn is read from and defaulted in PlayerPrefs by ParsePlayerSettings.
        /// </summary>
        [SerializeField, JsonProperty]
        public SettingsData SettingsData;

        /// <summary>
        /// Each pack's IsActive starts as the opposite of its IsPromo flag and is then switched by
        /// the promo handling in ParseServerDynamicData.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<ShopPackInfo> ShopPacks;

        [SerializeField, JsonProperty]
        public List<QuestInfo> Quests;

        /// <summary>
        /// Replaced only when a static response includes promos; otherwise the previous list stays.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<PromoInfo> Promo;

        /// <summary>
        /// Replaced only when a static response includes events. At most one is marked active, by
        /// ParsePlayerEventData.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<EventInfo> Events;

        /// <summary>
        /// Every day starts Locked when parsed and ParsePlayerDailyRewards moves days up to the
        /// player's next day into later states.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<DailyRewardInfo> DailyRewards;

        /// <summary>
        /// Replaced only when a static response includes gacha rewards.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<GatchaRewardInfo> GatchaRewards;

        /// <summary>
        /// Cache behind the Data property. Null until the first read of Data.
        /// </summary>
        [field: NonSerialized]
        private static StaticData data;
        /// <summary>
        /// Global access point for the asset. Methods in this class mix Data.X with their own
        /// fields; when they are called on the object this property returns, both name the same
        /// lists.
        /// </summary>
        public static StaticData Data
        {
            get
            {
                // Loads the asset only while the cache is null. If Resources.Load finds nothing it
                // returns null, the cache stays null and the next read tries the load again.
                if (data == null)
                {
                    data = Resources.Load<StaticData>(FILE_NAME);
                }

                return data;
            }
            private set
            {
                data = value;
            }
        }

        /// <summary>
        /// Restores the sound setting from PlayerPrefs and hands it to SoundManager. It writes into
        /// Data.SettingsData, not into this instance, so Data must be loadable when this runs.
        /// </summary>
        public void ParsePlayerSettings()
        {
            // A stored 1 reads as sound on; any other stored integer reads as off.
            if (PlayerPrefs.HasKey("SoundOn"))
            {
                Data.SettingsData.IsSoundOn = PlayerPrefs.GetInt("SoundOn") == 1;
                Core.Singleton<SoundManager>.Instance.Mute(Data.SettingsData.IsSoundOn);
            }
            else
            {
                // First run with no saved key: stores 1 so later launches take the first branch,
                // and treats sound as on.
                PlayerPrefs.SetInt("SoundOn", 1);
                Data.SettingsData.IsSoundOn = true;
                // Both branches pass the same IsSoundOn flag to Mute, so the manager gets the
                // value whether it was stored or defaulted.
                Core.Singleton<SoundManager>.Instance.Mute(Data.SettingsData.IsSoundOn);
            }
        }

        /// <summary>
        /// Applies one profile response. Scalar fields go to Data.Profile one by one, then come the
        /// event and calendar, and finally ParseServerDynamicData runs with the same response and
        /// fullUpdate flag.
        /// </summary>
        public void ParseServerProfileData(ServerProfileResponse profile, bool fullUpdate)
        {
            // A null response or a null item skips everything, including the dynamic parse at the
            // end.
            if (profile != null && profile.item != null)
            {
                ServerProfileResponseData p = profile.item;
                // Each optional value follows the same rule: apply when present, otherwise leave
                // the current value. A partial response therefore only updates what it carries.
                if (p.current_energy.HasValue)
                {
                    // Energy goes into MainInterface's PlayerData rather than into Data.Profile,
                    // cast to int there.
                    Singleton<MainInterface>.Instance.PlayerData.MainData.EnergyCount = (int)p.current_energy.Value;
                }

                if (p.days_from_start.HasValue)
                {
                    Data.Profile.Day = p.days_from_start.Value;
                }

                if (p.hard_currency_count.HasValue)
                {
                    Data.Profile.HardCurrency = p.hard_currency_count.Value;
                }

                if (p.last_update_time.HasValue)
                {
                    Data.Profile.LastUpdateTime = p.last_update_time.Value;
                }

                if (p.max_energy.HasValue)
                {
                    Data.Profile.MaxEnergy = p.max_energy.Value;
                }

                // Null or empty nickname and version strings are ignored rather than clearing the
                // stored value.
                if (!String.IsNullOrEmpty(p.nickname))
                {
                    Data.Profile.Nickname = p.nickname;
                }

                if (p.max_photo_count.HasValue)
                {
                    Data.Profile.PhotoMaxCount = p.max_photo_count.Value;
                }

                if (p.soft_currency_count.HasValue)
                {
                    Data.Profile.SoftCurrency = p.soft_currency_count.Value;
                }

                if (p.time_of_day.HasValue)
                {
                    // The server's number is cast straight to the DayTimeType enum without a range
                    // check.
                    Data.Profile.TimeOfDay = (DayTimeType)p.time_of_day.Value;
                }

                if (p.id.HasValue)
                {
                    Data.Profile.UserId = p.id.Value;
                }

                if (p.is_first_scenario_complete.HasValue)
                {
                    Data.Profile.IsFirstScenarioComplete = p.is_first_scenario_complete.Value;
                }

                if (p.current_date_count.HasValue)
                {
                    Data.Profile.CurrentDateCount = p.current_date_count.Value;
                }

                if (p.match_win_count.HasValue)
                {
                    Data.Profile.MatchWinCount = p.match_win_count.Value;
                }

                if (p.match_win_count_without_farm.HasValue)
                {
                    Data.Profile.MatchWinWithoutFarmCount = p.match_win_count_without_farm.Value;
                }

                if (p.launch_app_count.HasValue)
                {
                    Data.Profile.LaunchAppCount = p.launch_app_count.Value;
                }

                if (p.last_version_update_date.HasValue)
                {
                    Data.Profile.LastVersionUpdateDate = p.last_version_update_date.Value;
                }

                if (p.install_date.HasValue)
                {
                    Data.Profile.InstallDate = p.install_date.Value;
                }

                if (p.last_login_date.HasValue)
                {
                    Data.Profile.LastLoginDate = p.last_login_date.Value;
                }

                if (!String.IsNullOrEmpty(p.version))
                {
                    Data.Profile.Version = p.version;
                }

                if(p.quest_update_date.HasValue)
                {
                    Data.Profile.DailyQuestUpdateDate = p.quest_update_date.Value;
                }

                // An event is applied only when both id and end time are present. Any other case
                // sends control to ClearEvent, which deactivates every event.
                if(p.current_event_id.HasValue && p.current_event_end_time.HasValue)
                {
                    ParsePlayerEventData(p.current_event_id.Value, p.current_event_end_time.Value);
                }
                else
                {
                    ClearEvent();
                }

                if(p.gacha_roll_next_time.HasValue)
                {
                    Data.Profile.GatchaRollNextTime = p.gacha_roll_next_time.Value;
                }

                // The calendar needs a time and a non-zero next day. For example time 3600 with
                // next day 3 stores 3600 and marks it available, while next day 0 or null marks it
                // unavailable and resets the time to 0.
                if(p.time_to_next_reward.HasValue && p.daily_reward_next_day != null && p.daily_reward_next_day != 0)
                {
                    Data.Profile.TimeToNextCalendarReward = p.time_to_next_reward.Value;
                    Data.Profile.IsCalendarAvaliable = true;
                }
                else
                {
                    Data.Profile.IsCalendarAvaliable = false;
                    Data.Profile.TimeToNextCalendarReward = 0;
                }

                // Daily reward states change only when both the next day and the claim flag are
                // present. Otherwise the states from the last call, or Locked from the static
                // parse, remain.
                if(p.daily_reward_next_day.HasValue && p.can_get_daily_reward.HasValue)
                {
                    ParsePlayerDailyRewards(p.daily_reward_next_day.Value, p.can_get_daily_reward.Value);
                }

                // Runs last so the dynamic state is applied after the scalar profile fields and
                // the event setup above.
                ParseServerDynamicData(profile, fullUpdate);
            }
        }

        /// <summary>
        /// Days before the next day become Claimed. The next day becomes ReadyForClaim or Claimed
        /// depending on the server flag. Later days are left untouched, so they keep the Locked
        /// state set when the static data was parsed.
        /// </summary>
        private void ParsePlayerDailyRewards(int dailyRewardNextDay, bool canGetDailyReward)
        {
            // Worked case: next day 3 with canGetDailyReward true gives days 1 and 2 Claimed and
            // day 3 ReadyForClaim. With false, day 3 becomes Claimed as well.
            foreach(var reward in DailyRewards)
            {
                if(reward.Day < dailyRewardNextDay)
                {
                    reward.State = DailyRewardState.Claimed;
                }

                if(reward.Day == dailyRewardNextDay)
                {
                    reward.State = canGetDailyReward ? DailyRewardState.ReadyForClaim : DailyRewardState.Claimed;
                }
            }
        }

        /// <summary>
        /// Marks the server's current event active and makes sure every zone lists its drop item.
        /// An unknown event id leaves the events' flags as they are, but the clean-up below still
        /// runs.
        /// </summary>
        private void ParsePlayerEventData(int eventId, int endTime)
        {
            // Matches the first event with the id. If Events holds none with that id, only the
            // clean-up takes effect.
            var currentEvent = Events.FirstOrDefault(x => x.Id == eventId);
            // The clean-up runs before the add below. If another event shares the current drop
            // item id, its removal is undone when the current event's reward is re-added.
            ClearUnusedEventItems(eventId);
            if(currentEvent != null)
            {
                // Only this event's IsActive is set here. Other events keep the IsActive values
                // they already had.
                currentEvent.IsActive = true;
                currentEvent.TimeToEnd = endTime;
                foreach(var zone in Zones)
                {
                    // The count check keeps one entry per item, so repeated profile parses do not
                    // add duplicate zero-count rewards.
                    if(zone.ZoneRewards.Count(x => x.ItemId == currentEvent.DropItemId) == 0)
                    {
                        zone.ZoneRewards.Add(new ZoneReward { Count = 0, ItemId = currentEvent.DropItemId });
                    }
                }
            }
        }

        /// <summary>
        /// Removes from every zone the drop-item rewards of all events except the given one. For an
        /// id no event has, every event's drop item is removed.
        /// </summary>
        private void ClearUnusedEventItems(int currentEventId)
        {
            // Deferred query over Events. It is safe to enumerate here because the loop changes
            // zone reward lists, not Events.
            var disableEvents = Events.Where(x => x.Id != currentEventId);
            foreach(var disabledEvent in disableEvents)
            {
                foreach(var zone in Zones)
                {
                    // Removes only the first matching reward per zone for each other event.
                    // Duplicates of the same item id beyond the first would stay.
                    var reward = zone.ZoneRewards.FirstOrDefault(x => x.ItemId == disabledEvent.DropItemId);
                    if(reward != null)
                    {
                        zone.ZoneRewards.Remove(reward);
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates all events, skipping null entries and tolerating a null list. Drop-item
        /// rewards already added to zones are not removed here.
        /// </summary>
        private void ClearEvent()
        {
            if(Events != null)
            {
                foreach(var e in Events)
                {
                    if(e != null)
                    {
                        e.IsActive = false;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the catalog from a static-data response. Every list gets default player state
        /// (locked, closed, zero counts), which the profile parsers later overwrite. A null
        /// response or item changes nothing.
        /// </summary>
        public void ParseServerStaticData(ServerStaticDataResponse dataToParse)
        {
            // Reads item only when the response exists, so the check below covers both a missing
            // response and a missing payload.
            ServerStaticDataResponseData d = dataToParse != null ? dataToParse.item : null;
            if (dataToParse != null && d != null)
            {
                // Dialog text is parsed into DialogDatabase from the same response. Questions and
                // dialog stages are both keyed on the girl table passed alongside.
                DialogDatabase.Data.ParseReplicas(d.replica);
                DialogDatabase.Data.ParseQuestions(d.girl, d.question, d.answer);
                DialogDatabase.Data.ParseDialogStages(d.girl, d.dialog_stage);

                // Items are rebuilt first because affection rewards, outfits and shop packs below
                // look items up in this list by id.
                Data.Items.Clear();
                Data.Items = new List<ItemStaticData>();
                // Each item gets Count 0. A missing power_up_usage_type falls back to
                // PowerUpUsageType.All, so items without it are treated as usable in all cases.
                foreach (KeyValuePair<int, ServerStaticDataResponseItem> item in d.item)
                {
                    Data.Items.Add(new ItemStaticData
                    {
                        Id = item.Value.id,
                        TitleKey = item.Value.title,
                        IconResourceId = item.Value.resource_name,
                        Count = 0,
                        Type = (ItemType)item.Value.type,
                        Cost = item.Value.cost,
                        CostCurrencyType = (CurrencyType)item.Value.currency,
                        PowerUpType = (PowerUpType)item.Value.power_up_type,
                        PowerUpUsage = (PowerUpUsageType)(item.Value.power_up_usage_type.HasValue ? item.Value.power_up_usage_type.Value : (int)PowerUpUsageType.All)
                    });
                }

                // Messages are collected in a local list and assigned in one step below.
                Data.Messages.Clear();
                var messages = new List<MessageStaticData>();
                foreach (KeyValuePair<int, ServerStaticDataResponseMessage> item in d.message)
                {
                    messages.Add(new MessageStaticData
                    {
                        Id = item.Value.id,
                        GirlId = item.Value.girl_id,
                        PhotoId = item.Value.photo_id,
                        DateCount = item.Value.dating_level_to_open,
                        IsOpen = false,
                        TextKey = item.Value.message,
                        Type = (MessageType)item.Value.type,
                    });
                }

                Data.Messages = messages;

                // Girls are built into a local list, and Data.Girls is replaced only after every
                // girl is complete.
                var girls = new List<GirlStaticData>();
                foreach (KeyValuePair<int, ServerStaticDataResponseGirl> item in d.girl)
                {
                    // Every girl starts Locked with date 0, energy 10 and no answers. MaxEnergy
                    // comes from the first main_balance row, so an empty main_balance makes First
                    // throw here. The first dialog stage title is built from the id, e.g. girl 4
                    // gives "girl_4_sd".
                    GirlStaticData data = new GirlStaticData
                    {
                        Id = item.Key,
                        CurrentDate = 0,
                        CorrectQuestionAnswersCount = 0,
                        CurrentEnergy = 10,
                        Description = item.Value.description,
                        FavoriteGem = (GemType)item.Value.most_preferred_gem_color,
                        UnfavoriteGem = (GemType)item.Value.least_preferred_gem_color,
                        MaxDateCount = item.Value.max_dating_level,
                        FullResourceId = item.Value.prefab,
                        IconResourceId = item.Value.icon,
                        Name = item.Value.name,
                        MaxEnergy = d.main_balance.First().Value.max_girl_energy_count,
                        State = GirlState.Locked,
                        IsFirstDialogFinished = false,
                        FirstDialogStageTitle = string.Format("girl_{0}_sd", item.Key),
                        DefaultZone = (ZoneType)item.Value.default_zone_id,
                        DatingMissingMaxCount = item.Value.dating_missing_max_count,
                        ZoneWeights = new List<GirlZoneData>(),
                        Facts = new List<GirlFact>(),
                        OpenConditionKey = item.Value.open_condition,
                        GirlModifier = item.Value.girl_modifier,
                        GiftModifier = item.Value.gift_modifier
                    };
                    // Zone weights come straight from the girl's girl_zones rows, one entry per
                    // row.
                    data.ZoneWeights = new List<GirlZoneData>();
                    foreach (var zw in item.Value.girl_zones)
                    {
                        data.ZoneWeights.Add(new GirlZoneData { ZoneType = (ZoneType)zw.Value.zone_id, Weight = zw.Value.weight });
                    }
                    // Every girl receives a closed entry for every fact in the shared fact table,
                    // not only for the facts linked to her.
                    data.Facts = new List<GirlFact>();
                    foreach (var f in d.fact)
                    {
                        data.Facts.Add(new GirlFact { id = f.Value.id, IsOpen = false, TitleKey = f.Value.title});
                    }

                    // Linked facts gain their description, next dialog stage and question key.
                    // Fact ids missing from the shared table are ignored, and facts not linked
                    // keep only id and title.
                    foreach (var gf in item.Value.girl_facts)
                    {
                        var fact = data.Facts.FirstOrDefault(x => x.id == gf.Value.fact_id);
                        if (fact != null)
                        {
                            fact.IsOpen = false;
                            // Question key is built from the fact id, e.g. fact 7 gives
                            // "fact_7_open_question".
                            fact.AnswerToOpenFactKey = string.Format("fact_{0}_open_question", fact.id);
                            fact.DescriptionKey = gf.Value.description;
                            fact.NextDialogId = gf.Value.next_dialog_stage_id;
                        }
                    }

                    data.GemUpgrades = new List<GirlUpgrade>();
                    // Only gem types from Red to Purple inclusive get an upgrade track, which
                    // relies on the enum's order. Each track holds the upgrade rows whose gem id
                    // matches.
                    foreach (var gemType in Enum.GetValues(typeof(GemType)))
                    {
                        if((GemType)gemType >= GemType.Red && (GemType)gemType <= GemType.Purple)
                        {
                            GirlUpgrade gu = new GirlUpgrade();
                            gu.CurrentUpgradeLevel = 0;
                            gu.Upgrades = new List<Upgrade>();
                            gu.UpgradeType = (GemType)gemType;

                            // Rows whose gem id falls outside Red to Purple match no track and are
                            // dropped. Rows keep the order in which the dictionary enumerates
                            // them.
                            foreach (var up in item.Value.girl_upgrades.Where(x => x.Value.gem_id == (int)gemType))
                            {
                                gu.Upgrades.Add(new Upgrade { ItemCounts = up.Value.items_to_next_level, ItemId = up.Value.item_id, UpgradeLevel = up.Value.upgrade_level, ScoreFactor = up.Value.score_multiplier});
                            }
                            data.GemUpgrades.Add(gu);
                        }
                    }
                    

                    // Dialogs holds only the next_stage_id of each girl dialog row, in the
                    // dictionary's order.
                    data.Dialogs = new List<int>();
                    foreach (var girlDialog in item.Value.girl_dialogs)
                    {
                        data.Dialogs.Add(girlDialog.Value.next_stage_id);
                    }

                    data.Replics = new List<ReplicInfo>();
                    foreach (var girlReplic in item.Value.girl_replicas)
                    {
                        // A girl's replica row is kept only when its replica id exists in the
                        // shared replica table. Unmatched ids are skipped silently.
                        if (d.replica.ContainsKey(girlReplic.Value.replica_id))
                        {
                            data.Replics.Add(new ReplicInfo
                            {
                                Id = d.replica[girlReplic.Value.replica_id].id,
                                LocalizationKey = d.replica[girlReplic.Value.replica_id].value,
                                Type = (ReplicType)d.replica[girlReplic.Value.replica_id].type
                            });
                        }
                    }

                    // Super date rows are grouped by level. The first row for a level creates the
                    // entry and fixes its PhotoId; later rows add items to it.
                    data.SuperDateData = new List<SuperDateStaticData>();
                    foreach (var gsdi in item.Value.super_dating_items)
                    {
                        SuperDateStaticData sdd = data.SuperDateData.FirstOrDefault(x => x.Level == gsdi.Value.super_dating_level);
                        if (sdd == null)
                        {
                            sdd = new SuperDateStaticData
                            {
                                Level = gsdi.Value.super_dating_level,
                                ItemsToUnlock = new List<ItemToUnlock>(),
                                IsOpen = false,
                                PhotoId = gsdi.Value.photo_id
                            };
                            sdd.ItemsToUnlock.Add(new ItemToUnlock {
                                ItemsId = gsdi.Value.item_id,
                                Count = gsdi.Value.item_count
                            });
                            data.SuperDateData.Add(sdd);
                        }
                        else
                        {
                            // Worked case: rows (level 1, item 5, count 2), (level 1, item 6,
                            // count 1), (level 1, item 5, count 3) give one level-1 entry holding
                            // item 5 with count 3 and item 6 with count 1.
                            var i = sdd.ItemsToUnlock.FirstOrDefault(x => x.ItemsId == gsdi.Value.item_id);
                            if(i != null)
                            {
                                i.Count = gsdi.Value.item_count;
                            }
                            else
                            {
                                sdd.ItemsToUnlock.Add(new ItemToUnlock
                                {
                                    ItemsId = gsdi.Value.item_id,
                                    Count = gsdi.Value.item_count
                                });
                            }
                        }
                    }

                    data.Gifts = new List<GiftStaticData>();
                    foreach(var g in item.Value.gifts)
                    {
                        // Gifts start not owned. Ownership is set later from the player's gift
                        // rows in ParseServerDynamicData.
                        GiftStaticData gift = new GiftStaticData
                        {
                            Id = g.Value.id,
                            IconResourceId = g.Value.icon,
                            CurrencyCostType = (CurrencyType)g.Value.currency,
                            CurrencyCostValue = g.Value.cost,
                            Owned = false,
                            TitleKey = g.Value.title,
                            GirlId = g.Value.girl_id,
                            Modifiers = new List<GiftModifierData>()
                        };

                        // Each modifier keeps the server's percent_value as given, with no
                        // division by 100.
                        foreach(var m in g.Value.gift_modifiers)
                        {
                            gift.Modifiers.Add(new GiftModifierData
                            {
                                Value = m.Value.percent_value,
                                Type = (GiftModifierType)m.Value.type
                            });
                        }

                        data.Gifts.Add(gift);
                    }

                    data.DateData = new List<DateData>();
                    // Date data and affections tolerate missing tables and leave an empty list.
                    if(item.Value.date_data != null)
                    {
                        foreach(var dd in item.Value.date_data)
                        {
                            data.DateData.Add(new DateData
                            {
                                Level = dd.Value.level,
                                GoalScore = dd.Value.goal
                            });
                        }
                    }

                    data.Affections = new List<AffectionInfo>();
                    if(item.Value.affections != null)
                    {
                        foreach(var aff in item.Value.affections)
                        {
                            AffectionInfo affection = new AffectionInfo
                            {
                                Id = aff.Value.id,
                                CurrentProgress = 0,
                                Title = aff.Value.title,
                                Description = aff.Value.description,
                                Icon = aff.Value.icon,
                                MaxProgress = aff.Value.max_progress,
                                Rewards = new List<ItemStaticData>()
                            };

                            if(aff.Value.rewards != null)
                            {
                                foreach(var affReward in aff.Value.rewards)
                                {
                                    // Affection rewards look up the catalog built above. Rewards
                                    // naming an unknown item id are skipped.
                                    var rewardItem = Items.FirstOrDefault(x => x.Id == affReward.item_id);
                                    if (rewardItem != null)
                                    {
                                        // Each reward is a new ItemStaticData with the catalog's
                                        // display fields and the reward's own count, so its Count
                                        // is separate from the catalog entry's owned count.
                                        affection.Rewards.Add(new ItemStaticData
                                        {
                                            Id = rewardItem.Id,
                                            Cost = rewardItem.Cost,
                                            CostCurrencyType = rewardItem.CostCurrencyType,
                                            IconResourceId = rewardItem.IconResourceId,
                                            PowerUpType = rewardItem.PowerUpType,
                                            TitleKey = rewardItem.TitleKey,
                                            Type = rewardItem.Type,
                                            Count = affReward.count
                                        });
                                    }
                                }
                            }

                            data.Affections.Add(affection);
                        }
                    }

                    data.Outfits = new List<GirlOutfitInfo>();
                    if(item.Value.girl_outfits != null)
                    {
                        // Outfits are ordered by type and kept only when their item is in the
                        // catalog. The outfit id is the dictionary key, not the item id.
                        foreach(var outfit in item.Value.girl_outfits.OrderBy(x=>x.Value.type))
                        {
                            var outfitItem = Items.FirstOrDefault(x => x.Id == outfit.Value.item_id);
                            if(outfitItem != null)
                            {
                                // Every outfit starts unavailable. ParseServerDynamicData sets
                                // availability from the owned count of its item.
                                data.Outfits.Add(new GirlOutfitInfo
                                {
                                    Id = outfit.Key,
                                    Type = (OutfitType)outfit.Value.type,
                                    Item = outfitItem,
                                    IsAvaliable = false
                                });
                            }
                        }
                    }

                    girls.Add(data);
                }

                // The finished girl list replaces the old one in a single assignment.
                Data.Girls.Clear();
                Data.Girls = girls;

                Data.Photos.Clear();
                Data.Photos = new List<PhotoStaticData>();
                // Photos start closed with getting order 0. The player's photo rows later open
                // them.
                foreach (var p in d.photo)
                {
                    Data.Photos.Add(new PhotoStaticData
                    {
                        Id = p.Value.id,
                        PhotoResId = p.Value.image,
                        IconPhotoResId = p.Value.icon,
                        IsAnimated = p.Value.is_animated,
                        GettingOrder = 0,
                        IsOpen = false,
                        IsFavorite = false
                    });
                }

                // Gems are replaced wholesale with type, colour, value, weight and text keys from
                // the response.
                Data.Gems.Clear();
                Data.Gems = new List<Gem>();
                foreach (var g in d.gem)
                {
                    Data.Gems.Add(new Gem { Type = (GemType)g.Value.type, Color = (GemColor)g.Value.color, IconResourceId = g.Value.icon, BaseValue = g.Value.base_value, Weight = g.Value.weight, DescriptionLocalizationKey = g.Value.description, IsInteractable = g.Value.is_interactable, TitleLocalizationKey = g.Value.title });
                }

                Data.UserSkills.Clear();
                Data.UserSkills = new List<UserSkillStaticData>();
                // Skills start at upgrade 0 with their upgrade levels copied as given.
                foreach (var s in d.skill)
                {
                    UserSkillStaticData skill = new UserSkillStaticData
                    {
                        Id = s.Value.id,
                        CurrentUpgrade = 0,
                        SkillIconId = s.Value.icon,
                        TitleKey = s.Value.title,
                        Type = (UserSkillType)s.Value.type,
                        TooltipKey = s.Value.tooltip,
                        TooltipMaxKey = s.Value.tooltip_max
                    };

                    skill.Upgrades = new List<UserSkillUpgrade>();
                    foreach(var up in s.Value.skill_upgrades)
                    {
                        skill.Upgrades.Add(new UserSkillUpgrade
                        {
                            Level = up.Value.level,
                            ScoreMultiplyer = up.Value.multiplier,
                            ExtraModifier = up.Value.extra_modifier,
                            UpgradeCost = up.Value.cost,
                            Id = up.Value.id
                        });
                    }

                    Data.UserSkills.Add(skill);
                }

                // Passion levels are built into a local list and then swapped into Match3Data.
                var passionsLevel = new List<PassionLevel>();
                foreach (var pl in d.passion_level)
                {
                    passionsLevel.Add(new PassionLevel { Level = pl.Value.level, ToNextLevel = pl.Value.gems_to_next_level, Multiplyer = pl.Value.multiplier });
                }
                Data.Match3Data.PassionLevels.Clear();
                Data.Match3Data.PassionLevels = passionsLevel;

                // Uses the first main_balance row only. Some costs here are fixed in code, while
                // the chances, limits and modifiers are read from that row.
                var consts = d.main_balance.First();
                Data.Consts = new ConstsData
                {
                    GirlArrivalChance = consts.Value.girl_arrival_chance,
                    MaxEnergyCount = consts.Value.max_energy_count,
                    MaxGirlFatigue = consts.Value.max_girl_energy_count,
                    EnergyRefillCost = 20,
                    ExtraMovesCost = 9,
                    PhotoGalleryResizeCost = 9,
                    PhotoGalleryResizeValue = 5,
                    SuperDateItemUnlock = 9,
                    UnlockZoneCost = 50,
                    SuccessfullSuperDateLevelModifier = consts.Value.super_date_level_modifier,
                    SuccessfullDateModifier = consts.Value.date_count_modifier
                };

                // Rebuilding zones drops any event drop-item rewards added earlier. They return
                // when ParsePlayerEventData next runs for an active event.
                Data.Zones.Clear();
                Data.Zones = new List<ZoneStaticData>();
                foreach (var zone in d.zone)
                {
                    ZoneStaticData zoneData = new ZoneStaticData
                    {
                        Id = (ZoneType)zone.Value.id,
                        Revenue = zone.Value.revenue,
                        TitleKey = zone.Value.title,
                        DescriptionKey = zone.Value.description,
                        BackgroundResId = zone.Value.background,
                        TimeToProfit = zone.Value.interval,
                        UnlockedGirl = zone.Value.unlocked_girl_id,
                        OpenConditions = new List<ZoneOpenCondition>(),
                        OpenDayTime = new List<DayTimeType>(),
                        ZoneRewards = new List<ZoneReward>(),
                        IsAvaliable = false
                    };

                    // Each availability flag adds one time of day, so a zone open in the morning
                    // and evening gets Morning and Evening, in that order.
                    if(zone.Value.is_available_in_morning)
                    {
                        zoneData.OpenDayTime.Add(DayTimeType.Morning);
                    }

                    if(zone.Value.is_available_in_day)
                    {
                        zoneData.OpenDayTime.Add(DayTimeType.Day);
                    }

                    if(zone.Value.is_available_in_evening)
                    {
                        zoneData.OpenDayTime.Add(DayTimeType.Evening);
                    }

                    if(zone.Value.is_available_in_night)
                    {
                        zoneData.OpenDayTime.Add(DayTimeType.Night);
                    }


                    // Open conditions copy type, count, text key and parameter for each row.
                    foreach (var cond in zone.Value.open_conditions)
                    {
                        zoneData.OpenConditions.Add(new ZoneOpenCondition { Type = (ZoneOpenConditionType)cond.Value.type, Count = cond.Value.value, LocalizationKey = cond.Value.title, Parameter = cond.Value.parameter});
                    }

                    // Each reward id in the zone becomes a zero-count ZoneReward.
                    foreach (var rew in zone.Value.rewards)
                    {
                        zoneData.ZoneRewards.Add(new ZoneReward { ItemId = rew, Count = 0 });
                    }

                    Data.Zones.Add(zoneData);
                }

                data.Quests.Clear();
                Data.Quests = new List<QuestInfo>();
                // Quests start with no completion, no progress and NextQuestId -1. The player's
                // quest rows set their state later.
                foreach(var q in d.quest)
                {
                    QuestInfo quest = new QuestInfo
                    {
                        Id = q.Value.id,
                        CompleteState = QuestCompleteState.None,
                        TitleKey = q.Value.title,
                        Type = (QuestType)q.Value.type,
                        Group = (QuestGroup)q.Value.group,
                        Priority = q.Value.priority,
                        IsDaily = q.Value.is_daily,
                        NextQuestId = -1,
                        Goals = new List<QuestGoalInfo>(),
                        Rewards = new List<QuestRewardInfo>()
                    };
                    foreach(var g in q.Value.goals)
                    {
                        quest.Goals.Add(new QuestGoalInfo
                        {
                            Id = g.Value.id,
                            GoalValue = g.Value.goal_value,
                            Type = (QuestGoalType)g.Value.type,
                            CurrentProgress = 0,
                            Parameters = g.Value.parameters,
                            SkipCost = g.Value.skip_cost
                        });
                    }

                    foreach(var rew in q.Value.rewards)
                    {
                        quest.Rewards.Add(new QuestRewardInfo
                        {
                            Count = rew.Value.count,
                            Type = (QuestRewardType)rew.Value.type,
                            Parameters = rew.Value.parameters,
                            IntParameter = rew.Value.parameter
                        });
                    }

                    Data.Quests.Add(quest);
                }

                Data.ShopPacks.Clear();
                Data.ShopPacks = new List<ShopPackInfo>();

                foreach(var sp in d.shop_pack)
                {
                    // Discount and profit arrive as whole percents and are stored as fractions,
                    // e.g. 25 becomes 0.25. Promo packs start inactive and all others start
                    // active.
                    ShopPackInfo pack = new ShopPackInfo
                    {
                        Id = sp.Value.id,
                        Type = (ShopPackType)sp.Value.type,
                        ShopProductType = (ProductType)sp.Value.product_type,
                        AppStoreId = sp.Value.app_store_id,
                        GooglePlayId = sp.Value.google_play_id,
                        Discount = sp.Value.discount / 100.0f,
                        StockType = (StockType)sp.Value.stock_type,
                        Price = sp.Value.price,
                        Profit = sp.Value.profit / 100.0f,
                        Items = new List<ItemStaticData>(),
                        IsPromo = sp.Value.is_promo,
                        IsActive = !sp.Value.is_promo,
						PromoType = ShopPackPromoType.None,
						
						ShopImage = sp.Value.shop_image_id
                    };
                    // When several positions carry a girl id, the last one seen sets the pack's
                    // GirlId.
                    foreach(var spi in sp.Value.positions)
                    {
                        if(spi.Value.girl_id != null)
                        {
                            pack.GirlId = spi.Value.girl_id;
                        }

                        // A position with an item id whose item is not in the catalog adds nothing
                        // to the pack.
                        if(spi.Value.item_id != null)
                        {
                            var item = Data.Items.FirstOrDefault(x => x.Id == spi.Value.item_id);
                            if(item != null)
                            {
                                // Each pack entry's Id is the position id, while type, title,
                                // icon, cost and power-up come from the catalog item. Count is the
                                // position's own count.
                                pack.Items.Add(new ItemStaticData
                                {
                                    Id = spi.Value.id,
                                    Count = spi.Value.count,
                                    Type = item.Type,
                                    TitleKey = item.TitleKey,
                                    IconResourceId = item.IconResourceId,
                                    Cost = item.Cost,
                                    PowerUpType = item.PowerUpType,
                                    CostCurrencyType = item.CostCurrencyType
                                });
                            }
                        }
                    }

                    Data.ShopPacks.Add(pack);
                }

                // Promos, events, daily rewards and gacha rewards are replaced only when the
                // response includes them, so a response without a table keeps the previous list.
                if (d.promo != null)
                {
                    if (Promo != null)
                    {
                        Promo.Clear();
                    }

                    // Every promo starts inactive with TimeToEnd 0. Its positions link an original
                    // shop pack to a ghost pack, which the promo handling in
                    // ParseServerDynamicData switches on and off.
                    Promo = new List<PromoInfo>();
                    foreach (var p in d.promo)
                    {
                        PromoInfo promo = new PromoInfo();
                        promo.Id = p.Value.id;
                        promo.Type = (PromoType)p.Value.type;
                        promo.TitleKey = p.Value.title;
                        promo.DescriptionKey = p.Value.description;
                        promo.IconURL = p.Value.icon_url;
                        promo.ImageURL = p.Value.image_url;
                        promo.Value = p.Value.value;
                        promo.IsActive = false;
                        promo.Priority = p.Value.priority;
                        promo.Positions = new List<PromoPosition>();
                        promo.TimeToEnd = 0;
                        if (p.Value.promo_positions != null)
                        {
                            foreach (var pp in p.Value.promo_positions)
                            {
                                promo.Positions.Add(new PromoPosition { OriginShopPack = pp.Value.origin_shop_pack_id, GhostShopPack = pp.Value.ghost_shop_pack_id });
                            }
                        }

                        Promo.Add(promo);
                    }
                }

                if(d.events != null)
                {
                    if(Events != null)
                    {
                        Events.Clear();
                    }

                    // Events start inactive with Expire 0. Priority is taken from the server's
                    // order field.
                    Events = new List<EventInfo>();

                    foreach(var item in d.events)
                    {
                        Events.Add(new EventInfo { Id = item.Value.id, IsActive = false, TitleKey = item.Value.title, DescriptionKey = item.Value.description, Priority = item.Value.order, Expire = 0, IconURL = item.Value.icon_url, ImageURL = item.Value.image_url, DropItemId = item.Value.drop_item_id });
                    }
                }

                if(d.daily_rewards != null)
                {
                    if(DailyRewards != null)
                    {
                        DailyRewards.Clear();
                    }

                    DailyRewards = new List<DailyRewardInfo>();

                    foreach(var item in d.daily_rewards)
                    {
                        // Every day starts Locked. ParsePlayerDailyRewards later moves the days up
                        // to the player's next day on.
                        DailyRewards.Add(new DailyRewardInfo { Count = item.Value.count, Day = item.Value.day, Parameter = item.Value.parameter, State = DailyRewardState.Locked, Type = (DailyRewardType)item.Value.type });
                    }
                }

                if(d.gacha_rewards != null)
                {
                    if(GatchaRewards != null)
                    {
                        GatchaRewards.Clear();
                    }

                    GatchaRewards = new List<GatchaRewardInfo>();

                    foreach(var item in d.gacha_rewards)
                    {
                        // Gacha rewards use the dictionary key as their id and always have Count
                        // 1.
                        GatchaRewards.Add(new GatchaRewardInfo { Type = (GatchaRewardType)item.Value.type, Count = 1, Parameter = item.Value.parameter, Id = item.Key });
                    }
                }
            }
        }

        /// <summary>
        /// Writes the player's progress into the catalog entries built by ParseServerStaticData. It
        /// is also called from ParseServerProfileData. With fullUpdate set it also initialises the
        /// map and restarts the zone profit timers.
        /// </summary>
        public void ParseServerDynamicData(ServerProfileResponse profileData, bool fullUpdate)
        {
            // Only a null response is checked. The item inside it is read without a check.
            if(profileData == null)
            {
                return;
            }

            var p = profileData.item;

            // Owned counts go straight onto catalog items. Rows for unknown item ids are ignored.
            if (p.player_item != null)
            {
                foreach (var i in p.player_item)
                {
                    ItemStaticData item = Data.Items.FirstOrDefault(x => x.Id == i.Value.item_id);
                    if (item != null)
                    {
                        item.Count = i.Value.count;
                    }
                }
            }
            
            // Applies each player girl row to the matching catalog girl. Unknown girl ids are
            // ignored.
            if (p.player_girl != null)
            {
                foreach (var g in p.player_girl)
                {
                    GirlStaticData girl = Data.Girls.FirstOrDefault(x => x.Id == g.Value.girl_id);
                    if (girl != null)
                    {
                        // Girl state and zone are cast from the server's integers without range
                        // checks.
                        girl.State = (GirlState)g.Value.available_status;
                        girl.CurrentDate = g.Value.dating_level;
                        girl.CorrectQuestionAnswersCount = g.Value.correct_answer_counter;
                        girl.CurrentEnergy = g.Value.current_energy;
                        girl.CurrentSuperDate = g.Value.super_dating_level;
                        girl.IsFirstDialogFinished = g.Value.is_open_dialog_finished;
                        girl.CurrentZone = (ZoneType)g.Value.current_zone_id;
                        girl.DatingMissingCurrentCount = g.Value.dating_missing_count;
                        // Picks the outfit with the server's current id only if it is already
                        // marked available. Otherwise CurrentOutfit becomes null. Availability is
                        // recomputed from item counts further down in this method.
                        girl.CurrentOutfit = girl.Outfits.FirstOrDefault(x => x.Id == g.Value.current_outfit_id && x.IsAvaliable);
                        if(girl.SuperDateData != null)
                        {
                            foreach(var sdd in girl.SuperDateData)
                            {
                                // For each super date level, counts the player's super dating rows
                                // for this girl and level whose item is among the level's items
                                // and is already marked Unlocked.
                                int checkedItems = 0;
                                if(p.player_super_dating_item != null)
                                {
                                    foreach(var item in p.player_super_dating_item.Where(x=>x.Value.girl_id == girl.Id && x.Value.level == sdd.Level))
                                    {
                                        foreach(var itemToUnlock in sdd.ItemsToUnlock)
                                        {
                                            if(itemToUnlock.ItemsId == item.Value.item_id && itemToUnlock.Unlocked == true)
                                            {
                                                ++checkedItems;
                                            }
                                        }
                                    }
                                }

                                // A level opens only when that count equals the number of items it
                                // needs, e.g. a level needing two items opens once both are
                                // counted.
                                if(checkedItems == sdd.ItemsToUnlock.Count)
                                {
                                    sdd.IsOpen = true;
                                }
                            }
                        }
                    }
                }

                // The map is prepared after girl states are written and before the remaining
                // dynamic data below is applied.
                Singleton<MapGameplayManager>.Instance.PrepareMap();
            }

            // Everything from here to the end of the method sits inside this check. Without player
            // girl rows, no upgrades, facts, messages, photos, skills, tutorial steps, zones,
            // gifts, quests, promos or full-update timers are applied.
            if (p.player_girl != null)
            {
                // Walks every catalog girl, not only those in the player rows, and applies the
                // per-girl tables keyed by girl id.
                foreach (var g in Data.Girls)
                {
                    if (p.player_girl_upgrade != null)
                    {
                        foreach (var gu in p.player_girl_upgrade.Where(x => x.Value.girl_id == g.Id))
                        {
                            // Every upgrade row must carry a gem id that has a track. Tracks exist
                            // only for Red through Purple, and First throws for any other id.
                            g.GemUpgrades.First(x => (int)x.UpgradeType == gu.Value.gem_id).CurrentUpgradeLevel = gu.Value.upgrade_level;
                        }
                    }

                    if (p.player_girl_fact != null)
                    {
                        foreach (var gf in p.player_girl_fact.Where(x => x.Value.girl_id == g.Id))
                        {
                            // First throws when a player fact row names a fact id the girl's list
                            // lacks. Every girl holds every shared fact, so this only happens for
                            // ids missing from the fact table.
                            g.Facts.First(x => x.id == gf.Value.girl_fact_id).IsOpen = true;
                        }
                    }

                    if(p.player_super_dating_item != null)
                    {
                        // Marks the matching super date item as Unlocked. Rows for unknown levels
                        // or items are skipped.
                        foreach(var gsd in p.player_super_dating_item.Where(x=>x.Value.girl_id == g.Id))
                        {
                            var sdd = g.SuperDateData.FirstOrDefault(x => x.Level == gsd.Value.level);
                            if(sdd != null)
                            {
                                var item = sdd.ItemsToUnlock.FirstOrDefault(x => x.ItemsId == gsd.Value.item_id);
                                if(item != null)
                                {
                                    item.Unlocked = true;
                                }
                            }
                        }
                    }

                    if(p.player_girl_affection != null)
                    {
                        // Copies progress and completion state onto the matching affection.
                        // Unknown affection ids are ignored.
                        foreach(var aff in p.player_girl_affection.Values.Where(x=>x.girl_id == g.Id))
                        {
                            AffectionInfo affection = g.Affections.FirstOrDefault(x => x.Id == aff.affection_id);
                            if(affection != null)
                            {
                                affection.CurrentProgress = aff.current_progress;
                                affection.CompleteState = (AffectionCompleteState)aff.state;
                            }
                        }
                    }

                    // An outfit is available while the player owns at least one of its item, e.g.
                    // Count 0 makes it unavailable and Count 1 makes it available.
                    foreach(var outfit in g.Outfits)
                    {
                        var item = Items.FirstOrDefault(x => x.Id == outfit.Item.Id);
                        if(item != null)
                        {
                            outfit.IsAvaliable = item.Count > 0;
                        }
                    }
                }
                
                if(p.player_message != null)
                {
                    // The player's message list is replaced on every parse that carries messages,
                    // not merged with the earlier list.
                    Singleton<MainInterface>.Instance.PlayerData.Messages = new List<MessageStaticData>();
                    foreach (var m in p.player_message)
                    {
                        // First throws when a player message id is missing from the catalog.
                        var message = Data.Messages.First(x => x.Id == m.Value.message_id);

                        if (message != null)
                        {
                            // Order and the open flag are set on the object returned by Copy, and
                            // that object is what joins the player's list.
                            MessageStaticData newMessage = message.Copy();
                            newMessage.GettingOrder = m.Value.getting_order;
                            newMessage.IsOpen = true;
                            Singleton<MainInterface>.Instance.PlayerData.Messages.Add(newMessage);
                        }
                    }
                }

                if (p.player_photo != null)
                {
                    foreach (var playerPhoto in p.player_photo)
                    {
                        // First throws for a player photo id missing from the catalog. Matching
                        // photos are opened with their order and favourite flag.
                        PhotoStaticData photo = Data.Photos.First(x => x.Id == playerPhoto.Value.photo_id);

                        photo.GettingOrder = playerPhoto.Value.getting_order;
                        photo.IsFavorite = playerPhoto.Value.is_favourite;
                        photo.IsOpen = true;
                    }
                }

                if (p.player_skill_upgrade != null)
                {
                    foreach (var us in p.player_skill_upgrade)
                    {
                        // First throws for an unknown skill id. Otherwise the skill's current
                        // upgrade level is set.
                        Data.UserSkills.First(x => x.Id == us.Value.skill_id).CurrentUpgrade = us.Value.current_skill_level;
                    }
                }

                if(p.player_tutorial_step != null && p.player_tutorial_step.Count > 0)
                {
                    foreach(var step in p.player_tutorial_step)
                    {
                        // Replays each completed tutorial step into TutorialManager with the flag
                        // set to true.
                        Core.Singleton<TutorialManager>.Instance.CompleteTutorialStep(step.Value.tutorial_step, true);
                    }
                }

                if(p.player_zone != null)
                {
                    foreach(var zone in p.player_zone)
                    {
                        // Zone ids are compared as integers against the catalog's enum ids.
                        // Unknown ids are skipped.
                        var zoneData = Data.Zones.FirstOrDefault(x => (int)x.Id == zone.Value.zone_id);
                        if(zoneData != null)
                        {
                            zoneData.IsAvaliable = zone.Value.is_available;
                        }
                    }
                }

                if(p.player_girl_gift != null)
                {
                    foreach (var ugg in p.player_girl_gift)
                    {
                        // Marks a gift owned only when both the girl and the gift are found.
                        var girl = Girls.FirstOrDefault(x => x.Id == ugg.Value.girl_id);
                        if (girl != null)
                        {
                            var gift = girl.Gifts.FirstOrDefault(x => x.Id == ugg.Value.gift_id);
                            if (gift != null)
                            {
                                gift.Owned = true;
                            }
                        }
                    }
                }

                if(p.player_quest != null)
                {
                    // All quests are reset to no completion first, so quests absent from the
                    // player rows end up as None.
                    foreach(var q in Quests)
                    {
                        q.CompleteState = QuestCompleteState.None;
                    }

                    foreach(var uq in p.player_quest)
                    {
                        var quest = Quests.FirstOrDefault(x => x.Id == uq.Value.quest_id);
                        if(quest != null)
                        {
                            quest.CompleteState = (QuestCompleteState)uq.Value.complete_state;
                            foreach(var uqg in uq.Value.goals)
                            {
                                var goal = quest.Goals.FirstOrDefault(x => x.Id == uqg.Value.quest_goal_id);
                                if(goal != null)
                                {
                                    goal.CurrentProgress = uqg.Value.current_progress;
                                }
                            }
                        }
                    }

                    // Runs after all quest states and goal progress are written, so the check sees
                    // the new values.
                    QuestManager.Instance.CheckCompletedQuests();
                }

                // Runs on every call that reaches here: each promo is deactivated and each
                // original pack returns to its default, active unless it is a promo pack. Promo
                // must not be null here.
                foreach(var promo in Promo)
                {
                    promo.IsActive = false;
                    foreach(var pos in promo.Positions)
                    {
                        if(pos.OriginShopPack != null)
                        {
                            var shopPack = ShopPacks.FirstOrDefault(x => x.Id == pos.OriginShopPack);
                            if(shopPack != null)
                            {
                                shopPack.IsActive = !shopPack.IsPromo;
                            }
                        }
                    }
                }

                // For every active player promo, ghost packs are switched off and original packs
                // switched on with the promo's type.
                if(p.player_promo != null && p.player_promo.Count > 0)
                {
                    foreach(var info in p.player_promo)
                    {
                        if(Promo != null)
                        {
                            var promoInfo = Promo.FirstOrDefault(x => x.Id == info.Value.promo_id);
                            if (promoInfo != null)
                            {
                                promoInfo.IsActive = true;
                                promoInfo.TimeToEnd = info.Value.time_to_end;
                                if(promoInfo.Positions != null)
                                {
                                    foreach (var position in promoInfo.Positions)
                                    {
                                        // Ghost packs are handled before original packs, so a pack
                                        // named as both ghost and origin in one position ends up
                                        // active.
                                        if (position.GhostShopPack != null)
                                        {
                                            var pack = ShopPacks.FirstOrDefault(x => x.Id == position.GhostShopPack);
                                            if (pack != null)
                                            {
                                                pack.IsActive = false;
                                            }
                                        }

                                        if (position.OriginShopPack != null)
                                        {
                                            var pack = ShopPacks.FirstOrDefault(x => x.Id == position.OriginShopPack);
                                            if (pack != null)
                                            {
                                                pack.IsActive = true;
                                                // Only Discount and Multiplier set a pack promo
                                                // type. Other promo types leave PromoType unchanged.
                                                switch (promoInfo.Type)
                                                {
                                                    case PromoType.Discount:
                                                        pack.PromoType = ShopPackPromoType.Discount;
                                                        break;
                                                    case PromoType.Multiplier:
                                                        pack.PromoType = ShopPackPromoType.Multiple;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                    // The shop is initialised only when the player has at least one promo row,
                    // after pack flags are final.
                    Singleton<ShopManager>.Instance.Init();
                }

                // Full updates also initialise the map and restart each player zone's profit
                // timer.
                if (fullUpdate)
                {
                    Debug.Log("ParseDynamicData - Last preparing");

                    Singleton<MapGameplayManager>.Instance.Init();
                    if(p.player_zone != null)
                    {
                        foreach (var zone in p.player_zone)
                        {
                            // The zone must already be in PlayerData.ZonesData, since the
                            // dictionary indexer throws for a missing key.
                            ZoneData zoneData = MainInterface.Instance.PlayerData.ZonesData[(ZoneType)zone.Value.zone_id];
                            TimeSpan lu = DateTime.UtcNow - zone.Value.last_update_time;
                            float time = 0;
                            // The Mall zone takes its timer from the gacha roll time, or 0 when
                            // that is absent, instead of from elapsed time.
                            if(zone.Value.zone_id == (int)ZoneType.Mall)
                            {
                                time = profileData.item.gacha_roll_next_time.HasValue ? profileData.item.gacha_roll_next_time.Value : 0;
                            }
                            else
                            {
                                // Remaining time is the profit interval minus the seconds since
                                // the zone's last update. E.g. interval 3600 with 1000 s elapsed
                                // leaves 2600.
                                time = (float)(zoneData.ZoneInfo.TimeToProfit - lu.TotalSeconds);
                            }

                            // Elapsed time beyond the interval gives a negative value, which is
                            // clamped to 0. E.g. 3600 with 4000 s elapsed gives 0.
                            zoneData.ProfitTimer = (time <= 0) ? 0 : time;
                            zoneData.IsAvaliable = zone.Value.is_available;
                        
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first skill of the given type, or null when none has it.
        /// </summary>
        public UserSkillStaticData GetUserSkill(UserSkillType type)
        {
            return Data.UserSkills.FirstOrDefault(x => x.Type == type);
        }
    }
}
