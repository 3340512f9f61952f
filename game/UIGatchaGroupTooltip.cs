/*
 * Builds a popup that shows a text and every gatcha reward of one reward type, with each reward
 * marked as gained or not, and animates the popup open. Init sets up the whole popup and starts a
 * chain of tweens. The background grows from zero to its starting size, then resizes to fit the
 * text and rewards. It is then moved back on screen if needed, and the hidden reward items fade
 * in. Closing destroys the object, and OnDestroy kills the stored tweens so their callbacks stop
 * after teardown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Data;
using System;
using UI.Tooltip;

public class UIGatchaGroupTooltip : MonoBehaviour, IToolTip
{
    [SerializeField]
    private RectTransform mainRect;
    [SerializeField]
    private RectTransform tooltipWindow;
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Text mainText;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private RectTransform rewardGroupTransform;
    [SerializeField]
    private UIGatchaRewardPair rewardPairPrefab;
    [SerializeField]
    private UIGatchaRewardItem rewardPrefab;
    [SerializeField]
    private RectTransform rewardsGrid;
    [SerializeField]
    private float offset;

    private List<LocalizedText> texts;
    private TooltipData data;
    private bool sizeSetted;
    private float oldSizeY;

    private Tweener appearTweener;
    private Tweener resizeTweener;
    private Tween showRewardsCall;

    private GatchaRewardType rewardGroup;
    private List<UIGatchaRewardItem> rewardElements;

    public void Init(string text, GatchaRewardType rewardGroup, Vector3 position)
    {
        this.rewardGroup = rewardGroup;
        mainText.text = text;
        mainRect.position = position;
        closeButton.onClick.AddListener(OnCloseButtonClick);

        // Override sorting lets this canvas draw by its own sort order instead of inheriting the
        // parent canvas order.
        var canvas = GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.overrideSorting = true;
        }

        sizeSetted = false;
        oldSizeY = rewardGroupTransform.sizeDelta.y;

        rewardElements = new List<UIGatchaRewardItem>();
        // Only rewards whose Type equals the requested group get an item, so a group with no
        // rewards leaves the grid empty.
        foreach (var reward in StaticData.Data.GatchaRewards.Where(x => x.Type == this.rewardGroup))
        {
            var rewardElement = Instantiate(rewardPrefab, rewardsGrid, false);
            rewardElements.Add(rewardElement);
            var isComplete = CheckRewardGained(reward);
            rewardElement.Init(reward, isComplete);
            // Items start hidden at once and are revealed by the delayed call set up in the appear
            // tween.
            rewardElement.Hide(0);
        }

        // Text stays fully transparent until the resize tween finishes.
        mainText.color = new Color(0, 0, 0, 0);

        // The original size is captured once so each frame scales from it: at value 0.5 a 200x100
        // background becomes 100x50.
        var olBGSize = backgroundImage.rectTransform.sizeDelta;

        appearTweener = DOVirtual.Float(0, 1f, 0.15f, (float value) => 
        {
            backgroundImage.rectTransform.sizeDelta = olBGSize * value;
        });
        appearTweener.onComplete = () =>
        {
            // For example, text width 300, reward group height 200 and offset 40 give a target of
            // 340x240.
            var newSize = new Vector2(
                mainText.rectTransform.sizeDelta.x + offset,
                rewardGroupTransform.sizeDelta.y + offset);

            resizeTweener = backgroundImage.rectTransform.DOSizeDelta(newSize, 0.15f);
            resizeTweener.onComplete = () => 
            {
                mainText.color = Color.black;
            };

            // Bounds are checked against the target size right away, while the resize is still
            // running.
            CheckBounds(newSize);

            // The 0.15 s delay matches the resize duration, so rewards start showing as the
            // background reaches full size.
            showRewardsCall = DOVirtual.DelayedCall(0.15f, () => 
            {
                foreach (var elem in rewardElements)
                {
                    elem.Show(0.5f);
                }
            });
        };
    }

    /// <summary>
    /// Looks up the reward's Parameter as an Id in the static data. It returns false for Item, for
    /// unknown types and when no entry matches.
    /// </summary>
    private bool CheckRewardGained(GatchaRewardInfo reward)
    {
        switch(reward.Type)
        {
            case GatchaRewardType.Photo:
                var photo =
                    Data.StaticData.Data.Photos.FirstOrDefault(x => x.Id == reward.Parameter);
                if (photo != null)
                    return photo.IsOpen;
                break;
            case GatchaRewardType.Animation:
                var animation =
                    Data.StaticData.Data.Photos.FirstOrDefault(x => x.Id == reward.Parameter);
                if (animation != null)
                    return animation.IsOpen;
                break;
            case GatchaRewardType.Girl:
                // A girl counts as gained only in these three states; any other state returns
                // false.
                var girl = Data.StaticData.Data.Girls.FirstOrDefault(x => x.Id == reward.Parameter);
                if (girl != null)
                    return girl.State == GirlState.Avaliable || 
                        girl.State == GirlState.NotAvaliable ||
                        girl.State == GirlState.Tired;
                break;
            case GatchaRewardType.Item:
                return false;
            case GatchaRewardType.Outfit:
                GirlOutfitInfo outfit = null;
                // Outfits are searched girl by girl, and the first matching outfit decides the
                // result.
                foreach (var girlInfo in StaticData.Data.Girls)
                {
                    outfit = 
                    girlInfo.Outfits.FirstOrDefault(x => x.Id == reward.Parameter);
                    if (outfit != null)
                        return outfit.IsAvaliable;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// Estimates the background's outer corner, clamps it to the screen and slides the background
    /// by the overshoot.
    /// </summary>
    private void CheckBounds(Vector2 finalSize)
    {
        var scaledSize = Vector2.Scale(finalSize, backgroundImage.rectTransform.lossyScale);

        var newPos = transform.position;
        // The corner is taken on the side the position leans to. At x = 2 with a scaled width of
        // 4, the corner is at x = 4. At x = -2, it is at x = -4.
        newPos.x += newPos.x > 0 ? scaledSize.x / 2 : -1 * scaledSize.x / 2;
        newPos.y += newPos.y > 0 ? scaledSize.y / 2 : -1 * scaledSize.y / 2;

        var screenPos = Camera.main.WorldToScreenPoint(newPos);
        var oldScreenPos = screenPos;

        screenPos.x = screenPos.x < 0 ? 0 : screenPos.x > Screen.width ? Screen.width : screenPos.x;
        screenPos.y = screenPos.y < 0 ? 0 : screenPos.y > Screen.height ? Screen.height : screenPos.y;

        // The move only happens when clamping changed the corner. The background then shifts by
        // clampedCorner minus corner on each axis.
        if (screenPos != oldScreenPos)
        {
            var clampedCorner = Camera.main.ScreenToWorldPoint(screenPos);
            backgroundImage.transform.DOMoveX(backgroundImage.transform.position.x - newPos.x + clampedCorner.x, 0.15f);
            backgroundImage.transform.DOMoveY(backgroundImage.transform.position.y - newPos.y + clampedCorner.y, 0.15f);
        }
    }

    /// <summary>
    /// Returns a Rect centred on the transform's world position, with size scaled by lossyScale: a
    /// 100x50 rect at scale 0.01 yields 1x0.5.
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform transform)
    {
        var size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        return new Rect((Vector2)transform.position - (size * 0.5f), size);
    }

    private void OnCloseButtonClick()
    {
        // Destroying the object triggers OnDestroy, which stops any running tweens.
        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        appearTweener?.Kill();
        resizeTweener?.Kill();
        showRewardsCall?.Kill();
    }

    public void Show()
    {
        // Only activates the object; the content and animation come from Init.
        gameObject.SetActive(true);
    }
}
