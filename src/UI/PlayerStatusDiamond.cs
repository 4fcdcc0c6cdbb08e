/*
 * Shows the diamond count from player info or from SetValue, which the base class also drives
 * during timed changes. Value keeps the raw number, while DiamondValue's text is clamped to
 * 0–99999.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{

// プレイヤーステータス練金石表示管理
public class PlayerStatusDiamond : PlayerStatusItemBase {
	public GameObject DiamondIcon;
	public Text DiamondValue;
	public int Value {
		get;
		private set;
	}

	protected override void Update() {
		base.Update();
	}
	protected override void Initialize() {
		base.Initialize();
	}

	public override void SetPlayerInfo(PlayerInfoViewModel info) {
		base.SetPlayerInfo(info);
		SetValue(info.Diamond);
	}
	public override void SetValue(int value) {
		Value = value;
		if(DiamondValue != null) {
			DiamondValue.text = "" + Mathf.Clamp(value, 0, 99999);
		}
	}
}

}
