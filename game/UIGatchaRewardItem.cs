/*
 * Displays one gacha reward cell. Init looks up the reward's static data by its type and Parameter
 * id, puts the matching sprite on either the main icon or the photo icon with any badge, and sets
 * the gained or not-gained frame. Show and Hide fade all of the cell's images together with
 * DOTween. A click looks the same reward up again and shows a tooltip that names it or the girl it
 * belongs to. The click handler reads the info that Init stored, so Init must run before the
 * button is used.
 */
using System.Linq;
using Core;
using Data;
using Data.Localization;
using DG.Tweening;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UIGatchaRewardItem : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Image background;
    [SerializeField] private Image frame;
    [SerializeField] private Image outfitIcon;
    [SerializeField] private Image animationIcon;
    [SerializeField] private Button button;
    [SerializeField] private Image photoIcon;

    [Header("Gained reward")]
    [SerializeField] private Sprite gainedFrameSprite;
    [SerializeField] private Sprite notGainedFrameSprite;
    [SerializeField] private Image gainedIcon;
    
    /// <summary>
    /// Kept from Init so the click handler can repeat the lookup by type and id.
    /// </summary>
    private GatchaRewardInfo info;
    
    /// <summary>
    /// Safe to call again on a reused cell because all optional icons are turned off first and the
    /// click listener is removed before it is added.
    /// </summary>
    public void Init(GatchaRewardInfo info, bool isGained = false)
    {
        this.info = info;
        animationIcon.gameObject.SetActive(false);
        outfitIcon.gameObject.SetActive(false);
        photoIcon.gameObject.SetActive(false);
        // The main icon starts visible; only Photo and Animation rewards swap it for the photo
        // icon.
        icon.gameObject.SetActive(true);
        // A reward whose id is not found leaves the sprites as they were, with only the default
        // visibility set above.
        switch (info.Type)
        {
            case GatchaRewardType.Item:
                var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.Parameter);
                if (item != null)
                {
                    icon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(item.IconResourceId).GetResource() as Sprite;
                }
                break;
            case GatchaRewardType.Girl:
                var girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == info.Parameter);
                if (girl != null)
                {
                    icon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(girl.IconResourceId).GetResource() as Sprite;
                }
                break;
            case GatchaRewardType.Outfit:
                GirlStaticData outfitGirl = null;
                // Outfits have no icon of their own here: the first girl whose outfit list
                // contains the id supplies the icon, and the outfit badge marks it as clothing.
                foreach (var girlData in StaticData.Data.Girls)
                {
                    if (girlData.Outfits.Count(x => x.Id == info.Parameter) > 0)
                    {
                        outfitGirl = girlData;
                        break;
                    }
                }
            
                if (outfitGirl != null)
                {
                    icon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(outfitGirl.IconResourceId).GetResource() as Sprite;
                    outfitIcon.gameObject.SetActive(true);
                }

                break;
            // Animation rewards are photo ids; they use the photo icon like Photo rewards and add
            // the animation badge on top.
            case GatchaRewardType.Animation:
                var superPhoto = StaticData.Data.Photos.FirstOrDefault(x => x.Id == info.Parameter);
                if (superPhoto != null)
                {
                    photoIcon.gameObject.SetActive(true);
                    icon.gameObject.SetActive(false);
                    photoIcon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(superPhoto.IconPhotoResId)
                        .GetResource() as Sprite;
                    animationIcon.gameObject.SetActive(true);
                }
                break;
            case GatchaRewardType.Photo:
                var photo = StaticData.Data.Photos.FirstOrDefault(x => x.Id == info.Parameter);
                if (photo != null)
                {
                    photoIcon.gameObject.SetActive(true);
                    icon.gameObject.SetActive(false);
                    photoIcon.sprite = ResourceManager.Instance.GetResource<BaseResourceData>(photo.IconPhotoResId)
                        .GetResource() as Sprite;
                }
                break;
        }
        
        button.onClick.RemoveListener(OnButtonClick);
        button.onClick.AddListener(OnButtonClick);
        
        // The gained badge and the frame sprite both follow isGained, which defaults to false.
        gainedIcon.gameObject.SetActive(isGained);
        frame.sprite = isGained ? gainedFrameSprite : notGainedFrameSprite;
    }

    /// <summary>
    /// Fades all seven images to full alpha, including icons that Init turned off; those stay
    /// inactive because only their alpha changes.
    /// </summary>
    public void Show(float timeToShow)
    {
        background.DOFade(1f, timeToShow);
        icon.DOFade(1f, timeToShow);
        frame.DOFade(1f, timeToShow);
        outfitIcon.DOFade(1f, timeToShow);
        animationIcon.DOFade(1f, timeToShow);
        photoIcon.DOFade(1f, timeToShow);
        gainedIcon.DOFade(1f, timeToShow);
    }
    
    /// <summary>
    /// Mirrors Show, fading the same seven images to alpha 0 without deactivating anything.
    /// </summary>
    public void Hide(float timeToHide)
    {
        background.DOFade(0f, timeToHide);
        icon.DOFade(0f, timeToHide);
        frame.DOFade(0f, timeToHide);
        outfitIcon.DOFade(0f, timeToHide);
        animationIcon.DOFade(0f, timeToHide);
        photoIcon.DOFade(0f, timeToHide);
        gainedIcon.DOFade(0f, timeToHide);
    }
    
    /// <summary>
    /// Repeats Init's lookup by type, because only info is stored; each tooltip is anchored on this
    /// cell's RectTransform.
    /// </summary>
    private void OnButtonClick()
    {
        switch (info.Type)
        {
            case GatchaRewardType.Item:
                var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.Parameter);
                if (item != null)
                {
                    TooltipManager.Instance.ShowTooltip(Locale.Get(item.TitleKey), GetComponent<RectTransform>());
                }
                break;
            case GatchaRewardType.Girl:
                var girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == info.Parameter);
                if (girl != null)
                {
                    TooltipManager.Instance.ShowTooltip(Locale.Get(girl.Name), GetComponent<RectTransform>());
                }
                break;
            case GatchaRewardType.Outfit:
                GirlStaticData outfitGirl = null;
                foreach (var girlData in StaticData.Data.Girls)
                {
                    if (girlData.Outfits.Count(x => x.Id == info.Parameter) > 0)
                    {
                        outfitGirl = girlData;
                        break;
                    }
                }
            
                if (outfitGirl != null)
                {
                    // The localized "outfit_for" text is a format string that receives the owner
                    // girl's localized name.
                    TooltipManager.Instance.ShowTooltip(string.Format(Locale.Get("outfit_for"), Locale.Get(outfitGirl.Name)), GetComponent<RectTransform>());
                }
                
                break;
            case GatchaRewardType.Animation:
                var superPhoto = StaticData.Data.Photos.FirstOrDefault(x => x.Id == info.Parameter);
                if (superPhoto != null)
                {
                    GirlStaticData animateGirl = null;
                    // ShowTooltip is called once for each message whose PhotoId matches, so a
                    // photo with no linked message shows no tooltip.
                    foreach (var message in StaticData.Data.Messages)
                    {
                        if (message.PhotoId == superPhoto.Id)
                        { 
                            animateGirl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == message.GirlId);
                            // When the message's girl is not in static data, the generic
                            // "animated_photo" text is shown instead of the girl's name.
                            if (animateGirl != null)
                            {
                                TooltipManager.Instance.ShowTooltip(string.Format(Locale.Get("animated_photo_for"), Locale.Get(animateGirl.Name)), GetComponent<RectTransform>());
                            }
                            else
                            {
                                TooltipManager.Instance.ShowTooltip(Locale.Get("animated_photo"), GetComponent<RectTransform>());
                            }
                        }
                    }
                }
                break;
            case GatchaRewardType.Photo:
                var photo = StaticData.Data.Photos.FirstOrDefault(x => x.Id == info.Parameter);
                if (photo != null)
                {
                    GirlStaticData photoGirl = null;
                    // Works like the Animation case, using the "photo_for" and "photo" texts.
                    foreach (var message in StaticData.Data.Messages)
                    {
                        if (message.PhotoId == photo.Id)
                        { 
                            photoGirl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == message.GirlId);
                            if (photoGirl != null)
                            {
                                TooltipManager.Instance.ShowTooltip(string.Format(Locale.Get("photo_for"), Locale.Get(photoGirl.Name)), GetComponent<RectTransform>());
                            }
                            else
                            {
                                TooltipManager.Instance.ShowTooltip(Locale.Get("photo"), GetComponent<RectTransform>());
                            }
                        }
                    }
                }
                break;
        }
    }
}
