/*
 * Plays the configured sound id through SoundManager on each click of the Button, wiring the
 * listener in Awake and using the Button on the same object when none is assigned.
 */
using Core;
using Sound;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    [RequireComponent(typeof(Button))]
    public class UISoundButton : MonoBehaviour {
        [SerializeField]
        private string soundId;

        [SerializeField]
        private Button button;

        public void Awake() {
            if (button == null)
                button = GetComponent<Button>();
            
            if (button != null)
                button.onClick.AddListener(OnButtonClick);
        }

        private void OnButtonClick() {
            Debug.Log("Play sound " + soundId);
            Singleton<SoundManager>.Instance.PlaySound(soundId);
        }
    }
}
