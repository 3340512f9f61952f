/*
 * Drives one gem on the match-3 board: Init picks its sprite, resets transform and state, and
 * starts a looping timer that now and then plays a random idle wobble, jump or pulse. Unity mouse
 * callbacks turn presses, releases and drags into OnStartTouch, OnUntouch and OnTouch events, and
 * the listeners answer with Touch, UnTouch, SetState and LinkGem. Tutorial highlighting raises the
 * gem's sorting order and listens to TutorialManager until the matching tutorial ends. DestroyGem
 * plays sound and FX, completes or kills every tween, deactivates the object and sets IsFree, so
 * Init must run again before the gem is reused.
 */
using DG.Tweening;
using Data;
using Sound;
using VFX;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Game.Match3
{
    public class GemElement : MonoBehaviour
    {
        /// <summary>
        /// Base multiplier for the icon's local scale; Appear, Touch and UnTouch all multiply their
        /// animated factor by it.
        /// </summary>
        private const float SCALE = 2.8f;
        /// <summary>
        /// Chance, from 0 to 1, that one idle timer tick actually plays an animation.
        /// </summary>
        private const float IDLE_ANIMATION_PLAY_CHANCE = 0.075f;

        public Gem Info;
        /// <summary>
        /// Holds one key for every GemLocation value, each filled with null by Init, so lookups by
        /// location never miss a key.
        /// </summary>
        public Dictionary<GemLocation, GemElement> SubGems;
        public GemElement PreviousGemElement;
        public GemState CurrentState;
        public FieldCell Cell;
        public int Row;
        public int Column;
        public GemColor GemColor;
        public bool IsFree;
        public bool DelayedDestroy;
        public bool IsAnimationLocked;
        public bool IsLinked;

        [SerializeField] private SpriteRenderer icon;
        [SerializeField] private SpriteRenderer highlight;

        public event Action<GemElement> OnStartTouch;
        public event Action<GemElement> OnTouch;
        public event Action<GemElement> OnUntouch;

        private VisualEffect linkVFX;
        private Tweener appearTweener;
        private Tweener touchTweener;
        private Tweener animationTweener;
        private Tweener blinkTweener;
        private Sequence jumpSequence;

        private Tween idleAnimation;
        private Tween blinkAnimation;

        private Tutorial.TutorialType tutorialToHighlight;
        private bool stayTutorialHighlight;
        /// <summary>
        /// Sorting order the icon returns to when a highlight is switched off; the highlight sprite
        /// then sits one below it.
        /// </summary>
        private int oldSortingOrder = 6;
        #region Init

        /// <summary>
        /// A colour other than None overrides the gem's own colour and adds a suffix to the
        /// resource id, e.g. id "gem" with Blue loads "gem_blue"; colours outside the four cases
        /// keep the plain id but still take the given GemColor.
        /// </summary>
        public void Init(Gem gemInfo, GemColor color = GemColor.None)
        {
            Info = gemInfo;
            string spriteName = gemInfo.IconResourceId;

            if (color != GemColor.None)
            {
                GemColor = color;

                switch (color)
                {
                    case GemColor.Blue:
                        spriteName += "_blue";
                        break;
                    case GemColor.Green:
                        spriteName += "_green";
                        break;
                    case GemColor.Red:
                        spriteName += "_red";
                        break;
                    case GemColor.Purple:
                        spriteName += "_purple";
                        break;
                }
            }
            else
                GemColor = gemInfo.Color;

            oldSortingOrder = icon.sortingOrder;
            icon.sprite = Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(spriteName).GetResource() as Sprite;
            SubGems = new Dictionary<GemLocation, GemElement>();
            PreviousGemElement = null;
            CurrentState = GemState.None;
            // The transform is reset because idle rotations, jumps and scales from earlier use may
            // have left it off its rest pose.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;

            // Every location is added up front, so callers can index SubGems directly instead of
            // checking for the key.
            foreach (var item in Enum.GetValues(typeof(GemLocation)))
            {
                SubGems.Add((GemLocation)item, null);
            }

            // The idle loop fires its callback after each delay of 5 to 15 seconds, chosen once
            // here and ignoring time scale, and rolls for an animation each time, up to 999 times.
            float delayBeforeIdleAnimationStarts = UnityEngine.Random.Range(5f, 15f);
            idleAnimation = DOVirtual.DelayedCall(delayBeforeIdleAnimationStarts, PlayRandomIdleAnimation, true).SetLoops(999, LoopType.Yoyo);

            DelayedDestroy = false;
            IsAnimationLocked = false;
            // Set after the sprite is loaded, so the Highlight(false) call below restores the icon
            // to order 6 and the highlight sprite to order 5.
            oldSortingOrder = 6;
            Highlight(false);
        }

        /// <summary>
        /// Grows the icon from nothing to full size, scale 0 to 2.8, over the given time.
        /// </summary>
        public void Appear(float time) { appearTweener = DOVirtual.Float(0, 1, time, (value) => { icon.transform.localScale = Vector3.one * value * SCALE; }); }
        /// <summary>
        /// Plays a click sound by gem kind, then grows the icon by a fifth, from 2.8 to 3.36, to
        /// show it is held; gem kinds not listed stay silent.
        /// </summary>
        public void Touch(float time)
        {
            switch (Info.Type)
            {
                case GemType.RemoveColumn:
                case GemType.RemoveCross:
                case GemType.RemoveBlock:
                case GemType.PowerUpRainbowGem:
                    Core.Singleton<SoundManager>.Instance.PlaySound("special_click");
                    break;
                case GemType.Red:
                case GemType.Green:
                case GemType.Blue:
                case GemType.Purple:
                case GemType.Heart:
                    Core.Singleton<SoundManager>.Instance.PlaySound("element_click");
                    break;
            }

            touchTweener = DOVirtual.Float(1f, 1.2f, time, (value) => { icon.transform.localScale = Vector3.one * value * SCALE; });
        }

        /// <summary>
        /// Reverses Touch, shrinking the icon from 3.36 back to 2.8.
        /// </summary>
        public void UnTouch(float time) { touchTweener = DOVirtual.Float(1.2f, 1f, time, (value) => { icon.transform.localScale = Vector3.one * value * SCALE; }); }

        /// <summary>
        /// Only Untouchable changes the look, dimming the icon to a quarter of its brightness;
        /// every other state shows full white.
        /// </summary>
        public void SetState(GemState state)
        {
            CurrentState = state;

            switch (state)
            {
                case GemState.None:
                    icon.color = Color.white;
                    break;
                case GemState.Untouchable:
                    icon.color = new Color(0.25f, 0.25f, 0.25f);
                    break;
                case GemState.Touchable:
                    icon.color = new Color(1, 1, 1);
                    break;
                case GemState.Touched:
                    icon.color = Color.white;
                    break;
            }
        }

        #endregion Init
        /// <summary>
        /// FX colour follows the gem kind, white by default, and some kinds play a sound instead of
        /// or as well as taking a colour.
        /// </summary>
        public void DestroyGem(bool spawnFX = true)
        {
            if (this.gameObject == null)
                return;

            if (spawnFX)
            {
                Color color = Color.white;

                switch (Info.Type)
                {
                    case GemType.Heart:
                        color = Color.red;
                        break;
                    case GemType.AdditionalTurn:
                        color = Color.white;
                        Core.Singleton<SoundManager>.Instance.PlaySound("plus_element");
                        break;
                    case GemType.Blue:
                        color = Color.blue;
                        break;
                    case GemType.Green:
                        color = Color.green;
                        break;
                    case GemType.Purple:
                        color = Color.magenta;
                        break;
                    case GemType.Red:
                        color = Color.red;
                        break;
                    case GemType.RemoveBlock:
                        Core.Singleton<SoundManager>.Instance.PlaySound("bomb");
                        break;
                    case GemType.RemoveColumn:
                        Core.Singleton<SoundManager>.Instance.PlaySound("crystal_destroy8");
                        break;
                    case GemType.RemoveCross:
                        Core.Singleton<SoundManager>.Instance.PlaySound("vertical_bomb");
                        break;
                    case GemType.RemoveTurn:
                        Core.Singleton<SoundManager>.Instance.PlaySound("minus_element");
                        break;
                    case GemType.PowerUpRainbowGem:
                        Core.Singleton<SoundManager>.Instance.PlaySound("power_up_gone");
                        color = Color.white;
                        break;
                    case GemType.PowerUp250Points:
                    case GemType.PowerUp500Points:
                    case GemType.PowerUp750Points:
                    case GemType.AdsPowerUp:
                        Core.Singleton<SoundManager>.Instance.PlaySound("power_up_gone");
                        break;
                }

                Core.Singleton<VisualEffectManager>.Instance.SpawnFX("gem_boom", transform.position, color);
            }

            // Kill(true) jumps these tweens to their end values before stopping, so scale,
            // rotation and position finish in place; the two looping timers are killed without
            // completing so their callbacks do not fire one more time.
            appearTweener.Kill(true);
            touchTweener.Kill(true);
            animationTweener.Kill(true);
            jumpSequence.Kill(true);
            blinkTweener.Kill(true);
            idleAnimation.Kill(false);
            blinkAnimation.Kill(false);

            gameObject.SetActive(false);
            IsFree = true;
            // Stops any idle or blink coroutine still running, so it cannot start new tweens on
            // the hidden gem.
            StopAllCoroutines();
            DelayedDestroy = false;
            IsAnimationLocked = false;
            stayTutorialHighlight = false;
            // Icon scale starts at zero, so the next Appear grows it from nothing.
            icon.transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// The link effect is spawned at the previous gem and rotated to point at this one.
        /// Vector2.Angle gives 0 to 180 degrees, so the sign comes from which gem is higher:
        /// previous gem directly below gives 90 and 90-90=0; directly above gives -90-90=-180;
        /// directly left gives 0 and -0-90=-90.
        /// </summary>
        public void LinkGem(GemElement previous, int position)
        {
            IsLinked = true;
            linkVFX = Core.Singleton<VisualEffectManager>.Instance.SpawnFX("Link", previous.transform.position, Color.green);

            float angle = Vector2.Angle(Vector2.right, (this.transform.position - linkVFX.transform.position));
            linkVFX.transform.eulerAngles = new Vector3(0, 0, (linkVFX.transform.position.y < transform.position.y) ? angle - 90 : -angle - 90);
            PreviousGemElement = previous;
        }

        /// <summary>
        /// Undoes LinkGem; the effect is removed by its Uid only when one was spawned.
        /// </summary>
        public void UnLinkGem()
        {
            IsLinked = false;
            PreviousGemElement = null;

            if (linkVFX != null)
                Core.Singleton<VisualEffectManager>.Instance.RemoveEffectByUid(linkVFX.Uid);
        }

        /// <summary>
        /// Point and ads power-ups can be cleared only if the cell has a Bot sub-cell and it is
        /// empty; the rainbow gem survives forced destruction; all other kinds can always be
        /// destroyed.
        /// </summary>
        public bool CanBeDestroyed(bool isForceDestroy)
        {
            switch (Info.Type)
            {
                case GemType.PowerUp250Points:
                case GemType.PowerUp500Points:
                case GemType.PowerUp750Points:
                case GemType.AdsPowerUp:
                    return Cell.SubCells.ContainsKey(GemLocation.Bot) && Cell.SubCells[GemLocation.Bot] == null;
                case GemType.PowerUpRainbowGem:
                    return !isForceDestroy;
            }

            return true;
        }

        #region Highlight
        /// <summary>
        /// Puts the highlight sprite at the given order and the icon one above it, e.g. 10 gives
        /// highlight 10 and icon 11; the old icon order is saved for Highlight(false).
        /// </summary>
        public void Highlight(Tutorial.TutorialType type, int sortingOrder, bool stayHighlight = false)
        {
            this.stayTutorialHighlight = stayHighlight;
            this.tutorialToHighlight = type;
            // A handler is added on every call and removed only when the matching tutorial ends,
            // so OnTutorialEnded checks the type first.
            Core.Singleton<TutorialManager>.Instance.OnTutorialEnded += OnTutorialEnded;

            oldSortingOrder = icon.sortingOrder;
            icon.sortingOrder = sortingOrder + 1;
            highlight.sortingOrder = sortingOrder;
            Highlight(true);
        }

        public void Highlight(bool isOn)
        {
            highlight.gameObject.SetActive(isOn);

            // Turning off restores the saved order, with the highlight one step below the icon.
            if (!isOn)
            {
                highlight.sortingOrder = oldSortingOrder - 1;
                icon.sortingOrder = oldSortingOrder;
            }
        }

        /// <summary>
        /// Tutorials of other types are ignored; the matching one unsubscribes, and the highlight
        /// stays on only when stayHighlight was set.
        /// </summary>
        private void OnTutorialEnded(Tutorial.Tutorial tutorial)
        {
            if (tutorial.Type == tutorialToHighlight)
            {
                Core.Singleton<TutorialManager>.Instance.OnTutorialEnded -= OnTutorialEnded;
                if (!stayTutorialHighlight)
                    Highlight(false);
            }
        }
        #endregion
        #region Animations

        /// <summary>
        /// Does nothing while IsAnimationLocked is set or for types with no case here; each case
        /// runs a coroutine that fires timed tweens one after another.
        /// </summary>
        public void PlayAnimation(IdleAnimationType type)
        {
            if (IsAnimationLocked)
                return;

            switch (type)
            {
                case IdleAnimationType.FastJump:
                    StartCoroutine(FastJump());
                    break;
                case IdleAnimationType.FastResize:
                    StartCoroutine(FastScale());
                    break;
                case IdleAnimationType.Jump:
                    StartCoroutine(Jump());
                    break;
                case IdleAnimationType.FastRotation:
                    StartCoroutine(FastRotation());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every 0.2 seconds a coroutine flashes the icon to white and back to half grey, 0.1
        /// seconds each way, until DestroyGem kills the loop.
        /// </summary>
        public void Blink()
        {
            blinkAnimation = DOVirtual.DelayedCall(0.2f, () => { StartCoroutine(BlinkCoroutine()); }, true).SetLoops(999, LoopType.Yoyo);
        }

        private IEnumerator BlinkCoroutine()
        {
            blinkTweener = icon.DOColor(Color.white, 0.1f);
            yield return new WaitForSeconds(0.1f);
            blinkTweener = icon.DOColor(new Color(0.5f, 0.5f, 0.5f), 0.1f);
        }

        /// <summary>
        /// Example: a roll of 0.05 plays an animation, a roll of 0.2 does not. The integer Range
        /// excludes its upper bound, so with N animation names the index is drawn from 0 to N-2.
        /// </summary>
        private void PlayRandomIdleAnimation()
        {
            float probability = UnityEngine.Random.Range(0f, 1f);
            if (probability <= IDLE_ANIMATION_PLAY_CHANCE)
            {
                probability = UnityEngine.Random.Range(0, Enum.GetNames(typeof(IdleAnimationType)).Length - 1);
                PlayAnimation((IdleAnimationType)probability);
            }
        }

        /// <summary>
        /// Rocks the gem to +30, -30, +15 and -15 degrees, then back to upright over 0.6 seconds,
        /// with each wait matching its tween's length.
        /// </summary>
        private IEnumerator FastRotation()
        {
            animationTweener = this.transform.DOLocalRotate(new Vector3(0, 0, 30), 0.1f);
            yield return new WaitForSeconds(0.1f);
            animationTweener = this.transform.DOLocalRotate(new Vector3(0, 0, -30), 0.1f);
            yield return new WaitForSeconds(0.1f);
            animationTweener = this.transform.DOLocalRotate(new Vector3(0, 0, 15), 0.15f);
            yield return new WaitForSeconds(0.15f);
            animationTweener = this.transform.DOLocalRotate(new Vector3(0, 0, -15), 0.15f);
            yield return new WaitForSeconds(0.15f);
            animationTweener = this.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.1f);
        }

        /// <summary>
        /// Two quick hops 0.1 high that land back at the local origin within 0.15 seconds.
        /// </summary>
        private IEnumerator FastJump()
        {
            jumpSequence = this.transform.DOLocalJump(new Vector3(0, 0, 0), 0.1f, 2, 0.15f);
            yield return new WaitForSeconds(0.15f);
        }

        /// <summary>
        /// Three hops of falling height, 0.5, 0.2 and 0.1, each landing at the local origin, about
        /// 0.45 seconds in all.
        /// </summary>
        private IEnumerator Jump()
        {
            jumpSequence = this.transform.DOLocalJump(new Vector3(0, 0, 0), 0.5f, 1, 0.2f);
            yield return new WaitForSeconds(0.2f);
            jumpSequence = this.transform.DOLocalJump(new Vector3(0, 0, 0), 0.2f, 1, 0.1f);
            yield return new WaitForSeconds(0.1f);
            jumpSequence = this.transform.DOLocalJump(new Vector3(0, 0, 0), 0.1f, 1, 0.15f);
            yield return new WaitForSeconds(0.15f);
        }

        /// <summary>
        /// Pulses the whole gem transform, not just the icon, to 1.2 and back.
        /// </summary>
        private IEnumerator FastScale()
        {
            animationTweener = this.transform.DOScale(Vector3.one * 1.2f, 0.4f);
            yield return new WaitForSeconds(0.4f);
            animationTweener = this.transform.DOScale(Vector3.one, 0.15f);
            yield return new WaitForSeconds(0.15f);
        }

        /// <summary>
        /// Finishes the move, jump, appear and touch tweens and snaps the gem to its cell origin;
        /// the idle timer and blink loop keep running.
        /// </summary>
        public void ClearAllAnimations()
        {
            animationTweener.Kill(true);
            jumpSequence.Kill(true);
            appearTweener.Kill(true);
            touchTweener.Kill(true);

            this.transform.localPosition = Vector3.zero;
        }

        #endregion

        private void OnMouseDown()
        {
            // While the board is not interactable or a tutorial is active, input gets through only
            // for a gem whose tutorial highlight was set to stay.
            if (!Core.Singleton<MainInterface>.Instance.PlayerData.Match3Data.Interactable || Core.Singleton<TutorialManager>.Instance.IsTutorialActive)
                if (!stayTutorialHighlight)return;
                
            OnStartTouch?.Invoke(this);
        }

        private void OnMouseUp()
        {
            if (!Core.Singleton<MainInterface>.Instance.PlayerData.Match3Data.Interactable || Core.Singleton<TutorialManager>.Instance.IsTutorialActive)
                if (!stayTutorialHighlight) return;

            if (OnUntouch != null)
                OnUntouch.Invoke(this);
        }

        private void OnMouseEnter()
        {
            // The same input gate as OnMouseDown, so during a tutorial only the gem kept
            // highlighted reacts.
            if (!Core.Singleton<MainInterface>.Instance.PlayerData.Match3Data.Interactable || Core.Singleton<TutorialManager>.Instance.IsTutorialActive)
                if (!stayTutorialHighlight) return;

            // Dragging onto a gem raises OnTouch only when it is Touchable or Touched, so
            // Untouchable gems and gems still in None are skipped.
            if (CurrentState != GemState.None && CurrentState != GemState.Untouchable)
                OnTouch?.Invoke(this);
        }

    }
}
