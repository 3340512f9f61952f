/*
 * A map zone button shows the zone's lock, its unlock hint, its girls and its profit timer, and
 * passes clicks to the callback given in Init. Init must come first: it fetches the ZoneData by
 * Type, wires the button and timer events, and calls Refresh, which rebuilds the girl icons and
 * chooses the locked or unlocked look. A locked zone flashes and shows a bouncing warning once its
 * open conditions pass. An unlocked zone runs its timer until OnTimerComplete reveals the collect
 * button, and collecting pays revenue and restarts the timer. OnDestroy drops the subscriptions
 * and tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using Server;
using Sound;
using UI;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Map
{
    public class Zone : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image flashImage;
        [SerializeField] private Transform lockTransform;
        
        [Header("Profit")]
        [SerializeField] private Button profitComplete;
        [SerializeField] private ProfitTimer profitTimer;

        [SerializeField] private RectTransform girlRectTransform;
        
        [SerializeField] private GirlMapElement girlPrefab;
        
        [SerializeField] private GameObject warning;
        
        public ZoneType Type;
        public ZoneData Data;
        
        /// <summary>
        /// Receives this zone plus null for a zone click, or plus the clicked girl.
        /// </summary>
        private Action<Zone, GirlStaticData> callback;
        private Tweener highlightFlashing;
        
        /// <summary>
        /// Set in Init before Refresh runs, because Refresh skips the icon rebuild while this list
        /// is null.
        /// </summary>
        private List<GirlMapElement> girls;
        private Tween jumpAnimation;
        private Tweener animationTweener;
        
        public void Init(Action<Zone, GirlStaticData> callback, List<int> girls)
        {
            this.callback = callback;
            this.girls = new List<GirlMapElement>();
            this.Data = Singleton<MainInterface>.Instance.PlayerData.ZonesData[Type];
            
            button.onClick.AddListener(OnZoneClick);
            profitComplete.onClick.AddListener(OnProfitCompleteClick);
            profitTimer.OnTimerComplete += OnTimerComplete;
            
            Refresh(girls);
            
            // A locked zone keeps its timer hidden, as Refresh has left it.
            if (!Data.IsAvaliable) return;
            
            profitComplete.gameObject.SetActive(false);
            profitTimer.gameObject.SetActive(true);
            profitTimer.StartTimer((int)Data.ProfitTimer);
            
            // Removing first leaves a single RefreshTimer handler even though Refresh has already
            // subscribed it for an available zone.
            Data.OnZoneTimerForceChanged -= RefreshTimer;
            Data.OnZoneTimerForceChanged += RefreshTimer;
        }

        public void ShowWarning()
        {
            // Killing earlier tweens first keeps repeated Refresh calls from stacking bounce
            // loops.
            HideWarning();
            warning.SetActive(true);
            // After each 1.7 s delay Jump starts again, 999 times over. Each Jump moves the
            // warning to local y 60 and then back to y 30.
            jumpAnimation = DOVirtual.DelayedCall(1.7f, PlayAnimation).SetLoops(999, LoopType.Yoyo);
        }
        
        private void PlayAnimation()
        {
            StartCoroutine(Jump());
        }

        /// <summary>
        /// Each 0.8 s wait outlasts the 0.7 s move, so the upward move ends before the downward one
        /// starts. Only the latest tweener is stored for HideWarning to kill.
        /// </summary>
        private IEnumerator Jump()
        {
            animationTweener = warning.transform.DOLocalMoveY(60f, 0.7f);
            yield return new WaitForSeconds(0.8f);
            
            animationTweener = warning.transform.DOLocalMoveY(30f, 0.7f);
            yield return new WaitForSeconds(0.8f);
        }
        
        public void HideWarning()
        {
            if (animationTweener != null)
            {
                animationTweener.Kill();
                animationTweener = null;
            }

            if (jumpAnimation != null)
            {
                jumpAnimation.Kill();
                jumpAnimation = null;
            }

            warning.SetActive(false);
        }

        /// <summary>
        /// Called through OnZoneTimerForceChanged. It hides the collect button and restarts the
        /// countdown from the current ProfitTimer, truncated to whole seconds.
        /// </summary>
        public void RefreshTimer()
        {
            profitComplete.gameObject.SetActive(false);
            profitTimer.gameObject.SetActive(true);
            profitTimer.StartTimer((int)Data.ProfitTimer);
        }
        
        /// <summary>
        /// Re-reads Data by Type, so a ZoneData replaced by PrepareZones is picked up here.
        /// </summary>
        public void Refresh(List<int> girls)
        {
            Data = Singleton<MainInterface>.Instance.PlayerData.ZonesData[Type];
            var rect = girlPrefab.GetComponent<RectTransform>();
            if (this.girls != null)
            {
                // The container's width scales with the number of girls passed in: a prefab 100
                // wide with 2 girls gives a width of 200.
                girlRectTransform.sizeDelta = new Vector2(rect.sizeDelta.x * girls.Count, rect.sizeDelta.y);
                foreach (var girlObject in this.girls)
                {
                    Destroy(girlObject.gameObject);
                }

                this.girls = new List<GirlMapElement>();
                foreach (var girl in girls)
                {
                    var girlObject = Instantiate(girlPrefab, girlRectTransform, false);
                    // An unknown id yields null here, and that null is passed to the icon's Init.
                    var staticGirl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == girl);
                    girlObject.Init(staticGirl, OnGirlClick);
                    this.girls.Add(girlObject);
                }
            }
            
            if (!Data.IsAvaliable)
            {
                lockTransform.gameObject.SetActive(true);
                profitComplete.gameObject.SetActive(false);
                profitTimer.gameObject.SetActive(false);

                if (CheckZoneConditions())
                {
                    flashImage.gameObject.SetActive(true);
                    StartFlashing();
                    
                    ShowWarning();
                
                    // The per-zone key defaults to 1, so the unlock tooltip shows the first time
                    // the conditions pass. The stored 0 keeps it from showing again on later
                    // refreshes.
                    if (PlayerPrefs.GetInt($"is_need_warning_showed_zone_{(int)Data.ZoneInfo.Id}", 1) > 0)
                    {
                        Singleton<TooltipManager>.Instance.ShowFloatingTooltip(string.Format(Locale.Get("unlock_zone_tooltip_message"), Locale.Get(Data.ZoneInfo.TitleKey)));
                        PlayerPrefs.SetInt($"is_need_warning_showed_zone_{(int)Data.ZoneInfo.Id}", 0);
                        PlayerPrefs.Save();
                    }
                }
                else
                {
                    flashImage.gameObject.SetActive(false);
                    HideWarning();
                }

                return;
            }
            
            lockTransform.gameObject.SetActive(false);
            flashImage.gameObject.SetActive(true);
            StartFlashing();
            HideWarning();
            
            Data.OnZoneTimerForceChanged -= RefreshTimer;
            Data.OnZoneTimerForceChanged += RefreshTimer;
        }

        /// <summary>
        /// Returns true only when every listed condition is met. A girl or item that can't be
        /// found, an unknown condition type, or a null Data or Conditions list all count as met.
        /// For example, ReachDay with Count 5 fails on profile Day 4 and passes on Day 5.
        /// </summary>
        private bool CheckZoneConditions()
        {
            if(Data == null || Data.Conditions == null) return true;
            
            foreach (var condition in Data.Conditions)
            {
                switch (condition.Type)
                {
                    case ZoneOpenConditionType.DateGirl:
                        // Convert.ToInt32 throws on a Parameter value it can't convert.
                        var girlId = Convert.ToInt32(condition.Parameter);
                        var girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == girlId);
                        if (girl != null && girl.CurrentDate < condition.Count)
                        {
                            return false;
                        }
                        break;
                    case ZoneOpenConditionType.Items:
                        var itemId = Convert.ToInt32(condition.Parameter);
                        var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == itemId);
                        if (item != null && item.Count < condition.Count)
                        {
                            return false;
                        }
                        break;
                    case ZoneOpenConditionType.ReachDay:
                        if (StaticData.Data.Profile.Day < condition.Count)
                        {
                            return false;
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Fades alpha to 0 over 1 s, back to 1 over 1 s, then calls itself, so the flash loops
        /// until its tween is killed. Killing the stored tween first, whichever phase it is in,
        /// keeps a second call from running two loops.
        /// </summary>
        private void StartFlashing()
        {
            if (highlightFlashing != null)
            {
                highlightFlashing.Kill();
            }
            
            highlightFlashing = flashImage.DOFade(0f, 1f);
            highlightFlashing.onComplete = () =>
            {
                highlightFlashing = flashImage.DOFade(1f, 1f);
                highlightFlashing.onComplete = StartFlashing;
            };
        }

        private void OnDestroy()
        {
            highlightFlashing.Kill();
            jumpAnimation?.Kill();
            profitTimer.OnTimerComplete -= OnTimerComplete;
            if (Data != null)
            {
                Data.OnZoneTimerForceChanged -= RefreshTimer;
            }
        }

        private void OnZoneClick()
        {
            callback?.Invoke(this, null);
        }

        private void OnGirlClick(GirlStaticData girl)
        {
            callback?.Invoke(this, girl);
        }

        /// <summary>
        /// The Mall opens the gacha popup instead of paying revenue, and its timer is left
        /// unchanged.
        /// </summary>
        private void OnProfitCompleteClick()
        {
            if (Data.ZoneInfo.Id == ZoneType.Mall)
            {
                Singleton<UIManager>.Instance.PopupManager.ShowPopup(UIpopupType.GatchaPopup, null, 1);
                return;
            }

            // The server is asked for the revenue, and the local soft currency is also raised at
            // once by the static Revenue value.
            NewServerManager.Instance.GetZoneRevenue((int)Data.ZoneInfo.Id);
            NewServerManager.Instance.SendEvent(new AnalyticGetZoneRevenueData()
            {
                zone_id = (int) Data.ZoneInfo.Id,
                g_soft = Data.ZoneInfo.Revenue
            });
            
            Singleton<SoundManager>.Instance.PlaySound("map_collect");
            Singleton<MainInterface>.Instance.PlayerData.MainData.SoftCurrency += Data.ZoneInfo.Revenue;
            
            Singleton<TooltipManager>.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, Data.ZoneInfo.Revenue.ToString(), (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("money").GetResource());

            // The countdown restarts from the full static TimeToProfit.
            Data.ProfitTimer = Data.ZoneInfo.TimeToProfit;

            profitComplete.gameObject.SetActive(false);
            profitTimer.gameObject.SetActive(true);
            profitTimer.StartTimer((int)Data.ProfitTimer);
            
            D2D.CreateCustom().Add("zone", Singleton<LocalizationManager>.Instance.GetLocalizedTextByDefault(Data.ZoneInfo.TitleKey)).Send("getZoneBonus");
        }

        /// <summary>
        /// Fires when the UI countdown ends. The collect button then stays shown until it is
        /// clicked.
        /// </summary>
        private void OnTimerComplete()
        {
            profitComplete.gameObject.SetActive(true);
            profitTimer.gameObject.SetActive(false);
        }
    }
}
