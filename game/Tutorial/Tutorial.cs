/*
 * Serializable description of one tutorial: its stages, completion flag, and which tutorial
 * follows after what delay.
 */
using System;
using System.Collections.Generic;

namespace Tutorial
{
    [Serializable]
    public class Tutorial
    {
        public string Title;

        public TutorialType Type;

        public TutorialCategory Category;

        public List<TutorialStage> Stages;

        public bool IsComplete;

        public TutorialType NextTutorial;

        public float NextTutorialDelay;
    }
}
