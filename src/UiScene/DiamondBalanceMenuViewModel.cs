/*
 * Holds a snapshot of the player's bought and free diamond counts, copied from the client's player
 * info by Setup or UpdateDiamondCount, so the view reads fixed values between refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UiScene
{
	/// <summary>ダイヤ残高 画面 の情報</summary>
	public class DiamondBalanceMenuViewModel : UiSceneViewModel
	{
		public DiamondBalanceMenuViewModel() {}
		
		/// <summary>購入したダイヤ</summary>
		public int BuyDiamondCount { get; private set; }
		/// <summary>無料ダイヤ</summary>
		public int FreeDiamondCount { get; private set; }
		
		public void Setup()
		{
			UpdateDiamondCount();
		}
		
		public void UpdateDiamondCount()
		{
			BuyDiamondCount = MachikoroClient.ViewModel.PlayerInfo.BoughtDiamond;
			FreeDiamondCount = MachikoroClient.ViewModel.PlayerInfo.FreeDiamond;
		}
	}
}
