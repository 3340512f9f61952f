/*
 * Runs a rating popup in three steps: rate, where a star is picked; feedback, where a low rating
 * opens a text field; and thx, a thanks screen. The State setter lays out or animates the panel
 * for each step based on the step it leaves. OnStarClicked chooses feedback for the first three
 * stars and thx for the rest. The confirm button sends feedback by email and analytics, or
 * finishes and reports confirm. Update lifts the panel above the on-screen keyboard.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Net.Mail;
using System.Collections.Generic;
using Core;
using Server;

namespace UI
{
    public class UIRateUsPopup : UIBasePopup
    {
        private const string toEmailFirst  = "reviewer.one@mail.example";
        private const string toEmailSecond = "reviewer.two@mail.example";
        private const string toEmailPol = "partner@studio.example";
        private const string fromEmail  = "feedback@studio.example";
        private const string fromPassword  = "<SMTP_PASSWORD>";
    
        private const string subject  = "Bad feedback 👻";
        
        [Header("Offsets")]
        [SerializeField] private int smallSizeHeight;
        [SerializeField] private int bigSizeHeight;
        [SerializeField] private int keyboardOffset;
        
        /// <summary>
        /// Anchored Y positions of the star row for the two layouts.
        /// </summary>
        [SerializeField] private int starsBigSizePosition;
        [SerializeField] private int starsSmallSizePosition;
        [SerializeField] private List<Button> stars;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button shadow;
        [SerializeField] private Sprite starActive;
        [SerializeField] private Sprite starInactive;
        [SerializeField] private Text inputTitle;
        [SerializeField] private InputField input;
        [SerializeField] private Button confirmButton;
        [SerializeField] private RectTransform mainTransform;
        [SerializeField] private RectTransform starsTransform;
        [SerializeField] private Text description;
        [SerializeField] private Text thanks;
        
        /// <summary>
        /// Number of filled stars, 1 to 5, set by OnStarClicked. The feedback send loop counts it
        /// down and leaves it at -1.
        /// </summary>
        private int currentRating;
        private RateState state;
        private MailAddress fromAddress = new MailAddress(fromEmail, "Passion Puzzle");
        private float lastH = 0;
        /// <summary>
        /// Zero-based index of the last clicked star; analytics report it plus one.
        /// </summary>
        public int starsRate = 0;

        /// <summary>
        /// none is the value held before Init first sets rate.
        /// </summary>
        public enum RateState
        {
            none,
            rate,
            feedback,
            thx
        }

        public RateState State
        {
            get
            {
                return state;
            }
            set
            {
                // previous is read before the assignment at the end, so each case can tell which
                // step it is leaving.
                var previous = state;
                switch (value)
                {
                    case RateState.rate:
                        // Returning from feedback fades the form out and shrinks the panel. From
                        // any other state, including the first set in Init, the controls are
                        // hidden at once without animation.
                        if (previous == RateState.feedback)
                        {
                            AsyncUtil.Execute(FadeUtil.FadeIn(description.gameObject, 0.1f));
                            AsyncUtil.Execute(FadeUtil.FadeOut(confirmButton.gameObject, 0.1f));
                            AsyncUtil.Execute(FadeUtil.FadeOut(input.gameObject, 0.1f));
                            AsyncUtil.Execute(FadeUtil.FadeOut(inputTitle.gameObject, 0.1f));
                            starsTransform.DOAnchorPosY(starsBigSizePosition, 0.2f);
                            mainTransform.DOSizeDelta(mainTransform.sizeDelta.SetY(smallSizeHeight), 0.2f);
                        }
                        else
                        {
                            confirmButton.gameObject.SetActive(false);
                            input.gameObject.SetActive(false);
                            inputTitle.gameObject.SetActive(false);
                            starsTransform.anchoredPosition = starsTransform.anchoredPosition.SetY(starsSmallSizePosition);
                            mainTransform.sizeDelta = mainTransform.sizeDelta.SetY(smallSizeHeight);
                        }
                        break;
                    case RateState.feedback:
                        // Only a move from rate animates the form in; setting feedback from any
                        // other state just records it.
                        if (previous == RateState.rate)
                        {
                            AsyncUtil.Execute(FadeUtil.FadeIn(confirmButton.gameObject, 0.1f));
                            AsyncUtil.Execute(FadeUtil.FadeIn(input.gameObject, 0.1f));
                            // The input title's height is reset to 0 and then tweened to 100, so
                            // it grows open while fading in.
                            inputTitle.GetComponent<RectTransform>().sizeDelta = inputTitle.GetComponent<RectTransform>().sizeDelta.SetY(0);
                            inputTitle.GetComponent<RectTransform>().DOSizeDelta(inputTitle.GetComponent<RectTransform>().sizeDelta.SetY(100), 0.2f);
                            AsyncUtil.Execute(FadeUtil.FadeIn(inputTitle.gameObject, 0.1f));
                            starsTransform.DOAnchorPosY(starsBigSizePosition, 0.2f);
                            AsyncUtil.Execute(FadeUtil.FadeOut(description.gameObject, 0.1f));
                            mainTransform.DOSizeDelta(mainTransform.sizeDelta.SetY(bigSizeHeight), 0.2f);
                            // Confirm starts enabled only if the field already has non-whitespace
                            // text, the same rule the onValueChanged listener applies.
                            confirmButton.interactable = !input.text.Trim().Equals(string.Empty);
                        }
                        break;
                    case RateState.thx:
                        // From feedback, after sending, the form fades out and confirm stays
                        // active to close. From rate, after a high rating, confirm fades in and
                        // the description fades out.
                        if (previous == RateState.feedback)
                        {
                            AsyncUtil.Execute(FadeUtil.FadeOut(input.gameObject, 0.1f));
                            AsyncUtil.Execute(FadeUtil.FadeOut(inputTitle.gameObject, 0.1f));
                            AsyncUtil.Execute(FadeUtil.FadeOut(starsTransform.gameObject, 0.1f));
                            confirmButton.interactable = true;
                        }
                        else
                        {
                            AsyncUtil.Execute(FadeUtil.FadeIn(confirmButton.gameObject, 0.1f));
                            AsyncUtil.Execute(FadeUtil.FadeOut(description.gameObject, 0.1f));
                        }
                        // Both paths hide the stars, shrink to the short height and show the
                        // thanks text.
                        AsyncUtil.Execute(FadeUtil.FadeOut(starsTransform.gameObject, 0.1f));
                        mainTransform.DOSizeDelta(mainTransform.sizeDelta.SetY(smallSizeHeight), 0.2f);
                        AsyncUtil.Execute(FadeUtil.FadeIn(thanks.gameObject, delay: false));
                        break;
                }

                state = value;
            }
        }
        
        public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback, Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init(weight, data, confirmCallback, cancelCallback, order);

            // Setting rate while state is still none takes the instant branch, so the panel starts
            // in its short layout.
            State = RateState.rate;
            // Stars are built before the listeners below are attached, so generated buttons get
            // listeners too.
            BuildStars();
            // Each listener looks up its star's index with IndexOf at click time, so list order
            // sets the rating: the first star is index 0.
            stars.ForEach(star => star.onClick.AddListener(() => OnStarClicked(stars.IndexOf(star))));

            confirmButton.onClick.AddListener(() =>
            {
                // Only feedback and thx do something here; a click in any other state is ignored.
                switch (State)
                {
                    case RateState.feedback:
                        // State moves to thx first, so the panel switches to thanks before the
                        // email is built and sent.
                        State = RateState.thx;
                        
                        string message = "";
                        
                        // Adds one star glyph per rating point. Example: a rating of 2 adds two
                        // glyphs and leaves currentRating at -1.
                        while (currentRating-- > 0)
                        {
                            message += "⭐";
                        }
                        
                        // The body holds the stars, the user's text, the app version, the device
                        // model, the system memory in MB and the player's server id.
                        message = string.Format("{0}\n{1}\n\nver. {2}\n\n{3} (RAM {4}), user_id: {5}", 
                            message, input.text, Application.version, SystemInfo.deviceModel, SystemInfo.systemMemorySize, Singleton<MainInterface>.Instance.PlayerData.ServerData.Id);
                        
                        Singleton<NewServerManager>.Instance.SendEmail(subject, message);
                        // starsRate is zero-based, so adding one reports the rating as 1 to 5.
                        Singleton<NewServerManager>.Instance.SendEvent(new AnalyticSendRateMeData(){ stars = starsRate+1});
                        break;
                    case RateState.thx:
                        // A second confirm press, on the thanks screen, calls RateUs.Complete and
                        // reports confirm.
                        RateUs.Complete();
                        this.confirmCallback(this);
                        break;
                }
            });
            
            // cancelCallback is invoked here without a null check, so it must be supplied to Init.
            closeButton.onClick.AddListener(() => this.cancelCallback(this));
            shadow.onClick.AddListener(() => this.cancelCallback(this));
            // Keeps confirm disabled while the input is empty or only whitespace.
            input.onValueChanged.AddListener(s => confirmButton.interactable = !s.Trim().Equals(string.Empty));
        }

        /// <summary>
        /// No prefab is drawn here: a popup without star buttons gets five in a row, star1 to
        /// star5, under the stars transform.
        /// </summary>
        private void BuildStars()
        {
            // Stars assigned in the Inspector are kept; stars are built only when the list is
            // empty.
            if (stars.Count > 0)
                return;
            for (int i = 1; i <= 5; i++)
            {
                // Each star gets an Image to show its sprite and a Button to take clicks.
                var star = new GameObject("star" + i).AddComponent<Image>().gameObject.AddComponent<Button>();
                // Passing false keeps the star's local coordinates relative to starsTransform.
                star.transform.SetParent(starsTransform, false);
                star.GetComponent<Image>().sprite = starInactive;
                stars.Add(star);
            }
        }

        /// <summary>
        /// Polls the keyboard every frame but tweens the panel only when the keyboard height
        /// differs from lastH.
        /// </summary>
        void Update ()
        {
            if (!TouchScreenKeyboard.visible)
            {
                // When the keyboard hides, the panel returns to world Y 0 once and lastH is reset.
                if (lastH != 0)
                {
                    mainTransform.DOMoveY(0, 0.1f);
                    lastH = 0;
                }
                return;
            }
            
            var h = 0f;
            h = Keyboard.GetKeyboardSize();
            // The target is the world point at half the screen height plus half the keyboard
            // height. Example: screen height 1920 and keyboard 800 give screen Y 960 + 400 = 1360.
            var p = UnityEngine.Camera.main.ScreenToWorldPoint(new Vector3(0,Screen.height/2 + h/2,0));
            if (lastH != h)
            {
                mainTransform.DOMoveY(p.y, 0.1f);
                lastH = h;
            }
        }

        void OnStarClicked(int i)
        {
            starsRate = i;
            var counter = 0;
            currentRating = i + 1;
            
            // counter walks the list, so stars up to index i get the active sprite and later ones
            // the inactive sprite. Example: i = 2 fills the first three stars.
            stars.ForEach(star => star.GetComponent<Image>().sprite = (counter++) > i ? 
                starInactive : starActive);
            
            // Indexes 0 to 2, one to three stars, ask for written feedback; four or five stars go
            // to thanks and open the store.
            if (i < 3)
            {
                State = RateState.feedback;
            }
            else
            {
                Action openRequest = () =>
                {
                    Application.OpenURL("market://details?id=com.torbenia.passionpuzzle");
                };
            
                State = RateState.thx;
                // The store page opens 0.12 s later, after the thx transition has started.
                AsyncUtil.DelayerCall(openRequest, 0.12f);
                
                // High ratings send analytics here; low ratings send them when the feedback is
                // confirmed.
                Singleton<NewServerManager>.Instance.SendEvent(new AnalyticSendRateMeData(){ stars = starsRate+1});
            }
        }
    }
}
