/*
 * Shows photos, or an outfit preview, as picked by NewPhotoPopupData.type. In photo mode three
 * UIPhotoContent slots form a carousel: PhotoContentIndex rotates which slot is left, centre and
 * right, and SetPhotoContent fills them around currentPhotoIndex. Update turns mouse drags into
 * horizontal page swipes or vertical drags that close the popup. In outfit mode OutfitPhotoData
 * spawns the girl in the chosen outfit instead. MessageData shows the centre photo's message
 * bubble, which a tap toggles together with the close button.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using Animations;
using Data;
using Data.Localization;
using UnityEngine;
using UnityEngine.UI;
using Core;
namespace UI
{
	public class UIPhotoPopup : UIBasePopup
	{
		[SerializeField] private Image shadow;
		[SerializeField] private Button closeButton;

		[SerializeField] private OutfitPhotoData outfitPhotoData;
		[SerializeField] private MessageData messageData;
		/// <summary>
		/// Needs at least three entries; only slots 0, 1 and 2 ever receive photos, and any further
		/// entries are only shown or hidden.
		/// </summary>
		[SerializeField] private List<UIPhotoContent> photoContent;
		
		/// <summary>
		/// Tracks which of slots 0..2 is the centre; left and right are the other two, so the
		/// carousel turns without moving data between slots.
		/// </summary>
		private readonly PhotoContentIndex photoContentIndex = new PhotoContentIndex();
		private readonly List<PhotoStaticData> photos = new List<PhotoStaticData>();
		private NewPhotoPopupData info;
		private Action<UIBasePopup> callback;

		private int currentPhotoIndex;

		private readonly int leftPosition = -1130;
		private readonly int rightPosition = 1130;

		private Vector3 start;

		/// <summary>
		/// Drag state: once one axis is registered, the other cannot be until release, so a drag
		/// either swipes (X) or dismisses (Y).
		/// </summary>
		private bool isMouseDown;
		private bool isYMovedRegistred;
		private bool isXMovedRegistred;
	    
		

		public override void Init(int weight, object data, Action<UIBasePopup> confirmCallback,
			Action<UIBasePopup> cancelCallback, int? order = null)
		{
			base.Init(weight, data, confirmCallback, cancelCallback, order);

			info = (NewPhotoPopupData)data;
			closeButton.gameObject.SetActive(false);
			// Closing, by button or by vertical drag, reports through the confirm callback; this
			// class invokes only that one.
			callback = confirmCallback;

			if (info.type == NewPhotoPopupType.newPhoto)
			{
				outfitPhotoData.SetActive(false);
				photoContent.ForEach(p=>p.SetActive(true));
				
				if (info.photosData == null || info.photosData.Count == 0)
				{
					photos.Add(info.photoData);
					currentPhotoIndex = 0;
				}
				else
				{
					// currentPhotoIndex becomes the position of photoData's id in the list, the
					// last match if the id repeats; if the id is absent, it keeps its prior value,
					// 0 on a fresh popup.
					var i = 0;
					info.photosData.ForEach(p =>
					{
						photos.Add(p);

						if (p.Id == info.photoData.Id)
						{
							currentPhotoIndex = i;
						}

						i++;
					});
				}

				// Slot 1 starts as the centre, so slots 0 and 2 hold the left and right
				// neighbours.
				photoContentIndex.Set(1);
				SetPhotoContent();
				photoContent[1].Show();
			}
			else if (info.type == NewPhotoPopupType.outfit)
			{
				photoContent.ForEach(p=>p.SetActive(false));
				outfitPhotoData.SetActive(true);
				outfitPhotoData.SetData(info);
			}
			
			// The close button appears after 0.3 s and then fades in, while the backdrop fades
			// from transparent over 0.3 s.
			DOVirtual.DelayedCall(0.3f,() =>
			{
				AsyncUtil.Execute(FadeUtil.FadeIn(closeButton.gameObject, 0.2f, 1f));
			});
			
			shadow.color = shadow.color.SetAlpha(0f);
			shadow.DOFade(1f,0.3f);

			closeButton.onClick.AddListener(OnCloseButtonClick);
			// In photo mode SetPhotoContent has already run this; SetData clears the tap listeners
			// before one is added, so a single listener remains.
			SetMessage();
		}

		private void SetPhotoContent()
		{
			// Edge photos get a null neighbour; with 3 photos at index 2, the right slot receives
			// null.
			var leftPhoto = currentPhotoIndex == 0 ? null : photos[currentPhotoIndex - 1];
			var centralPhoto = photos[currentPhotoIndex];
			var rightPhoto = currentPhotoIndex == photos.Count - 1 ? null : photos[currentPhotoIndex + 1];

			photoContent[photoContentIndex.GetLeft()].SetData(leftPhoto);
			photoContent[photoContentIndex.GetLeft()].SetPosition(leftPosition);

			photoContent[photoContentIndex.GetCentral()].SetData(centralPhoto);
			photoContent[photoContentIndex.GetCentral()].SetPosition(0);
			
			photoContent[photoContentIndex.GetRight()].SetData(rightPhoto);
			photoContent[photoContentIndex.GetRight()].SetPosition(rightPosition);

			SetMessage();
		}

		private void SetMessage()
		{
			if (info.type == NewPhotoPopupType.outfit)
			{
				messageData.SetActive(false);
				return;
			}
			
			// The message is the first GirlPhoto entry whose PhotoId equals the centre photo's id;
			// without one, the bubble area is hidden.
			var message = StaticData.Data.Messages.FirstOrDefault(m =>
				m.Type == MessageType.GirlPhoto && m.PhotoId == photos[currentPhotoIndex].Id);

			if (message != null)
			{
				messageData.SetData(Locale.Get(message.TextKey));
				messageData.SetListener(() =>
				{
					// Taps are ignored while a drag is registered, so a swipe over the bubble does
					// not toggle it.
					if (isXMovedRegistred || isYMovedRegistred)
					{
						return;
					}
					
					var isShowed = messageData.Click();

					closeButton.gameObject.SetActive(isShowed);
				});
				messageData.SetActive(true);
			}
			else
			{
				messageData.SetActive(false);
			}
		}

		private void OnCloseButtonClick()
		{
			if (callback != null)
			{
				callback.Invoke(this);
			}
		}

		private void Update()
		{
			if (info.type == NewPhotoPopupType.outfit)
			{
				return;
			}
			
			if (Input.GetMouseButtonDown(0))
			{
				start = Input.mousePosition;
				isMouseDown = true;
			}

			if (Input.GetMouseButtonUp(0))
			{
				isMouseDown = false;

				if (isYMovedRegistred)
				{
					// A vertical drag closes the popup past a third of the screen height, for
					// example over 640 px on a 1920 px tall screen; shorter drags spring the
					// centre slot back in 0.1 s.
					if (Math.Abs(Input.mousePosition.y - start.y) > Screen.height/3)
					{
						OnCloseButtonClick();
					}
					else
					{
						photoContent[photoContentIndex.GetCentral()].transform.DOLocalMoveX(0f, 0.1f);
						photoContent[photoContentIndex.GetCentral()].transform.DOLocalMoveY(0f,0.1f);
					}

					isYMovedRegistred = false;
				}

				if (isXMovedRegistred)
				{
					var diff = Input.mousePosition.x - start.x;

					// A swipe is refused when the neighbour it would bring in is unavailable.
					// Dragging right needs the left photo at index -1, and dragging left needs the
					// right one at +1. A refused swipe snaps all slots back.
					var canceled = (diff > 0 && !photoContent[photoContentIndex.GetLeft()].IsAvailable(currentPhotoIndex - 1, info.notShowedPhotoCount, info.isLockedExist)) ||
					               (diff < 0) && !photoContent[photoContentIndex.GetRight()].IsAvailable(currentPhotoIndex + 1, info.notShowedPhotoCount, info.isLockedExist);
					
					if (canceled)
					{
						photoContent[photoContentIndex.GetLeft()].transform.DOLocalMoveX(leftPosition,0.1f);
						photoContent[photoContentIndex.GetCentral()].transform.DOLocalMoveX(0,0.1f);
						photoContent[photoContentIndex.GetRight()].transform.DOLocalMoveX(rightPosition,0.1f);

						// A refused leftward swipe offers more slots only when all of these hold:
						// locked photos exist, a next photo is in the list, an action was given,
						// and the next index reaches PhotoMaxCount minus notShowedPhotoCount. For
						// example, with max 10, 2 not shown and index 7, 8 >= 8 triggers it.
						if (diff < 0 && info.isLockedExist &&
						    currentPhotoIndex + 1 >= Singleton<MainInterface>.Instance.PlayerData.MainData.PhotoMaxCount - info.notShowedPhotoCount
							&& currentPhotoIndex + 1 < photos.Count && info.buySlotsAction != null)
						{
							info.buySlotsAction.Invoke();
						}

						isXMovedRegistred = false;
						return;
					}
					else if (Math.Abs(diff) < Screen.width / 2)
					{
						photoContent[photoContentIndex.GetLeft()].transform.DOLocalMoveX(leftPosition,0.1f);
						photoContent[photoContentIndex.GetCentral()].transform.DOLocalMoveX(0,0.1f);
						photoContent[photoContentIndex.GetRight()].transform.DOLocalMoveX(rightPosition,0.1f);
					}
					else
					{
						photoContent[photoContentIndex.GetCentral()].transform.DOLocalMoveX(diff < 0 ? leftPosition : rightPosition, 0.1f);
				
						if (diff < 0)
						{
							// The index and slot roles advance only after the incoming slot lands.
							// SetPhotoContent then refills all three slots, and the slot that left
							// becomes the new far side.
							photoContent[photoContentIndex.GetRight()].transform.DOLocalMoveX(0,0.1f).OnComplete(()=>
							{
								currentPhotoIndex++;
								photoContentIndex.Increase();
						
								SetPhotoContent();
							});
						}
						else
						{
							photoContent[photoContentIndex.GetLeft()].transform.DOLocalMoveX(0,0.1f).OnComplete(()=>
							{
								currentPhotoIndex--;
								photoContentIndex.Decrease();
						
								SetPhotoContent();
							});
						}
					}

					isXMovedRegistred = false;
				}
			}

			if (isMouseDown)
			{
				var diffX = Input.mousePosition.x - start.x;
				var diffY = Input.mousePosition.y - start.y;
				
				// Vertical registers past 15 px and horizontal past 10 px, whichever comes first;
				// if both cross in one frame, the vertical check runs first and wins.
				if (Math.Abs(diffY) > 15 && !isXMovedRegistred)
				{
					isYMovedRegistred = true;
				}

				if (Math.Abs(diffX) > 10 && !isYMovedRegistred)
				{
					isXMovedRegistred = true;
				}
				
				if (isXMovedRegistred)
				{
					// Dragging toward an unavailable neighbour moves the slots a quarter as far;
					// for example, 200 px of drag moves them 50 px.
					if (diffX > 0 && !photoContent[photoContentIndex.GetLeft()].IsAvailable(currentPhotoIndex - 1, info.notShowedPhotoCount, info.isLockedExist))
					{
						diffX /= 4;
					}
					
					if (diffX < 0 && !photoContent[photoContentIndex.GetRight()].IsAvailable(currentPhotoIndex + 1, info.notShowedPhotoCount, info.isLockedExist))
					{
						diffX /= 4;
					}
					
					photoContent[photoContentIndex.GetLeft()].transform.localPosition = photoContent[photoContentIndex.GetLeft()].transform.localPosition.SetX(leftPosition + diffX);
					photoContent[photoContentIndex.GetCentral()].transform.localPosition = photoContent[photoContentIndex.GetCentral()].transform.localPosition.SetX(diffX);
					photoContent[photoContentIndex.GetRight()].transform.localPosition = photoContent[photoContentIndex.GetRight()].transform.localPosition.SetX(rightPosition + diffX);
				}

				if (isYMovedRegistred)
				{
					// A vertical drag moves only the centre slot, following the pointer on both
					// axes.
					photoContent[photoContentIndex.GetCentral()].transform.localPosition = photoContent[photoContentIndex.GetCentral()].transform.localPosition.SetX(diffX).SetY(diffY);
				}
			}
		}

		/// <summary>
		/// Wraps the centre over 0..2 and derives neighbours with wrap-around: centre 0 has left 2
		/// and right 1, and centre 2 has left 1 and right 0.
		/// </summary>
		public class PhotoContentIndex
		{
			private int central;

			public void Set(int central)
			{
				this.central = central;
				// Values outside 0..2 are not taken modulo: anything above 2 becomes 0 and
				// anything below 0 becomes 2, so Set(5) gives 0.
				this.central = this.central > 2 ? 0 :this.central < 0 ? 2 : this.central;
			}

			public void Increase()
			{
				central++;
				central = central > 2 ? 0 :central < 0 ? 2 : central;
			}

			public void Decrease()
			{
				central--;
				central = central > 2 ? 0 :central < 0 ? 2 : central;
			}
			
			public int GetCentral()
			{
				return central;
			}

			public int GetLeft()
			{
				return central - 1 <= 2 ? central - 1 >= 0 ? central - 1 : 2 : 0;
			}

			public int GetRight()
			{
				return central + 1 <= 2 ? central + 1 >= 0 ? central + 1 : 2 : 0;
			}
		}
		
		[Serializable]
		public class OutfitPhotoData
		{
			[SerializeField] private Image outfitBackground;
			[SerializeField] private RectTransform outfitGirlTransform;
			[SerializeField] private RectTransform mainTransform;

			private UIGirl girlObject;
			
			public void SetData(NewPhotoPopupData newPhotoPopupData)
			{
				outfitBackground.sprite = (Sprite) Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>("outfit_preview_background").GetResource();

				var girlResource = $"{newPhotoPopupData.girl.FullResourceId}";

				// Outfit types without a case keep the bare FullResourceId; for example,
				// FullResourceId "girl_a" with Party loads "girl_a_party".
				switch (newPhotoPopupData.outfitData.Type)
				{
					case OutfitType.Standart:
						girlResource += "_standart";
						break;
					case OutfitType.Party:
						girlResource += "_party";
						break;
					case OutfitType.Beach:
						girlResource += "_beach";
						break;
					case OutfitType.EventHalloween:
						girlResource += "_halloween";
						break;
					case OutfitType.EventLovelace:
						girlResource += "_lovelace";
						break;
					case OutfitType.Gatcha1:
						girlResource += "_1";
						break;
					case OutfitType.Gatcha2:
						girlResource += "_2";
						break;
					case OutfitType.Gatcha3:
						girlResource += "_3";
						break;
				}
				
				var girlPrefab = ((GameObject) Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(girlResource).GetResource()).GetComponent<UIGirl>();

				// The previous girl is destroyed first, so repeated SetData calls leave a single
				// instance.
				if (girlObject != null)
				{
					UnityEngine.Object.Destroy(girlObject.gameObject);
					girlObject = null;
				}
				
				girlObject = UnityEngine.Object.Instantiate(girlPrefab, outfitGirlTransform, false);
				girlObject.Init(newPhotoPopupData.girl);
				
				girlObject.HideGirl(0f);
				girlObject.ShowGirl(0f);
				
				girlObject.PlayEmotion(EmotionType.Neutral, newPhotoPopupData.outfitData.Type);
			}

			public void SetActive(bool isActive)
			{
				mainTransform.gameObject.SetActive(isActive);
			}
		}

		[Serializable]
		public class MessageData
		{
			[SerializeField] private Text messageText;
			[SerializeField] private GameObject messageObject;
			[SerializeField] private GameObject bubble;
			[SerializeField] private Button messageAreaButton;

			private bool isShowed = true;
			public void SetData(string message)
			{
				messageText.text = message;
				
				// Tap listeners are cleared here, so SetListener must follow each SetData, and
				// listeners from earlier photos are dropped.
				messageAreaButton.onClick.RemoveAllListeners();
			}

			public void SetListener(Action listener)
			{
				messageAreaButton.onClick.AddListener(() =>
				{
					listener.Invoke();
				});
			}

			public bool Click()
			{
				isShowed = !isShowed;
				bubble.SetActive(isShowed);

				return isShowed;
			}

			public void SetActive(bool isActive)
			{
				messageObject.SetActive(isActive);
			}
		}
	}
}
