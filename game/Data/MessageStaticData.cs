/*
 * Describes a message tied to a girl and a date count, optionally with a photo id, plus an order
 * value and an open flag.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class MessageStaticData
    {
        public string TextKey;
        public int Id;
        public MessageType Type;
        public int GettingOrder;
        public int GirlId;
        public int DateCount;
        public int? PhotoId;
        public bool IsOpen;

        /// <summary>
        /// Copies the descriptive fields but resets GettingOrder to 0 and IsOpen to false, so the
        /// copy starts closed with no ordering whatever the source's state.
        /// </summary>
        [HideInInspector]
        public MessageStaticData Copy()
        {
            return new MessageStaticData()
            {
                Id = Id,
                DateCount = DateCount,
                GirlId = GirlId,
                PhotoId = PhotoId,
                TextKey = TextKey,
                Type = Type,
                GettingOrder = 0,
                IsOpen = false
            };
        }
    }
}
