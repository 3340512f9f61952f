/*
 * Two-image toggle. Init sets the starting state, and each click flips it, shows the matching
 * image, makes that image the button's target graphic and passes the new state to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIToggleButton : MonoBehaviour
    {
        [SerializeField]
        private Image onImage;
        [SerializeField]
        private Image offImage;
        [SerializeField]
        private Button button;

        private bool state;
        private Action<bool> callback;

        public void Init(bool startState, Action<bool> callback)
        {
            state = startState;
            onImage.gameObject.SetActive(state);
            offImage.gameObject.SetActive(!state);

            button.targetGraphic = state ? onImage : offImage;
            this.callback = callback;
            // The listener is added rather than replaced, so a second Init would flip the state
            // twice on each click.
            button.onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            state = !state;

            onImage.gameObject.SetActive(state);
            offImage.gameObject.SetActive(!state);

            button.targetGraphic = state ? onImage : offImage;
            if (callback != null)
                callback(state);
        }
    }
}
