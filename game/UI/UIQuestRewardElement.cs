/*
 * Fills one quest reward slot with an icon and a count, and shows a tooltip for that reward when
 * its button is clicked. Init stores the reward that OnItemClick later reads, so Init must run
 * before the button can be used. The icon depends on the reward type: a lone currency reward gets
 * a larger bunch picture, while every other case uses the plain currency icon or a per-type
 * picture. The icon is hidden when no sprite resolves. Items, girls and photos are looked up in
 * the static data by the reward's integer parameter.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Data.Localization;
using Data;

namespace UI {
  public class UIQuestRewardElement : MonoBehaviour {
    [SerializeField] private Image icon;
    [SerializeField] private Text text;
    [SerializeField] private Button tooltipButton;

    private QuestRewardInfo info;

    public void Init(QuestRewardInfo info, int rewardsCount) {
      this.info = info;

      Sprite sprite = null;

      // The count is always written but only shown when it is above zero. A girl reward later
      // replaces this text with her name, but a zero count still keeps the text hidden.
      text.text = info.Count.ToString();
      text.gameObject.SetActive(info.Count > 0);

      // Listeners are cleared first so that a reused element does not gain one more click handler
      // on each Init call.
      tooltipButton.onClick.RemoveAllListeners();
      tooltipButton.onClick.AddListener(OnItemClick);

      // A sole currency reward, such as rewardsCount 1 with SoftCurrency, takes the bunch picture.
      // With two or more rewards, the same type falls to the else branch and gets the small icon.
      if (rewardsCount == 1 && (info.Type == QuestRewardType.HardCurrency || info.Type == QuestRewardType.SoftCurrency)) {
        switch (info.Type) {
          case QuestRewardType.SoftCurrency:
            sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("bunch_coins").GetResource();
            break;
          case QuestRewardType.HardCurrency:
            sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("bunch_crystals").GetResource();
            break;
        }
      } else {
        switch (info.Type) {
          case QuestRewardType.HardCurrency:
            sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("crystalls").GetResource();
            break;

          case QuestRewardType.SoftCurrency:
            sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("money").GetResource();
            break;

          case QuestRewardType.Item:
            // An id with no matching item leaves sprite null, which hides the icon below.
            var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.IntParameter);
            if (item != null) {
              sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(item.IconResourceId).GetResource();
            }
            break;

          case QuestRewardType.Girl:
            var girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == info.IntParameter);
            if (girl != null) {
              text.text = Core.Singleton<LocalizationManager>.Instance.GetLocalizedText(girl.Name);
            }

            sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("quest_new_girl").GetResource();
            break;

          case QuestRewardType.Photo:
            var photo = StaticData.Data.Photos.FirstOrDefault(p => p.Id == info.IntParameter);

            // A photo missing from the static data is treated as not animated and gets the plain
            // photo picture.
            if (photo != null && photo.IsAnimated) {
              sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("quest_open_animated_photo").GetResource();
            } else {
              sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("quest_open_photo").GetResource();
            }
            break;

          case QuestRewardType.Secret:
            sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("quest_secret_reward").GetResource();
            break;
        }
      }

      // When no sprite resolves, the previous sprite stays assigned, but the icon object is
      // switched off so it is not seen.
      if (sprite != null) {
        icon.sprite = sprite;
      }

      icon.gameObject.SetActive(sprite != null);
    }

    private void OnItemClick() { 
      // Reward types without a case below, and girl or item lookups that find nothing, keep this
      // fallback string and pass it to the tooltip as is.
      string tooltipText = "error_title";

      switch (info.Type) {
        case QuestRewardType.Girl:
          var girl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == info.IntParameter);
          if (girl != null) {
            tooltipText = Locale.Get(girl.Name);
          }

          break;

        case QuestRewardType.HardCurrency:
          tooltipText = Core.Singleton<LocalizationManager>.Instance.GetLocalizedText("currency_item_1");
          break;

        case QuestRewardType.Item:
          var item = StaticData.Data.Items.FirstOrDefault(x => x.Id == info.IntParameter);
          if (item != null) {
            tooltipText = Locale.Get(item.TitleKey);
          }

          break;

        case QuestRewardType.Photo:
          var photo = StaticData.Data.Photos.FirstOrDefault(x => x.Id == info.IntParameter);
          GirlStaticData ownerGirl = null;

          // Every message carrying this photo is scanned and the last one with a known girl sets
          // the text, so with several owners the later message wins. A photo missing from the
          // static data keeps the fallback key.
          foreach (var message in StaticData.Data.Messages) {
            if (photo != null && message.PhotoId == photo.Id) {
              ownerGirl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == message.GirlId);

              if (ownerGirl != null) {
                tooltipText = string.Format(Locale.Get(photo.IsAnimated ? "animated_photo_for" : "photo_for"), Locale.Get(ownerGirl.Name));
              }
            }
          }

          break;

        case QuestRewardType.Secret:
          tooltipText = Core.Singleton<LocalizationManager>.Instance.GetLocalizedText("complete_all_tasks_reward");
          break;

        case QuestRewardType.SoftCurrency:
          tooltipText = Core.Singleton<LocalizationManager>.Instance.GetLocalizedText("currency_item_0");
          break;
      }

      // If a lookup yields null or an empty string, no tooltip is shown at all.
      if (!string.IsNullOrEmpty(tooltipText)) {
        Core.Singleton<Tooltip.TooltipManager>.Instance.ShowTooltip(tooltipText, tooltipButton.GetComponent<RectTransform>());
      }
    }
  }
}
