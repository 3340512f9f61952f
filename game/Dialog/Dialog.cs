/*
 * Component holding dialog stages keyed by integer, plus the stage currently in use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dialog
{
    public class Dialog : MonoBehaviour
    {
        public Dictionary<int, DialogStage> Stages;
        public DialogStage CurrentStage;

        public void StartDialog()
        {
        }

        private void NextStage()
        {
        }
    }
}
