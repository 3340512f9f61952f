/*
 * Manages a weighted stack of popup instances where only the heaviest is visible. ShowPopup finds
 * the configured entry for a type, instantiates its prefab into the container, optionally gives
 * its Canvas a sorting order, and initializes it with callbacks that first remove and destroy the
 * popup and then call the caller's confirm or cancel handler. After every add or remove,
 * UpdatePopups shows the first entry, hides the rest, and turns off the container when the list is
 * empty. Init must run before any popup is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Sound;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    /// <summary>
    /// As configuration, PopupPrefab is the asset; in currentPopups the same field holds the
    /// spawned instance.
    /// </summary>
    [Serializable]
    public class UIPopupInfo {
        public string Name;
        public UIpopupType Type;
        public UIBasePopup PopupPrefab;

        public float Weight {
            get {
                return PopupPrefab.Weight;
            }
        }

        public void Show() {
            PopupPrefab.Show();
        }

        public void Hide() {
            PopupPrefab.Hide();
        }
    }

    public class UIPopupManager : Singleton<UIPopupManager> {

        [SerializeField]
        List<UIPopupInfo> popupsData;
        [SerializeField]
        RectTransform container;

        List<UIPopupInfo> currentPopups;


        public void Init() {
            currentPopups = new List<UIPopupInfo>();
        }

        public void ShowPopup(UIpopupType type, object data = null, int weight = 1, Action<UIBasePopup> confirmCallback = null, Action<UIBasePopup> cancelCallback = null, int? order = null) {
            // The sound plays even when no entry matches the type.
            Singleton<SoundManager>.Instance.PlaySound("window_appearance");
            // Only the first entry of a given type is used.
            UIPopupInfo popupInfo = popupsData.FirstOrDefault(x => x.Type == type);
            if (popupInfo != null) {
                container.gameObject.SetActive(true);
                UIBasePopup popup = Instantiate(popupInfo.PopupPrefab, container, false);
                var canvas = popup.GetComponent<Canvas>();
                if (canvas != null) {
                    canvas.overrideSorting = true;
                    if (order.HasValue)
                        canvas.sortingOrder = order.Value;
                }
                // Removal runs before the caller's callback, so the popup is already out of the
                // list when the caller sees it; Unity destroys the object at the end of the frame.
                popup.Init(weight, data, (p) => {
                    RemovePopup(p);
                    if (confirmCallback != null) {
                        confirmCallback(p);
                    }
                }, (p) => {
                    RemovePopup(p);
                    if (cancelCallback != null) {
                        cancelCallback(p);
                    }
                }, order);
                currentPopups.Add(new UIPopupInfo() { PopupPrefab = popup, Type = type });
                // LINQ ordering is stable, so among equal weights the earlier popup stays first:
                // weights 1 then 2 shows the second; adding another weight 1 keeps it hidden
                // behind both.
                currentPopups = currentPopups.OrderByDescending(x => x.Weight).ToList();
                UpdatePopups();
            }
            else {
                Debug.LogErrorFormat("Can't find {0} popup", type.ToString());
            }
        }
        private void RemovePopup(UIBasePopup popup) {
            Singleton<SoundManager>.Instance.PlaySound("window_close");
            Destroy(popup.gameObject);
            // Matches by reference to the spawned instance.
            currentPopups.RemoveAll(e => e.PopupPrefab == popup);
            UpdatePopups();
        }

        private void UpdatePopups() {
            if (currentPopups.Count > 0) {
                container.gameObject.SetActive(true);
                int counter = 0;
                currentPopups.ForEach(popup => {
                    if (counter == 0) {
                        popup.Show();
                    }
                    else {
                        popup.Hide();
                    }
                    counter++;
                });
            }
            else {
                container.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Destroys every popup's object and clears the entries.
        /// </summary>
        public void HideAll() {
            // With an empty list the container's state is left unchanged; no close sound or
            // callbacks run here.
            if (currentPopups.Count > 0) {
                currentPopups.ForEach(popup => Destroy(popup.PopupPrefab.gameObject));
                currentPopups.Clear();
                container.gameObject.SetActive(false);
            }
        }
    }
}
