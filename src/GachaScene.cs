/*
 * Runs the gacha result screen as a state machine. Setup spawns the camera, bingo machine and
 * result UI and builds view models from the last gacha's cards. Top plays the dice show and
 * reveals each newly obtained card in turn, GachaWait pauses briefly, and GachaList opens every
 * entry in the result list. WaitEnd waits for the back button, and End wipes out to Home.
 * acquiredCards and hasCard are parallel lists indexed by showIndex, which walks them during Top
 * and again during GachaList; ButtonClicked feeds WaitEnd through the allowEnd flag.
 */
using System;
using UnityEngine;
using AssetBundles;
using UiScene;
using UI;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;
using Thinksquirrel.Fluvio;

public class GachaScene : SceneBase
{
	public enum State
	{
		Setup,
		Top,
		GachaWait,
		GachaList,
		WaitEnd,
		End,
	}


	private Animator cameraAnimation;
	private GachaBingoMachine bingoMachine;
	private GachaCameraAnimatorManager cameraAnimationManger;

	private bool speedBoost;
	private readonly float boostSpeed = 4.0f;
	private readonly float waitTimer = 1.0f;
	private CardDetailPopup detailWindow;

	private List<CardViewModel> acquiredCards = new List<CardViewModel>();
	/// <summary>
	/// True where the card was already owned (not new); parallel to acquiredCards and used to skip
	/// owned cards during the reveal.
	/// </summary>
	private List<bool> hasCard = new List<bool>();
	int gachaCount {get{return Utils.SafeCount(acquiredCards);}}

	private GachaResultRoot gachaResultList;
	private GachaRarity gachaRarity;

	private float timer;
	private readonly float showTimerSlow;
	private readonly float showTimerFast;
	private int showIndex;
	private bool startedNext;
	
	public void Setup_Enter(StateMachine sm)
	{		
		Engine.SetEnbaleMainCamera( true );
		var prefab = GetScenePrefab("GachaCam");
		var cam = InstantiateScenePrefab(prefab);
		cameraAnimation = cam.GetComponentInChildren<Animator>();
		cameraAnimationManger = cam.GetComponentInChildren<GachaCameraAnimatorManager> ();

		prefab = GetScenePrefab("GachaBingoSystem");
		var bingo = InstantiateScenePrefab(prefab);
		bingoMachine = bingo.GetComponentInChildren<GachaBingoMachine>();

		showIndex = 0;
		acquiredCards.Clear();
		hasCard.Clear();

		var isNormal = MachikoroClient.ViewModel.LastGachaType.IsGoldGacha();
		var BingoResult = MachikoroClient.ViewModel.LastGachaCards;
		for(int i = 0; i < BingoResult.Length; ++i)
		{
			var bingoResult = BingoResult[i];
			// A zero UniqueId is replaced by the card's 1-based position, so the third card with
			// no id gets id 3.
			var index = (bingoResult.UniqueId == 0) ? (ulong)(i + 1) : bingoResult.UniqueId;
			CardModel model = new CardModel
			{
				id = index,
				card_id = bingoResult.CardId,
			};

			var card  = new CardViewModel(model);
			// Each card's bundle is preloaded here, and Setup_Tick waits for the loading count to
			// reach zero before moving on.
			ResourceManager.PreLoadBundleWithAsset(card.Bid, false, true);

			acquiredCards.Add(card);
			hasCard.Add(!bingoResult.IsNew);
		}
		bingoMachine.SetResultList(acquiredCards, isNormal);

		var resultList = InstantiateUiPrefab(GetUiPrefab("GachaResultPos"),true);
		if(resultList != null)
		{
			gachaResultList = resultList.GetComponentInChildren<GachaResultRoot>();
			RegisterButtons(resultList);
			gachaResultList.HideMenu();
		}

		var result = InstantiateUiPrefab(GetUiPrefab("GachaRarerity"),true);
		if(result != null)
		{
			gachaRarity = result.GetComponentInChildren<GachaRarity>();
			gachaRarity.HideRarity();
		}

		timer = 0.01f;

		detailWindow = EngineSingleton<UIManager>.Instance.GetBuildingWindow();

		Engine.DisableMainCamera = true;
	}

	public void Setup_Tick(StateMachine sm)
	{
		if(timer >= 0)
		{
			timer -= Engine.GameDeltaTime;
			return;
		}
		
		if(ResourceManager.GetBundleLoadingCount() <= 0)
		{
			sm.ReserveState((int)State.Top);
		}
	}

	public void Setup_Exit(StateMachine sm)
	{
	}

	public void Top_Enter(StateMachine sm)
	{
		AudioManager.PlayBgm((int)SoundConstants.BGMID.GACHA, 0, false);

		Engine.TransitionManager.EndTransition();
		ResetDisableAnnounce();
		AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_CHUKA, 1, true);
		AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_ROLL192BOX, 1, false);
		cameraAnimation.Play("GachaCamIn");
		timer = 2.50f;
		bingoMachine.StartRollAnim();

	}

	public void Top_Tick(StateMachine sm)
	{
		// Step sequence: 0 is the camera intro, 1 the dice launch, 2 the wait for the dice roll, 3
		// a short open delay and 4 the building display; after step 4 it returns to step 2 for the
		// next new card or moves on to GachaWait.
		switch (sm.CurrentState.Step) 
		{
			case 0:
			if (timer >= 0) 
			{
				timer -= Engine.GameDeltaTime;
			} 
			else 
			{
				float playRate = cameraAnimation.GetCurrentAnimatorStateInfo (0).normalizedTime;
				// After 2.5 seconds, once the intro passes 83% the dice launch; before 60%, any
				// input or Escape skips the whole show, and between the two, input is ignored.
				if (playRate >= 0.83f) 
				{
					AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_ROULETTE, 1, false);
					bingoMachine.ShootDice ();
					sm.CurrentState.Step += 1;
				} 
				else if (playRate < 0.6f) 
				{
					if ((!InputManager.IsInputNone(0, false) || InputManager.GetKeyDown(KeyCode.Escape)))
					{
						bingoMachine.ShowResultTable ();
						// The skip path shows acquiredCards[showIndex] with showIndex still 0,
						// whether or not that card is new.
						bingoMachine.ShowResultDice (acquiredCards [showIndex]);
						cameraAnimation.Play ("GachaCamDiceOpenIn");
						bingoMachine.StopSound ();
						sm.ReserveState ((int)State.GachaWait);
					}
				}
			}
				break;
			case 1:
				if (bingoMachine.IsShootDiceComplete()) 
				{
					// Owned cards are skipped: with hasCard [true, false, true], showIndex stops
					// at 1; if every card is owned, the reveal is skipped and the scene goes
					// straight to GachaWait.
					while ((showIndex < hasCard.Count) && hasCard[showIndex])
					{
						++showIndex;
					}

					if (showIndex < hasCard.Count) 
					{
						if (cameraAnimationManger != null) {
							cameraAnimationManger.StopSound ();
						}
						bingoMachine.ShowResultTable ();
						bingoMachine.ShowResultDice (acquiredCards [showIndex]);
						cameraAnimation.Play ("GachaCamDiceOpenIn");
						sm.CurrentState.Step += 1;
					} 
					else 
					{
						bingoMachine.StopSound ();
						sm.ReserveState ((int)State.GachaWait);
					}
				}
				break;
			case 2:
				if (timer > 0) 
				{
					timer -= Engine.GameDeltaTime;
				}
				else
				{
					if(bingoMachine.IsRollComplete() || InputManager.IsInputBegan(0, false))
					{
						AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_OPENSTAR, 1, false);
						timer = 0.2f;
						bingoMachine.OpenDiceEffect();
						sm.CurrentState.Step += 1;
					}
				}
				break;
			case 3:
				// The 0.2 second delay from step 2 elapses here; the building and rarity banner
				// appear in the same tick the timer crosses zero.
				if (timer > 0) 
				{
					timer -= Engine.GameDeltaTime;
					if(timer <= 0)
					{
						// Owned cards hold for 1 second and new cards for 2 before step 4 moves
						// on.
						timer = hasCard[showIndex] ? 1.0f : 2.0f;
						bingoMachine.ShowBuilding();
						gachaRarity.ShowRarity(acquiredCards[showIndex]);
						sm.CurrentState.Step += 1;
					}
				}
				break;
			case 4:
				if (timer > 0) 
				{
					timer -= Engine.GameDeltaTime;
					if(timer <= 0)
					{
						gachaRarity.HideRarity();
						++showIndex;
						while ((showIndex < hasCard.Count) && hasCard[showIndex])
						{
							++showIndex;
						}

						if (showIndex < hasCard.Count)
						{
							timer = 0.01f;
							bingoMachine.ShowResultDice(acquiredCards[showIndex]);
							cameraAnimation.Play("GachaCamDiceOpenIn");
							// Jumps back to step 2 with a near-zero timer, so the next new card's
							// roll check starts on the following tick.
							sm.CurrentState.Step = 2;
						}
						else 
						{
							bingoMachine.StopSound ();
							sm.ReserveState((int)State.GachaWait);
						}
					}
				}

				break;
		}

	}

	public void Top_Exit(StateMachine sm)
	{
 		// Top_Exit runs on every way out of Top, so the result list is always filled and shown,
 		// with its buttons disabled until WaitEnd enables them.
 		gachaResultList.SetGachaList(acquiredCards, hasCard);
		gachaResultList.ShowMenu();
		gachaResultList.EnableButtons(false);
	}

	public void GachaWait_Enter(StateMachine sm)
	{
		timer = waitTimer;
		// Set to -1 so that GachaList_Enter's pre-increment starts at index 0.
		showIndex = -1;

		AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_M_BOXIN, 1, false);
	}

	public void GachaWait_Tick(StateMachine sm)
	{
		// A tap zeroes the timer to cut the 1 second wait short.
		if (InputManager.IsInputBegan(0, true)) 
		{
			timer = 0;
		}

		if(timer > 0)
		{
			timer -= Engine.GameDeltaTime;
			return;
		}

		sm.ReserveState((int)State.GachaList);
	}

	public void GachaWait_Exit(StateMachine sm)
	{
	}

	public void GachaList_Enter(StateMachine sm)
	{
		++showIndex;
		// Calls OpenGacha for every index in one frame; with no cards the loop does nothing.
		while( showIndex < acquiredCards.Count  )
		{
			gachaResultList.OpenGacha(showIndex);
			++showIndex;
		}
	}

	public void GachaList_Tick(StateMachine sm)
	{
			sm.ReserveState((int)State.WaitEnd);
	}
	
	public void GachaList_Exit(StateMachine sm)
	{
	}

	private bool allowEnd;
	public void WaitEnd_Enter(StateMachine sm)
	{
		allowEnd = false;
		gachaResultList.EnableButtons(true);
	}

	public void WaitEnd_Tick(StateMachine sm)
	{
		// allowEnd is set only by the Common_Back click in ButtonClicked.
		if(allowEnd)
		{
			sm.ReserveState((int)State.End);
		}
	}

	public void WaitEnd_Exit(StateMachine sm)
	{
	}
	
	public void End_Enter(StateMachine sm)
	{
		SetDisableAnnounce();
		Engine.DisableMainCamera = false;
		Engine.TransitionManager.SetCurrentType( TransitionManager.Type.WipeH );
		Engine.TransitionManager.StartTransition();
	}
	
	public void End_Tick(StateMachine sm)
	{
		if( Engine.TransitionManager.IsCompleted == true )
		{
			// The music fades, and the ambient light is reset from the dimmed value PostInit set,
			// before Home loads.
			AudioManager.StopBgm( 1.5f );

			BattleCard battleCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
			battleCard.HideCard(0.0f);
			Engine.EnvController.AmbientLight = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			LoadLevel("Home");
		}
	}

	public void End_Exit(StateMachine sm)
	{
		ResetDisableAnnounce();
	}

	public override bool ButtonEntered(ButtonBase buttonPressed)
	{
		return base.ButtonEntered(buttonPressed);
	}
	
	public override bool ButtonExited(ButtonBase buttonPressed)
	{
		return base.ButtonExited(buttonPressed);
	}
	
	public override bool ButtonClicked(ButtonBase buttonPressed)
	{
		if(buttonPressed.ButtonID == EButtonID.Battle_Card)
		{
			BattleCard card = buttonPressed.GetComponentInParent<BattleCard>();
			// The detail popup receives the card plus whether its new icon is currently shown.
			detailWindow.SetCard(card.Card.Card, card.CardDetail.NewIcon.activeSelf);
			detailWindow.ShowMenu(CardDetailBase.SoundMode.Result);
			return true;
		}
		else if(buttonPressed.ButtonID == EButtonID.Common_Back)
		{
			// Back closes any open detail popup and also ends the screen, but only once WaitEnd is
			// active, because WaitEnd_Enter clears allowEnd.
			if(detailWindow.IsMenuComplete == false)
			{
				detailWindow.HideMenu();
			}
			allowEnd = true;
			AnalysisManager.GachaEnd();
			return true;
		}
		return base.ButtonClicked(buttonPressed);
	}

	protected override void Update()
	{
		base.Update();
		// Each frame with no input hides the UIManager's battle card.
		if(InputManager.IsInputNone( 0, true ))
		{
			BattleCard battleCard = EngineSingleton<UIManager>.Instance.GetBattleCard();
			battleCard.HideCard(0.0f);
		}
	}

	protected override void PostInit()
	{
		SetDisableAnnounce();
		TraceLog();

		Engine.EnvController.SetEnvMode( EnvMode.Title, false );
		{
			// 190/255 is about 0.745, a dimmed grey ambient light for the gacha stage; End_Tick
			// restores full white.
			float temp = 190 / 255.0f;
			Engine.EnvController.AmbientLight = new Color(temp, temp, temp, 1.0f);
		}
		if( Engine.MainCamera != null )
		{
			Engine.MainCamera.CameraPivotY = 0.5f;
		}

		stateMachine = gameObject.AddComponent<StateMachine>();
		stateMachine.Reset(Enum.GetNames(typeof(State)).Length);

		stateMachine.RegisterState((int)State.Setup, State.Setup.ToString(), Setup_Enter, Setup_Tick, Setup_Exit);

		stateMachine.RegisterState((int)State.Top, State.Top.ToString(), Top_Enter, Top_Tick, Top_Exit);
		stateMachine.RegisterState((int)State.GachaWait, State.GachaWait.ToString(), GachaWait_Enter, GachaWait_Tick, GachaWait_Exit);
		stateMachine.RegisterState((int)State.GachaList, State.GachaList.ToString(), GachaList_Enter, GachaList_Tick, GachaList_Exit);
		stateMachine.RegisterState((int)State.WaitEnd, State.WaitEnd.ToString(), WaitEnd_Enter, WaitEnd_Tick, WaitEnd_Exit);
		stateMachine.RegisterState((int)State.End, State.End.ToString(), End_Enter, End_Tick, End_Exit);
	}
}
