/*
 * Shows the player's ticket count without clamping, set from player info, directly or over time
 * through the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{

// プレイヤーステータスチケット描画管理
public class PlayerStatusKoroTicket : PlayerStatusItemBase {
	public GameObject TicketIcon;

	private Text textField;

	public int Value {
		get;
		private set;
	}

	protected override void Update() {
		base.Update();
	}
	protected override void Initialize() {
		// Looked up before base.Initialize, because that call can replay stored info into
		// SetValue.
		textField = GetComponentInChildren<Text>();

		base.Initialize();
	}

	public override void SetPlayerInfo(PlayerInfoViewModel info) {
		base.SetPlayerInfo(info);
		SetValue(info.Ticket);
	}
	public override void SetValue(int value) {
		Value = value;

		if(textField != null){
			textField.text = "" + value;
		}
	}
}

}
