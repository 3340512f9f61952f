/*
 * Holds the list of Emotion entries and loads itself lazily from a Resources asset named
 * EmotionsDatabase.
 */
using Core;
using Data;
using System.Collections.Generic;
using UnityEngine;

namespace Animations
{
    [CreateAssetMenu()]
    public class EmotionsDatabase : ScriptableObject
    {
        private const string FILE_NAME = "EmotionsDatabase";
        private const string SETTINGS_FILE_NAME = "emotions.ini";

        public List<Emotion> Emotions;

        private static EmotionsDatabase data;
        public static EmotionsDatabase Data
        {
            get
            {
                // Cached in a static field after the first load. If no such asset exists, the load
                // returns null and is tried again on the next read.
                if (data == null)
                {
                    data = Resources.Load<EmotionsDatabase>(FILE_NAME);
                }
                return data;
            }
            private set
            {
                data = value;
            }
        }
    }
}
