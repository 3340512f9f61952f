/*
 * Describes a photo by id, with icon and full-image resource ids plus open, favorite, order and
 * animated flags. Icon, Photo and GetAnimation resolve resources through ResourceManager on each
 * call.
 */
using Core;
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class PhotoStaticData
    {
        public int Id;

        public string IconPhotoResId;
        public string PhotoResId;

        [HideInInspector]
        public Sprite Icon
        {
            get
            {
                return (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(IconPhotoResId).GetResource();
            }
        }

        /// <summary>
        /// PhotoResId serves both this sprite and GetAnimation, which casts the same resource to
        /// GameObject.
        /// </summary>
        [HideInInspector]
        public Sprite Photo
        {
            get
            {
                return (Sprite)ResourceManager.Instance.GetResource<BaseResourceData>(PhotoResId).GetResource();
            }
        }

        public GameObject GetAnimation()
        {
            var res = ResourceManager.Instance.GetResource<BaseResourceData>(PhotoResId);
            // Returns null when no resource matches PhotoResId instead of calling GetResource on
            // it.
            if (res != null)
            {
                return (GameObject)res.GetResource();
            }
            return null;
        }

        public bool IsOpen;
        public bool IsFavorite;
        public int GettingOrder;
        public bool IsAnimated;
    }
}
