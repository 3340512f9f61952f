/*
 * Shows a progress value on a UI bar by setting an image's fill amount, stretching an optional
 * noise overlay to match, and setting a label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] private Image progressImage;
    [SerializeField] private Text progressText;
    [SerializeField] private Image noiseImage;
    
    [Header("Visual progress")]
    [SerializeField] private Image arrowProgressImage;
    private float progress = 0;
    private Vector2 noiseScale;

    void Awake()
    {
        if (progressImage != null)
        {
            noiseScale = progressImage.rectTransform.sizeDelta;
        }
    }

    public void OnEnable()
    {
        if (progressImage != null)
        {
            noiseScale = progressImage.rectTransform.sizeDelta;
        }
    }

    public void SetProgress(float value)
    {
        if (noiseImage != null)
        {
            // Noise width is the bar's full width times value, with height unchanged; for example,
            // width 200 and value 0.25 give 50.
            noiseImage.rectTransform.sizeDelta = new Vector2(progressImage.rectTransform.sizeDelta.x * value, progressImage.rectTransform.sizeDelta.y);
        }

        progress = value;
        // Unity clamps fillAmount to 0–1, but the noise width above is not clamped.
        progressImage.fillAmount = value;
    }

    public void SetText(string value)
    {
        progressText.text = value;
    }
}
