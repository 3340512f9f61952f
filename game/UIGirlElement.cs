/*
 * Fills one girl entry in a list from her static data and zone. Her state decides which texts,
 * button and background are shown. A click on the next button reports the stored girl and zone
 * through the callback.
 */
using System;
using System.Runtime.CompilerServices;
using Core;
using Data;
using Data.Localization;
using UnityEngine;
using UnityEngine.UI;

public class UIGirlElement : MonoBehaviour {
    [SerializeField] private Image girlIcon;
    [SerializeField] private Image zoneBackground;
    [SerializeField] private Text girlName;
    [SerializeField] private Text zoneTitle;
    [SerializeField] private Button nextButton;
    [SerializeField] private Text girlStatus;
    [SerializeField] private Text girlOpenConditions;
    [SerializeField] private Image nextButtonImage;

    private GirlStaticData girl;
    private ZoneData zone;

    private Action<GirlStaticData, ZoneData> callback;

    public void Init(GirlStaticData girl, ZoneData zone, Action<GirlStaticData, ZoneData> callback)
    {
        this.girl = girl;
        this.zone = zone;
        this.callback = callback;

        girlName.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(girl.Name);
        girlIcon.sprite = girl.Icon;

        nextButton.onClick.AddListener(OnNextButtonClick);

        // Only Avaliable and Tired girls get an interactable next button, its arrow image and the
        // zone title. NotAvaliable girls show the status text instead, and Locked girls show the
        // opening conditions.
        nextButton.interactable = (girl.State == GirlState.Avaliable || girl.State == GirlState.Tired);
        nextButtonImage.gameObject.SetActive(girl.State == GirlState.Avaliable || girl.State == GirlState.Tired);

        girlStatus.gameObject.SetActive(girl.State == GirlState.NotAvaliable);


        zoneTitle.gameObject.SetActive(girl.State == GirlState.Avaliable || girl.State == GirlState.Tired);

        girlOpenConditions.gameObject.SetActive(girl.State == GirlState.Locked);

        zoneBackground.gameObject.SetActive(true);

        // Every state except NotAvaliable reads zone.ZoneInfo, so zone must be non-null for them.
        // The key is built from the zone id, so zone id 3 gives "girl_zone_3_bg". NotAvaliable
        // girls get the fixed "sleep_zone_bg" instead.
        if (girl.State != GirlState.NotAvaliable)
        {
            zoneBackground.sprite =
                (Sprite) Singleton<ResourceManager>.Instance
                    .GetResource<BaseResourceData>($"girl_zone_{(int) zone.ZoneInfo.Id}_bg").GetResource();
        }
        else
        {
            zoneBackground.sprite =
                (Sprite) Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("sleep_zone_bg")
                    .GetResource();
        }


        switch (girl.State)
        {
            case GirlState.Avaliable:
                zoneTitle.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(zone.ZoneInfo.TitleKey);
                break;
            case GirlState.Tired:
                zoneTitle.text = Singleton<LocalizationManager>.Instance.GetLocalizedText(zone.ZoneInfo.TitleKey);
                break;
            case GirlState.Locked:
                // Opening conditions are resolved through Locale.Get, while names and zone titles
                // go through LocalizationManager.
                girlOpenConditions.text = Locale.Get(girl.OpenConditionKey);
                break;
            case GirlState.NotAvaliable:
                break;
        }
    }

    private void OnNextButtonClick()
    {
        callback?.Invoke(girl, zone);
    }
}
