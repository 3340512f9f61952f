/*
 * Bobs a tutorial arrow and fades its image in. Awake starts a repeating delayed call that fires
 * PlayAnimation once per animationTimeOffset. PlayAnimation runs the Jump coroutine, which moves
 * up by animationCoordsOffset over half the period and back down over the other half. OnDestroy
 * kills the last jump tween and the repeating call, then stops the coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UITutorialArrowTweener : MonoBehaviour
{
    [SerializeField]
    private float animationTimeOffset = 1f;
    [SerializeField]
    private float animationCoordsOffset = 20f;

    [SerializeField]
    private Image image;

    private Tween animation;
    private Tweener animationTweener;
    private RectTransform rectT;

    private void Awake()
    {
        if (this == null || transform == null)
        {
            return;
        }

        // Each loop of the delayed call, with yoyo over 999 loops, fires PlayAnimation once,
        // starting one up-and-down jump per animationTimeOffset period. The final false keeps it
        // on Time.timeScale, as the jump's tweens and waits are.
        this.animation = DOVirtual.DelayedCall(this.animationTimeOffset, this.PlayAnimation, false)
            .SetLoops(999, LoopType.Yoyo);

        this.rectT = GetComponent<RectTransform>();

        // Fades to full alpha over one period. This tween is not stored, so OnDestroy does not
        // kill it.
        image.DOFade(1, this.animationTimeOffset);
    }

    private void Start()
    {
    }

    private void PlayAnimation()
    {
        this.StartCoroutine(this.Jump());
    }

    private IEnumerator Jump()
    {
        // Each target is taken from the current local y. With offset 20 and period 1, the arrow
        // rises 20 in 0.5s and then drops 20 in 0.5s.
        this.animationTweener = transform.DOLocalMoveY(transform.localPosition.y + animationCoordsOffset,
            animationTimeOffset / 2);
        yield return new WaitForSeconds(animationTimeOffset / 2);
        this.animationTweener = transform.DOLocalMoveY(transform.localPosition.y - animationCoordsOffset,
            this.animationTimeOffset / 2);
        yield return new WaitForSeconds(animationTimeOffset / 2);
    }

    private void OnDestroy()
    {
        // Only the most recent jump tween is held, since each half of Jump overwrites the field.
        if (this.animationTweener != null)
        {
            this.animationTweener.Kill();
            this.animationTweener = null;
        }

        if (this.animation != null)
        {
            this.animation.Kill();
            this.animation = null;
        }

        this.StopAllCoroutines();
    }
}
