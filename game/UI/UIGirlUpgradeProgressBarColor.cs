using System;
using Data;
using UnityEngine;

namespace UI {
    /// <summary>
    /// The progress bar sprite that a girl's skill panel uses for one gem type.
    /// </summary>
    [Serializable]
    public class UIGirlUpgradeProgressBarColor {
        public GemType Type;
        public Sprite Sprite;
    }
}
