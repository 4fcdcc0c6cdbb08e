/*
 * Turns a one-finger drag into a dice throw. Update first advances the touch state in act from
 * input (idle, checking, dragging, thrown, paused or cancelled), then applies that state. It tilts
 * and offsets the die model, drives the scene's dice gauge and drag sound, and animates a throw
 * whose per-die progress in thrown decays to zero. A second touch or disabled input cancels a drag
 * in progress. While hand cards are being selected, the die is deactivated and the state does not
 * advance.
 */
using UnityEngine;

public class BattleDragDice
{
	#region Constant

	/// <summary>
	/// Drag distance, in input position units, that separates a tap from a drag; tilt and offsets
	/// are measured beyond it.
	/// </summary>
	private const float StartMargin = 50.0f;

	#endregion

	#region interface
	public bool EnableInput { get; set; }

	/// <summary>
	/// Instantiates the Dice prefab under Engine.SceneRoot and uses its BattleRolledDice, with both
	/// animations kept from playing on their own. scene is null if the current scene is not a
	/// BattleScene.
	/// </summary>
	public BattleDragDice(BattleResources BattleResources, int diceId)
	{
		#region Create Dice model instance
		GameObject go = BattleResources.Prefabs[(int)BattlePrefabs.Dice];
		dice = new BattleRolledDice();
		GameObject parObj = Engine.SceneRoot;

		GameObject obj = EngineBehaviour.InstantiatePrefab(go, parObj, true);
		dice = obj.GetComponent<BattleRolledDice>();
		dice.SetUpDice(diceId, true);
		dice.Dice1Anim.playAutomatically = false;
		dice.Dice2Anim.playAutomatically = false;
		scene = Engine.SceneBase as BattleScene;
		#endregion
	}

	public bool IsDraggingDice()
	{
		return (act == ETouchAct.Drag || act == ETouchAct.Thrown);
	}

	public void ShowDice(int lastDiceNum)
	{
		// Resets the gesture to idle and activates the die for lastDiceNum; with 0 the roll
		// indicator is hidden too.
		diceNum = lastDiceNum;
		dice.ActivateForDrag(diceNum);
		act = ETouchAct.None;

		if (diceNum == 0)
		{
			DiceRoll.HideMenu();
		}
	}

	public void Update()
	{
		if (InputManager.InputCount > 1 || EnableInput == false)
		{
			// ETouchAct puts Check and Drag right after None, so only a gesture still in progress
			// is cancelled; a thrown die finishes its flight.
			if (act != ETouchAct.None && act <= ETouchAct.Drag)
			{
				pos = InputManager.GetPosition(0);
				act = ETouchAct.Canceled;
			}
		}
		else
		{
			// While hand cards are being picked, the die is deactivated every frame and the
			// gesture does not advance.
			if (scene.enemyInfo.IsSelectingHandCards())
			{
				pos = InputManager.GetPosition(0);
				dice.ActivateForDrag(0);
			}
			else
			{
				switch (act)
				{
				case ETouchAct.None:
					{
						// 드래그 완료시는 리스타트
						if (dice.DragDiceNum != diceNum)
						{
							dice.ActivateForDrag(diceNum);
						}

						// The touch start is stored in both pos and startPos. pos stays the fixed
						// origin for every later drag vector.
						if (InputManager.IsInputBegan(0, false))
						{
							pos = InputManager.GetPosition(0);
							startPos = pos;

							act = ETouchAct.Check;
						}
					}
					break;

				case ETouchAct.Check:
					{
						if (InputManager.IsInputNone(0, true))
						{
							act = ETouchAct.Canceled;
						}
						else if (InputManager.IsInputMoved(0, true))
						{
							updateDrag(InputManager.GetPosition(0));
							// A drag begins only once the finger is more than StartMargin from
							// where it touched, with tilt and offsets starting from zero.
							if (mag > StartMargin)
							{
								rotation = 0.0f;
								offs[0] = offs[1] = Vector3.zero;
								act = ETouchAct.Drag;

								//---------------------
								// 解析
								AnalysisManager.DragDice(this.scene.BattleSettings.QuestId, this.scene.Battle.Model.Round);
							}
						}
					}
					break;

				case ETouchAct.Drag:
					{
						if (InputManager.IsInputNone(0, true))
						{
							act = ETouchAct.Canceled;
						}
						else if (InputManager.IsInputMoved(0, true))
						{
							// mag still holds the last measured distance. So coming back inside
							// the margin drops to Cancelex, which returns to Check on the next
							// frame.
							if (mag <= StartMargin)
							{
								act = ETouchAct.Cancelex;
							}
							else
							{
								updateDrag(InputManager.GetPosition(0));
							}
						}
						else if (InputManager.IsInputEnded(0, true))
						{
							if (mag <= StartMargin)
							{
								act = ETouchAct.Canceled;
							}
							else
							{
								//----------------
								// ?????????
								int nowMeterValue = this.scene.diceGauge.GetMeterValue();

								if (this.scene.TutorialController != null)
								{
									// In a tutorial, a gauge value that the tutorial check rejects
									// still throws when SuccessState is set. Otherwise the gesture
									// pauses, and only ShowDice moves act out of Paused.
									if (this.scene.TutorialController.RollDiceTick_WaitSelectDice_MeterStoped_Check(nowMeterValue) == false)
									{
										if (this.scene.TutorialController.SuccessState == true)
										{
											this.Throw();
										}
										else
										{
											pos = InputManager.GetPosition(0);
											act = ETouchAct.Paused;
										}
									}
									else
									{
										this.Throw();
									}
								}
								else
								{
									this.Throw();
								}
							}
						}
					}
					break;

				case ETouchAct.Thrown:
					{
						// The gesture returns to idle once both dice have finished their flight.
						if (thrown[0].mfy == 0 && thrown[1].mfy == 0)
						{
							act = ETouchAct.None;
						}
					}
					break;
				case ETouchAct.Paused:
					break;
				case ETouchAct.Canceled:
					{
						act = ETouchAct.None;
					}
					break;
				case ETouchAct.Cancelex:
					{
						act = ETouchAct.Check;
					}
					break;
				}
			}
		}

		switch (act)
		{
		case ETouchAct.Check:
			UpdateDiceRoll();
			break;

		case ETouchAct.Drag:
			// Tilt grows with distance past the margin, eased by a sine. For example, mag 200
			// gives (200-50)/300 = 0.5 and sin(pi/4) ≈ 0.71, which is a 28° tilt and an offset of
			// about 3.5 along the drag.
			float ofx = (mag - StartMargin) / 300f;
			if (ofx > 1f)
			{
				ofx = 1f;
			}
			else if (ofx < 0f)
			{
				ofx = 0f;
			}
			if (mag <= StartMargin)
			{
				scene.diceGauge.CancelMeterForDrag();
				StopDragSound();
			}
			else
			{
				scene.diceGauge.StartMeterForDrag();
				PlayDragSound();
			}

			ofx = (Mathf.Sin(ofx * Mathf.PI / 2f));
			rotation = ofx * 40f;
			if (rotation > 360f)
			{
				rotation -= 360f;
			}

			dice.SetDragRotation(axis, rotation);
			// Atan2(x, y) measures the angle from the input y axis, so the offset's x and z follow
			// the drag's x and y.
			float ang = Mathf.Atan2(vec.x, vec.y);
			offs[0].x = offs[1].x = Mathf.Sin(ang) * ofx * 5f;
			offs[0].z = offs[1].z = Mathf.Cos(ang) * ofx * 5f;
			dice.SetDragOffset(offs);

			UpdateDiceRoll();
			break;

		case ETouchAct.Thrown:
			{
				if (scene.diceGauge.IsVisible)
				{
					scene.diceGauge.StopMeterForDrag();
					StopDragSound();

					// The gauge hides once die 0's progress has dropped to 0.2 or less.
					if (this.thrown[0].mfy <= 0.2f)
					{
						scene.diceGauge.HideMenu(false);
					}
				}

				// The throw direction opposes the drag, and short throws are boosted. For example,
				// a drag of 100 gives magnitude 2.5, which is then scaled by 2.5 to 6.25.
				Vector3 thrAxis = new Vector3(
					-vec.x,
					0,
					-vec.y)
					* 0.025f;

				if (thrAxis.magnitude < 5f)
				{
					float dif = 5f - thrAxis.magnitude;
					thrAxis *= dif * 1f;
				}

				// A negative z that lies mostly along the z axis is pushed to a size of at least
				// 5, and every negative z is then quadrupled.
				if (thrAxis.z < 0f)
				{
					if (Mathf.Abs(thrAxis.z) > Mathf.Abs(thrAxis.x * 0.75f) && thrAxis.z > -5f)
					{
						thrAxis.z = -5f;
					}
					thrAxis.z *= 4;
				}

				// Each die moves by the throw vector weighted by its remaining progress. Die 1
				// starts at 1.2, so its height stays 0 until its progress falls below 1, and it
				// stops about 0.11 later than die 0.
				if (thrown[0].mfy > 0)
				{
					offs[0] += thrAxis * thrown[0].mfy;
					offs[0].y = calcThrownOfy(ref thrown[0]);
				}
				if (thrown[1].mfy > 0)
				{
					offs[1] += thrAxis * thrown[1].mfy;
					offs[1].y = calcThrownOfy(ref thrown[1]);
				}
				dice.SetDragOffset(offs);

				// The spin angle is the drag length over 300, capped at 1, times -60, then wrapped
				// into 0 to 360. For example, mag 150 gives 330.
				rotation = mag / 300f;
				if (rotation > 1f)
				{
					rotation = 1f;
				}
				else if (rotation < 0f)
				{
					rotation = 0f;
				}
				rotation = -(rotation * 60f);
				if (rotation < 0f)
				{
					rotation += 360f;
				}
				dice.SetDragRotation(axis, rotation);

				// When both dice have stopped, the gauge's drag update ends, the gauge hides and
				// the die is deactivated.
				if (thrown[0].mfy == 0 && thrown[1].mfy == 0)
				{
					scene.diceGauge.StopDragUpdate();
					scene.diceGauge.HideMenu(false);
					dice.ActivateForDrag(0);
				}
			}
			break;
		case ETouchAct.Paused:
			{
				StopDragSound();
				scene.diceGauge.StopMeterForDrag();
			}
			break;
		case ETouchAct.Canceled:
			{
				StopDragSound();
				scene.diceGauge.CancelMeterForDrag();
				// A cancel levels the die and activates it again with the current dice count.
				this.rotation = 0f;
				this.dice.SetDragRotation(Vector3.left, this.rotation);
				this.dice.ActivateForDrag(this.diceNum);
			}
			break;
		case ETouchAct.Cancelex:
			{
				StopDragSound();
				scene.diceGauge.CancelMeterForDrag();
			}
			break;
		}

		this.UpdateDiceRoll();
	}

	#endregion

	#region private

	private enum ETouchAct
	{
		None,
		Check,
		Drag,
		Thrown,
		Paused,
		Canceled,
		Cancelex,
	}

	/// <summary>
	/// Throw progress of one die: mfy falls by dfy per unit of game time until it reaches 0.
	/// </summary>
	private class Thrown
	{
		public float mfy;
		public float dfy;
		public Thrown()
		{
			mfy = dfy = 0;
		}
	}

	private void Throw()
	{
		// Both dice drain at 1.75 per unit of game time, so die 0 finishes after about 0.57 and
		// die 1 after about 0.69.
		thrown[0].mfy = 1;
		thrown[0].dfy = 1.75f;
		thrown[1].mfy = 1.2f;
		thrown[1].dfy = 1.75f;

		act = ETouchAct.Thrown;

		StopDragSound();
		PlayThrownSound();
	}

	private void updateDrag(Vector2 to)
	{
		vec.x = to.x - pos.x;
		vec.y = to.y - pos.y;
		// axis lies in the x-z plane at right angles to the drag; SetDragRotation turns the die
		// around it.
		axis.z = -vec.x;
		axis.x = vec.y;
		axis.y = 0;
		mag = vec.magnitude;
	}

	private void UpdateDiceRoll()
	{
		// The roll indicator shows only during a drag beyond the margin. It is anchored at the
		// touch start, sized to 0.9 of the drag length and turned from straight down toward the
		// drag.
		if (act != ETouchAct.Drag || mag <= StartMargin)
		{
			DiceRoll.HideMenu();
			dice.ShowRollEffect(false);
		}
		else
		{
			DiceRoll.ShowMenu();
			DiceRoll.SetLocation(this.startPos);
			DiceRoll.SetSize(mag * 0.9f);
			Quaternion q = Quaternion.FromToRotation(new Vector3(0,-1,0), this.vec);
			DiceRoll.SetDirection(q.eulerAngles.z);
			dice.ShowRollEffect(true);
		}
	}

	private float calcThrownOfy(ref Thrown _thrown)
	{
		// Height grows from 0 to 40 as progress drains. ofy is capped at 1, which keeps die 1 flat
		// during its head start, and a negative progress is stored as 0. For example, progress 0.5
		// gives cos(pi/4)*40 ≈ 28.3.
		_thrown.mfy -= _thrown.dfy * Engine.GameDeltaTime;
		float ofy = _thrown.mfy;
		if (ofy > 1)
		{
			ofy = 1;
		}
		else if (ofy < 0)
		{
			ofy = _thrown.mfy = 0;
		}

		return Mathf.Cos(ofy * Mathf.PI / 2f) * 40;
	}

	private void PlayDragSound()
	{
		// A new drag sound starts only when the stored channel is not playing, so calls on every
		// frame do not stack sounds.
		if (AudioManager.IsPlayingSystemSound(rollSoundChannelId) == false)
		{
			rollSoundChannelId = AudioManager.PlaySystemSound(525, 1f, false);
		}
	}

	private void StopDragSound()
	{
		if (rollSoundChannelId >= 0)
		{
			AudioManager.StopSytemSound(rollSoundChannelId);
		}
		// -1 marks that no channel is held.
		rollSoundChannelId = -1;
	}

	private void PlayThrownSound()
	{
		// A dice count of one or less uses one throw sound, and a higher count uses the other.
		if (this.diceNum <= 1)
		{
			AudioManager.PlaySystemSound(526, 1f, false);
		}
		else
		{
			AudioManager.PlaySystemSound(527, 1f, false);
		}
	}

	#endregion

	#region Parameter 

	/// <summary>
	/// Set from outside; ShowDice and Update use it without a null check.
	/// </summary>
	public UI.BattleDiceRoll DiceRoll;
	/// <summary>
	/// Origin of the current gesture, also updated when a gesture is cancelled or paused.
	/// </summary>
	private Vector2 pos = Vector2.zero;
	private Vector2 startPos = Vector2.zero;
	private Vector2 vec = Vector2.zero;
	private Vector3 axis = Vector3.zero;
	private Vector3[] offs =
		new Vector3[]{
            Vector3.zero,
            Vector3.zero
        };
	private ETouchAct act;
	private float mag;
	private float rotation;
	private BattleRolledDice dice;
	private BattleScene scene;
	private int diceNum;

	private Thrown[] thrown =
		new Thrown[]{
            new Thrown(),
            new Thrown()
        };

	private int rollSoundChannelId = -1;
	#endregion
}
