/*
 * Runs the character-gacha tutorial as a per-frame state machine. Init plays the opening talk and
 * hides the chat, and each Tick dispatches on state to one Exec step, which either returns early
 * to keep waiting or sets the next state. The path runs as follows: wait for the talk, then top up
 * diamonds to the configured tutorial price and show a popup and a fly-in effect. Next it plays
 * the follow-up talk, points at the home gacha button and waits to leave the home menu, then
 * points at the shop's single-gacha button once that screen's view model has opened. Finally it
 * waits for a transition to start and for the active Unity scene named Gacha. Tick returns false
 * at End, and End and Uninit hide the talk window.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UI;

namespace Machikoro
{
	/// <summary>
	/// チュートリアルキャラガチャの遷移制御クラス
	/// </summary>
	public class TutorialCharaGacha : TutorialBase
	{
		/// <summary>
		/// 状態
		/// </summary>
		private enum State
		{
			Start = 0,
			OpenCharaGacha,
			PresentDiamondSpeak,	//ダイヤ付与会話
			PresentDiamond,			//ダイヤ付与
			StartShop,
			ChangedUiScene,
			InShop,
			GachaDiamondStartWait,
			WaitGahcaDiamond,
			End,
		}

		private const int	SceneIdHomeMenu			= 11;	//ホームメニューのシーンID
		private const int	SceneIdShopMenuGacha	= 30;	//ガチャ画面のシーンID

		private State		state;					//状態
		private TalkMessageWindowRoot tutorialMsg;	//会話ウィンドウ

		/// <summary>
		/// Set from the game config's tutorial gacha price in ExecPresentDiamondSpeak, and used as
		/// the top-up floor, the popup number and the effect amount.
		/// </summary>
		private int			giveDiamonds;			//たまたま持っていた値段のダイヤ
		/// <summary>
		/// Set to three times the icon move time, for example 0.25 * 3 = 0.75 seconds.
		/// </summary>
		private float		waitTimer;				//ダイヤ金額アニメーション待ち時間

		protected override bool Init()
		{
			// Fetched once, and every step in this class null-checks it, so a missing window only
			// skips the talk handling while the states still advance.
			tutorialMsg = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().TalkMessageWindowRoot;

			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				// とりあえずチュートリアルセリフ出しとく
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "CharaGachaTutorial1-2", false, false, false );
			}

			// Starts directly at the diamond-present step, so the talk begun above is the one that
			// step waits on before granting diamonds.
			state = State.PresentDiamondSpeak;

			// チャット窓は消しておく
			ChatRoot chat = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat;
			chat.HideChat();

			return true;
		}

		protected override bool Tick()
		{
			// 状態遷移中である場合
			if( state != State.End )
			{
				// 一時的にボタン操作不可能にしておく
				UpdatePreventableButtonBG( true );
			}

			// Each Exec method either returns early to wait for a UI condition, which is checked
			// again on the next Tick, or sets the next state. Reaching End makes Tick return
			// false.
			switch( state )
			{
			case State.Start:
				ExecStart();
				break;
			case State.OpenCharaGacha:
				ExecOpenCharaGacha();
				break;
			case State.PresentDiamondSpeak:
				ExecPresentDiamondSpeak();
				break;
			case State.PresentDiamond:
				ExecPresentDiamond();
				break;
			case State.StartShop:
				ExecStartShop();
				break;
			case State.ChangedUiScene:
				ExecChangedUiScene();
				break;
			case State.InShop:
				ExecInShop();
				break;
			case State.GachaDiamondStartWait:
				ExecGachaDiamondStartWait();
				break;
			case State.WaitGahcaDiamond:
				ExecWaitGachaDiamond();
				break;

			case State.End:
				return false;
			default:
				break;
			}

			return true;
		}

		/// <summary>
		/// Only hides the talk window. Uninit hides it again along with the button-blocking
		/// background.
		/// </summary>
		protected override bool End()
		{
			if( tutorialMsg != null )
			{
				tutorialMsg.HideMenu();
			}
			return true;
		}

		public override void Uninit()
		{
			base.Uninit();
			// Removes the blocking background that Tick refreshes while the state is not End, and
			// that ExecWaitGachaDiamond shows before finishing.
			HidePreventableButtonBG();

			if( tutorialMsg != null )
			{
				tutorialMsg.HideMenu();
			}
		}

		private void ExecStart()
		{
			// オープン時に何かやるかもしれないので余地を残しておく
			if( tutorialMsg != null )
			{
				if( tutorialMsg.IsPlaying() )
				{
					return;
				}

				tutorialMsg.HideMenu();
			}

			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "CharaGachaTutorial1-2", false, false, false );
			}

			state = State.PresentDiamondSpeak;
		}

		private void ExecOpenCharaGacha()
		{
			if( EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow( PopUpWindowType.Normal ) )
			{
				return;
			}

			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "CharaGachaTutorial1-2", false, false, false );
			}

			state = State.PresentDiamondSpeak;
		}

		private void ExecPresentDiamondSpeak()
		{
			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				// 会話が終わるまで待つ
				if( tutorialMsg.IsPlaying() )
				{
					// Returns every frame until the talk finishes, so the grant popup and effect
					// never appear over running dialogue.
					return;
				}

				tutorialMsg.HideMenu();
			}

			// SEを１つ再生
			AudioManager.PlaySystemSound( 126, 1f, false );

			// 所持ダイヤが配布分に満たない場合は配布分まで補っておく
			int holdDiamond = MachikoroClient.ViewModel.PlayerInfo.Diamond;
			// Top-up rule: if the held amount is below the price, the local value is raised to
			// exactly the price. For example, price 50 with 20 held gives 50, while 80 held stays
			// 80.
			giveDiamonds = ResourceManager.GameDatabase.GameConfig.TutorialGachaDiamondPrice;
			if( giveDiamonds > holdDiamond )
			{
				MachikoroClient.ViewModel.PlayerInfo.SetLocalDiamond( giveDiamonds );
			}

			// The one-button popup shows the price even when no top-up happened;
			// ExecPresentDiamond waits for it to close.
			string popupText = ResourceManager.CommonTextTable.GetFormatText( "ShopMilionBuyResult", giveDiamonds );
			PopUpInfo info = new PopUpInfo( EPopUpLayout.Button1, popupText );
			EngineSingleton<UIManager>.Instance.ShowPopUpWindow( info );

			// ダイヤ付与演出
			PlayerStatusRoot status = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus;
			// startPos is endPos minus this offset, so its y is 150 greater. For example, a
			// diamond icon at y 400 gives a start y of 550.
			Vector3 offsetPos = new Vector3( 0f, -150f, 0f );
			Vector3 endPos = status.Diamond.DiamondIcon.transform.position;
			Vector3 startPos = endPos - offsetPos;
			float moveTime = 0.25f;
			BattleMedalEffect diamondEfff = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().DiamondGetEffect;
			diamondEfff.gameObject.SetActive( true );
			// ダイヤのアイコンが3つ程度飛んで行き、はける時間が moveTime とすると、長さはこのくらい
			diamondEfff.Play( giveDiamonds, moveTime, offsetPos, endPos, startPos, true, 0f );
			// 0.25 * 3 = 0.75 seconds.
			waitTimer = moveTime * 3;

			// 常駐メニューのテキストにも反映
			status.SetDiamondValue( holdDiamond, Mathf.Max( holdDiamond, giveDiamonds ), 0.5f, 0.6f );

			state = State.PresentDiamond;
		}

		private void ExecPresentDiamond()
		{
			// Holds the next talk back until the grant popup has been closed.
			if( EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow( PopUpWindowType.Normal ) )
			{
				return;
			}

			// うまく付与できたら次の会話
			if( tutorialMsg != null )
			{
				tutorialMsg.ResetAssigmentText();
				tutorialMsg.ShowMenu();
				tutorialMsg.StartPlayTalkData( "CharaGachaTutorial1-3", false, false, false );
			}

			state = State.StartShop;
		}

		private void ExecStartShop()
		{
			// 会話ウィンドウ
			if( tutorialMsg != null )
			{
				if( tutorialMsg.IsPlaying() )
				{
					// Waits for the second talk to end before highlighting the home gacha button.
					return;
				}

				tutorialMsg.HideMenu();
			}

			// ダイヤを使用するガチャのボタンをフォーカス
			ButtonBase.ShowNavigationForButton( true, EButtonID.Machi_Gacha, ButtonBase.ENavigationType.Left, true, true );

			// The highlight stays up until the top UI scene is anything other than the home menu.
			state = State.ChangedUiScene;
		}

		private void ExecChangedUiScene()
		{
			// ホームメニューから移動するまで待つ
			if( EngineSingleton<UiSceneManager>.Instance.TopSceneId == SceneIdHomeMenu )
			{
				// Any scene other than the home menu counts as leaving. Whether it is the gacha
				// shop is checked in the next state.
				return;
			}

			// フォーカス消しておく
			ButtonBase.ShowNavigationForButton( false, EButtonID.Machi_Gacha, ButtonBase.ENavigationType.Top, true, true );

			state = State.InShop;
		}

		private void ExecInShop()
		{
			// Does nothing until the gacha shop scene is on top, so other scenes keep this state
			// waiting indefinitely.
			if( EngineSingleton<UiSceneManager>.Instance.TopSceneId == SceneIdShopMenuGacha )
			{
				UiScene.ShopMenuGahcaViewModel gachaview = UiSceneView.GetViewModel<UiScene.ShopMenuGahcaViewModel>( SceneIdShopMenuGacha );

				// ガチャ画面のViewModelのOpenが完了してから実行すること
				if( !gachaview.IsOpened )
				{
					// The early return keeps the highlight from being placed before the gacha view
					// model has opened; the check repeats on the next Tick.
					return;
				}

				// フォーカス消しておく
				ButtonBase.ShowNavigationForButton( false, EButtonID.Machi_Gacha, ButtonBase.ENavigationType.Top, true, true );

				// ダイヤを使用するガチャのボタンをフォーカスしておく
				ButtonBase.ShowNavigationForButton( true, EButtonID.Shop_Single_Gacha, ButtonBase.ENavigationType.Right, true, true );

				state = State.GachaDiamondStartWait;
			}
		}

		private void ExecGachaDiamondStartWait()
		{
			// 遷移が始まるまで何もせずまつ
			if( EngineSingleton<TransitionManager>.Instance.IsReady )
			{
				// Returns while the transition manager reports ready, and advances on the first
				// frame it does not, which is taken as a transition having begun.
				return;
			}

			// フォーカス消しておく
			ButtonBase.ShowNavigationForButton( false, EButtonID.Shop_Single_Gacha, ButtonBase.ENavigationType.Top, true, true );

			state = State.WaitGahcaDiamond;
		}

		private void ExecWaitGachaDiamond()
		{
			// ダイヤガチャシーンが開くのを待つ
			string sceneName = SceneManager.GetActiveScene().name;
			// Checks the active Unity scene rather than the UI scene stack, and advances only when
			// its name is exactly Gacha.
			if( sceneName != "Gacha" )
			{
				return;
			}

			// Shown before End because Tick stops calling UpdatePreventableButtonBG once the state
			// is End.
			ShowPreventableButtonBG();
			state = State.End;
		}
	}
}
