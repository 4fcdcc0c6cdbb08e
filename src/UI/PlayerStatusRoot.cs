/*
 * Feeds one player info view model to the child status widgets and offers direct setters for each
 * one. SetPlayerInfo stores the model and pushes it into each widget, so Avatar, Diamond, Coin,
 * Level, Name, Stamina and Heart must be assigned, while Title is optional. UpdateInfo repeats
 * this with the stored model unless DisableUpdateInfo is set. The stamina and heart setters pin
 * those widgets to fixed values until the next SetPlayerInfo. The class also shows or hides the
 * menu and the shop buttons.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

namespace UI
{
// プレイヤーステータス描画用管理
public class PlayerStatusRoot : EngineBehaviour {
	public PlayerStatusAvatar Avatar;
	public PlayerStatusDiamond Diamond;
	public PlayerStatusCoin Coin;
	public PlayerStatusLevel Level;
	public PlayerStatusName Name;
	public PlayerStatusStamina Stamina;
	public PlayerTitleIconBase Title;
	public PlayerStatusHeart Heart;

	public ButtonBase[] ShopButtonList;
	public GameObject DiamondShopButtonRoot;

	// プレイヤーのステータス情報更新しない設定
	public bool DisableUpdateInfo {
		get;
		set;
	}

	PlayerInfoViewModel playerInfo;
	
	bool isShopButtonEnable = true;
	
	// ===================================================================

	public void SetPlayerInfo(PlayerInfoViewModel info) {
		// A null info is ignored, and the previously stored model is kept.
		if(info == null) {
			return;
		}
		playerInfo = info;

		Avatar.SetPlayerInfo(playerInfo.AvatarImageId);
		Diamond.SetPlayerInfo(playerInfo);
		Coin.SetPlayerInfo(playerInfo);
		Level.SetPlayerInfo(playerInfo);
		Name.SetPlayerInfo(playerInfo);
		Stamina.SetPlayerInfo(playerInfo);
		Heart.SetPlayerInfo(playerInfo);

		var titleId = playerInfo.PlayerTitleId;
		SetTitle(titleId);
	}
	
	public void UpdateInfo() {
		if(DisableUpdateInfo){
			return;
		}
		// Before any SetPlayerInfo the stored model is null, so this does nothing.
		SetPlayerInfo(playerInfo);
	}
	
	public void SetDiamondValue(int diamond) {
		Diamond.SetValue(diamond);
	}
	public void SetDiamondValue(int from, int to, float time, float delay) {
		Diamond.SetValueOverTime(from, to, time, delay);
	}
	
	public void AddDiamondValue(int inc, float time, float delay = 0.0f) {
		// Starts from the shown value, which may be mid-change: at 120 on the way to 150, adding
		// 30 asks for 120 to 150, and the base class turns that into 150 to 180.
		var from = Diamond.Value;
		var to = from + inc;
		SetDiamondValue(from, to, time, delay);
	}
	
	public void SetCoinValue(int coin) {
		Coin.SetValue(coin);
	}
	public void SetCoinValue(int from, int to, float time, float delay) {
		Coin.SetValueOverTime(from, to, time, delay);
	}
	public void AddCoinValue(int inc, float time, float delay = 0.0f) {
		var from = Coin.CoinValue;
		var to = from + inc;
		SetCoinValue(from, to, time, delay);
	}
	public void SetLevel(int level, int currentExp, int nextExp) {
		Level.SetValue(level, currentExp, nextExp);
	}
	public void SetStamina(int stamina, int overStamina) {
		Stamina.SetValue(stamina, overStamina);
	}
	public void SetHeart(int heart, int overHeart) {
		Heart.SetValue(heart, overHeart);
	}

	public void SetTitle(int titleId) {
		if(Title == null) {
			return;
		}
		var titleData = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(titleId);
		// Unknown title IDs show an empty name with rarity None.
		if(titleData == null) {
			Title.SetInfo(string.Empty, PlayerTitleRarityType.None);
		} else {
			Title.SetInfo(titleData.Name, titleData.RarityType);
		}
	}

	public void ShowMenu() {
		gameObject.SetActive(true);
		SetEnableShopButton(true);

		SetActiveDiamondShopButton(MachikoroClient.IsEnableBuyDiamond());
	}
	public void HideMenu() {
		gameObject.SetActive(false);
	}

	// プレイヤー情報の表示の有無を変更する
	public void SetVisiblePlayerIcon(bool visible) {
		if(this.Level != null) {
			this.Level.gameObject.SetActive(visible);
		}

		if(this.Avatar != null) {
			this.Avatar.gameObject.SetActive(visible);
		}

		if(this.Name != null) {
			this.Name.gameObject.SetActive(visible);
		}

		if(this.Title != null) {
			this.Title.gameObject.SetActive(visible);
		}
	}

	public void SetEnableShopButton(bool enable) {
		if(ShopButtonList == null) {
			return;
		}
		// The flag starts true, so enabling before any disable changes no buttons.
		if(isShopButtonEnable == enable) {
			return;
		}
		isShopButtonEnable = enable;

		for(int i = 0; i < ShopButtonList.Length; i++) {
			ShopButtonList[i].interactable = enable;
		}
	}

	public void SetActiveDiamondShopButton(bool isActive) {
		if(DiamondShopButtonRoot != null) {
			DiamondShopButtonRoot.SetActive(isActive);
		}
	}
}

}
