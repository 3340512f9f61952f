/*
 * Shows the gift images only for gifts that are owned, and fades them as a group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Data;

public class UIGiftsController : MonoBehaviour
{
    [SerializeField]
    private GirlGiftsData girlGifts = new GirlGiftsData ();

    private void Awake()
    {
        // Every gift starts hidden before any Init.
        girlGifts.DisableAll();
    }

    public void Init(List<GiftStaticData> gifts)
    {
        // Hiding all first keeps a gift that is no longer owned from staying visible across Init
        // calls.
        girlGifts.DisableAll();

        gifts.ForEach(gift =>
        {
            if (!gift.Owned)
                return;

            girlGifts.EnableGiftById(gift.Id);
        });
    }

    public void DOFade(float alpha, float duration)
    {
        girlGifts.DOFade(alpha, duration);
    }
}
