/*
 * Component that signals its own start and end: StartStage and EndStage raise events carrying this
 * instance, so listeners know which stage fired.
 */
using System;
using UnityEngine;

namespace Dialog
{
    public class DialogStage : MonoBehaviour
    {
        public event Action<DialogStage> OnStartStage;

        public event Action<DialogStage> OnEndStage;

        public void StartStage()
        {
            OnStartStage?.Invoke(this);
        }

        public void EndStage()
        {
            OnEndStage?.Invoke(this);
        }
    }
}
