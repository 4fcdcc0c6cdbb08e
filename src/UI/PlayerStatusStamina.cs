/*
 * Shows stamina as a number, a normal gauge, an over-stamina gauge and a recovery timer.
 * SetPlayerInfo stores a view model that a coroutine reapplies every 0.1 seconds while enabled.
 * SetValue instead pins the given values until SetPlayerInfo or ResetOverride. The gauges are
 * drawn by scaling their x axis.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace UI
{

// 体力表示管理
public class PlayerStatusStamina : EngineBehaviour{
	public Text StaminaText;
	public GameObject GaugeImageNormal;
	public GameObject GaugeImageOver;
	public GameObject RecoveryRoot;
	public Text RecoveryTimeText;
	
	private Machikoro.PlayerInfoViewModel playerInfo;
	private string staminaTextFormat;
	private bool overrideValue = false;
	public int OverStaminaGaugeMaxNum {
		get;
		private set;
	}
	private int staminaValue;
	private int overStaminaValue;

	// ============================================

	void Awake(){
		// Loaded once here; the text places it between the current and the maximum stamina.
		staminaTextFormat = ResourceManager.CommonTextTable.GetText("StaminaFormat");
	}

	void OnEnable() {
		// Restarted on each enable, since deactivating the object stops its coroutines.
		StartCoroutine("UpdateRoutine");
	}

	// ==================================================================

	public void SetPlayerInfo(Machikoro.PlayerInfoViewModel info) {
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
			SetValue(staminaValue, overStaminaValue);
			return;
		}

		UpdateValue(playerInfo.Stamina, playerInfo.OverStamina);
	}

	public void SetValue(int stamina, int overStamina) {
		overrideValue = true;

		staminaValue = stamina;
		overStaminaValue = overStamina;

		UpdateValue(staminaValue, overStamina);
	}

	public void UpdateValue(int stamina, int overStamina){
		if(playerInfo == null) {
			return;
		}
		// The over gauge spans the difference between this and StaminaMax, which equals
		// StaminaMax.
		OverStaminaGaugeMaxNum = playerInfo.StaminaMax * 2;

		var diff = stamina - playerInfo.StaminaMax;
		var playRecoveryEffect = diff < 0;
		var isOver = overStamina > 0;

		if(RecoveryRoot != null && playRecoveryEffect != RecoveryRoot.activeSelf) {
			RecoveryRoot.SetActive(playRecoveryEffect);
		}
		if(playRecoveryEffect && RecoveryTimeText != null) {
			RecoveryTimeText.text = playerInfo.StaminaTime;
		}

		// ストックゲージ
		if(GaugeImageOver != null){
			if(isOver != GaugeImageOver.activeSelf) {
				GaugeImageOver.SetActive(isOver);
			}
			if(isOver) {
				// Equals overStamina divided by StaminaMax: with a maximum of 50, 25 over stamina
				// gives a scale of 0.5.
				var rate = (float)overStamina / (float)(OverStaminaGaugeMaxNum - playerInfo.StaminaMax);
				GaugeImageOver.transform.localScale = new Vector3(rate, 1f, 1f);
			}
		}
		
		// 体力ゲージ
		if(overStamina <= 0 || GaugeImageNormal.transform.localScale.x < 1.0f) {
			if(GaugeImageNormal != null){
				// Runs only with no over stamina or a normal gauge that is not yet full. For
				// example, 30 of 50 gives a scale of 0.6. Any over stamina then forces the gauge
				// full, and after that the gauge is left alone.
				var rate = (float)stamina / (float)playerInfo.StaminaMax;
				GaugeImageNormal.transform.localScale = new Vector3(rate, 1f, 1f);
			}
			
			// ストックゲージがたまっている場合は体力ゲージを満タンに
			if(overStamina > 0) {
				GaugeImageNormal.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}

		if(StaminaText != null){
			// Stamina is clamped to 0–9999 only in the text; for example, 30 with a maximum of 50
			// shows 30, then the format string, then 50.
			var text = Mathf.Clamp(stamina, 0, 9999) + staminaTextFormat + playerInfo.StaminaMax;
			StaminaText.text = text;
		}
	}

	// 表示アップデート用コルーチン
	public IEnumerator UpdateRoutine(){
		var wait = new WaitForSeconds(0.1f);

		while(true){
			// 表示をアップデート
			UpdatePlayerInfo();
			yield return wait;
		}
	}
}

}
