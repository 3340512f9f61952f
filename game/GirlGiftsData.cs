/*
 * Keeps a serialized list that pairs gift ids with UI images. It can show one image by id, hide
 * all of them, or fade all of them together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GirlGiftsData
{
    [Serializable]
    public class GirlGiftData
    {
        [SerializeField]
        public int giftId;
        [SerializeField]
        public Image image;
    }

    [SerializeField]
    private List<GirlGiftData> data;

    public void EnableGiftById(int id)
    {
        // Only the first entry with a matching id is shown, and an id with no entry is ignored.
        var gift = data.FirstOrDefault(x => x.giftId == id);

        if(gift != null)
            gift.image.gameObject.SetActive(true);
    }

    public void DisableAll()
    {
        data.ForEach(x => x.image.gameObject.SetActive(false));
    }

    public void DOFade(float alpha, float duration)
    {
        data.ForEach(x => {
            // Resets the colour to white and starts the alpha opposite the target, so fading to 1
            // starts from 0 and fading to 0.2 starts from 1.
            x.image.color = new Color (1f, 1f, 1f, alpha < 0.5f ? 1f : 0f);
            x.image.DOFade(alpha, duration);
        });
    }
}
