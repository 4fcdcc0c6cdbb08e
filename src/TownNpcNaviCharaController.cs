/*
 * Runs a navigator character that stays hidden until StartAction. It then appears at the given
 * position, grows from scale 0.1 while jumping, waits one second, and shrinks and sinks away.
 * After that it hides and blocks new starts for five seconds. BatchUpdate counts down that lockout
 * and steps the touch sequence through Jumping, Wait, Bye and End.
 */
using UI;

/// <summary>
/// 酒場のナビキャラの制御
/// </summary>
public class TownNpcNaviCharaController : EngineBehaviour
{
	TownNpcPawn NpcPawn;

	Mode currentMode;
	/// <summary>
	/// StartAction is ignored while this is positive; it is set to 5 seconds when a sequence ends.
	/// </summary>
	float actionConstraintTime = 0f; // 行動制限時間

	// ジャンプアクション
	float jumpPower, jumpGravity;
	ActionMode actionMode;

	float waitTime;

	/// <summary>
	/// Current pawn scale, which is animated in and out during the sequence.
	/// </summary>
	float byeScale = 1f;

	public void Setup()
	{
		if (NpcPawn == null)
		{
			NpcPawn = base.gameObject.AddComponent<TownNpcPawn>();
		}

		// The pawn is set up with an empty identity and starts hidden.
		NpcPawn.Setup(-1, 0, string.Empty, null);

		NpcPawn.SetVisible(false);

		currentMode = Mode.Normal;
	}

	public void SetVisible(bool visible)
	{
		if (NpcPawn == null)
		{
			return;
		}

		NpcPawn.SetVisible(visible);
	}

	/// <summary>
	/// タッチして動作の開始
	/// </summary>
	public void StartAction(UnityEngine.Vector3 startPos)
	{
		if (this.actionConstraintTime > 0f)
		{
			return;
		}

		if (currentMode != Mode.Normal || NpcPawn == null)
		{
			return;
		}

		SetVisible(true);
		this.byeScale = 0.1f;
		NpcPawn.SetScale(byeScale);

		// スタート位置に移動
		NpcPawn.SetPosition(startPos);
		currentMode = Mode.TouchAction;
		actionMode = ActionMode.Jumping;
		// The pawn rises 0.585 units per update, and that amount drops by 1.2 per second, so the
		// jump peaks after about 0.49 seconds.
		jumpGravity = -1200.0f * 0.001f;
		jumpPower = 585.0f * 0.001f;
	}

	/// <summary>
	/// 更新開始
	/// </summary>
	void Awake()
	{
		BatchUpdateManager.Register(this);
	}



	/// <summary>
	/// 無効化
	/// </summary>
	void OnDisable()
	{

	}

	/// <summary>
	/// 更新
	/// </summary>
	public override void BatchUpdate()
	{
		// 行動制限時間の更新
		if (this.actionConstraintTime > 0)
		{
			this.actionConstraintTime -= Engine.GameDeltaTime;
		}

		// モード別
		switch (this.currentMode)
		{
			case Mode.Normal:
				ExecNormalMode();
				break;
			case Mode.TouchAction:
				ExecTouchActionMode();
				break;
		}
	}

	// 通常時の制御
	private void ExecNormalMode()
	{

	}


	/// <summary>
	/// タッチありの動作の中の処理
	/// </summary>
	private void ExecTouchActionMode()
	{
		if (NpcPawn == null)
			return;

		// ジャンプアニメ
		if (this.actionMode == ActionMode.Jumping || this.actionMode == ActionMode.Wait)
		{
			if (this.byeScale < 1f)
			{
				// Grows by 2.5 per second, so going from 0.1 to full size takes about 0.36
				// seconds.
				this.byeScale += 2.5f * Engine.GameDeltaTime;
				if (this.byeScale >= 1f)
				{
					this.byeScale = 1f;
				}

				NpcPawn.SetScale(this.byeScale);
			}
		}

		switch (this.actionMode)
		{
			case ActionMode.Jumping:
				ExecTouchActionModeJumping();
				break;

			case ActionMode.Wait:
				if (this.waitTime > 0f)
				{
					this.waitTime -= Engine.GameDeltaTime;
					return;
				}

				// Jumps to 1.2 and then shrinks by 5 per second, about 0.24 seconds, while sinking
				// 4 units per second.
				this.byeScale = 1.2f;
				this.actionMode = ActionMode.Bye;
				break;

			case ActionMode.Bye:
				if (this.byeScale > 0f)
				{
					this.byeScale -= 5f * Engine.GameDeltaTime;
					if (this.byeScale <= 0f)
					{
						this.byeScale = 0f;
					}

					NpcPawn.SetScale(this.byeScale);

					var current = NpcPawn.GetPosition();
					current.y -= 4.0f * Engine.GameDeltaTime;
					NpcPawn.SetPosition(current);
					return;
				}

				this.actionMode = ActionMode.End;
				break;

			// End hides the pawn, returns to Normal and starts the five-second lockout.
			default:
				SetVisible(false);
				currentMode = Mode.Normal;
				actionConstraintTime = 5f;
				break;
		}
	}

	private void ExecTouchActionModeJumping()
	{
		var current = NpcPawn.GetPosition();
		float newY = current.y + this.jumpPower;
		current.y = newY;
		NpcPawn.SetPosition(current);

		this.jumpPower += jumpGravity * Engine.GameDeltaTime;

		// At the apex, when the upward speed goes negative, the one-second wait begins instead of
		// a fall.
		if (this.jumpPower < 0f)
		{
			this.waitTime = 1f;
			this.actionMode = ActionMode.Wait;
		}
	}

	private enum ActionMode
	{
		Jumping = 0,
		Wait,
		Bye,
		End,
	}

	/// <summary>
	///モード種別 
	/// </summary>
	private enum Mode
	{
		Normal = 0,
		TouchAction,
	}
}
