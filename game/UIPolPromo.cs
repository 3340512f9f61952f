/*
 * Wraps a single button that runs the callback given to Init. Init removes all earlier listeners
 * first, so calling it again replaces the previous action instead of adding another.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIPolPromo : MonoBehaviour
{
    [SerializeField] private Button mainButton;
    private Action callback;
    
    public void Init(Action callback)
    {
        this.callback = callback;
        mainButton.onClick.RemoveAllListeners();
        mainButton.onClick.AddListener(OnPolPromoClick);
    }

    private void OnPolPromoClick()
    {
        if (callback != null)
        { 
            callback();
        }
    }


}
