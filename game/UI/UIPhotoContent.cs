/*
 * Shows one photo entry either as a static sprite or as an instantiated animated prefab, each form
 * held by its own serializable wrapper of scene references. SetData reads IsAnimated, activates
 * only the matching wrapper and fills it, while a null entry hides both. Show plays a pop-in tween
 * on whichever form is current, scaling from 25% to full size over 0.3 seconds with an
 * overshooting ease, so SetData must have been given a non-null entry first.
 */
using System;
using Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    public class UIPhotoContent : MonoBehaviour {
        [Serializable]
        public class PhotoWrapper {
            [SerializeField]
            private Image image;
            [SerializeField]
            private GameObject mainObject;

            private Data.PhotoStaticData photoStaticData;

            public void SetData(Data.PhotoStaticData photoStaticData) {
                this.photoStaticData = photoStaticData;
                image.sprite = photoStaticData.Photo;
            }

            public void SetActive(bool isActive) {
                mainObject.SetActive(isActive);
            }

            public void Show() {
                image.transform.localScale = Vector3.one * 0.25f;
                image.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            }
        }

        [Serializable]
        public class AnimationPhotoWrapper {
            [SerializeField]
            private RectTransform parentTransform;
            [SerializeField]
            private GameObject mainObject;

            private Data.PhotoStaticData photoStaticData;
            private GameObject photoObject;

            /// <summary>
            /// The earlier instance is destroyed only when a new prefab exists; if GetAnimation
            /// returns null, the previous animation object stays under the parent.
            /// </summary>
            public void SetData(Data.PhotoStaticData photoStaticData) {
                this.photoStaticData = photoStaticData;
                GameObject photoObjectPrefab = this.photoStaticData.GetAnimation();
                if (photoObjectPrefab != null) {
                    if (photoObject != null) {
                        Destroy(photoObject);
                        photoObject = null;
                    }
                    photoObject = Instantiate(photoObjectPrefab, parentTransform);
                }
            }

            public void SetActive(bool isActive) {
                mainObject.SetActive(isActive);
            }

            /// <summary>
            /// photoObject is set only by SetData with a non-null prefab; without it this throws.
            /// </summary>
            public void Show() {
                photoObject.transform.localScale = Vector3.one * 0.25f;
                photoObject.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
            }
        }

        [SerializeField]
        PhotoWrapper photoWrapper;
        [SerializeField]
        AnimationPhotoWrapper animationPhotoWrapper;
        
        [SerializeField]
        RectTransform mainTransform;

        private Data.PhotoStaticData photoStaticData;

        public void SetData(Data.PhotoStaticData photoStaticData) {
            // Returning on an equal Id keeps the same entry from being filled again, which for
            // animated photos would destroy and re-instantiate the prefab.
            if (this.photoStaticData != null && photoStaticData != null) {
                if (this.photoStaticData.Id == photoStaticData.Id) {
                    return;
                }
            }
            this.photoStaticData = photoStaticData;
            // A null entry always gets through the check above and hides both forms.
            if (this.photoStaticData == null) {
                animationPhotoWrapper.SetActive(false);
                photoWrapper.SetActive(false);
                return;
            }

            animationPhotoWrapper.SetActive(this.photoStaticData.IsAnimated);
            photoWrapper.SetActive(!this.photoStaticData.IsAnimated);

            if (this.photoStaticData.IsAnimated) {
                animationPhotoWrapper.SetData(this.photoStaticData);
            }
            else {
                photoWrapper.SetData(this.photoStaticData);
            }
        }

        public void SetActive(bool isActive) {
            mainTransform.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// With a locked entry present, indices at or past PhotoMaxCount minus notShowedPhotoCount
        /// are unavailable: for a max of 10 and 3 not shown, indices 7 and up return false.
        /// Otherwise availability only requires data to be set.
        /// </summary>
        public bool IsAvailable(int currentPhotoIndex, int notShowedPhotoCount, bool isLockedExist) {
            if (isLockedExist && currentPhotoIndex >= (MainInterface.Instance.PlayerData.MainData.PhotoMaxCount - notShowedPhotoCount))
                return false;

            return photoStaticData != null;
        }

        public void SetPosition(float x) {
            mainTransform.localPosition = mainTransform.localPosition.SetX(x);
        }
        
        public void Show() {
            // Throws if SetData was never given a non-null entry.
            if (photoStaticData.IsAnimated) {
                animationPhotoWrapper.Show();
            }
            else {
                photoWrapper.Show();
            }
        }
    }
}
