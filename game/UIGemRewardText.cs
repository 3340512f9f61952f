/*
 * Shows a floating reward number. Init sets the colour and sign and starts an upward drift, and
 * Update destroys the object once lifeTime seconds have passed since Init.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIGemRewardText : MonoBehaviour
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private float lifeTime;

    [SerializeField]
    private float moveOffset;

    private float currentLifeTime;
    private float startTime;

    private Tweener moveTweener;

    public void Init(int value, Color color)
    {
        text.color = color;
        // Positive values get a plus sign, so 5 shows "+5", while zero and negatives print as they
        // are, such as "-5".
        text.text = value > 0 ? string.Format("+{0}", value) : value.ToString();

        var canvas = GetComponent<Canvas>();

        if (canvas != null)
        {
            // Its own sort order lets the text draw above its parent canvas.
            canvas.overrideSorting = true;
        }

        startTime = Time.time;

        moveTweener = DOVirtual.Float(0f, moveOffset, lifeTime,(float f) => 
        {
            // Adds the tweened value on each update, so the step grows from 0 to moveOffset and
            // the text speeds up. The total rise depends on the frame count.
            transform.localPosition += Vector3.up * f;
        });
    }

    private void Update()
    {
        if (startTime + lifeTime < Time.time)
        {
            // Completes the tween before the object is destroyed.
            moveTweener.Kill(true);
            Destroy(gameObject);
        }
    }
}
