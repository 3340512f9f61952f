/*
 * Shows one pack item tile: Init loads the icon sprite through ResourceManager by resource id and
 * writes the count with an x prefix, so a count of 5 shows as x 5.
 */
using Core;
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIShopItem : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text count;

        public void Init(string iconResourceId, int count)
        {
            icon.sprite = (Sprite) ResourceManager.Instance.GetResource<BaseResourceData>(iconResourceId).GetResource();
            this.count.text = string.Format("x {0}", count);
        }
    }
}
