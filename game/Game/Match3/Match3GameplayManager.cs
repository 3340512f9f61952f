/*
 * Runs one match-3 date from setup to results. StartGame resets the player's match data, sets
 * turns and a capped goal score, builds the gem pool and the selected power-ups, and advances the
 * in-game time of day. It then starts the field, the UI and the server session. The field reports
 * back through ShowDestroyedValueText, SuperGemCreated and TurnEnded, which only re-raise events.
 * ShowGameResults sends the outcome to the server, and the reply reaches OnCompleteGame, which
 * drives quest progress, the reward list and ShowResultPopup. ReturnToMainMenu then makes the
 * player enlarge an overflowing gallery before any new photo is shown.
 */
using Core;
using Data;
using Data.Localization;
using Map;
using Sound;
using Server;
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UI.Popups;
using UI.Tooltip;
using UnityEngine;

namespace Game.Match3
{
    /// <summary>
    /// Most match state lives on PlayerData.Match3Data of MainInterface rather than in fields, so
    /// methods reach the player through the singleton chain each time.
    /// </summary>
    public class Match3GameplayManager : Singleton<Match3GameplayManager>
    {
        /// <summary>
        /// Board component: StartGame calls its Init with the mode, and both ShowGameResults and
        /// ExitGame call EndGame on it.
        /// </summary>
        [SerializeField] private MainField mainField;

        private Match3Data data;

        /// <summary>
        /// Set by StartGame and read later by SetUpGems, ShowGameResults, the result popup and its
        /// close handler, so those must run after a StartGame call.
        /// </summary>
        private MatchGameMode mode;

        /// <summary>
        /// Dialog stage opened after a FirstGame or Tutorial match closes its result popup; null
        /// unless StartGame was given one.
        /// </summary>
        private string dialogStageId;

        /// <summary>
        /// Photo unlocked by the last match. ShowResultPopup sets it and ReturnToMainMenu uses it;
        /// ExitGame clears it so leaving early shows no photo.
        /// </summary>
        private PhotoStaticData newPhoto;

        /// <summary>
        /// Upper bound for the computed goal score; the first-game constant goal does not pass
        /// through this clamp.
        /// </summary>
        private const int maxScore = 100000;

        private int newMessageId;

        /// <summary>
        /// Outcome saved by ShowGameResults for ShowResultPopup, which runs later inside the server
        /// callback and takes no win flag of its own.
        /// </summary>
        private bool isWin;

        /// <summary>
        /// Carries the value, color and screen position of destroyed gems, raised by
        /// ShowDestroyedValueText.
        /// </summary>
        public event Action<int, Color, Vector2> OnGemDestroyed;

        public event Action OnSuperGemCreated;

        public event Action<int> OnTurnEnded;

        public void Init()
        {

        }

        /// <summary>
        /// Order matters here: mode is stored before SetUpGems reads it, and the extra turn gems
        /// are added only after SetUpGems replaces the gem list.
        /// </summary>
        public void StartGame(MatchGameMode mode, string dialogStageId = null)
        {
            this.mode = mode;
            var player = Singleton<MainInterface>.Instance.PlayerData;
            // A fresh Match3Data per match, so score, gems and bought turns from a previous match
            // do not carry over.
            player.Match3Data = new Match3Data();
            player.Match3Data.GameMode = mode;
            player.Match3Data.BuyTurnsPower = 0;
            player.Match3Data.TurnsLeft = StaticData.Data.Match3Data.MaxTurns;
            this.dialogStageId = dialogStageId;
            Singleton<UIManager>.Instance.HideAllWindows();
            var girl = Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl;
            var skill = StaticData.Data.GetUserSkill(UserSkillType.Moves);
            if (skill != null && skill.CurrentUpgradeLevel != null)
            {
                // The Moves skill's upgrade value is cast to int and added as extra turns; for
                // example MaxTurns 20 with a value of 3 gives 23 turns.
                player.Match3Data.TurnsLeft += (int)skill.CurrentUpgradeLevel.ScoreMultiplyer;
            }
            DateData dateData = null;
            // The Previous* values keep the level the match started from, which OnCompleteGame
            // compares with the quest limits. A super date looks up level CurrentDate +
            // CurrentSuperDate + 1, so CurrentDate 5 and CurrentSuperDate 2 find level 8, while a
            // normal date looks up CurrentDate itself.
            if (mode == MatchGameMode.SuperGame)
            {
                girl.PreviousSuperDate = girl.CurrentSuperDate;
                dateData = girl.DateData.FirstOrDefault(x => x.Level == girl.CurrentDate + girl.CurrentSuperDate + 1);
            }
            else
            {
                girl.PreviousDate = girl.CurrentDate;
                dateData = girl.DateData.FirstOrDefault(x => x.Level == girl.CurrentDate);
            }
            // Without matching date data, GoalScore is not set here and only an error is logged.
            if (dateData != null)
            {
                if (!StaticData.Data.Profile.IsFirstScenarioComplete)
                {
                    player.Match3Data.GoalScore = StaticConsts.FIRST_GAME_GOAL;
                }
                else
                {
                    // Goal = GirlModifier × (date goal + wins without farming ×
                    // SuccessfullDateModifier) + highest CurrentSuperDate over all girls ×
                    // SuccessfullSuperDateLevelModifier + GiftModifier × owned gifts. Example: 1.5
                    // × (1000 + 4 × 50) = 1800, plus 3 × 100 = 300, plus 2 × 50 = 100, gives 2200.
                    // The sum is cast to int and anything above 100000 is clamped to maxScore.
                    var goalScoreWithGirlModif = girl.GirlModifier * (dateData.GoalScore + StaticData.Data.Profile.MatchWinWithoutFarmCount * StaticData.Data.Consts.SuccessfullDateModifier);
                    var levelMaxCount = StaticData.Data.Girls.Max(x => x.CurrentSuperDate);
                    var levelModifier = levelMaxCount * StaticData.Data.Consts.SuccessfullSuperDateLevelModifier;
                    var giftCount = girl.Gifts.Count(x => x.Owned);
                    var giftModifier = girl.GiftModifier * giftCount;
                    var goalScore = (int)(goalScoreWithGirlModif + levelModifier + giftModifier);
                    player.Match3Data.GoalScore = goalScore > maxScore ? maxScore : goalScore;
                }
            }
            else
            {
                Debug.LogError("Can't find date data in static data!");
            }
            // Every match starts at passion level 0.
            PassionLevel passionLevel = StaticData.Data.Match3Data.PassionLevels.FirstOrDefault(x => x.Level == 0);
            if (passionLevel != null)
            {
                player.Match3Data.PassionLevel = passionLevel;
            }
            else
            {
                Debug.LogError("Can't find passion level in static data!");
            }
            // Each match spends one time-of-day slot: Night wraps to Morning of the next day, and
            // any other value moves to the next enum value.
            if (player.MainData.DayTime == DayTimeType.Night)
            {
                player.MainData.DayTime = DayTimeType.Morning;
                player.MainData.Day++;
            }
            else
            {
                player.MainData.DayTime++;
            }
            SetUpGems();
            switch (mode)
            {
                case MatchGameMode.Game:
                case MatchGameMode.FirstGame:
                case MatchGameMode.Tutorial:
                    {
                        // From the player's second date on, the normal modes also spawn a
                        // turn-adding and a turn-removing gem; SuperGame never gets them.
                        if (StaticData.Data.Profile.CurrentDateCount >= 2)
                        {
                            player.Match3Data.Gems.Add(StaticData.Data.Gems.First(x => x.Type == GemType.AdditionalTurn).Copy());
                            player.Match3Data.Gems.Add(StaticData.Data.Gems.First(x => x.Type == GemType.RemoveTurn).Copy());
                        }
                        break;
                    }
            }
            // Field init, the match window, the server start and the ad turn timer run only after
            // Match3Data is fully built.
            mainField.Init(mode);
            Singleton<UIManager>.Instance.ShowWindow<UIMatch3Controller>();
            Singleton<NewServerManager>.Instance.StartGame(mode, null);
            Singleton<Ads.AdsManager>.Instance.GetTurnsTimeData().StartMatch();
        }

        /// <summary>
        /// Builds the spawnable gem pool from the girl's favorite and unfavorite gems, one randomly
        /// chosen simple color and, in normal modes, the heart gem. It then creates one PowerUp
        /// entry per selected power-up flag.
        /// </summary>
        private void SetUpGems()
        {
            Singleton<MainInterface>.Instance.PlayerData.Match3Data.Gems = new List<Gem>();


            var favoriteGem = StaticData.Data.Gems.First(x => x.Type == Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.FavoriteGem).Copy();
            var unfavoriteGem = StaticData.Data.Gems.First(x => x.Type == Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.UnfavoriteGem).Copy();
            // Candidates are Blue, Red, Purple and Green minus the favorite and unfavorite types;
            // when both of those are among the four, two remain. Random.Range on ints excludes its
            // upper bound, so with two candidates the index is 0 or 1.
            var simpleGemsArray = StaticData.Data.Gems.Where(x => (x.Type == GemType.Blue || x.Type == GemType.Red || x.Type == GemType.Purple || x.Type == GemType.Green) &&
                                                                x.Type != Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.FavoriteGem &&
                                                                x.Type != Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.UnfavoriteGem);
            int simpleGemIndex = UnityEngine.Random.Range(0, simpleGemsArray.Count());
            var simpleGem = simpleGemsArray.ToArray()[simpleGemIndex].Copy();
            var heartGem = StaticData.Data.Gems.First(x => x.Type == GemType.Heart).Copy();
            Singleton<MainInterface>.Instance.PlayerData.Match3Data.Gems.Add(favoriteGem);
            Singleton<MainInterface>.Instance.PlayerData.Match3Data.Gems.Add(unfavoriteGem);
            // Any mode other than these four gets only the favorite and unfavorite gems, plus
            // power-up gems.
            if (mode == MatchGameMode.FirstGame || mode == MatchGameMode.Game || mode == MatchGameMode.Tutorial)
            {
                Singleton<MainInterface>.Instance.PlayerData.Match3Data.Gems.Add(heartGem);
                Singleton<MainInterface>.Instance.PlayerData.Match3Data.Gems.Add(simpleGem);
            }
            else if (mode == MatchGameMode.SuperGame)
            {
                // SuperGame has no heart gem. Its spawn weight is moved onto the simple gem, which
                // keeps the summed weight equal to the normal-mode pool's.
                simpleGem.Weight += heartGem.Weight;
                Singleton<MainInterface>.Instance.PlayerData.Match3Data.Gems.Add(simpleGem);
            }
            Singleton<MainInterface>.Instance.PlayerData.Match3Data.PowerUps = new Dictionary<PowerUpType, PowerUp>();
            // Every PowerUpType value is offered to CheckPowerUp, which skips those that are not
            // selected.
            foreach (PowerUpType type in Enum.GetValues(typeof(PowerUpType)))
            {
                CheckPowerUp(type);
            }
        }

        /// <summary>
        /// Registers one selected power-up for the match: it creates the PowerUp state, spends one
        /// matching item through the server and adds the power-up's gem to the pool.
        /// </summary>
        private void CheckPowerUp(PowerUpType type)
        {
            // SelectedPowerUp is a bit mask and a type passes only if all its bits are set; a mask
            // of Compliment|RainbowGem lets both through and skips the rest.
            if (type == PowerUpType.None || (Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedPowerUp & type) != type)
            {
                return;
            }
            Gem powerUpGem = null;
            // The entry is added before the item check, so a selected power-up with no item left
            // still appears in PowerUps. Compliment and RainbowGem get a cooldown of 5, others 0.
            Singleton<MainInterface>.Instance.PlayerData.Match3Data.PowerUps.Add(type, new PowerUp()
            {
                Type = type,
                IsActive = false,
                Cooldown = (type == PowerUpType.Compliment || type == PowerUpType.RainbowGem) ? 5 : 0,
                CurrentCooldown = 0
            });
            var item = StaticData.Data.Items.FirstOrDefault(x => x.Type == ItemType.PowerUp && (x.PowerUpType & type) == type);
            // With no item, or a count of zero or less, nothing is spent and no gem is added.
            if (item == null || item.Count <= 0)
            {
                return;
            }
            // The callback reads powerUpGem through the closure, so it sees the gem assigned below
            // only if it runs after that assignment; otherwise it records no quest progress.
            Singleton<NewServerManager>.Instance.UseItem(item.Id, 1, () =>
            {
                if (powerUpGem != null)
                {
                    // The 250-point gem counts for the first power-up quest and the 500-point gem
                    // for the second. Both the 750-point and the ad power-up gems count for the
                    // third, and any of them also counts toward UsePowerUp.
                    switch (powerUpGem.Type)
                    {
                        case GemType.PowerUp250Points:
                            Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UseFirstPowerUp, 1);
                            break;
                        case GemType.PowerUp500Points:
                            Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UseSecondPowerUp, 1);
                            break;
                        case GemType.PowerUp750Points:
                            Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UseThirdPowerUp, 1);
                            break;
                        case GemType.AdsPowerUp:
                            Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UseThirdPowerUp, 1);
                            break;
                    }
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.UsePowerUp, 1);
                }
            });
            // A power-up with no gem counterpart has still spent its item but adds nothing to the
            // pool.
            var gemType = StaticConsts.PowerUpTypeToGemType(type);
            if (gemType == GemType.None)
            {
                return;
            }
            powerUpGem = StaticData.Data.Gems.FirstOrDefault(x => x.Type == gemType);
            if (powerUpGem != null)
            {
                Singleton<MainInterface>.Instance.PlayerData.Match3Data.Gems.Add(powerUpGem.Copy());
            }
        }

        /// <summary>
        /// Ends the board, plays the result sound and reports the outcome with the selected girl
        /// and zone ids. The server reply goes to OnCompleteGame together with the win and
        /// super-date flags.
        /// </summary>
        public void ShowGameResults(bool isWin)
        {
            this.isWin = isWin;
            mainField.EndGame();
            Singleton<SoundManager>.Instance.PlaySound(isWin ? "level_win" : "level_lose");
            Singleton<NewServerManager>.Instance.CompleteGame(Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.Id, (int)Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id, isWin, mode == MatchGameMode.SuperGame, OnCompleteGame);

            Singleton<SoundManager>.Instance.PlaySound(isWin ? "win" : "lose");
        }
        /// <summary>
        /// Leaving mid-match: newPhoto is cleared first so ReturnToMainMenu skips the gallery and
        /// new-photo flow.
        /// </summary>
        public void ExitGame()
        {
            mainField.EndGame();
            newPhoto = null;
            ReturnToMainMenu();
        }

        /// <summary>
        /// Called from ExitGame and from the result popup in Game and SuperGame modes.
        /// </summary>
        public void ReturnToMainMenu()
        {
            Singleton<UIManager>.Instance.HideWindow<UIMatch3Controller>();
            Singleton<MapGameplayManager>.Instance.UpdateMap();

            Singleton<UIManager>.Instance.ShowWindow<UIMainMenuController>(UIMainMenuButtonType.Map);
            // Clearing the selection means the next StartGame registers no power-ups unless the
            // player picks them again.
            Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedPowerUp = PowerUpType.None;

            if (newPhoto == null) return;

            // Declared before assignment so the lambda can call itself. After each gallery
            // purchase it runs again, and only when the open photos fit within PhotoMaxCount does
            // it go on to the new-photo popup.
            System.Action checkAndBuyPhotoMemoryAction = null;
            checkAndBuyPhotoMemoryAction = () =>
            {
                var count = StaticData.Data.Photos.Count(p => p.IsOpen);
                // The overflow is the amount to buy: with 12 open photos and a maximum of 10, the
                // popup asks for 2.
                if (count > Singleton<MainInterface>.Instance.PlayerData.MainData.PhotoMaxCount)
                {
                    Singleton<UIPopupManager>.Instance.ShowPopup(UIpopupType.BuyGalleryPopup, new BuyPopupInfo()
                    {
                        TitleKey = "resize_photogallery",
                        DescriptionKey = "resize_photogallery_with_count_description",
                        Cost = StaticData.Data.Consts.PhotoGalleryResizeCost,
                        Count = count - Singleton<MainInterface>.Instance.PlayerData.MainData.PhotoMaxCount
                    }, 1, (p) =>
                    {
                        var buy = ((UIBuyGalleryPopup)p).SelectedData;
                        // A null selection ends the loop without showing the photo.
                        if (buy == null)
                            return;
                        // After the server confirms the resize, an analytics event is sent and the
                        // whole check runs again.
                        System.Action buyAction = () =>
                        {
                            Singleton<NewServerManager>.Instance.UpdateGallerySize(buy, () =>
                            {
                                D2D.Send("buyPhotoMemory");
                                checkAndBuyPhotoMemoryAction.Invoke();
                            });

                        };
                        // Soft and hard currency follow the same path and differ only in the
                        // balance checked and the shop tab opened.
                        if (buy.type == CurrencyType.Soft)
                        {
                            if (StaticData.Data.Profile.SoftCurrency >= buy.price)
                            {
                                buyAction();
                            }
                            else
                            {
                                // Shows the shortfall and opens the shop. When the shop closes,
                                // the balance is checked again and either the purchase runs or the
                                // shop reopens, repeating until the player can pay.
                                System.Action openShopAction = null;
                                openShopAction = () =>
                                {
                                    // The tooltip shows price minus balance; a price of 50 with 30
                                    // on hand shows 20.
                                    Singleton<TooltipManager>.Instance.ShowFloatingTooltip(string.Format(Locale.Get("not_enough_crystalls_description"),
                                        buy.price - Singleton<MainInterface>.Instance.PlayerData.MainData.SoftCurrency));
                                    Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Cash, 1, shopConfirm =>
                                    {
                                        if (StaticData.Data.Profile.SoftCurrency >= buy.price)
                                        {
                                            buyAction();
                                        }
                                        else
                                        {
                                            openShopAction();
                                        }
                                    });
                                };
                                openShopAction();
                            }
                        }
                        else if (buy.type == CurrencyType.Hard)
                        {
                            if (StaticData.Data.Profile.HardCurrency >= buy.price)
                            {
                                buyAction();
                            }
                            else
                            {
                                System.Action openShopAction = null;
                                openShopAction = () =>
                                {
                                    Singleton<TooltipManager>.Instance.ShowFloatingTooltip(string.Format(Locale.Get("not_enough_crystalls_description"),
                                        buy.price - Singleton<MainInterface>.Instance.PlayerData.MainData.HardCurrency));
                                    Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals, 1, shopConfirm =>
                                    {
                                        if (StaticData.Data.Profile.HardCurrency >= buy.price)
                                        {
                                            buyAction();
                                        }
                                        else
                                        {
                                            openShopAction();
                                        }
                                    });
                                };
                                openShopAction();
                            }
                        }
                    });
                }
                else
                {
                    // The gallery has room, so the photo's message and that message's girl are
                    // looked up for the popup; girl stays null when no message refers to the
                    // photo.
                    Singleton<SoundManager>.Instance.PlaySound("phone_message");

                    var message = StaticData.Data.Messages.FirstOrDefault(x => x.PhotoId == newPhoto.Id);

                    GirlStaticData girl = null;
                    if (message != null)
                    {
                        girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == message.GirlId);
                    }

                    NewPhotoPopupData newPhotoData = new NewPhotoPopupData { photoData = newPhoto, type = NewPhotoPopupType.newPhoto, girl = girl };
                    Singleton<UIPopupManager>.Instance.ShowPopup(UIpopupType.NewPhotoPopup, newPhotoData, 2, p =>
                    {
                        // Confirming the new-photo popup passes -1 to the NewPhoto activity
                        // counter, then opens the full photo view with the same data.
                        Singleton<NewActivityManager>.Instance.SetActivityItem(ActivityType.NewPhoto, -1);
                        Singleton<UIPopupManager>.Instance.ShowPopup(UIpopupType.PhotoPopup, newPhotoData, 2);
                    }, p => { });
                }
            };
            checkAndBuyPhotoMemoryAction.Invoke();
        }
        /// <summary>
        /// Relays from the field to subscribers; with no subscribers these calls do nothing.
        /// </summary>
        public void ShowDestroyedValueText(int value, Color color, Vector2 position)
        {
            OnGemDestroyed?.Invoke(value, color, position);
        }

        public void SuperGemCreated()
        {
            OnSuperGemCreated?.Invoke();
        }

        public void TurnEnded(int destroyedGemsCount)
        {
            OnTurnEnded?.Invoke(destroyedGemsCount);
        }
        /// <summary>
        /// Server reply to CompleteGame. Its isWin parameter drives quests and the tutorial popup,
        /// while ShowResultPopup reads the isWin field set in ShowGameResults.
        /// </summary>
        private void OnCompleteGame(ServerCompleteGameResponse response, bool isWin, bool isSuperDating)
        {
            // The girl is looked up in static data by the selected girl's id; if none is found, no
            // result popup is shown below.
            var girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.Id);
            if (isWin)
            {
                // On a win, the level-up quests count only while the starting level is below the
                // cap, which is MAX_SUPER_DATE_LEVEL for super dates and 5 for dates. The farm
                // quests count every win.
                if (isSuperDating)
                {
                    if (girl.PreviousSuperDate < StaticConsts.MAX_SUPER_DATE_LEVEL)
                    {
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SuperDate, 1, girl.Id);
                    }
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.SuperDateFarm, 1, girl.Id);

                }
                else
                {
                    if (girl.PreviousDate < 5)
                    {
                        Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.Date, 1, girl.Id);
                    }
                    Singleton<QuestManager>.Instance.UpdateQuestProgress(QuestGoalType.DateFarm, 1, girl.Id);
                }
            }

            MessageStaticData message = null;
            if (response.item != null && response.item.messages != null)
            {
                // Takes the first returned message that is a GirlPhoto message in static data; any
                // later ones are ignored.
                foreach (var msg in response.item.messages)
                {
                    message = StaticData.Data.Messages.FirstOrDefault(x => x.Id == msg.message_id && x.Type == MessageType.GirlPhoto);
                    if (message != null)
                    {
                        break;
                    }
                }
            }
            // Soft currency is always the first reward, with a count of 0 when the reply has no
            // item.
            var rewards = new List<ZoneReward>()
            {
                new ZoneReward()
                {
                    ItemId = StaticConsts.SOFT_CURRENCY_ITEM_ID,
                    Count = response.item == null ? 0 : (int)response.item.soft
                }
            };


            // A loss opens the extra tutorial popup in addition to the result popup.
            if (!isWin)
            {
                Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.ExtraTutorialPopup, null, 1);
            }
            if (girl != null)
            {
                // Without an item list, the result popup shows soft currency only.
                if (response.item == null || response.item.items == null)
                {
                    ShowResultPopup(girl, rewards, response.item == null ? 0 : (int)response.item.soft, message == null ? -1 : message.Id);
                }
                else
                {
                    foreach (var i in response.item.items)
                    {
                        rewards.Add(new ZoneReward()
                        {
                            ItemId = i.item_id,
                            Count = i.count
                        });
                    }

                    // Message and photo counts from the reply raise tooltips and add to the
                    // activity badges.
                    if ((response.item.messages != null) && (response.item.messages.Count > 0))
                    {
                        Singleton<TooltipManager>.Instance.ShowIncomeTooltip(IncomeTooltipType.Message, Singleton<LocalizationManager>.Instance.GetLocalizedText("new_message"), null);
                        Singleton<NewActivityManager>.Instance.SetActivityItem(ActivityType.NewMessage, response.item.messages.Count);
                    }
                    if ((response.item.photos != null) && (response.item.photos.Count > 0))
                    {
                        Singleton<TooltipManager>.Instance.ShowIncomeTooltip(IncomeTooltipType.Message, Singleton<LocalizationManager>.Instance.GetLocalizedText("new_photo"), null);
                        Singleton<NewActivityManager>.Instance.SetActivityItem(ActivityType.NewPhoto, response.item.photos.Count);
                    }
                    ShowResultPopup(girl, rewards, (int)response.item.soft, message == null ? -1 : message.Id);
                }
            }
        }
        /// <summary>
        /// count is the soft currency amount, and messageId -1 means no photo message. Any photo
        /// found here replaces newPhoto for ReturnToMainMenu.
        /// </summary>
        private void ShowResultPopup(GirlStaticData girl, List<ZoneReward> rewards, int count, int messageId)
        {
            var msg = StaticData.Data.Messages.FirstOrDefault(x => x.Id == messageId);
            newPhoto = null;
            if (msg != null && msg.PhotoId != null)
            {
                newPhoto = StaticData.Data.Photos.FirstOrDefault(x => x.Id == msg.PhotoId);
            }
            // Only the first non-soft reward is reported to analytics and shown in the win
            // tooltip; further items appear only in the popup list.
            ZoneReward rewardItem = rewards.FirstOrDefault(x => x.ItemId != StaticConsts.SOFT_CURRENCY_ITEM_ID);
            ItemStaticData rewardItemStaticData = null;
            if (rewardItem != null)
            {
                rewardItemStaticData = StaticData.Data.Items.FirstOrDefault(x => x.Id == rewardItem.ItemId);
            }
            // date_level is the static girl's current level for this mode's date type.
            Singleton<NewServerManager>.Instance.SendEvent(new AnalyticCompleteMatchData()
            {
                girl_id = girl.Id,
                date_level = mode == MatchGameMode.SuperGame ? girl.CurrentSuperDate : (girl.CurrentDate),
                zone_id = (int)Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id,
                current_date_count = StaticData.Data.Profile.CurrentDateCount,
                current_win_date_count = StaticData.Data.Profile.MatchWinCount,
                current_win_date_without_farm_count = StaticData.Data.Profile.MatchWinWithoutFarmCount,
                game_type = (int)mode,
                is_win = isWin,
                score_count = Singleton<MainInterface>.Instance.PlayerData.Match3Data.Score,
                goal_score = Singleton<MainInterface>.Instance.PlayerData.Match3Data.GoalScore,
                g_soft = count,
                item_id_reward = rewardItemStaticData == null ? -1 : rewardItemStaticData.Id,
                turn_left_count = Singleton<MainInterface>.Instance.PlayerData.Match3Data.TurnsLeft,
                n_extra_turns = Singleton<MainInterface>.Instance.PlayerData.Match3Data.BuyTurnsPower
            });
            // The tracking event sends 1-based levels, so CurrentDate 0 is sent as 1.
            D2D.CreateCustom()
                .Add("zone", Locale.GetDefault(Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.TitleKey))
                .Add("girl", Locale.GetDefault(Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.Name))
                .Add("dateLevel", (Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.CurrentDate + 1))
                .Add("superDateLevel", (Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.CurrentSuperDate + 1))
                .Add("result", isWin ? "win" : "lose")
                .Send("completeMatch");

            Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.Match3ResultPopup, new Match3ResultPopupInfo()
            {
                IsWin = isWin,
                Girl = girl,
                ZoneRewards = rewards,
                newPhotoRes = newPhoto!=null && !string.IsNullOrEmpty(newPhoto.IconPhotoResId) ? newPhoto.IconPhotoResId : string.Empty,
                Mode = mode
            }, 1, (p) =>
            {
                Singleton<SoundManager>.Instance.PlaySound("take_money");
                // Game and SuperGame go back to the map, where ReturnToMainMenu runs the gallery
                // and photo flow for newPhoto. FirstGame and Tutorial instead open the dialog for
                // dialogStageId without showing the photo. On a win, RateUs.Check gets true or
                // false depending on the branch.
                if (mode == MatchGameMode.Game || mode == MatchGameMode.SuperGame)
                {
                    ReturnToMainMenu();
                    if (isWin)
                        RateUs.Check(true);
                }
                else if (mode == MatchGameMode.FirstGame || mode == MatchGameMode.Tutorial)
                {
                    Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedPowerUp = PowerUpType.None;
                    Singleton<UIManager>.Instance.HideAllWindows();
                    Singleton<UIManager>.Instance.ShowWindow<UIDialogController>(dialogStageId);
                    if (isWin)
                        RateUs.Check(false);
                }

                // The item tooltip needs both the reward entry for its count and the static data
                // for its icon.
                if (isWin && rewardItem != null && rewardItemStaticData != null)
                {
                    Singleton<TooltipManager>.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, rewardItem.Count.ToString(),
                        Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(rewardItemStaticData.IconResourceId).GetResource() as Sprite);
                }
            });
        }

    }
}
