/*
 * Runs the talk screen for the selected girl in the selected zone. Init wires the buttons,
 * subscribes to DialogGameplayManager events, sets up music, and then does one of two things: it
 * force-starts a dialog stage, or it builds the zone background, the girl view, the outfit arrows
 * and the date icons and plays a start replica. Most player actions (talk, date, super date, menu,
 * back) are ignored once isExiting is set, and they may pass through buy-energy and shop popups
 * before asking DialogGameplayManager for a replica or a dialog. The manager's events come back
 * into OnReplicaStarted and OnDialogStageStarted. These print text, show answer choices, switch
 * backgrounds, start match-3 games or return to the map, and move stages forward. State shared
 * across calls includes girlFull, outfitIndex, income, matchMode and nextStageId, and ClearWindow
 * must run to drop the four event subscriptions that Init adds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Data;
using Data.Localization;
using DG.Tweening;
using Dialog;
using Game.Match3;
using Server;
using Sound;
using UI.Popups;
using UI.Tooltip;

namespace UI
{
	/// <summary>
	/// A UIBaseWindow whose Refresh override redraws the player and girl energy counters.
	/// Everything else is driven by Init, the button handlers and the dialog manager callbacks.
	/// </summary>
	public class UIDialogWindow : UIBaseWindow
	{
        /// <summary>
        /// Resource key for an unfilled date heart; GirlAndZonePrepare loads it for each heart at
        /// or beyond the girl's CurrentDate.
        /// </summary>
        private const string HEART_EMPTY = "empty_heart";

        /// <summary>
        /// Resource key for a filled date heart, used for hearts whose index is below the girl's
        /// CurrentDate.
        /// </summary>
        private const string HEART_FULL = "full_heart";

		[SerializeField]
		private RectTransform topPanel;

        [SerializeField]
        private RectTransform botPanel;

        [SerializeField]
        private Image zoneBackground;

		[SerializeField]
		private UIAnswerGroup answerGroup;

		[SerializeField]
		private UIReplicaElement dialogBubble;

		[SerializeField]
		private UIReplicaElement replicaBubble;

		[SerializeField]
		private RectTransform girlTransform;

        [Header("Buttons")]
        [SerializeField]
		private Button dateButton;

        [SerializeField]
		private Button talkButton;

		[SerializeField]
		private Button menuButton;

		[SerializeField]
		private Button backButton;

        [SerializeField]
        private Button superDateButton;

        [SerializeField]
        private Button leftOutfitArrow;

        [SerializeField]
        private Button rightOutfitArrow;

        [Space]
        [SerializeField]
		private LocalizedText girlName;

		[SerializeField]
		private Text energyText;

        [SerializeField]
        private Text fatigueText;

        [SerializeField]
        private Text outfitsValue;

        /// <summary>
        /// Heart icons, one per date. GirlAndZonePrepare only ever adds to this list, creating
        /// plain Image objects under heartsTransform until it holds MaxDateCount entries.
        /// </summary>
        [SerializeField]
		private List<Image> hearts;

        [SerializeField]
        private RectTransform heartsTransform;

        /// <summary>
        /// Star icons, one per super date, grown the same way as hearts up to the count of
        /// SuperDateData entries.
        /// </summary>
        [SerializeField]
        private List<Image> stars;

        [SerializeField]
        private RectTransform starsTransform;

        [SerializeField]
        private Button refillGirlEnergy;

        [SerializeField]
        private GameObject girlEnergyObject;

        [SerializeField]
        private GameObject girlFatigueObject;

        [Space]
        [SerializeField]
        private Image superDateAvailableBg;

        [SerializeField]
        private Image superDateNotAvailableBg;

        [SerializeField]
        private Image superDateLock;

        /// <summary>
        /// Window controller passed to Init; its dialogStageId is set to null once a ToMap stage's
        /// server call completes.
        /// </summary>
        private UIDialogController controller;

        private Tween showGirlTween;

        /// <summary>
        /// The live girl view, instantiated by SetGirlAndZone and destroyed and replaced on every
        /// outfit change. It is null until the first SetGirlOutfit call, which never happens on the
        /// ForceStartDialog path until a SetGirlAndZone stage builds the girl.
        /// </summary>
        private UIGirl girlFull;

		/// <summary>
		/// Set by the back button so that later clicks on talk, date, super date, menu and back are
		/// ignored while the End replica plays; Init resets it.
		/// </summary>
		private bool isExiting;

		/// <summary>
		/// Soft currency earned in the current talk. It is reset by Init and by each paid
		/// StartDialog, grown by OnAnswerClick, sent to the server as a running total after every
		/// answer and shown in a tooltip at EndDialog.
		/// </summary>
		private int income;

		/// <summary>
		/// Match mode picked when a date or super date is confirmed, or parsed from a Game stage.
		/// OnReplicaComplete reads it when the Match replica finishes.
		/// </summary>
		private MatchGameMode matchMode;

        /// <summary>
        /// Position of the shown outfit within girlOutfits; GirlAndZonePrepare derives it and the
        /// arrow handlers move it by one, clamped to the list bounds.
        /// </summary>
        private int outfitIndex = 0;

        private OutfitType currentOutfit = OutfitType.Standart;

        /// <summary>
        /// Snapshot of the selected girl's available outfits in their stored order. It is filled
        /// only on the normal Init path, which is also the only path that hooks up the arrow click
        /// handlers.
        /// </summary>
        private List<GirlOutfitInfo> girlOutfits;

        /// <summary>
        /// True when the selected girl has reached at least 5 dates; gates OnSuperDateButtonClick.
        /// </summary>
        private bool isSuperDateEnadled;

        /// <summary>
        /// Pass dialogStageId to jump straight into a scripted stage instead of showing the idle
        /// girl screen. The button listeners are added before anything else, so they exist
        /// whichever path the method takes below.
        /// </summary>
        public void Init(UIDialogController controller, string dialogStageId = null)
		{
			this.controller = controller;
			income = 0;
			isExiting = false;

			dateButton.onClick.AddListener(OnDateButtonClick);
			talkButton.onClick.AddListener(StartDialog);
			menuButton.onClick.AddListener(OnMenuButtonClick);
			backButton.onClick.AddListener(OnBackButtonClick);
            superDateButton.onClick.AddListener(OnSuperDateButtonClick);
            refillGirlEnergy.onClick.AddListener(OnRefillGirlEnergy);

            // Panels are shown and the bubbles and answers hidden first; ForceStartDialog reverses
            // the panels if a scripted dialog starts.
            topPanel.gameObject.SetActive(true);
            botPanel.gameObject.SetActive(true);
            replicaBubble.gameObject.SetActive(false);
			dialogBubble.gameObject.SetActive(false);
			answerGroup.gameObject.SetActive(false);

			// These four subscriptions must be matched by ClearWindow, or a closed window keeps
			// receiving dialog events.
			DialogGameplayManager.Instance.OnReplicaStarted += OnReplicaStarted;
			DialogGameplayManager.Instance.OnDialogStarted += OnDialogStarted;
			DialogGameplayManager.Instance.OnDialogStageStarted += OnDialogStageStarted;
			DialogGameplayManager.Instance.OnDialogEnded += OnDialogEnded;

            // For example, CurrentDate 4 leaves super dates locked and shows the lock icon, while
            // CurrentDate 5 unlocks them.
            isSuperDateEnadled = MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentDate >= 5;

            if (isSuperDateEnadled)
            {
                superDateAvailableBg.gameObject.SetActive(true);
                superDateNotAvailableBg.gameObject.SetActive(true);
                superDateLock.gameObject.SetActive(false);
            }
            else
            {
                superDateAvailableBg.gameObject.SetActive(false);
                superDateNotAvailableBg.gameObject.SetActive(true);
                superDateLock.gameObject.SetActive(true);
            }

            // The arrows start hidden; only GirlAndZonePrepare on the normal path can show them.
            ScaleGirl();
            leftOutfitArrow.gameObject.SetActive(false);
            rightOutfitArrow.gameObject.SetActive(false);

            // Three paths are possible. An explicit stage id is forced. With no id, a girl whose
            // first dialog is unfinished gets her FirstDialogStageTitle forced. Otherwise the
            // normal screen with outfits is built.
            if (string.IsNullOrEmpty(dialogStageId))
            {
                if (string.IsNullOrEmpty(dialogStageId) && !MainInterface.Instance.PlayerData.MainData.SelectedGirl.IsFirstDialogFinished)
                {
                    ForceStartDialog(MainInterface.Instance.PlayerData.MainData.SelectedGirl.FirstDialogStageTitle);
                }
                else
                {
                    leftOutfitArrow.onClick.AddListener(OnLeftOutfitArrowClick);
                    rightOutfitArrow.onClick.AddListener(OnRightOutfitArrowClick);
                    
                    // outfitsValue reads as available/total, e.g. 3 unlocked outfits out of 8
                    // shows "3/8".
                    girlOutfits = MainInterface.Instance.PlayerData.MainData.SelectedGirl.Outfits.Where(x => x.IsAvaliable).ToList();
                    outfitsValue.text = $"{girlOutfits.Count}/{MainInterface.Instance.PlayerData.MainData.SelectedGirl.Outfits.Count}";
                    GirlAndZonePrepare(MainInterface.Instance.PlayerData.MainData.SelectedGirl, MainInterface.Instance.PlayerData.MainData.SelectedZone);
                    // The girl appears instantly. The GirlDialog tutorial is offered first, and
                    // the Start replica plays only if no tutorial became active, so the two do not
                    // overlap.
                    girlFull.ShowGirl(0f, () => {
                        Core.Singleton<TutorialManager>.Instance.StartTutorial(Tutorial.TutorialType.GirlDialog);

                        if (!Core.Singleton<TutorialManager>.Instance.IsTutorialActive)
                        {
                            DialogGameplayManager.Instance.ShowRandomReplic(ReplicType.Start);
                        }
                    });
                }
            }
            else
            {
                ForceStartDialog(dialogStageId);
            }

            // Ambient sound follows the zone; a zone type not listed below keeps whatever ambient
            // was playing, since the switch has no default.
            SoundManager.Instance.PlayMusic("talk_theme");

            switch (MainInterface.Instance.PlayerData.MainData.SelectedZone.ZoneInfo.Id)
            {
                case ZoneType.Airport:
                    SoundManager.Instance.PlayAmbient("airport_amb");
                    break;
                case ZoneType.Beach:
                    SoundManager.Instance.PlayAmbient("beach_amb");
                    break;
                case ZoneType.Hotel:
                    SoundManager.Instance.PlayAmbient("hotel_amb");
                    break;
                case ZoneType.NightClub:
                    SoundManager.Instance.PlayAmbient("club_amb");
                    break;
                case ZoneType.Square:
                    SoundManager.Instance.PlayAmbient("square_amb");
                    break;
            }
        }

        /// <summary>
        /// Maps the screen's height/width ratio linearly so that 1.7777778 gives y=950 and 1.5
        /// gives y=800, and scales the girl by ratio/1.7777778. Values outside that range are
        /// extrapolated, not clamped. For example, 1080x2340 gives ratio 2.1667,
        /// (0.3889/-0.2778)*(-150)+950 = 1160 for y, and a scale of 1.21875.
        /// </summary>
        private void ScaleGirl()
        {
            float sourceMin = 1.7777778f;
            float sourceMax = 1.5f;

            float minVal = 950;
            float maxVal = 800;

            float currentValue = (float)Screen.height / (float)Screen.width;
            float result = ((currentValue - sourceMin) / (sourceMax - sourceMin)) * (maxVal - minVal) + minVal;

            float scaleValue = currentValue / sourceMin;

            girlTransform.transform.localScale = new Vector3(scaleValue, scaleValue, 1f);
            girlTransform.anchoredPosition = new Vector2(0f, result);
        }

        /// <summary>
        /// Undoes only the DialogGameplayManager subscriptions made in Init; button listeners added
        /// there are not touched here.
        /// </summary>
        public void ClearWindow()
        {
            DialogGameplayManager.Instance.OnReplicaStarted -= OnReplicaStarted;
            DialogGameplayManager.Instance.OnDialogStarted -= OnDialogStarted;
            DialogGameplayManager.Instance.OnDialogStageStarted -= OnDialogStageStarted;
            DialogGameplayManager.Instance.OnDialogEnded -= OnDialogEnded;
        }

		/// <summary>
		/// The first counter is the player's shared energy against the global maximum; the second
		/// is the selected girl's own energy. Exactly one of the two girl objects is active:
		/// girlEnergyObject when the girl is at 0, girlFatigueObject otherwise.
		/// </summary>
		public override void Refresh()
		{
            Maindata mainData = MainInterface.Instance.PlayerData.MainData;
			energyText.text = $"{mainData.EnergyCount}/{StaticData.Data.Consts.MaxEnergyCount}";
            fatigueText.text = $"{mainData.SelectedGirl.CurrentEnergy}/{mainData.SelectedGirl.MaxEnergy}";

            girlEnergyObject.SetActive(mainData.SelectedGirl.CurrentEnergy == 0);
            girlFatigueObject.SetActive(mainData.SelectedGirl.CurrentEnergy > 0);
        }

		/// <summary>
		/// Handles standalone replicas such as Start, Tired, Match and End, printed in
		/// replicaBubble with no delays. Text start and end drive the girl's Talking and Neutral
		/// emotions, and OnReplicaComplete reacts to the replica's type.
		/// </summary>
		private void OnReplicaStarted(ReplicInfo info)
		{
            if(girlFull != null)
            {
                girlFull.PlayEmotion(Animations.EmotionType.Talking);
            }

            replicaBubble.StartPrinting(info, 0f, 0f, OnStartTalking, OnCompleteTalking, OnReplicaComplete, true);
		}

		private void OnStartTalking()
		{
		}

		/// <summary>
		/// Returns the girl to Neutral once printing finishes; shared by replicaBubble and
		/// dialogBubble.
		/// </summary>
		private void OnCompleteTalking()
		{
            if (girlFull != null)
            {
                girlFull.PlayEmotion(Animations.EmotionType.Neutral);
            }
        }

		/// <summary>
		/// Replica types other than End and Match only hide the bubble.
		/// </summary>
		private void OnReplicaComplete(ReplicInfo info)
		{
			replicaBubble.gameObject.SetActive(false);

			switch (info.Type)
			{
				// End is played by the back button, so finishing it leaves to the map.
				case ReplicType.End:
					UIManager.Instance.HideAllWindows();
					UIManager.Instance.ShowWindow<UIMainMenuController>(UIMainMenuButtonType.Map);
					break;
				// Match is played after a date or super date is confirmed. The 4 energy checked in
				// those handlers is only taken here, and the game starts with the matchMode they
				// stored and no dialog stage.
				case ReplicType.Match:
                    MainInterface.Instance.PlayerData.MainData.EnergyCount -= 4;
					Match3GameplayManager.Instance.StartGame(matchMode, null);
					break;
			}
		}

        /// <summary>
        /// The left arrow hides when the step lands on index 0. From index 2, 1==0 is false and the
        /// arrow stays; from index 1, 0==0 hides it. The index is then clamped at 0.
        /// </summary>
        private void OnLeftOutfitArrowClick()
        {
            Debug.Log("Left arrow click");
            if(outfitIndex-1 == 0)
            {
                leftOutfitArrow.gameObject.SetActive(false);
            }
            else
            {
                leftOutfitArrow.gameObject.SetActive(true);
            }

            outfitIndex = Math.Max(0, outfitIndex - 1);

            // Rebuilding the girl through SetGirlOutfit leaves the new view hidden, so it is shown
            // at once and set to Neutral.
            currentOutfit = girlOutfits[outfitIndex].Type;
            SetGirlOutfit(MainInterface.Instance.PlayerData.MainData.SelectedGirl, currentOutfit);
            girlFull.ShowGirl(0f);
            girlFull.PlayEmotion(Animations.EmotionType.Neutral);

            // Stepping left always leaves an outfit to the right, so the right arrow comes back.
            rightOutfitArrow.gameObject.SetActive(true);

            // Persists the choice on the server using the outfit item's id; the callback is null,
            // so nothing here waits for the reply.
            NewServerManager.Instance.SaveOutfit(MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id, girlOutfits[outfitIndex].Item.Id, null);
        }

        /// <summary>
        /// The right arrow hides when the step lands on the last index. With 3 outfits, index 0
        /// moves to 1 and the arrow stays; index 1 moves to 2, 2==2, and the arrow hides. The index
        /// is then clamped to Count-1.
        /// </summary>
        private void OnRightOutfitArrowClick()
        {
            Debug.Log("Right arrow click");
            if (outfitIndex+1 == girlOutfits.Count-1)
            {
                rightOutfitArrow.gameObject.SetActive(false);
            }
            else
            {
                rightOutfitArrow.gameObject.SetActive(true);
            }

            outfitIndex = Math.Min(girlOutfits.Count - 1, outfitIndex + 1);

            currentOutfit = girlOutfits[outfitIndex].Type;
            SetGirlOutfit(MainInterface.Instance.PlayerData.MainData.SelectedGirl, currentOutfit);
            girlFull.ShowGirl(0f);
            girlFull.PlayEmotion(Animations.EmotionType.Neutral);

            // Stepping right always leaves an outfit to the left, so the left arrow comes back.
            leftOutfitArrow.gameObject.SetActive(true);

            NewServerManager.Instance.SaveOutfit(MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id, girlOutfits[outfitIndex].Item.Id, null);
        }

        /// <summary>
        /// The prefab key is the girl's FullResourceId plus an outfit suffix, e.g. FullResourceId +
        /// "_party" for Party. An outfit type not listed uses the bare FullResourceId.
        /// </summary>
        private void SetGirlOutfit(GirlStaticData girl, OutfitType outfit)
        {
            string girlResource = girl.FullResourceId;

            switch (outfit)
            {
                case OutfitType.Standart:
                    {
                        girlResource += "_standart";
                    }
                    break;
                case OutfitType.Party:
                    {
                        girlResource += "_party";
                    }
                    break;
                case OutfitType.Beach:
                    {
                        girlResource += "_beach";
                    }
                    break;
                case OutfitType.EventHalloween:
                    {
                        girlResource += "_halloween";
                    }
                    break;
                case OutfitType.EventLovelace:
                    {
                        girlResource += "_lovelace";
                    }
                    break;
                case OutfitType.Gatcha1:
                    {
                        girlResource += "_1";
                    }
                    break;
                case OutfitType.Gatcha2:
                    {
                        girlResource += "_2";
                    }
                    break;
                case OutfitType.Gatcha3:
                    {
                        girlResource += "_3";
                    }
                    break;
            }

            // The loaded resource must be a GameObject carrying a UIGirl component.
            GameObject girlObject = (GameObject)ResourceManager.Instance.GetResource<BaseResourceData>(girlResource).GetResource();
            var girlPrefab = girlObject.GetComponent<UIGirl>();

            // Only one girl view exists at a time: the old one is destroyed before the new one is
            // created under girlTransform.
            if (girlFull != null)
            {
                Destroy(girlFull.gameObject);
            }

            // Passing false keeps the prefab's local layout relative to girlTransform, so
            // ScaleGirl's scale and offset apply to it.
            girlFull = Instantiate(girlPrefab, girlTransform, false);
            girlFull.Init(girl);
            // The new view starts hidden; each caller decides when and how fast to show it.
            girlFull.HideGirl(0f);

            // The choice is stored on SelectedGirl, not on the girl argument, by matching outfit
            // type. FirstOrDefault yields null if she owns no outfit of that type.
            MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentOutfit = MainInterface.Instance.PlayerData.MainData.SelectedGirl.Outfits.FirstOrDefault(x => x.Type == outfit);
        }

        /// <summary>
        /// Builds the whole idle scene: background, girl in her current outfit, outfit index and
        /// arrows, name, date hearts or super date stars, and bubble setup. A null girl or zone
        /// logs an error and returns before anything is changed.
        /// </summary>
        private void GirlAndZonePrepare(GirlStaticData girl, ZoneData zone)
        {
            if (zone == null || girl == null)
            {
                Debug.LogError("Initialization error! Zone or girl info is null");
                return;
            }

            zoneBackground.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(zone.ZoneInfo.BackgroundResId).GetResource();

			// A girl with no CurrentOutfit falls back to Standart.
			OutfitType outfit = girl.CurrentOutfit != null ? girl.CurrentOutfit.Type : OutfitType.Standart;
            SetGirlOutfit(girl, outfit);

            // Counts the available outfits that come before the current one, in stored order, and
            // adds that count to outfitIndex instead of assigning it. For example, with available
            // [Standart, Party, Beach] and current Beach, the index grows by 2. With no
            // CurrentOutfit the loop changes nothing.
            foreach (var availableOutfit in girl.Outfits.Where(x => x.IsAvaliable))
            {
                if (girl.CurrentOutfit != null)
                {
                    if (availableOutfit.Id != girl.CurrentOutfit.Id)
                        outfitIndex++;
                    else
                        break;
                }
            }

            // Both arrows are shown only when there is something to switch to; the per-type rules
            // below then hide the end that has nothing beyond it.
            if (girl.Outfits.Where(x => x.IsAvaliable).Count() > 1)
            {
                leftOutfitArrow.gameObject.SetActive(true);
                rightOutfitArrow.gameObject.SetActive(true);
            }

            // The rules below assume available outfits sit in enum order, so an outfit's type
            // gives its position. Standart is first and hides left. Party is last when 2 are
            // available, Beach when 3, and so on. Gatcha3 always hides right.
            switch (outfit)
            {
                case OutfitType.Standart:
                    leftOutfitArrow.gameObject.SetActive(false);
                    break;
                case OutfitType.Party:
                    if (girl.Outfits.Where(x => x.IsAvaliable).Count() == 2)
                    {
                        rightOutfitArrow.gameObject.SetActive(false);
                    }
                    break;
                case OutfitType.Beach:
                    if (girl.Outfits.Where(x => x.IsAvaliable).Count() == 3)
                    {
                        rightOutfitArrow.gameObject.SetActive(false);
                    }
                    else
                    {
                        rightOutfitArrow.gameObject.SetActive(true);
                    }
                    break;
                case OutfitType.EventHalloween:
                    if (girl.Outfits.Where(x => x.IsAvaliable).Count() == 4)
                    {
                        rightOutfitArrow.gameObject.SetActive(false);
                    }
                    else
                    {
                        rightOutfitArrow.gameObject.SetActive(true);
                    }
                    break;
                case OutfitType.EventLovelace:
                    if (girl.Outfits.Where(x => x.IsAvaliable).Count() == 5)
                    {
                        rightOutfitArrow.gameObject.SetActive(false);
                    }
                    else
                    {
                        rightOutfitArrow.gameObject.SetActive(true);
                    }
                    break;
                case OutfitType.Gatcha1:
                    if (girl.Outfits.Where(x => x.IsAvaliable).Count() == 6)
                    {
                        rightOutfitArrow.gameObject.SetActive(false);
                    }
                    else
                    {
                        rightOutfitArrow.gameObject.SetActive(true);
                    }
                    break;
                case OutfitType.Gatcha2:
                    if (girl.Outfits.Where(x => x.IsAvaliable).Count() == 7)
                    {
                        rightOutfitArrow.gameObject.SetActive(false);
                    }
                    else
                    {
                        rightOutfitArrow.gameObject.SetActive(true);
                    }
                    break;
                case OutfitType.Gatcha3:
                    rightOutfitArrow.gameObject.SetActive(false);
                    break;
            }

            girlName.SetLocalizationKey(girl.Name);

            // No prefab is drawn here: a window without icons gets one heart per date and one star
            // per super date, in their rows.
            while (hearts.Count < girl.MaxDateCount)
            {
                hearts.Add(new GameObject("heart").AddComponent<Image>());
                hearts[hearts.Count - 1].transform.SetParent(heartsTransform, false);
            }
            while (stars.Count < girl.SuperDateData.Count)
            {
                stars.Add(new GameObject("star").AddComponent<Image>());
                stars[stars.Count - 1].transform.SetParent(starsTransform, false);
            }

			// Once every regular date is done, hearts give way to stars. For example, with
			// MaxDateCount 5 and CurrentDate 5, stars are shown, and with CurrentSuperDate 2 the
			// first two are full.
			if (girl.CurrentDate >= girl.MaxDateCount)
			{
                heartsTransform.gameObject.SetActive(false);
                starsTransform.gameObject.SetActive(true);

                for (int index = 0; index < stars.Count; index++)
                {
                    if(index < girl.CurrentSuperDate)
                    {
                        stars[index].sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("full_star").GetResource();
                    }
                    else
                    {
                        stars[index].sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("empty_star").GetResource();
                    }
                }
            }
			else
			{
                heartsTransform.gameObject.SetActive(true);
                starsTransform.gameObject.SetActive(false);

                // Hearts below CurrentDate are full: with CurrentDate 3 and 5 hearts, indices 0 to
                // 2 are full and 3 to 4 are empty.
                for (int index = 0; index < hearts.Count; index++)
				{
					if (index < girl.CurrentDate)
					{
                        hearts[index].sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(HEART_FULL).GetResource();
                    }
					else
					{
                        hearts[index].sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(HEART_EMPTY).GetResource();
                    }
				}
			}

			// Both bubbles are bound to SelectedGirl; on a SetGirlAndZone stage this is the girl
			// that stage just selected.
			replicaBubble.Init(MainInterface.Instance.PlayerData.MainData.SelectedGirl);
			dialogBubble.Init(MainInterface.Instance.PlayerData.MainData.SelectedGirl);

            // Recomputed because a SetGirlAndZone stage can change SelectedGirl; the lock images
            // set in Init are not redrawn here.
            isSuperDateEnadled = MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentDate >= 5;
		}

        /// <summary>
        /// Hides panels, bubbles and answers, then hands over to the dialog manager. The girl view
        /// is not shown here; a ShowGirl or SetGirlAndZone stage in the script has to do it.
        /// </summary>
        private void ForceStartDialog(string dialogStageId)
        {
            replicaBubble.Clear();
            replicaBubble.gameObject.SetActive(false);

            dialogBubble.Clear();
            topPanel.gameObject.SetActive(false);
            botPanel.gameObject.SetActive(false);

            replicaBubble.gameObject.SetActive(false);
            answerGroup.gameObject.SetActive(false);

            DialogGameplayManager.Instance.StartDialog(dialogStageId);
        }

		/// <summary>
		/// A paid talk costs 1 shared energy and 1 of the girl's energy. The shared energy check
		/// comes first, then the girl's own.
		/// </summary>
		private void StartDialog()
		{
            if (isExiting)
                return;

            var mainData = MainInterface.Instance.PlayerData.MainData;

            // With no shared energy, the buy popup is offered but the method does not return, so
            // the tired tooltip below also shows.
            if (mainData.EnergyCount <= 0)
            {
                Action buyAction = () =>
                {
                    NewServerManager.Instance.RefillEnergy(() =>
                    {
                        D2D.CreateCustom().Add("from", "startDialog").Send("buyEnergy");
                    });
                };

                D2D.CreateCustom().Add("from", "startDialog").Send("showBuyEnergy");

                UIManager.Instance.PopupManager.ShowPopup(UI.UIpopupType.BuyEnergyPopup, new BuyPopupInfo
                {
                    TitleKey = "buy_energy",
                    DescriptionKey = "buy_energy_description",
                    Cost = StaticData.Data.Consts.EnergyRefillCost
                },
                weight: (int)ConfirmPopupButtonType.Custom1,
                confirmCallback: (confirmP) =>
                {
                    // If the popup was confirmed through its ads option, this callback does
                    // nothing further.
                    if (((UIBuyEnergyPopup)confirmP).IsAdsConfirm)
                    {
                        return;
                    }

                    if (mainData.HardCurrency >= StaticData.Data.Consts.EnergyRefillCost)
                    {
                        buyAction.Invoke();
                    }
                    else
                    {
                        // The action refers to itself, so it is declared null first and then
                        // assigned, letting the lambda capture the variable. Each confirmed shop
                        // visit that still leaves too little hard currency reopens the shop. The
                        // tooltip shows the shortfall, e.g. cost 50 with 20 owned shows 30.
                        Action openShopAction = null;
                        openShopAction = () =>
                        {
                            TooltipManager.Instance.ShowFloatingTooltip(
                                String.Format(Locale.Get("not_enough_crystalls_description"),
                                StaticData.Data.Consts.EnergyRefillCost -
                                mainData.HardCurrency), 6f);

                            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals,
                                weight: (int)ConfirmPopupButtonType.Custom2,
                                confirmCallback: (shopP) =>
                                {
                                    if (mainData.HardCurrency >= StaticData.Data.Consts.EnergyRefillCost)
                                    {
                                        buyAction.Invoke();
                                    }
                                    else
                                    {
                                        openShopAction.Invoke();
                                    }
                                });
                        };
                        openShopAction.Invoke();
                    }
                });
            }

            if (mainData.EnergyCount <= 0)
            {
                TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Message, LocalizationManager.Instance.GetLocalizedText("tired_tooltip"));
            }
            else if (mainData.SelectedGirl.CurrentEnergy <= 0)
            {
                DialogGameplayManager.Instance.ShowRandomReplic(ReplicType.Tired);
            }
            else
            {
                // Energy is spent locally before the dialog starts, and income restarts at 0 for
                // this talk.
                income = 0;
                mainData.SelectedGirl.CurrentEnergy--;
                mainData.EnergyCount--;

                TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, "-1", (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("fatigue_icon").GetResource());

                replicaBubble.Clear();
                replicaBubble.gameObject.SetActive(false);

                dialogBubble.Clear();
                topPanel.gameObject.SetActive(false);
                botPanel.gameObject.SetActive(false);

                replicaBubble.gameObject.SetActive(false);
                answerGroup.gameObject.SetActive(false);
                // The dialog is picked only after the 0.3s hide finishes. The choice is uniform
                // over the girl's dialog ids, since Random.Range with ints excludes the upper
                // bound, and the server is told afterwards. No dialogs only logs an error, after
                // the energy has already been spent.
                girlFull.HideGirl(0.3f, () =>
                {
                    girlFull.PlayEmotion(Animations.EmotionType.Neutral);
                    List<int> dialogs = mainData.SelectedGirl.Dialogs;
                    if (dialogs != null && dialogs.Count > 0)
                    {
                        int randomIndex = UnityEngine.Random.Range(0, dialogs.Count);
                        DialogGameplayManager.Instance.StartDialog(dialogs[randomIndex]);
                        NewServerManager.Instance.StartDialog(mainData.SelectedGirl.Id);
                    }
                    else
                    {
                        Debug.LogErrorFormat("Dialogs not found for girl {0}", mainData.SelectedGirl.Id);
                    }
                });
            }
		}

        /// <summary>
        /// Shared by the date flow. A Tired girl just answers with a replica. A date needs 4 shared
        /// energy, which OnReplicaComplete deducts when the Match replica finishes.
        /// </summary>
        private void OnDateButtonClick()
        {
            if (isExiting)
                return;

            var mainData = MainInterface.Instance.PlayerData.MainData;

            if (mainData.SelectedGirl.State == GirlState.Tired)
            {
                DialogGameplayManager.Instance.ShowRandomReplic(ReplicType.Tired);
                return;
            }

            // Below 4 energy the buy popup opens, and the method falls through to the tooltip
            // branch at the end.
            if (mainData.EnergyCount < 4)
            {
                Action buyAction = () =>
                {
                    NewServerManager.Instance.RefillEnergy(() =>
                    {
                        D2D.CreateCustom().Add("from", "startDate").Send("buyEnergy");
                    });
                };

                D2D.CreateCustom().Add("from", "startDate").Send("showBuyEnergy");

                // The buy and shop popup chain below mirrors the one in StartDialog; only the
                // analytics source differs.
                UIManager.Instance.PopupManager.ShowPopup(UI.UIpopupType.BuyEnergyPopup, new BuyPopupInfo
                {
                    TitleKey = "buy_energy",
                    DescriptionKey = "buy_energy_description",
                    Cost = StaticData.Data.Consts.EnergyRefillCost
                },
                weight: (int)ConfirmPopupButtonType.Custom1,
                confirmCallback: (confirmP) =>
                {
                    if (((UIBuyEnergyPopup)confirmP).IsAdsConfirm)
                    {
                        return;
                    }

                    if (mainData.HardCurrency >= StaticData.Data.Consts.EnergyRefillCost)
                    {
                        buyAction.Invoke();
                    }
                    else
                    {
                        Action openShopAction = null;
                        openShopAction = () =>
                        {
                            TooltipManager.Instance.ShowFloatingTooltip(
                                String.Format(Locale.Get("not_enough_crystalls_description"),
                                StaticData.Data.Consts.EnergyRefillCost -
                                mainData.HardCurrency), 6f);

                            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals,
                                weight: (int)ConfirmPopupButtonType.Custom2,
                                confirmCallback: (shopP) =>
                                {
                                    if (mainData.HardCurrency >= StaticData.Data.Consts.EnergyRefillCost)
                                    {
                                        buyAction.Invoke();
                                    }
                                    else
                                    {
                                        openShopAction.Invoke();
                                    }
                                });
                        };
                        openShopAction.Invoke();
                    }
                });
            }

			// Re-reads energy after the popup is shown. Confirming the match popup stores Game
			// mode and plays the Match replica, and that replica's completion starts the game.
			if (MainInterface.Instance.PlayerData.MainData.EnergyCount >= 4)
			{
				UIManager.Instance.PopupManager.ShowPopup(UIpopupType.StartMatchPopup, 
					new StartMatchPopupData(MatchGameMode.Game, true),
                         weight: (int)ConfirmPopupButtonType.Custom1,
                         confirmCallback: (p) =>
                         {
                             matchMode = MatchGameMode.Game;
                             DialogGameplayManager.Instance.ShowRandomReplic(ReplicType.Match);
                         });
            }
            else
            {
                TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Message, LocalizationManager.Instance.GetLocalizedText("tired_tooltip"));
            }
		}

        /// <summary>
        /// Refilling the girl's energy costs 100 soft currency. Affordability is read from
        /// StaticData's Profile.SoftCurrency, while the shortfall text uses MainData.SoftCurrency.
        /// </summary>
        private void OnRefillGirlEnergy()
        {
            Action buyAction = () =>
            {
                var girl = MainInterface.Instance.PlayerData.MainData.SelectedGirl;

                // The indicators are swapped right away, before the server call returns; the
                // analytics event goes out from the server callback.
                girlEnergyObject.SetActive(false);
                girlFatigueObject.SetActive(true);

                NewServerManager.Instance.RefillGirlEnergy(girl.Id, () =>
                {
                    NewServerManager.Instance.SendEvent(new AnalyticRefillGirlEnergyData
                    {
                        s_soft = 100,
                        girl_id = girl.Id
                    });
                });
            };

            if (Data.StaticData.Data.Profile.SoftCurrency >= 100)
            {
                buyAction.Invoke();
            }
            else
            {
                Action openShopAction = null;
                // Same self-referencing shop loop as the energy purchase, but with the Cash tab, a
                // 5s tooltip and the 100 soft cost.
                openShopAction = () =>
                {
                    TooltipManager.Instance.ShowFloatingTooltip(
                       String.Format(Locale.Get("not_enough_cash_description"),
                       100 - MainInterface.Instance.PlayerData.MainData.SoftCurrency), 5f);

                    UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Cash,
                        weight: (int)ConfirmPopupButtonType.Custom1,
                        confirmCallback: (shopConfirm) =>
                        {
                            if (Data.StaticData.Data.Profile.SoftCurrency >= 100)
                            {
                                buyAction.Invoke();
                            }
                            else
                            {
                                openShopAction.Invoke();
                            }
                        });
                };
                openShopAction.Invoke();
            }
        }

        private void OnSuperDateButtonClick()
        {
            if (isExiting)
                return;

            // Locked super dates show how many dates remain: CurrentDate 3 gives 5-3 = 2.
            if (!isSuperDateEnadled)
            {
                TooltipManager.Instance.ShowFloatingTooltip(string.Format(Locale.Get("super_date_locked"), 5 - MainInterface.Instance.PlayerData.MainData.SelectedGirl.CurrentDate), 3f);
                return;
            }

            var mainData = MainInterface.Instance.PlayerData.MainData;

            if (MainInterface.Instance.PlayerData.MainData.SelectedGirl.State == GirlState.Tired)
            {
                DialogGameplayManager.Instance.ShowRandomReplic(ReplicType.Tired);
                return;
            }

            // Same 4-energy requirement and buy popup chain as a regular date.
            if (mainData.EnergyCount < 4)
            {
                Action buyAction = () =>
                {
                    NewServerManager.Instance.RefillEnergy(() =>
                    {
                        D2D.CreateCustom().Add("from", "startSuperDate").Send("buyEnergy");
                    });
                };

                D2D.CreateCustom().Add("from", "startSuperDate").Send("showBuyEnergy");

                UIManager.Instance.PopupManager.ShowPopup(UI.UIpopupType.BuyEnergyPopup, new BuyPopupInfo
                {
                    TitleKey = "buy_energy",
                    DescriptionKey = "buy_energy_description",
                    Cost = StaticData.Data.Consts.EnergyRefillCost
                },
                weight: (int)ConfirmPopupButtonType.Custom1,
                confirmCallback: (confirmP) =>
                {
                    if (((UIBuyEnergyPopup)confirmP).IsAdsConfirm)
                    {
                        return;
                    }

                    if (mainData.HardCurrency >= StaticData.Data.Consts.EnergyRefillCost)
                    {
                        buyAction.Invoke();
                    }
                    else
                    {
                        Action openShopAction = null;
                        openShopAction = () =>
                        {
                            TooltipManager.Instance.ShowFloatingTooltip(
                                String.Format(Locale.Get("not_enough_crystalls_description"),
                                StaticData.Data.Consts.EnergyRefillCost -
                                mainData.HardCurrency), 6f);

                            UIManager.Instance.PopupManager.ShowPopup(UIpopupType.CrystallShopPopup, MenuButtonType.Crystals,
                                weight: (int)ConfirmPopupButtonType.Custom2,
                                confirmCallback: (shopP) =>
                                {
                                    if (mainData.HardCurrency >= StaticData.Data.Consts.EnergyRefillCost)
                                    {
                                        buyAction.Invoke();
                                    }
                                    else
                                    {
                                        openShopAction.Invoke();
                                    }
                                });
                        };
                        openShopAction.Invoke();
                    }
                });
            }

            if (MainInterface.Instance.PlayerData.MainData.EnergyCount >= 4)
            {
                // Two confirmations are needed: the super game popup for the girl, then the match
                // popup in SuperGame mode. Only the second one stores matchMode and plays the
                // Match replica.
                UIManager.Instance.PopupManager.ShowPopup(UIpopupType.SuperGamePopup, MainInterface.Instance.PlayerData.MainData.SelectedGirl,
                    weight: (int)ConfirmPopupButtonType.Custom1,
                    confirmCallback: (p) =>
                    {
                        UIManager.Instance.PopupManager.ShowPopup(UIpopupType.StartMatchPopup,
                        new StartMatchPopupData(MatchGameMode.SuperGame, true),
                             weight: (int)ConfirmPopupButtonType.Custom1,
                             confirmCallback: (pp) =>
                             {
                                 matchMode = MatchGameMode.SuperGame;
                                 DialogGameplayManager.Instance.ShowRandomReplic(ReplicType.Match);
                             });
                    });
            }
            else
            {
                TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Message, LocalizationManager.Instance.GetLocalizedText("tired_tooltip"));
            }

        }

        /// <summary>
        /// Stops the current emotion before every window is hidden, then opens the girl menu.
        /// </summary>
        private void OnMenuButtonClick()
		{
			if (isExiting)
				return;

            girlFull.StopEmotion();

			UIManager.Instance.HideAllWindows();
			UIManager.Instance.ShowWindow<UIGirlMenuController>();
		}

		/// <summary>
		/// Leaving is not immediate: this plays the End replica, and OnReplicaComplete moves to the
		/// map when it finishes. isExiting blocks other input in between.
		/// </summary>
		private void OnBackButtonClick()
		{
			if (isExiting)
				return;
        
            DialogGameplayManager.Instance.ShowRandomReplic(ReplicType.End);

            // The sound key is built from the girl id, e.g. id 3 plays "girl_3_sad".
            SoundManager.Instance.PlaySound($"girl_{MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id}_sad");

            isExiting = true;
		}

		private void OnDialogStarted()
		{

		}

		/// <summary>
		/// Runs each stage the dialog manager starts. ShowGirl, BackgroundChange and SetGirlAndZone
		/// advance by calling NextStage themselves. Dialog and UserDialog advance through
		/// OnDialogReplicaComplete, and the question stages advance through OnAnswerClick and
		/// OnEmotionEnded. Stages with missing parameters do nothing and leave the dialog waiting.
		/// </summary>
		private void OnDialogStageStarted(DialogStageInfo info)
		{
			switch (info.Type)
			{
				case StageType.ShowGirl:
					if (info.Parameters.Count > 0)
					{
						string resourceKey = info.Parameters[0];
						// Only the "SelectedGirl" key is handled; any other key leaves the stage
						// without calling NextStage.
						if (resourceKey == "SelectedGirl")
						{
                            girlFull.ShowGirl(0f, () => {
                                DialogGameplayManager.Instance.NextStage();
                            });
                        }
					}
					break;
				case StageType.Dialog:
					if (info.Parameters.Count > 0)
					{
						ReplicInfo replicInfo = DialogDatabase.Data.GetReplic(info.Parameters[0]);
						// Girl lines print in dialogBubble with 0.2s delays while the girl plays
						// Talking.
						girlFull.PlayEmotion(Animations.EmotionType.Talking);
						dialogBubble.StartPrinting(replicInfo, 0.2f, 0.2f, OnStartTalking, OnCompleteTalking, OnDialogReplicaComplete);
					}
					break;
				case StageType.GirlQuestion:
					if (info.Parameters.Count > 0)
					{
                        SoundManager.Instance.PlaySound("dialogue_window_show");
						answerGroup.gameObject.SetActive(true);
						answerGroup.Init(AnswerMode.GirlQuestions, DialogDatabase.Data.GetQuestion(info.Parameters[0]), OnAnswerClick);
					}
					break;
				case StageType.UserQuestion:
                    SoundManager.Instance.PlaySound("dialogue_window_show");
                    answerGroup.gameObject.SetActive(true);
					answerGroup.Init(AnswerMode.UserQuestion, null, OnAnswerClick);
					break;
				case StageType.EndDialog:
					// A fact dialog starts instead of the normal ending when the girl still has a
					// closed fact and at least 3 correct answers; the counter is then reset to 0.
					// Otherwise the idle screen comes back and the talk's income is shown.
					if (MainInterface.Instance.PlayerData.MainData.SelectedGirl.Facts.Where(x => !x.IsOpen).ToList().Count > 0 && MainInterface.Instance.PlayerData.MainData.SelectedGirl.CorrectQuestionAnswersCount >= 3)
					{
						DialogGameplayManager.Instance.StartDialogStage("open_fact_dialog");
						MainInterface.Instance.PlayerData.MainData.SelectedGirl.CorrectQuestionAnswersCount = 0;
					}
					else
					{
                        topPanel.gameObject.SetActive(true);
                        botPanel.gameObject.SetActive(true);

                        replicaBubble.Clear();
                        replicaBubble.gameObject.SetActive(false);

                        answerGroup.gameObject.SetActive(false);

                        dialogBubble.Clear();
                        dialogBubble.gameObject.SetActive(false);

                        TooltipManager.Instance.ShowIncomeTooltip(IncomeTooltipType.Value, income.ToString(), (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>("money").GetResource());
					}
					break;
				case StageType.UserDialog:
					if (info.Parameters.Count > 0)
					{
						// A user line prints like a girl line but without the Talking emotion.
						ReplicInfo replicInfo = DialogDatabase.Data.GetReplic(info.Parameters[0]);
						dialogBubble.StartPrinting(replicInfo, 0.2f, 0.2f, OnStartTalking, OnCompleteTalking, OnDialogReplicaComplete);
					}
					break;
				case StageType.Game:
                    // 4 shared energy is taken as soon as the stage starts, before its parameters
                    // are checked.
                    MainInterface.Instance.PlayerData.MainData.EnergyCount -= 4;
					// Expects two parameters: a dialog stage id for the game, then the match mode
					// as an integer. Until the Match3StartMatch tutorial is complete the game
					// starts at once; after that a confirmation popup comes first.
					if (info.Parameters.Count > 1)
					{
						string dialogStageid = info.Parameters[0];
						int mode = Convert.ToInt32(info.Parameters[1]);
						matchMode = (MatchGameMode)mode;
                        if(!Singleton<TutorialManager>.Instance.IsTutorialComplete(Tutorial.TutorialType.Match3StartMatch))
                        {
                            Match3GameplayManager.Instance.StartGame(matchMode, dialogStageid);
                        }
                        else
                        {
                            UIPopupManager.Instance.ShowPopup(UIpopupType.StartMatchPopup,
                            new StartMatchPopupData(matchMode, false),
                                weight: (int)ConfirmPopupButtonType.Custom1,
                                confirmCallback: (p) =>
                                {
                                    Match3GameplayManager.Instance.StartGame(matchMode, dialogStageid);
                                });
                        }
					}
					break;
				case StageType.ToMap:
                    // The stored stage id is cleared and the map is shown only after the server
                    // confirms the girl's start dialog is complete.
                    NewServerManager.Instance.CompleteGirlStartDialog(MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id, () =>
                    {
                        controller.dialogStageId = null;
                        Match3GameplayManager.Instance.ReturnToMainMenu();
                    });
					break;
				case StageType.BackgroundChange:
					if (info.Parameters.Count > 0)
					{
						string resourceKey = info.Parameters[0];
						zoneBackground.sprite = (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(resourceKey).GetResource();
						DialogGameplayManager.Instance.NextStage();
					}
					break;
				case StageType.SetGirlAndZone:
                    replicaBubble.Clear();
                    replicaBubble.gameObject.SetActive(false);

                    dialogBubble.Clear();
                    topPanel.gameObject.SetActive(false);
                    botPanel.gameObject.SetActive(false);

                    replicaBubble.gameObject.SetActive(false);
                    answerGroup.gameObject.SetActive(false);

                    // Parameters are a girl id and then a zone id, both parsed as integers. An
                    // unknown girl id makes SelectedGirl null, and GirlAndZonePrepare then logs an
                    // error and returns.
                    if (info.Parameters.Count > 0)
					{
						int girlId = Convert.ToInt32(info.Parameters[0]);
						MainInterface.Instance.PlayerData.MainData.SelectedGirl = StaticData.Data.Girls.FirstOrDefault(x => x.Id == girlId);
					}
					
					if (info.Parameters.Count > 1)
					{
						int zoneId = Convert.ToInt32(info.Parameters[1]);
						MainInterface.Instance.PlayerData.MainData.SelectedZone = MainInterface.Instance.PlayerData.ZonesData[(ZoneType)zoneId];
					}

                    GirlAndZonePrepare(MainInterface.Instance.PlayerData.MainData.SelectedGirl, MainInterface.Instance.PlayerData.MainData.SelectedZone);
                    // Arrows are hidden after GirlAndZonePrepare, which may have shown them.
                    leftOutfitArrow.gameObject.SetActive(false);
                    rightOutfitArrow.gameObject.SetActive(false);

                    DialogGameplayManager.Instance.NextStage();

                    break;
				case StageType.FirstDialogQuestion:
					if (info.Parameters.Count > 0)
					{
						answerGroup.gameObject.SetActive(true);
						answerGroup.Init(AnswerMode.FirstDialogQuestion, DialogDatabase.Data.GetQuestion(info.Parameters[0]), OnAnswerClick);
					}
					break;
                // Starts another dialog by its string id.
                case StageType.StartDialogStage:
					if (info.Parameters.Count > 0)
					{
						DialogGameplayManager.Instance.StartDialog(info.Parameters[0]);
                    }
                    break;
            }
		}

        /// <summary>
        /// Stage chosen by the last answer; stored by OnAnswerClick and used by OnEmotionEnded.
        /// </summary>
        private int nextStageId;

		/// <summary>
		/// Pays for the answer and waits for the girl's reaction before moving on. The Talk
		/// modifiers of every owned gift are summed as percents. A correct answer earns 30 and a
		/// wrong one 15, both scaled and truncated. For example, modifiers 10 and 15 make 25:
		/// 30*1.25 = 37, 15*1.25 = 18.75 becomes 18.
		/// </summary>
		private void OnAnswerClick(int nextStageId, bool isCorrectAnswer)
		{
            this.nextStageId = nextStageId;

            dialogBubble.gameObject.SetActive(true);
			answerGroup.gameObject.SetActive(false);
            SoundManager.Instance.PlaySound("tap_choise_dialogue");

			GirlStaticData selectedGirl = MainInterface.Instance.PlayerData.MainData.SelectedGirl;

			int incomeModifier = 0;
			foreach (var gift in selectedGirl.Gifts.Where(x => x.Owned))
			{
				GiftModifierData modifierInfo = gift.Modifiers.FirstOrDefault(x => x.Type == GiftModifierType.Talk);
				if (modifierInfo != null)
				{
					incomeModifier += modifierInfo.Value;
				}
			}

			if (isCorrectAnswer)
			{
				girlFull.PlayEmotion(Animations.EmotionType.Positive);
				int incomeValue = (int)(30f * (1f + incomeModifier / 100f));
                MainInterface.Instance.PlayerData.MainData.SoftCurrency += incomeValue;
				income += incomeValue;
			}
			else
			{
				girlFull.PlayEmotion(Animations.EmotionType.Negative);
				int incomeValue = (int)(15f * (1f + incomeModifier / 100f));
                MainInterface.Instance.PlayerData.MainData.SoftCurrency += incomeValue;
				income += incomeValue;
			}

            // income is the running total for this talk, not just this answer.
            NewServerManager.Instance.CompleteDialog(MainInterface.Instance.PlayerData.MainData.SelectedGirl.Id, isCorrectAnswer, income);

            // The next stage is deferred until the Positive or Negative emotion ends.
            girlFull.OnEmotionEnded += OnEmotionEnded;
		}

        /// <summary>
        /// Unsubscribes first, so a single answer advances exactly one stage even if more emotions
        /// end later.
        /// </summary>
        private void OnEmotionEnded(Animations.Emotion emotion)
        {
            girlFull.OnEmotionEnded -= OnEmotionEnded;
            DialogGameplayManager.Instance.StartDialogStage(nextStageId);
        }

		/// <summary>
		/// A Question line reopens the answer group, which the question stage prepared earlier; any
		/// line then returns the girl to Neutral and advances.
		/// </summary>
		private void OnDialogReplicaComplete(ReplicInfo info)
		{
            if (info.Type == ReplicType.Question)
            {
                answerGroup.gameObject.SetActive(true);
            }

            girlFull.PlayEmotion(Animations.EmotionType.Neutral);
			DialogGameplayManager.Instance.NextStage();
		}

		private void OnDialogEnded()
		{

		}
	}
}
