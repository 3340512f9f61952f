/*
 * Picks and sequences emotions for a girl. Init fetches the emotions database, then PlayEmotion
 * finds the first emotion matching type, girl id and outfit, raises OnEmotionStarted and starts
 * every stage with Order 0. Stages do not advance on their own: a listener must call NextStage,
 * which starts the stages with the next Order or, when there are none, raises OnEmotionEnded. The
 * current emotion and the last started stage are held in fields that these calls share, so
 * NextStage relies on an earlier PlayEmotion that found a match.
 */
using Core;
using Data;
using DG.Tweening;
using Sound;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Animations
{
    public class EmotionsController : MonoBehaviour
    {
        EmotionsDatabase emotionsDatabase;

        private Dictionary<EmotionType, Emotion> emotions;

        Emotion currentEmotion;
        EmotionStage currentEmotionStage;

        public event Action<Emotion> OnEmotionStarted;
        public event Action<EmotionStage> OnEmotionStageStarted;
        public event Action<EmotionStage> OnEmotionStageEnded;
        public event Action<Emotion> OnEmotionEnded;


        public void Init()
        {
            this.emotionsDatabase = ResourceManager.Instance.GetEmotionDatabase();
        }

        public void PlayEmotion(EmotionType type, OutfitType outfit, int girlId)
        {
            // Outfit types that are not listed in the switch fall back to Standart.
            EmotionOutfits outfitType = EmotionOutfits.Standart;

            switch (outfit)
            {
                case OutfitType.Standart:
                    outfitType = EmotionOutfits.Standart;
                    break;
                case OutfitType.Party:
                    outfitType = EmotionOutfits.Party;
                    break;
                case OutfitType.Beach:
                    outfitType = EmotionOutfits.Beach;
                    break;
                case OutfitType.EventHalloween:
                    outfitType = EmotionOutfits.EventHelloween;
                    break;
                case OutfitType.EventLovelace:
                    outfitType = EmotionOutfits.EventLovelace;
                    break;
            }

            // Outfits is a flag set, so one emotion can serve several outfits. If nothing matches,
            // no event fires and no sound plays.
            currentEmotion = emotionsDatabase.Emotions.FirstOrDefault(x => x.Type == type && x.GirlId == girlId && (x.Outfits & outfitType) != 0);

            if (currentEmotion != null)
            {
                var stages = currentEmotion.Stages.OrderBy(x => x.Order).Where(x => x.Order == 0);

                if (OnEmotionStarted != null)
                {
                    OnEmotionStarted(currentEmotion);
                }

                foreach (var stage in stages)
                {
                    PlayEmotionStage(stage);
                }

                switch (type)
                {
                    case EmotionType.Positive:
                        // Sound ids are built from the girl id, so girl 3 plays girl_3_joy.
                        SoundManager.Instance.PlaySound($"girl_{girlId}_joy");
                        break;
                    case EmotionType.Negative:
                        SoundManager.Instance.PlaySound($"girl_{girlId}_negative");
                        break;
                }
            }
        }

        public void PlayEmotion(EmotionType type, int girlId)
        {
            if (Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl == null)
            {
                return;
            }


            // Uses the selected girl's current outfit, or outfit value 0 when she wears none; the
            // girl id passed in is still the one used for the lookup.
            OutfitType outfit = (OutfitType)(Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.CurrentOutfit != null ? (int)Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl.CurrentOutfit.Type : 0);
            this.PlayEmotion(type, outfit, girlId);
        }

        private void EndEmotion()
        {
            if (OnEmotionEnded != null)
            {
                OnEmotionEnded(currentEmotion);
            }
        }

        public void NextStage()
        {
            // The next Order is taken from the last stage started. Example: with stage orders 0, 1
            // and 3, once order 1 completes there is no order-2 stage, so the emotion ends and
            // order 3 never plays.
            var steps = currentEmotion.Stages.Where(x => x.Order == currentEmotionStage.Order + 1).ToList();

            if (steps != null && steps.Count() > 0)
            {
                foreach (var step in steps)
                {
                    this.PlayEmotionStage(step);
                }
            }
            else
            {
                this.EndEmotion();
            }
        }

        /// <summary>
        /// Records the stage as current before notifying, so a listener that calls NextStage
        /// synchronously sees it.
        /// </summary>
        private void PlayEmotionStage(EmotionStage stage)
        {
            this.currentEmotionStage = stage;
            if (this.OnEmotionStageStarted != null)
            {
                OnEmotionStageStarted(stage);
            }
        }
    }
}
