/*
 * Shows one gallery offer as a button. Init keeps the caller's callback, hooks the button's click
 * and writes the offer's price and size into the two texts. Each click hands the serialized offer
 * back to that callback, if one was given.
 */
using System;
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIBuyGalleryElement : MonoBehaviour
    {
        [SerializeField] private Text priceText;
        [SerializeField] private Text sizeText;
        [SerializeField] private Button button;

        [SerializeField] private BuyGalleryData data;
        private Action<BuyGalleryData> callback;

        /// <summary>
        /// The offer this button buys, as the prefab sets it.
        /// </summary>
        public BuyGalleryData Data { get { return data; } set { data = value; } }
        
        public void Init(Action<BuyGalleryData> callback)
        {
            this.callback = callback;
            button.onClick.AddListener(OnButtonClicked);
            // Data must be set before Init, because the texts are filled only here and do not
            // refresh when Data changes later.
            priceText.text = data.price.ToString();
            sizeText.text = data.size.ToString();
        }

        private void OnButtonClicked()
        {
            if (callback != null)
            {
                callback.Invoke(data);
            }
        }
        
        [Serializable]
        public class BuyGalleryData
        {
            [SerializeField]public int price;
            [SerializeField] public CurrencyType type;
            [SerializeField]public int size;
        }
    }
}
