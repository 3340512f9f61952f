/*
 * Wraps a girl's animation controller and her gift display. Init binds both to the girl. ShowGirl
 * and HideGirl switch the animation and fade the gifts over one duration. Emotion calls pass
 * through to the controller, and its emotion-ended event is relayed outward.
 */
using System;
using Animations;
using Data;
using DG.Tweening;
using UI;
using UnityEngine;

public class UIGirl : MonoBehaviour
{
    [SerializeField]
    private AnimationController controller;

    [SerializeField]
    private UIGiftsController giftsController;

    public event Action<Emotion> OnEmotionEnded;

    private GirlStaticData info;

    public void Init(GirlStaticData info)
    {
        this.info = info;

        controller.Init(info.Id);
        // Removing before adding keeps repeated Init calls from subscribing twice.
        controller.OnEmotionEnded -= OnEmotionEndedHandler;
        controller.OnEmotionEnded += OnEmotionEndedHandler;
        // Stays hidden until ShowGirl.
        controller.gameObject.SetActive(false);

        if (giftsController != null)
            giftsController.Init(info.Gifts);
    }

    public void ShowGirl(float duration, Action onCompleteCallback = null)
    {
        // The animation appears only after the delay, while the gifts fade in over that same time.
        DOVirtual.DelayedCall(duration, () =>
        {
            controller.gameObject.SetActive(true);
            if (onCompleteCallback != null)
                onCompleteCallback();
        });

        if (giftsController != null)
            giftsController.DOFade(1f, duration);
    }

    public void HideGirl(float duration, Action onCompleteCallback = null)
    {
        // Hidden at once, while the gifts fade out over the duration and the callback runs when
        // the duration ends.
        controller.gameObject.SetActive(false);

        DOVirtual.DelayedCall(duration, () =>
        {
            if (onCompleteCallback != null)
                onCompleteCallback();
        });

        if (giftsController != null)
            giftsController.DOFade(0f, duration);
    }

    public void PlayEmotion(EmotionType type)
    {
        controller.SetEmotion(type);
    }

    public void PlayEmotion(EmotionType type, OutfitType outfit)
    {
        controller.SetEmotion(type, outfit);
    }

    public void StopEmotion()
    {
        controller.StopEmotion();
    }

    private void SetGifts()
    {
        info.Gifts.ForEach(gift =>
        {
        });
    }

    private void OnEmotionEndedHandler(Emotion emotion)
    {
        // Passes the controller's event on to outside listeners, and does nothing when there are
        // none.
        if (OnEmotionEnded != null)
            OnEmotionEnded(emotion);
    }
}
