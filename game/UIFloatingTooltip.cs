/*
 * Shows a floating text tooltip whose width follows the text length up to a cap, then drifts it
 * up, fades it and destroys it. Init stores the duration, sets the text and parks the object at
 * world y 2000. Show waits 0.1 through AsyncUtil, moves the object to the world origin and runs a
 * two-stage move-and-fade. Update keeps the width in step with the text every frame.
 */
using System.Runtime.CompilerServices;
using Core;
using DG.Tweening;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.UI;

public class UIFloatingTooltip : MonoBehaviour, IToolTip
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Text mainText;

    private DG.Tweening.Tweener movingTweener;
    private DG.Tweening.Tweener bgTweener;
    private DG.Tweening.Tweener textTweener;
    private DG.Tweening.Tweener valueTweener;
    private DG.Tweening.Tweener messageTweener;

    private float lifeTime;

    private float positionOffset = 50f;

    private int lastWidth;
    
    public void Init(string text, float duration)
    {
        lifeTime = duration;
        mainText.text = text;
        transform.position = new Vector3(0, 2000, 0);
        CalculateBoundsWidth();
    }

    public void Show()
    {
        AsyncUtil.DelayerCall(() =>
        {
            CalculateBoundsWidth();
            
            gameObject.SetActive(false);
            // This position is the world origin, while the later moves are in local y: first to
            // positionOffset / 2 (25), then to positionOffset (50).
            transform.position = new Vector3(0, 0, 0);
            
            gameObject.SetActive(true);

            movingTweener = transform.DOLocalMoveY(positionOffset / 2, lifeTime / 2);

            movingTweener.onComplete = () =>
            {
                bgTweener = backgroundImage.DOFade(0, lifeTime / 2);
                textTweener = mainText.DOFade(0, lifeTime / 2);

                movingTweener = transform.DOLocalMoveY(positionOffset, lifeTime / 2);

                movingTweener.onComplete = () => { Destroy(gameObject); };
            };
            
        },0.1f);
    }

    private void Update()
    {
        CalculateBoundsWidth();
    }

    [ContextMenu("sd")]
    private void CalculateBoundsWidth()
    {
        if (mainText.text == "")
        {
            return;
        }

        // Empty text returns before this point, so neither the width nor the cache is touched for
        // it.
        var length = StringUtil.CalculateLength(mainText);

        // lastWidth caches the last measured length, so preferredWidth is written only when the
        // length changes.
        if (lastWidth == length)
        {
            return;
        }

        lastWidth = length;
            
        // Width is capped at 600: a measured 450 gives 450, and 800 gives 600. mainText needs a
        // LayoutElement component.
        if (length < 600)
        {
            mainText.GetComponent<LayoutElement>().preferredWidth = length;
        }
        else
        {
            mainText.GetComponent<LayoutElement>().preferredWidth = 600;
        }
    }
}
