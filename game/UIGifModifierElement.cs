/*
 * Shows one gift modifier. It puts the value into a localized bonus text, uses a fixed money icon,
 * and adds a localized label for the date or talk bonus type.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Data.Localization;


public class UIGifModifierElement : MonoBehaviour
{
    [SerializeField]
    private Text percentBonusText;

    [SerializeField]
    private Image currencyBonusIcon;

    [SerializeField]
    private Text bonusTypeText;

    private GiftModifierData info;

    public void Init(GiftModifierData info)
    {
        this.info = info;

        // The value fills the {0} slot of the localized bonus text.
        percentBonusText.text = string.Format(LocalizationManager.Instance.GetLocalizedText("gift_modifier_bonus_text"), info.Value);
        currencyBonusIcon.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("money").GetResource();

        // Types other than Date and Talk leave the label as the prefab set it.
        switch (info.Type)
        {
            case GiftModifierType.Date:
                bonusTypeText.text = string.Format(LocalizationManager.Instance.GetLocalizedText("gift_modifier_dating_text"));
                break;
            case GiftModifierType.Talk:
                bonusTypeText.text = string.Format(LocalizationManager.Instance.GetLocalizedText("gift_modifier_talking_text"));
                break;
        }
    }
}
