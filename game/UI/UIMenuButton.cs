/*
 * Drives one menu tab button through three visual states and reports clicks to a single handler.
 * Init stores the callback, finds the Button and Canvas if they were not assigned, and makes the
 * canvas override sorting so its own order applies. It then replaces all click listeners. SetState
 * switches the selected, not-selected and disabled views, the sorting order and whether the Button
 * component is enabled. Both public methods catch exceptions and log only the message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(Canvas))]
    public class UIMenuButton : MonoBehaviour
    {
        public MenuButtonType Type;
        /// <summary>
        /// Updated only when SetState gets past its interactable check.
        /// </summary>
        public MenuButtonState State;

        [SerializeField]
        private Button button;
        [SerializeField]
        private Canvas canvas;
        
        [SerializeField]
        private RectTransform selectedTransform;
        [SerializeField]
        private RectTransform notSelectedTransform;
        [SerializeField]
        private RectTransform disabledTransform;

        /// <summary>
        /// The Selected state uses activeSortingOrder; NotSelected and Inactive use
        /// inactiveSortingOrder, so the selected tab draws above the others.
        /// </summary>
        [SerializeField] 
        private int activeSortingOrder;
        [SerializeField]
        private int inactiveSortingOrder;

        private Action<UIMenuButton> callback;

        public void Init(Action<UIMenuButton> callback)
        {
            try
            {
                this.callback = callback;

                if (this.canvas == null)
                {
                    this.canvas = GetComponent<Canvas>();
                }

                if (this.button == null)
                {
                    this.button = GetComponent<Button>();
                }
                
                if (this.canvas != null)
                {
                    // Without overrideSorting the canvas would inherit its parent's order and
                    // sortingOrder would have no effect.
                    this.canvas.overrideSorting = true;
                }

                // Existing listeners are removed first, so calling Init again does not stack click
                // handlers.
                this.button.onClick.RemoveAllListeners();
                this.button.onClick.AddListener(OnButtonClick);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception in UIMenuButton.Init(), message = {0}", e.Message);
            }
        }

        /// <summary>
        /// When the Button is not interactable, the call is ignored unless isForce is true, so the
        /// state and State field stay as they were.
        /// </summary>
        public void SetState(MenuButtonState state, bool isForce = false)
        {
            try
            {
                if (!button.interactable && !isForce)
                {
                    return;
                }
                
                State = state;

                // Every case checks each view for null, so a prefab may leave any of the three
                // views unassigned; a value outside these three cases only updates State.
                switch (state)
                {
                    case MenuButtonState.NotSelected:

                        if (this.canvas != null)
                        {
                            this.canvas.sortingOrder = this.inactiveSortingOrder;
                        }

                        if (this.selectedTransform != null)
                        { 
                            this.selectedTransform.gameObject.SetActive(false);           
                        }
                        
                        if (this.notSelectedTransform != null)
                        { 
                            this.notSelectedTransform.gameObject.SetActive(true);           
                        }
                        
                        if (this.disabledTransform != null)
                        { 
                            this.disabledTransform.gameObject.SetActive(false);           
                        }

                        if (this.button != null)
                        {
                            this.button.enabled = true;
                        }

                        break;

                    case MenuButtonState.Selected:

                        if (this.canvas != null)
                        {
                            this.canvas.sortingOrder = this.activeSortingOrder;
                        }

                        if (this.selectedTransform != null)
                        { 
                            this.selectedTransform.gameObject.SetActive(true);           
                        }
                        
                        if (this.notSelectedTransform != null)
                        { 
                            this.notSelectedTransform.gameObject.SetActive(false);           
                        }
                        
                        if (this.disabledTransform != null)
                        { 
                            this.disabledTransform.gameObject.SetActive(false);           
                        }

                        if (this.button != null)
                        {
                            this.button.enabled = true;
                        }
                        
                        break;

                    case MenuButtonState.Inactive:

                        if (this.canvas != null)
                        {
                            this.canvas.sortingOrder = this.inactiveSortingOrder;
                        }

                        if (this.selectedTransform != null)
                        { 
                            this.selectedTransform.gameObject.SetActive(false);           
                        }
                        
                        if (this.notSelectedTransform != null)
                        { 
                            this.notSelectedTransform.gameObject.SetActive(false);           
                        }
                        
                        if (this.disabledTransform != null)
                        { 
                            this.disabledTransform.gameObject.SetActive(true);           
                        }

                        // Inactive disables the Button component but leaves interactable as it is,
                        // so a later SetState without isForce still passes the check above.
                        if (this.button != null)
                        {
                            this.button.enabled = false;
                        }

                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception in UIMenuButton.SetState(), message = {0}", e.Message);
            }
        }
        
        /// <summary>
        /// The button passes itself, so one shared handler can tell which menu button was pressed.
        /// </summary>
        private void OnButtonClick()
        {
            if (this.callback != null)
                this.callback(this);
        }
    }
}
