/*
 * Collects feedback text and a reply email. The send button stays greyed out until the email
 * passes StringUtil.IsEmail and the feedback has non-blank text, and each invalid field gets an
 * outline. A valid send joins the text with the app version, device model, RAM, the player's
 * server id and the email. It passes this to the server manager's SendEmail, then closes through
 * the cancel callback, as the close and backdrop buttons also do.
 */
using System;
using System.Net.Mail;
using Core;
using Data;
using Server;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIFeedbackPopup : UIBasePopup
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private InputField input;
        [SerializeField] private InputField emailInput;
        [SerializeField] private Button confirmButton;
        [SerializeField] private RectTransform mainTransform;
        [SerializeField] private Button shadowButton;
        
        private const string toEmail = "feedback@studio.example";
        private const string fromEmail = "feedback@studio.example";
        private const string fromPassword = "<PASSWORD>";
        private const string subject = "Feedback";
        MailAddress fromAddress = new MailAddress(fromEmail, "Passion Puzzle");
        /// <summary>
        /// These are the send button's tints: disabledColor whenever IsValidate fails, normalColor
        /// otherwise.
        /// </summary>
        private const string disabledColor = "#C8C8C880";
        private const string normalColor = "#FFFFFFFF";
        private float lastH;
        private bool isFocusChanged;

        /// <summary>
        /// Whitespace-only feedback counts as empty; for example, "  " fails after Trim.
        /// </summary>
        private bool IsValidate()
        {
            return  StringUtil.IsEmail(emailInput.text) && input.text.Trim() != string.Empty;  
        }
        
        public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback,
            Action<UIBasePopup> cancelCallback, int? order = null)
        {
            base.Init(weight, data, confirmCallback, cancelCallback, order);

            // The tint is set once before any edit, so a form that opens with empty fields starts
            // disabled.
            confirmButton.GetComponent<Image>().color = ColorUtil.FromHex(default(Color), IsValidate() ? normalColor : disabledColor);
            confirmButton.onClick.AddListener(() =>
            {
                // The grey button still takes clicks; an invalid click only outlines the fields at
                // fault and sends nothing.
                if (!IsValidate())
                {
                    emailInput.GetComponent<Outline>().enabled =  !StringUtil.IsEmail(emailInput.text);
                    input.GetComponent<Outline>().enabled =  input.text.Trim() == string.Empty;

                    return;
                }
                
                var message = $"{input.text}\n\nver. {UnityEngine.Application.version}\n\n" +
                              $"{SystemInfo.deviceModel} (RAM {SystemInfo.systemMemorySize}), user_id: {Singleton<MainInterface>.Instance.PlayerData.ServerData.Id}, email: {emailInput.text}";
                
                Singleton<NewServerManager>.Instance.SendEmail(subject, message);
                cancelCallback(this);
            });
            
            closeButton.onClick.AddListener(() =>
            {
                cancelCallback(this);
            });

            // Each edit rechecks validity so the tint follows typing; the feedback outline clears
            // once the text is non-blank.
            input.onValueChanged.AddListener((s) =>
            {
                input.GetComponent<Outline>().enabled =  s.Trim() == string.Empty;
                confirmButton.GetComponent<Image>().color = ColorUtil.FromHex(default(Color), IsValidate() ? normalColor : disabledColor);
            });
            
            emailInput.onValueChanged.AddListener((s) =>
            {
                confirmButton.GetComponent<Image>().color = ColorUtil.FromHex(default(Color), IsValidate() ? normalColor : disabledColor);
                emailInput.GetComponent<Outline>().enabled =  !StringUtil.IsEmail(s);
            });
            
            // Repeats the email outline check when editing ends, such as on submit.
            emailInput.onEndEdit.AddListener( (s) =>
            { 
                emailInput.GetComponent<Outline>().enabled =  !StringUtil.IsEmail(s);
            });

            shadowButton.onClick.AddListener(() =>
            {
                cancelCallback(this);
            });
        }

        private void Update()
        {
        }
    }
}
