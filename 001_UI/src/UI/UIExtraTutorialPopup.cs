using System;
using Data.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Tutorial pages; close, confirm and the shadow all call the confirm callback, so every way
    /// out counts as confirmed.
    /// </summary>
    public class UIExtraTutorialPopup : UIBasePopup
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button confirmButton;
        [SerializeField] private Button shadowButton;
        [SerializeField] private UIPageContainer pageContainer;
        
        public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback,
            Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init(weight, data, confirmCallback, cancelCallback, order);

            pageContainer.Init();
            
            
            closeButton.onClick.AddListener(OnConfirmButtonClick);
            confirmButton.onClick.AddListener(OnConfirmButtonClick);
            shadowButton.onClick.AddListener(OnConfirmButtonClick);
        }

        private void OnConfirmButtonClick()
        {
            if (confirmCallback != null)
            {
                confirmCallback.Invoke(this);
            }
        }
    }
}
