/*
 * Serializable data for one tutorial stage: its order, localization keys, step prefab and
 * first-line delay.
 */
using System;
using System.Collections.Generic;

namespace Tutorial
{
    [Serializable]
    public class TutorialStage
    {
        public TutorialStageType Id;

        public int Order;

        public List<string> tutorialLocalizationKeys;

        public UITutorialStep stepPrefab;

        public float textAppearOffset;
    }
}
