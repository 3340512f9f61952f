/*
 * Shows one girl entry on the map. Init loads her icon sprite through the ResourceManager
 * singleton and tints the frame by her state. It also wires the button so that a click hands her
 * data back to the caller's callback.
 */
using System;
using Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Map
{
    public class GirlMapElement : MonoBehaviour
    {
        [SerializeField] private Image icon = null;
        [SerializeField] private Image frame = null;
        [SerializeField] private Button button = null;
        private GirlStaticData info = null;

        private Action<GirlStaticData> callback = null;

        public void Init(GirlStaticData info, Action<GirlStaticData> callback)
        {
            this.callback = callback;
            icon.sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(info.IconResourceId).GetResource();
            // Only Avaliable and Tired change the frame; any other state keeps whatever color the
            // frame already had.
            if (info.State == GirlState.Avaliable)
                frame.color = Color.white;
            else if (info.State == GirlState.Tired)
                frame.color = Color.red;

            this.info = info;

            button.onClick.AddListener(OnButtonClick);
        }

        public void OnButtonClick()
        {
            if (callback != null)
                callback.Invoke(info);
        }
    }
}
