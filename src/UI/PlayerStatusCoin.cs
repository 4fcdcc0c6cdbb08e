/*
 * Shows the player's coin count, set at once or animated through the base class's
 * SetValueOverTime. CoinValue keeps the raw value, while the text is clamped to 0–99999999.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{

// プレイヤーステータスコイン描画管理
public class PlayerStatusCoin : PlayerStatusItemBase {
	public GameObject CoinIcon;

	private Text textField;

	public int CoinValue {
		get {
			return coinValue;
		}
	}

	protected override void Update() {
		base.Update();
	}
	protected override void Initialize() {
		// Found before base.Initialize, because that call may replay stored player info into
		// SetValue, which needs the text field.
		textField = GetComponentInChildren<Text>();
		
		base.Initialize();
	}

	public override void SetPlayerInfo(PlayerInfoViewModel info) {
		base.SetPlayerInfo(info);
		SetValue(info.Gold);
	}
	
	public override void SetValue(int value) {
		coinValue = value;
		if(textField != null) {
			textField.text = "" + Mathf.Clamp(value, 0, 99999999);
		}
	}

	private int coinValue;

}

}
