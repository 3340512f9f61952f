/*
 * Keeps one instance of each window controller, keyed by its runtime type, and shows, hides,
 * refreshes or feeds data to them by generic type. Init must run before any other call: it sets up
 * the popup manager, spawns the controllers prefab, initializes every controller component on it,
 * and subscribes to the server manager so a waiting indicator is visible between a request and its
 * response. Only one Main window is kept as current, and showing another Main hides the old one.
 * Additional windows are collected in a list that Refresh walks together with the current Main
 * window. Show and hide raise events carrying the affected controller.
 */
using System;
using System.Collections.Generic;
using UI.Tooltip;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Server;
using Core;
using Random = UnityEngine.Random;

namespace UI {
    public class UIManager : Singleton<UIManager> {
        public UIPopupManager PopupManager;

        public event Action<UIBaseController> OnWindowShow;

        public event Action<UIBaseController> OnWindowHide;

        [SerializeField]
        private GameObject ControllersPrefab;
        [SerializeField]
        UITooltip tooltipprefab;
        [SerializeField]
        UICashIncomeTooltip cashIncomeTooltipPrefab;
        [SerializeField]
        Camera MainCamera;
        [SerializeField]
        GameObject serverWaiting;
        [SerializeField]
        GameObject lockedSprite;

        /// <summary>
        /// Keyed by GetType(), so typeof(T) finds a controller only when T is its exact runtime
        /// type, not a base class.
        /// </summary>
        Dictionary<Type, UIBaseController> controllers;
        List<UIBaseController> currentAdditionalControllers;
        UIBaseController currentMainController;

        public void Init() {
            PopupManager.Init();
            currentAdditionalControllers = new List<UIBaseController>();


            controllers = new Dictionary<Type, UIBaseController>();
            // Passing false keeps the prefab's local layout under this transform instead of
            // preserving its world position.
            GameObject _controllers = GameObject.Instantiate(ControllersPrefab, transform, false);
            UIBaseController[] controls = _controllers.GetComponents<UIBaseController>();
            foreach (var c in controls) {
                c.Init(transform);
                // Dictionary.Add throws if the prefab carries two components of the same type.
                controllers.Add(c.GetType(), c);
            }

            NewServerManager.Instance.OnServerResponse += OnServerResponse;
            NewServerManager.Instance.OnServerRequest += OnServerRequest;

        }

        /// <summary>
        /// Viewport coordinates run 0 to 1 and are rescaled to this RectTransform's size with the
        /// origin moved to its center: for a width of 1920, viewport x 0.75 gives 0.75 * 1920 - 960
        /// = 480.
        /// </summary>
        public Vector2 WorldToScreenPoint(Vector3 worldPoint) {
            var screenPoint = MainCamera.WorldToViewportPoint(worldPoint);
            RectTransform rectTransform = GetComponent<RectTransform>();
            return new Vector2(screenPoint.x * rectTransform.sizeDelta.x - rectTransform.sizeDelta.x * 0.5f,
                screenPoint.y * rectTransform.sizeDelta.y - rectTransform.sizeDelta.y * 0.5f);
        }

        /// <summary>
        /// Unlike ShowWindow, an unregistered T is not logged here; the dictionary indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void SendData<T>(params object[] args) where T : UIBaseController {
            controllers[typeof(T)].SendData(args);
        }

        public void LockUI(bool isLocked = true) {
            lockedSprite.gameObject.SetActive(isLocked);
        }

        private void OnServerRequest() {
            serverWaiting.gameObject.SetActive(true);
        }

        private void OnServerResponse() {
            serverWaiting.gameObject.SetActive(false);
        }


        private void AddAdditionalController(UIBaseController controller) {
            currentAdditionalControllers.Add(controller);
        }

        private void RemoveAdditionalController(UIBaseController controller) {
            currentAdditionalControllers.Remove(controller);
        }

        public void ShowWindow<T>(params object[] args) where T : UIBaseController {
            if (controllers.ContainsKey(typeof(T))) {
                var controller = controllers[typeof(T)];
                // Data is forwarded only when at least one argument is given, and before
                // ShowWindow, so the controller already holds it when it displays.
                if (args != null) {
                    if (args.Length > 0)
                        controller.SendData(args);
                }
                switch (controller.Type) {
                    case (UIWindowType.Main):
                        // Showing the current Main window again skips the hide and only calls
                        // ShowWindow once more.
                        if (currentMainController != null && currentMainController != controller) {
                            currentMainController.HideWindow();
                        }
                        currentMainController = controller;
                        break;
                    case (UIWindowType.Additional):
                        // Each call appends an entry, so an Additional window shown twice is
                        // listed twice and refreshed twice until it is hidden twice, since
                        // List.Remove drops only the first match.
                        AddAdditionalController(controller);
                        break;
                }

                controller.ShowWindow();
                if (OnWindowShow != null) {
                    OnWindowShow(controller);
                }
            }
            else {
                Debug.LogErrorFormat("Controller {0} does not found", typeof(T));
            }
        }

        public void Refresh() {
            if (currentMainController != null) {
                currentMainController.RefreshWindow();
            }

            if (currentAdditionalControllers != null) {
                foreach (var controller in currentAdditionalControllers) {
                    controller.RefreshWindow();
                }
            }
        }

        public void RefreshWindow<T>(params object[] args) where T : UIBaseController {
            // Throws KeyNotFoundException for an unregistered T.
            UIBaseController controller = controllers[typeof(T)];

            if (args != null) {
                if (args.Length > 0)
                    controller.SendData(args);
            }
            controller.RefreshWindow();
        }

        public void HideWindow<T>() where T : UIBaseController {
            if (controllers.ContainsKey(typeof(T))) {
                var controller = controllers[typeof(T)];
                // A hidden Main window stays in currentMainController, so Refresh still refreshes
                // it.
                if (controller.Type == UIWindowType.Additional) {
                    RemoveAdditionalController(controller);
                }
                controller.HideWindow();
                if (OnWindowHide != null) {
                    OnWindowHide(controller);
                }
            }
            else {
                Debug.LogErrorFormat("Controller {0} does not found", typeof(T));
            }
        }

        /// <summary>
        /// Raises no OnWindowHide and leaves the Additional list and the current Main reference in
        /// place.
        /// </summary>
        public void HideAllWindows() {
            foreach (var c in controllers.Values) {
                if (c.IsShow) {
                    c.HideWindow();
                }
            }
            if (currentMainController != null) {
                // Called even when the loop above already hid this controller, so it may receive
                // HideWindow twice.
                currentMainController.HideWindow();
            }
        }

    }
}
