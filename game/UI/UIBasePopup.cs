/*
 * Base popup component: Init stores a weight, payload, optional sort order and confirm/cancel
 * callbacks, Show and Hide toggle its GameObject, and Remove destroys it. Call Init before Show,
 * because Show reads the stored order.
 */
using System;
using UnityEngine;

namespace UI
{
    public class UIBasePopup : MonoBehaviour
    {
        public int    Weight;
        protected object data;
        /// <summary>
        /// Null leaves the Canvas sortingOrder unchanged.
        /// </summary>
        protected int? order;
        protected Action<UIBasePopup> confirmCallback;
        protected Action<UIBasePopup> cancelCallback;

        public virtual void Init(int     weight,
                                 object data,
                                 Action<UIBasePopup> confirmCallback,
                                 Action<UIBasePopup> cancelCallback,
                                 int?    order               = null)
        {
            Weight = weight;
            this.data = data;
            this.order = order;
            this.confirmCallback = confirmCallback;
            this.cancelCallback  = cancelCallback;
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);

            if (order != null)
            {
                // Needs a Canvas on this GameObject; for example, order 5 sets sortingOrder to 5.
                GetComponent<Canvas>().sortingOrder = (int)order;
            }
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public virtual void Remove()
        {
            // Unity defers the destroy until the end of the current frame.
            Destroy(gameObject);
        }
    }
}
