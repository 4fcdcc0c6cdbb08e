/*
 * Shows hearts as a row of on/off icons, an over-heart count and a recovery timer. SetPlayerInfo
 * stores a view model that a coroutine rereads every 0.1 seconds while enabled, so the display
 * follows changes in it. SetValue switches to fixed override values, which the coroutine keeps
 * reapplying until SetPlayerInfo or ResetOverride returns to the view model.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

namespace UI
{

// プレイヤーステータスハート描画管理
public class PlayerStatusHeart : EngineBehaviour{
	public int HeartValue {
		get;
		private set;
	}
	public int OverHeartValue {
		get;
		private set;
	}

	public Text Heart;
	public Image[] HeartDataList;

	public Sprite HeartOn;
	public Sprite HeartOff;

	public GameObject RecoveryRoot;
	public Text RecoveryTimeText;

	PlayerInfoViewModel playerInfo;
	string overHeartTextFormat;

	/// <summary>
	/// True after SetValue; it makes the polling loop show HeartValue and OverHeartValue instead of
	/// the view model.
	/// </summary>
	bool overrideValue = false;

	// ============================================

	void OnEnable() {
		// Restarted on each enable, since deactivating the object stops its coroutines.
		StartCoroutine("UpdateRoutine");
	}

	// ==================================================================

	public void SetPlayerInfo(PlayerInfoViewModel info) {
		overrideValue = false;
		playerInfo = info;
		UpdatePlayerInfo();
	}

	public void ResetOverride() {
		overrideValue = false;

		UpdatePlayerInfo();
	}

	private void UpdatePlayerInfo() {
		if(playerInfo == null) {
			return;
		}
		if(overrideValue) {
			SetValue(HeartValue, OverHeartValue);
			return;
		}

		UpdateValue(playerInfo.Heart, playerInfo.OverHeart);
	}

	public void SetValue(int heart, int overHeart) {
		overrideValue = true;
		this.HeartValue = heart;
		this.OverHeartValue = overHeart;
		UpdateValue(HeartValue, overHeart);
	}

	public void UpdateValue(int heart, int overHeart){
		// The icon count acts as the maximum: with 5 icons and 3 hearts, diff is -2, so the
		// recovery timer is shown and icons 0 to 2 turn on.
		var diff = heart - HeartDataList.Length;
		var playRecoveryEffect = diff < 0;

		if(Heart != null){
			if(overHeart > 0) {
				// Loaded from the text table on the first call that has over hearts, then reused.
				if(overHeartTextFormat == null) {
					overHeartTextFormat = ResourceManager.CommonTextTable.GetText("OverHeartFormat");
				}

				Heart.text = string.Format(overHeartTextFormat, Mathf.Clamp(overHeart, 0, 99));
			} else {
				Heart.text = string.Empty;
			}
		}

		// Only toggles when the state differs, so polling does not call SetActive every time.
		if(RecoveryRoot != null && playRecoveryEffect != RecoveryRoot.activeSelf) {
			RecoveryRoot.SetActive(playRecoveryEffect);
		}

		if(playRecoveryEffect && RecoveryTimeText != null) {
			RecoveryTimeText.text = playerInfo.HeartTime;
		}

		UpdateHeartList(heart);
	}

	// 表示アップデート用コルーチン
	public IEnumerator UpdateRoutine() {
		var wait = new WaitForSeconds(0.1f);

		while(true) {
			// 表示をアップデート
			UpdatePlayerInfo();
			yield return wait;
		}
	}


	// ハートの表示更新
	private void UpdateHeartList(int heart) {
		for(var i = 0; i < HeartDataList.Length; ++i) {
			if(HeartDataList[i] == null)
				continue;

			bool state = i < heart;
			UpdateHeartIcon(i, state);
		}
	}

	// ハートの表示切り替え
	private void UpdateHeartIcon(int index, bool on) {
		if (on) {
			HeartDataList[index].overrideSprite = HeartOn;
			return;
		}

		HeartDataList[index].overrideSprite = HeartOff;
	}
}

}
