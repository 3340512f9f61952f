/*
 * Shows a text tooltip whose background grows from nothing, fits itself to the text and stays on
 * screen. Init positions the window, hides the text and chains two 0.15 s tweens: first the
 * background scales from zero to its prefab size, then it resizes to the text size plus offset,
 * after which the text turns black. CheckBounds runs as the resize starts, and the close button
 * destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Data;
using DG.Tweening;

namespace UI.Tooltip
{
    public class UITooltip : MonoBehaviour
    {
        [SerializeField]
        private RectTransform mainRect;
        [SerializeField]
        private RectTransform tooltipWindow;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Text mainText;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private float offset;

        private List<LocalizedText> texts;
        private TooltipData data;

        private bool sizeSetted;
        private float oldSizeY;

        private Tweener appearTweener;
        private Tweener resizeTweener;

        public void Init(string text, Vector3 position)
        {
            mainText.text = text;
            mainRect.position = position;
            closeButton.onClick.AddListener(OnCloseButtonClick);

            var canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.overrideSorting = true;
            }

            sizeSetted = false;
            oldSizeY = mainText.GetComponent<RectTransform>().sizeDelta.y;
            // The text starts fully transparent and becomes visible only when the background
            // reaches its final size.
            mainText.color = new Color(0f, 0f, 0f, 0f);

            Vector2 olBGSize = backgroundImage.rectTransform.sizeDelta;
            // Scales the size captured above, so a 200 by 80 background is 100 by 40 halfway
            // through.
            appearTweener = DOVirtual.Float(0f, 1f, 0.15f, (value) =>
            {
                backgroundImage.rectTransform.sizeDelta = olBGSize * value;
            });
            appearTweener.onComplete = () =>
            {
                // The target size is read when the appear tween ends rather than in Init, so it
                // uses the text size at that moment.
                var converted = new Vector2(mainText.rectTransform.sizeDelta.x + offset, mainText.rectTransform.sizeDelta.y + offset);
                resizeTweener = backgroundImage.rectTransform.DOSizeDelta(converted, 0.15f);
                resizeTweener.onComplete = () =>
                {
                    mainText.color = Color.black;
                };
                CheckBounds(converted);
            };

            // Texts of 20 characters or fewer size to their preferred width; longer ones keep the
            // width set on the text rect.
            if (text.Length <= 20)
            {
                mainText.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            else
            {
                mainText.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            }
        }

        private void CheckBounds(Vector2 finalSize)
        {
            // Converts the target size to world units, then moves half that size away from the
            // world origin on each axis to reach the window's outer corner.
            var converted = Vector2.Scale(finalSize, backgroundImage.rectTransform.lossyScale);
            var toGlobalHalf = transform.position;
            toGlobalHalf.x += toGlobalHalf.x > 0 ? converted.x / 2 : -1f * converted.x / 2;
            toGlobalHalf.y += toGlobalHalf.y > 0 ? converted.y / 2 : -1f * converted.y / 2;
            var screenHalf = Camera.main.WorldToScreenPoint(toGlobalHalf);

            var checked_screenHalf = screenHalf;
            // Clamps the projected corner into the screen, so an x of Screen.width + 40 becomes
            // Screen.width.
            screenHalf.x = screenHalf.x < 0f ? 0f : checked_screenHalf.x > Screen.width ? Screen.width : checked_screenHalf.x;
            screenHalf.y = screenHalf.y < 0f ? 0f : checked_screenHalf.y > Screen.height ? Screen.height : checked_screenHalf.y;

            // The background slides only when the corner was clamped, by the world distance
            // between the corner and its clamped point; the 40 pixel overshoot above moves it 40
            // pixels back.
            if (screenHalf != checked_screenHalf)
            {
                var toGlobalChecked = Camera.main.ScreenToWorldPoint(screenHalf);
                backgroundImage.transform.DOMoveX(backgroundImage.transform.position.x - toGlobalHalf.x + toGlobalChecked.x, 0.15f);
                backgroundImage.transform.DOMoveY(backgroundImage.transform.position.y - toGlobalHalf.y + toGlobalChecked.y, 0.15f);
            }
        }

        /// <summary>
        /// Treats the transform position as the rectangle's center and scales the rect size by the
        /// lossy scale.
        /// </summary>
        public static Rect RectTransformToScreenSpace(RectTransform transform)
        {
            Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
            return new Rect((Vector2)transform.position - (size * 0.5f), size);
        }

        private void OnCloseButtonClick()
        {
            Destroy(gameObject);
        }
    }
}
