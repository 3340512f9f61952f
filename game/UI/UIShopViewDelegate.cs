/*
 * The shop view calls this interface to ask which buttons are active and which is current, to get
 * the packs for a button type, and to report when a product's buy button is clicked.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace UI {
	public interface UIShopViewDelegate {
		bool IsButtonActive( MenuButtonType type );
		MenuButtonType GetCurrentButtonType();
		List<ShopPackInfo> GetData( MenuButtonType type );
		void OnProductBuyClick( ShopPackInfo info );
	}
}
