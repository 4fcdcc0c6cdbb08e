/*
 * Shows the player's name in the first child Text. Info set before Initialize is only stored, and
 * it is written once Initialize has found the label.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{

// プレイヤーステータス名前描画管理
public class PlayerStatusName : EngineInitializeBehaviour {
	private PlayerInfoViewModel playerInfo;
	private Text textLabel;

	protected override void Update() {
		base.Update();
	}
	protected override void Initialize() {
		base.Initialize();

		textLabel = GetComponentInChildren<Text>();
		if(playerInfo != null){
			SetPlayerInfo(playerInfo);
		}
	}
	public void SetPlayerInfo(PlayerInfoViewModel info) {
		playerInfo = info;
		if(textLabel != null){
			textLabel.text = playerInfo.Name;
		}
	}
}

}
