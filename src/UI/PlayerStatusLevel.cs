/*
 * Shows the player level as text and fills ExpGauge with currentExp divided by nextExp, so 30 of
 * 120 gives a rate of 0.25; either element may be missing.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

namespace UI {

// 店主ランク描画管理
public class PlayerStatusLevel : EngineBehaviour {
	public Text LevelText;
	public CommonGauge ExpGauge;

	PlayerInfoViewModel playerInfo;

	public void SetPlayerInfo(PlayerInfoViewModel info) {
		playerInfo = info;
		SetValue(info.Level, info.CurrentExpPoint, info.NextExpPoint);
	}
	public void SetValue(int level, int currentExp, int nextExp) {
		if(LevelText != null){
			LevelText.text = "" + level;
		}

		if(ExpGauge != null) {
			ExpGauge.SetGaugeRate((float)currentExp/ (float)nextExp);
		}
	}
}

}
