/*
 * Shows one reward category icon in the gatcha popup's bottom row and opens a tooltip about that
 * category when clicked. Init stores the type and loads a sprite by resource key, with Item mapped
 * to the power-ups icon. Each Init call adds another click listener.
 */
using Core;
using Data;
using UnityEngine;
using UnityEngine.UI;

public class UIGatchaRewardGroupElement : MonoBehaviour {

    private const string GIRL_ICON = "gatcha_group_girl";
    private const string OUTFIT_ICON = "gatcha_group_outfit";
    private const string PHOTO_ICON = "gatcha_group_photo";
    private const string ANIMATED_PHOTO_ICON = "gatcha_group_animation";
    private const string POWER_UPS_ICON = "gatcha_group_power_ups";

    [SerializeField] Image rewardIcon = null;
    [SerializeField] Button button = null;

    GatchaRewardType type;

    public void Init(GatchaRewardType type) {
        this.type = type;

        // Types without a case keep the prefab's sprite.
        switch (type) {
            case GatchaRewardType.Item:
                rewardIcon.sprite = (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(POWER_UPS_ICON).GetResource();
                break;
            case GatchaRewardType.Girl:
                rewardIcon.sprite = (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(GIRL_ICON).GetResource();
                break;
            case GatchaRewardType.Outfit:
                rewardIcon.sprite = (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(OUTFIT_ICON).GetResource();
                break;
            case GatchaRewardType.Photo:
                rewardIcon.sprite = (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(PHOTO_ICON).GetResource();
                break;
            case GatchaRewardType.Animation:
                rewardIcon.sprite = (Sprite)Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(ANIMATED_PHOTO_ICON).GetResource();
                break;
        }

        button.onClick.AddListener(OnButtonClick);
    }

    void OnButtonClick() {
        // The tooltip is anchored at this element's world position.
        Singleton<UI.Tooltip.TooltipManager>.Instance.ShowGatchaGroupTooltip(type, transform.position);
    }
}
