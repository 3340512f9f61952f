/*
 * Runs the gatcha popup, where the player rolls for rewards once or ten times, paying crystals
 * unless the mall zone's timer has reached zero for the single roll. Init wires the buttons, calls
 * Refresh and builds one group icon for each reward type found in static data. A roll clears the
 * previous items, starts the "open" box animation and asks the server for rewards. A delayed call
 * switches the box to "idle" after 2.5 seconds, and ShowRewardCoroutine waits for that switch
 * before it spawns items. After a single roll it also opens a follow-up popup for the reward. The
 * "gatcha_lighting" effect appears on reveal and is removed on close, thanks, destroy or a
 * follow-up popup.
 */
using Core;
using System.Collections;
using DG.Tweening;
using Data;
using Server;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using Data.Localization;
using UI;
using Spine.Unity;
using VFX;

public class UIGatchaPopup : UIBasePopup {
    /// <summary>
    /// Pause in seconds after each reward item is spawned, so with ten rewards the items appear
    /// over at least 2 seconds.
    /// </summary>
    const float REWARD_APPEARANCE_TIME = 0.2f;
    /// <summary>
    /// Crystal price of a paid single roll, used both for the affordability check and for the
    /// shortfall shown in the tooltip.
    /// </summary>
    const int GATCHA_CRYSTALL_COST = 9;
    const int GATCHA_10_TIMES_CRYSTALL_COST = 69;
    [SerializeField] Button closeButton = null;
    [SerializeField] Button shadowButton = null;
    [SerializeField] Button oneTimeOpenButton = null;
    [SerializeField] Text oneTimeOpenText = null;
    [SerializeField] Text oneTimeOpenCost = null;
    [SerializeField] Image jamIconOneTimeOpen = null;
    [SerializeField] Button tenTimesOpenButton = null;
    [SerializeField] SkeletonGraphic giftBoxGraphic = null;
    [SerializeField] RectTransform rewardsBotTransform = null;
    [SerializeField] UIGatchaRewardGroupElement rewardGroupPrefab = null;
    [SerializeField, Header("Rewards")] RectTransform rewardsMainTransform = null;
    [SerializeField] UIGatchaRewardItem rewardPrefab = null;
    [SerializeField] RectTransform rewardsTransform = null;
    [SerializeField] Button thanksButton = null;

    /// <summary>
    /// Kept so that close and destroy can kill the pending switch to the idle animation.
    /// </summary>
    Tween animationDelayedCall = null;
    /// <summary>
    /// Reward items from the latest roll; the next roll destroys them before it spawns new ones.
    /// </summary>
    List<UIGatchaRewardItem> elements = null;
    List<UIGatchaRewardGroupElement> rewardGroupElements = null;
    /// <summary>
    /// Set by Refresh and read by the single-roll handler for its price decision, so Refresh must
    /// run before that button can be used.
    /// </summary>
    ZoneData gatchaZone = null;

    public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null) {
        base.Init(weight, data, confirmCallback, cancelCallback, order);

        Refresh();

        closeButton.onClick.AddListener(OnCloseButtonClick);
        shadowButton.onClick.AddListener(OnCloseButtonClick);
        oneTimeOpenButton.onClick.AddListener(OnOneTimeButtonClick);
        tenTimesOpenButton.onClick.AddListener(OnTenTimesButtonClick);
        thanksButton.onClick.AddListener(OnThanksButtonClick);
        // The rewards panel stays hidden until the delayed call of a roll reveals it.
        rewardsMainTransform.gameObject.SetActive(false);

        elements = new List<UIGatchaRewardItem>();
        rewardGroupElements = new List<UIGatchaRewardGroupElement>();

        giftBoxGraphic.gameObject.SetActive(true);

        // Adds one group element per enum value that has at least one reward of that type, in the
        // order Enum.GetValues returns. For example, static data holding only Girl and Photo
        // rewards gives two icons.
        if (StaticData.Data.GatchaRewards != null) {
            foreach (GatchaRewardType rewardType in Enum.GetValues(typeof(GatchaRewardType))) {
                if (StaticData.Data.GatchaRewards.Count(x => x.Type == rewardType) > 0) {
                    UIGatchaRewardGroupElement groupElement = Instantiate(rewardGroupPrefab, rewardsBotTransform, false);
                    groupElement.Init(rewardType);
                    rewardGroupElements.Add(groupElement);
                }
            }
        }
    }

    void Refresh() {
        gatchaZone = Singleton<MainInterface>.Instance.PlayerData.ZonesData[ZoneType.Mall];
        if (gatchaZone != null) {
            // A timer at or below zero shows the text label in place of the price and crystal
            // icon. Otherwise the price 9 is shown.
            if (gatchaZone.ProfitTimer <= 0) {
                oneTimeOpenText.gameObject.SetActive(true);
                oneTimeOpenCost.gameObject.SetActive(false);
                jamIconOneTimeOpen.gameObject.SetActive(false);
            } else {
                oneTimeOpenText.gameObject.SetActive(false);
                oneTimeOpenCost.gameObject.SetActive(true);
                jamIconOneTimeOpen.gameObject.SetActive(true);
                oneTimeOpenCost.text = GATCHA_CRYSTALL_COST.ToString();
            }
        }
    }


    void OnOneTimeButtonClick() {
        // Shared by the direct path and the shop retry path, so both run the same clear, animate
        // and request steps.
        Action roll = () => {
            if (elements != null) {
                foreach (UIGatchaRewardItem element in elements) {
                    Destroy(element.gameObject);
                }
                elements.Clear();
            }

            Singleton<VisualEffectManager>.Instance.SpawnFX("gatcha_stars", new Vector3(0, 4, 0), Color.yellow);
            giftBoxGraphic.gameObject.SetActive(true);
            giftBoxGraphic.startingAnimation = "open";
            giftBoxGraphic.timeScale = 0.5f;
            giftBoxGraphic.Initialize(true);
            // The switch to "idle" is what ShowRewardCoroutine polls for. The final true runs the
            // delay in unscaled time.
            animationDelayedCall = DOVirtual.DelayedCall(2.5f, () => {
                giftBoxGraphic.startingAnimation = "idle";
                giftBoxGraphic.Initialize(true);
                rewardsMainTransform.gameObject.SetActive(true);
                giftBoxGraphic.timeScale = 1;
                Singleton<VisualEffectManager>.Instance.SpawnFX("gatcha_lighting", new Vector3(0, 3.5f, 0), Color.yellow);
            }, true);
            // The second argument is true only while the zone timer is still running, which marks
            // the roll as a paid one.
            Singleton<NewServerManager>.Instance.RollGatcha(1, !(gatchaZone.ProfitTimer <= 0), rewards => {
                if (rewards != null) {
                    Refresh();
                    // After a successful roll, the zone timer is reset to the profile's next roll
                    // time, and InvokeTimerForceChanged tells other listeners.
                    gatchaZone.ProfitTimer = StaticData.Data.Profile.GatchaRollNextTime;
                    gatchaZone.InvokeTimerForceChanged();
                    StartCoroutine(ShowRewardCoroutine(1, rewards));
                }
            });
        };
        // The roll goes ahead if the player has enough crystals or the timer is at zero. Otherwise
        // the shop loop starts. For example, with 5 crystals the tooltip shows a shortfall of 9 -
        // 5 = 4.
        if (StaticData.Data.Profile.HardCurrency >= GATCHA_CRYSTALL_COST || gatchaZone.ProfitTimer <= 0) {
            roll();
        } else {
            Action openShopAction = null;

                // Each time the shop popup's callback runs, the balance is checked again. The code
                // then either rolls or shows the tooltip and the shop again, so the loop repeats
                // until the player can pay. The retry checks only crystals, not the timer.
                openShopAction = () => {
                    Singleton<TooltipManager>.Instance.ShowFloatingTooltip(String.Format(Locale.Get("not_enough_crystalls_description"),
                        (GATCHA_CRYSTALL_COST - Singleton<MainInterface>.Instance.PlayerData.MainData.HardCurrency)), 6);

                    Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals,
                        4, popup => {
                            if (StaticData.Data.Profile.HardCurrency >= GATCHA_CRYSTALL_COST) {
                                roll();
                            } else {
                                openShopAction();
                            }
                            
                        });
                };
                openShopAction();
        }
    }

    /// <summary>
    /// Same flow as the single roll, but with 10 rewards at a fixed price of 69. It always passes
    /// true as the paid flag and leaves the zone timer unchanged.
    /// </summary>
    void OnTenTimesButtonClick() {
        Action roll = () => {
            if (elements != null) {
                foreach (UIGatchaRewardItem element in elements) {
                    Destroy(element.gameObject);
                }
                elements.Clear();
            }

            giftBoxGraphic.gameObject.SetActive(true);
            giftBoxGraphic.startingAnimation = "open";
            giftBoxGraphic.Initialize(true);
            giftBoxGraphic.timeScale = 0.5f;
            Singleton<VisualEffectManager>.Instance.SpawnFX("gatcha_stars", new Vector3(0, 4, 0), Color.white);
            animationDelayedCall = DOVirtual.DelayedCall(2.5f, () => {
                giftBoxGraphic.startingAnimation = "idle";
                giftBoxGraphic.Initialize(true);
                rewardsMainTransform.gameObject.SetActive(true);
                giftBoxGraphic.timeScale = 1;
                Singleton<VisualEffectManager>.Instance.SpawnFX("gatcha_lighting", new Vector3(0, 3.5f, 0), Color.yellow);
            }, true);
            // Ten-roll results never reach CheckGatchaReward, because the coroutine gets count 10.
            Singleton<NewServerManager>.Instance.RollGatcha(10, true, rewards => {
                if (rewards != null) {
                    Refresh();
                    StartCoroutine(ShowRewardCoroutine(10, rewards));
                }
            });

        };

        // Shortfall example: with 50 crystals the tooltip shows 69 - 50 = 19.
        if (StaticData.Data.Profile.HardCurrency >= GATCHA_10_TIMES_CRYSTALL_COST) {
            roll();
        } else {
            Action openShopAction = null;

            openShopAction = () => {
                Singleton<TooltipManager>.Instance.ShowFloatingTooltip(String.Format(Locale.Get("not_enough_crystalls_description"),
                    (GATCHA_10_TIMES_CRYSTALL_COST - Singleton<MainInterface>.Instance.PlayerData.MainData.HardCurrency)), 6);

                Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals,
                    4, popup => {
                        if (StaticData.Data.Profile.HardCurrency >= GATCHA_10_TIMES_CRYSTALL_COST) {
                            roll();
                        } else {
                            openShopAction();
                        }
                            
                    });
            };
            openShopAction();
        }
    }

    /// <summary>
    /// Polls every frame until the delayed call sets the box animation to "idle", so items appear
    /// only after the reveal. Each reward is faded in over 0.5 seconds and added to elements, and
    /// the next one comes only after REWARD_APPEARANCE_TIME. For a single roll, the follow-up popup
    /// opens after that pause.
    /// </summary>
    IEnumerator ShowRewardCoroutine(int count, List<ServerRollGatchaResponseReward> rewards) {
        while (giftBoxGraphic.startingAnimation != "idle") {
            yield return new WaitForEndOfFrame();
        }

        foreach (ServerRollGatchaResponseReward reward in rewards) {
            // A reward whose id is missing from the static table gets no item.
            GatchaRewardInfo rewardInfo = StaticData.Data.GatchaRewards.FirstOrDefault(x => x.Id == reward.reward_id);
            if (rewardInfo != null) {
                UIGatchaRewardItem rewardElement = Instantiate(rewardPrefab, rewardsTransform, false);
                rewardElement.Init(rewardInfo, false);
                rewardElement.Show(0.5f);
                elements.Add(rewardElement);

                yield return new WaitForSeconds(REWARD_APPEARANCE_TIME);

                if (count == 1) {
                    CheckGatchaReward(reward);
                }

            }
        }
    }

    /// <summary>
    /// Opens a popup matching the reward's static type. Items have no case, so they end here. Each
    /// handled type first removes the lighting effect so it does not show over the popup.
    /// </summary>
    void CheckGatchaReward(ServerRollGatchaResponseReward reward) {
        GatchaRewardInfo info = StaticData.Data.GatchaRewards.FirstOrDefault(x => x.Id == reward.reward_id);
        if (info != null) {
            switch (info.Type) {
                case GatchaRewardType.Girl:
						Singleton<VisualEffectManager>.Instance.RemoveEffectByResId("gatcha_lighting");

						// Parameter holds the girl id for Girl rewards. If no girl matches, no
						// popup opens.
						GirlStaticData girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == info.Parameter);
                        if (girl != null) {
                            Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.NewGirlPopup, girl, 2, null);
                        }

                        break;
                    case GatchaRewardType.Outfit:
                        Singleton<VisualEffectManager>.Instance.RemoveEffectByResId("gatcha_lighting");

                        GirlOutfitInfo outfit = null;
                        GirlStaticData girlStat = null;
                        // Takes the first girl whose outfits contain the id in Parameter. The
                        // NewPhotoPopup closing callback then opens PhotoPopup with the same data.
                        foreach (GirlStaticData girlStatic in StaticData.Data.Girls) {
                            outfit = girlStatic.Outfits.FirstOrDefault(x => x.Id == info.Parameter);
                            if (girlStatic.Outfits.Count(x => x.Id == info.Parameter) > 0) {
                                girlStat = girlStatic;
                                break;
                            }
                        }

                        if (girlStat != null && outfit != null) {
                            NewPhotoPopupData outfitData = new NewPhotoPopupData() { girl = girlStat, outfitData = outfit, type = NewPhotoPopupType.outfit };
                            Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.NewPhotoPopup, outfitData, 2,
                                popup => {
                                    Singleton<UIPopupManager>.Instance.ShowPopup(UIpopupType.PhotoPopup, outfitData, 3, 
                                        null);
                                });
                        }
                        break;
                    case GatchaRewardType.Photo:
                    case GatchaRewardType.Animation:

                        Singleton<VisualEffectManager>.Instance.RemoveEffectByResId("gatcha_lighting");

                        // Photo and girl are looked up through the server's photo_id. The girl
                        // comes from the message that references the photo, so she stays null when
                        // no such message exists.
                        PhotoStaticData photo = StaticData.Data.Photos.FirstOrDefault(x => x.Id == reward.photo_id);
                        MessageStaticData message = StaticData.Data.Messages.FirstOrDefault(x => x.PhotoId == reward.photo_id);
                        GirlStaticData photoGirl = null;
                        if (message != null) {
                            photoGirl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == message.GirlId);
                        }

                        // buySlotsAction lets the photo popup start the gallery resize purchase
                        // below.
                        NewPhotoPopupData photoData = new NewPhotoPopupData() { photoData = photo, buySlotsAction = UpdateGallerySize, type = NewPhotoPopupType.newPhoto, girl = photoGirl };
                        Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.NewPhotoPopup, photoData, 2,
                            newPhotoPopup => {
                                Singleton<UIPopupManager>.Instance.ShowPopup(UIpopupType.PhotoPopup, photoData, 3, photoPopup => {
                                });
                            });
                        break;
                }
            }
        
    }

    /// <summary>
    /// When the popup is enabled again while the rewards panel is showing, the lighting is removed
    /// first and spawned again, so only one copy is left.
    /// </summary>
    void OnEnable() {
        if (rewardsMainTransform.gameObject.activeInHierarchy) {
            Singleton<VisualEffectManager>.Instance.RemoveEffectByResId("gatcha_lighting");
            Singleton<VisualEffectManager>.Instance.SpawnFX("gatcha_lighting", new Vector3(0, 3.5f, 0), Color.yellow);
        }
    }

    /// <summary>
    /// Shows the gallery resize popup. Its callback reads the chosen option and stops if there is
    /// none. The option's currency type selects soft-currency (Cash tab) or crystal (Crystals tab)
    /// handling. Each uses the same loop as the rolls: buy when the balance covers the price,
    /// otherwise show the shortfall and the shop, then check again.
    /// </summary>
    void UpdateGallerySize() {
        Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.BuyGalleryPopup, new BuyPopupInfo() {
                TitleKey = "resize_photogallery",
                DescriptionKey = "resize_photogallery_description",
                Cost = StaticData.Data.Consts.PhotoGalleryResizeCost
            }, 3,
            p => {
                // The callback casts the popup to UIBuyGalleryPopup, so the BuyGalleryPopup type
                // must produce that class.
                UIBuyGalleryElement.BuyGalleryData data = ((UIBuyGalleryPopup) p).SelectedData;
                if (data != null) {
                    Action buyAction = () => {
                        Debug.Log("Gallery buy size: " + data.price + " / " + data.type);
                        // The "buyPhotoMemory" event with the new size is sent only from the
                        // server success callback.
                        Singleton<NewServerManager>.Instance.UpdateGallerySize(data, () => {
                            D2D.CreateCustom().Add("size", data.size).Send("buyPhotoMemory");
                        });
                    };
                    // Options in any other currency type do nothing.
                    if (data.type == CurrencyType.Soft) {
                        if (StaticData.Data.Profile.SoftCurrency >= data.price) {
                            buyAction();
                        } else {
                            Action openShopAction = null;

                            openShopAction = () => {
                                Singleton<TooltipManager>.Instance.ShowFloatingTooltip(String.Format(Locale.Get("not_enough_cash_description"),
                                    (data.price - Singleton<MainInterface>.Instance.PlayerData.MainData.SoftCurrency)), 6);

                                Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Cash,
                                    4, popup => {
                                        if (StaticData.Data.Profile.SoftCurrency >= data.price) {
                                            buyAction();
                                        } else {
                                            openShopAction();
                                        }
                                    });
                            };
                            openShopAction();
                        }

                    } else if (data.type == CurrencyType.Hard) {
                        if (StaticData.Data.Profile.HardCurrency >= data.price) {
                            buyAction();
                        } else {
                            Action openShopAction = null;

                            openShopAction = () => {
                                Singleton<TooltipManager>.Instance.ShowFloatingTooltip(String.Format(Locale.Get("not_enough_crystalls_description"),
                                    (data.price - Singleton<MainInterface>.Instance.PlayerData.MainData.HardCurrency)), 6);

                                Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals,
                                    4, popup => {
                                        if (StaticData.Data.Profile.HardCurrency >= data.price) {
                                            buyAction();
                                        } else {
                                            openShopAction();
                                        }
                                    });
                            };
                            openShopAction();
                        }
                    }
                }
            }
        );
    }

    /// <summary>
    /// Hides only the panel and the effect. The reward items stay until the next roll clears them.
    /// </summary>
    void OnThanksButtonClick() {
        rewardsMainTransform.gameObject.SetActive(false);
        Singleton<VisualEffectManager>.Instance.RemoveEffectByResId("gatcha_lighting");
    }

    /// <summary>
    /// Killing the delayed call stops the idle switch and the panel reveal from running after the
    /// popup closes.
    /// </summary>
    void OnCloseButtonClick() {
        Singleton<VisualEffectManager>.Instance.RemoveEffectByResId("gatcha_lighting");
        if (animationDelayedCall != null) {
            animationDelayedCall.Kill();
        }
        if (cancelCallback != null) {
            cancelCallback(this);
        }
    }

    /// <summary>
    /// Stopping coroutines here stops reward spawning into a destroyed popup.
    /// </summary>
    void OnDestroy() {
        Singleton<VisualEffectManager>.Instance.RemoveEffectByResId("gatcha_lighting");
        if (animationDelayedCall != null) {
            animationDelayedCall.Kill();
        }
        StopAllCoroutines();
    }
}
