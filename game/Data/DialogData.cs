/*
 * Holds whether the current dialog succeeded and raises OnDialogDataChanged after each assignment,
 * so listeners re-read the flag.
 */
using Core;
using Dialog;
using System;

namespace Data
{
    [Serializable]
    public class DialogData
    {
        public event Action OnDialogDataChanged;

        private bool isDialogSuccess;
        public bool IsDialogSuccess
        {
            get
            {
                return isDialogSuccess;
            }
            // Fires on every assignment, even when the new value equals the old one.
            set
            {
                isDialogSuccess = value;

                if (OnDialogDataChanged != null)
                    OnDialogDataChanged();
            }
        }
    }
}
