/*
 * One tutorial page plus its page indicator. The owning popup passes a click callback in Init and
 * switches the page on or off with SetActive, which also swaps the indicator sprite between the
 * full and empty dot.
 */
using Data;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Описывает работу отдельного слайдера, который показывает туториал в попапе туториала
/// </summary>
public class UITutorialStep : MonoBehaviour
{

    [SerializeField]
    Button button;

    /// <summary>
    /// This field hides the inherited Component.transform, so this.transform in this class means
    /// the serialized page root.
    /// </summary>
    [SerializeField]
    RectTransform transform;

    [SerializeField]
    Image buttonImage;

    /// <summary>
    /// Колбек на нажатие
    /// </summary>
    System.Action<UITutorialStep> callback;

    /// <summary>
    /// Обрабатывает данные
    /// </summary>
    /// <param name="callback">колбек</param>
    public void Init(System.Action<UITutorialStep> callback) {
        this.callback = callback;
        // The listener is added on every Init; a second Init would report each click twice.
        this.button.onClick.AddListener(OnButtonClick);
    }

    /// <summary>
    /// Устанавливает состояния кнопки
    /// </summary>
    /// <param name="isActive">включена ли кнопка</param>
    public void SetActive(bool isActive) {
        this.transform.gameObject.SetActive(isActive);
        // Sprites are fetched by resource id on every call: "full_point" for the active page and
        // "empty_point" for the rest.
        this.buttonImage.sprite = isActive ? ResourceManager.Instance.GetResource<BaseResourceData>("full_point").GetResource() as Sprite : ResourceManager.Instance.GetResource<BaseResourceData>("empty_point").GetResource() as Sprite;
    }

    /// <summary>
    /// Обработчик нажатия на кнопку
    /// </summary>
    void OnButtonClick() {
        if (this.callback!=null) {
            // Passes itself, so the popup knows which page to show.
            this.callback.Invoke(this);
        }
    }
}
