/*
 * Serializable data describing emotions. Each Emotion belongs to one girl id and emotion type,
 * flags the outfits and zones it applies to, and lists stages that EmotionsController starts by
 * ascending Order. Stages that share an Order start together.
 */
using Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace Animations
{
    [Serializable]
    public class Emotion
    {
        public string Title;
        public EmotionType Type;
        public int GirlId;

        [EnumUtils.EnumFlags]
        public EmotionZones Zones;

        [EnumUtils.EnumFlags]
        public EmotionOutfits Outfits;

        public List<EmotionStage> Stages;
    }

    [Serializable]
    public class EmotionSprite
    {
        public string SpriteId;
        public float ChanceToPlay;

        /// <summary>
        /// Looked up through ResourceManager on every read, using SpriteId as the key.
        /// </summary>
        public Sprite Sprite
        {
            get
            {
                return (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(this.SpriteId).GetResource();
            }
        }
    }

    [Serializable]
    public class EmotionStage
    {
        public string Title;
        public int Order;
        public EmotionDuration Duration;
        public EmotionTargetType TargetType;
        /// <summary>
        /// Number of frames in the horizontal strip; AnimationElement divides by it, so it must be
        /// positive for the frame math to hold.
        /// </summary>
        public int FrameRate;
        public List<EmotionSprite> Sprite;
        public EmotionEndFrame EndFrame;
        public bool IsReverseAnimations;
        public float DelayBetweenFrames;
        public float StartOffset;
        public float EndOffset;
        public int RepeatTimeCount;

        [HideInInspector]
        public int CurrentRepeatCount;
    }
}
