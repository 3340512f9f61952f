/*
 * Shows one reward item's icon, loaded through ResourceManager, and its localized title; Init with
 * null leaves both unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Data.Localization;

public class UIGatchaRewardPair : MonoBehaviour
{
	[SerializeField]
	private Image icon;

	[SerializeField]
	private Text text;

	public void Init(ItemStaticData info)
	{
		if (info != null)
		{
			icon.sprite = (Sprite)Core.Singleton<ResourceManager>.Instance.GetResource<BaseResourceData>(info.IconResourceId).GetResource();
			text.text = Locale.Get(info.TitleKey);
		}
	}
}
