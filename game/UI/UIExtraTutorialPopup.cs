/*
 * Pages through tutorial tips. Init adds pages to the page container if it has none, then
 * initialises the container. All three buttons confirm, so the popup has no cancel route.
 */
using System;
using Data.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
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

            DrawPages();
            // Pages are created before the container's Init, so they are already its children when
            // it sets up.
            pageContainer.Init();
            
            
            closeButton.onClick.AddListener(OnConfirmButtonClick);
            confirmButton.onClick.AddListener(OnConfirmButtonClick);
            shadowButton.onClick.AddListener(OnConfirmButtonClick);
        }

        /// <summary>
        /// No prefab is drawn here: a page container without pages gets one page per tip, a text
        /// showing the tip's localisation key.
        /// </summary>
        private void DrawPages()
        {
            // Inactive children count too, so any LocalizedText placed in the prefab, even a
            // hidden one, stops pages from being added.
            if (pageContainer.GetComponentsInChildren<LocalizedText>(true).Length > 0)
                return;
            foreach (var key in new[] { "extra_tutorial_page_1", "extra_tutorial_page_2", "extra_tutorial_page_3" })
            {
                var page = new GameObject(key);
                // The page is parented with worldPositionStays false, so it keeps its local values
                // under the container instead of its world position.
                page.transform.SetParent(pageContainer.transform, false);
                page.AddComponent<Text>();
                page.AddComponent<LocalizedText>().SetLocalizationKey(key);
            }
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
