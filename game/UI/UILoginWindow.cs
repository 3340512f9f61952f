/*
 * Checks the login form and starts a server connection. Init wires the button and hides the status
 * and loading views. Each click validates the login field, then the password field, showing a red
 * message on the first empty one. If both are filled, it shows a green waiting message with the
 * loading view and calls Connect.
 */
using Server;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UILoginWindow : UIBaseWindow
    {
        [SerializeField] private Button loginButton;
        [SerializeField] private RectTransform loadingTransform;
        [SerializeField] private InputField loginInput;
        [SerializeField] private InputField passInput;
        [SerializeField] private Text statusText;

        /// <summary>
        /// Stored from Init; nothing in this class reads it afterwards.
        /// </summary>
        private UILoginController controller;

        public void Init(UILoginController controller)
        {
            this.controller = controller;

            loginButton.onClick.AddListener(OnLoginButtonClick);
            statusText.gameObject.SetActive(false);
            loadingTransform.gameObject.SetActive(false);
        }

        public override void Refresh()
        {
        }

        private void OnLoginButtonClick()
        {
            statusText.gameObject.SetActive(true);

            // The status text is made visible before these checks so that either a red error or
            // the green waiting text is shown.
            if (string.IsNullOrEmpty(loginInput.text))
            {
                statusText.text = "Enter login";
                statusText.color = Color.red;
                return;
            }

            if (string.IsNullOrEmpty(passInput.text))
            {
                statusText.text = "Enter password";
                statusText.color = Color.red;
                return;
            }

            loadingTransform.gameObject.SetActive(true);
            statusText.text = "Wait... Loading...";
            statusText.color = Color.green;

            NewServerManager.Instance.Connect(loginInput.text, passInput.text, string.Empty);
        }
    }
}
