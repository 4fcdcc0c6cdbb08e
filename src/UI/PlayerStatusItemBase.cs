/*
 * Base for numeric status widgets that can count from one value to another over time.
 * SetValueOverTime shows the start value and waits out a delay. Update then steps the value by
 * game delta time until it ends on the exact target. Subclasses show each value by overriding
 * SetValue.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{


// プレイヤーステータスアイテムベース
public class PlayerStatusItemBase : EngineInitializeBehaviour {
	protected PlayerInfoViewModel playerInfo;
	
	protected override void Update() {
		base.Update();

		if(delayTime > 0.0f) {
			delayTime -= Engine.GameDeltaTime;
			return;
		}

		if(time > 0.0f) {
			time -= Engine.GameDeltaTime;

			// 値のセットは最後
			if(time <= 0.0f) {
				SetValue(to);
			}
			else {
				// Linear progress: from 0 to 100 over 2 seconds with 0.5 left gives a rate of 0.75
				// and a value of 75, truncated by the int cast.
				var rate = 1.0f - time / startTime;
				var value = (int)Mathf.Lerp(from, to, rate);
				SetValue(value);
			}
		}
	}
	protected override void Initialize() {
		base.Initialize();

		if(playerInfo != null) {
			SetPlayerInfo(playerInfo);
		}
	}
	public virtual void SetPlayerInfo(PlayerInfoViewModel info) {
		playerInfo = info;
	}
	
	public virtual void SetValue(int value) {
	}
	
	public void SetValueOverTime(int from, int to, float time, float delay) {
		// 残りここから実行されている場合
		if(this.time > 0.0f) {
			var dif = to - from;
			from = this.to;
			to = from + dif;
		}

		this.from = from;
		this.to = to;
		this.delayTime = delay;
		this.startTime = time;
		// With a time of 0, Update never steps, so the display stays at from.
		this.time = time;

		SetValue(from);
	}

	private float delayTime = 0.0f;
	private float startTime = 0.0f;
	private float time = 0.0f;
	private int from = 0;
	private int to = 0;
}



}
