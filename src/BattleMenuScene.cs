/*
 * Runs the battle menu scene as a four-state machine. Setup preloads the card bundles of every
 * deck and builds the menu UI. FadeIn opens the menu screen chosen from the tutorial, shortcut and
 * quest data, then ends the screen transition. Main waits for the UI scene manager to finish, and
 * FadeOut wipes out and loads the next level. PostInit registers the handlers, and each Tick only
 * reserves the next state once its condition holds. The playerStatusUI reference picked up during
 * Setup is used again in FadeIn and FadeOut.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;
using Machikoro.Battle;
using UnityEngine;
using UI;
using UiScene;
using ExitGames.Client.Photon.LoadBalancing;

public class BattleMenuScene : SceneBase
{
	#region BattleMenuScene State
	/// <summary>
	/// The int casts of these values are the state-machine ids, and the member count sizes the
	/// machine in PostInit, so adding a member adds a slot.
	/// </summary>
	public enum State
	{
		Setup,
		FadeIn,
		Main,
		FadeOut,

		End,
	}

	private string nextScene = "Home";

	private PlayerStatusRoot playerStatusUI = null;

	/// <summary>
	/// Set only as the last step of SetupCoroutine; Setup_Tick will not leave Setup until it is
	/// true.
	/// </summary>
	private bool setupComplete = false;
	/// <summary>
	/// True once PlayBattleMenuTutorial returns false; while false, Main_Tick keeps retrying the
	/// tutorial.
	/// </summary>
	private bool isTutorialFinish = false;

	public int GetCurrentState()
	{
		return stateMachine.CurrentStateId;
	}

	#region BattleMenuScene Setup
	/// <summary>
	/// StartCoroutine runs SetupCoroutine up to its first yield before returning, so the bundle
	/// preload requests are issued before the Photon client is initialised.
	/// </summary>
	public void Setup_Enter(StateMachine sm)
	{
		StartCoroutine(SetupCoroutine());
		
		EngineSingleton<PhotonManager>.Instance.Client.Initialize();

		// チュートリアル中は出さない
		var tutorial = EngineSingleton<Machikoro.TutorialManager>.Instance;
		if (tutorial.IsHomeMenuUnlocked)
		{
			EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.ShowChat();
		}
	}

	/// <summary>
	/// Requests every card's bundle by Bid for every deck, so a card shared by several decks is
	/// requested once per occurrence. It then waits for the menu objects to be created and marks
	/// setup complete; bundle loading may still be running, which is why Setup_Tick also checks the
	/// loading count.
	/// </summary>
	private IEnumerator SetupCoroutine()
	{
		// カードのリソースをロック
		var viewModel = MachikoroClient.ViewModel;
		for (int i = 0; i < viewModel.DeckCount; ++i)
		{
			var deck = viewModel.GetDeck(i);
			for (int j = 0; j < deck.Cards.Count; ++j)
			{
				var card = viewModel.GetCard(deck.Cards[j].id);
				ResourceManager.PreLoadBundleWithAsset(card.Bid, true);
			}
		}

		// player status
		GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
		if (globalUi != null)
		{
			playerStatusUI = globalUi.PlayerStatus;
		}

		// menu
		BattleMenuUi uiRoot = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
		if (uiRoot != null)
		{
			yield return uiRoot.CreateObjectRoutine();
		}
		
		setupComplete = true;
	}

	public void Setup_Exit(StateMachine sm)
	{

	}

	/// <summary>
	/// Leaves Setup only when both the coroutine has finished and no bundle is still loading.
	/// </summary>
	public void Setup_Tick(StateMachine sm)
	{
		if (setupComplete == true && ResourceManager.GetBundleLoadingCount() <= 0)
		{
			sm.ReserveState((int)State.FadeIn);
		}
	}
	#endregion

	#region BattleMenuScene FadeIn
	/// <summary>
	/// Fills and shows the player status, shows the background, opens the chosen menu screen, hides
	/// tips and tries the tutorial. EndTransition is called last, after the UI scene has been
	/// created.
	/// </summary>
	public void FadeIn_Enter(StateMachine sm)
	{
		// player status
		playerStatusUI.SetPlayerInfo(MachikoroClient.ViewModel.PlayerInfo);
		playerStatusUI.ShowMenu();
		playerStatusUI.SetVisiblePlayerIcon(false);

		// bg
		BattleMenuUi uiRoot = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
		if (uiRoot != null)
		{
			uiRoot.BG.Show();
		}

		// menu
		StartBattleMenuUi();

		// tips
		SystemUi systemUi = EngineSingleton<UIManager>.Instance.GetSystemUi();
		if (systemUi != null && systemUi.TipsMenuRoot != null)
		{
			systemUi.TipsMenuRoot.HideMenu();
		}

		// チュートリアル
		this.isTutorialFinish = !EngineSingleton<Machikoro.TutorialManager>.Instance.PlayBattleMenuTutorial();

		Engine.TransitionManager.EndTransition();
	}

	public void FadeIn_Exit(StateMachine sm)
	{
		// Undoes the SetDisableAnnounce call made in PostInit, so announcements stay off from
		// scene init until the fade-in finishes.
		ResetDisableAnnounce();
	}

	public void FadeIn_Tick(StateMachine sm)
	{
		if (Engine.TransitionManager.IsReady == true)
		{
			sm.ReserveState((int)State.Main);
		}
	}

	/// <summary>
	/// Picks the first menu screen. A tutorial quest id overrides the next quest, a shortcut
	/// category is consumed, and the quest's group category then overrides it. Example: a shortcut
	/// requests Ranking, there is no next quest and the group id is 0; TryGetQuestGroup gives null,
	/// category stays Ranking, the group-select scene is created and isScroll becomes false, so the
	/// ranking background is used.
	/// </summary>
	private void StartBattleMenuUi()
	{
		int nextQuestId = MachikoroClient.ViewModel.NextQuestId;

		// チュートリアル中は次クエストを上書き
		var tutorial = EngineSingleton<Machikoro.TutorialManager>.Instance;
		if (EngineSingleton<Machikoro.TutorialManager>.Instance.IsHomeMenuUnlocked == false)
		{	// チュートリアル中
			int tutorialQuestId = EngineSingleton<Machikoro.TutorialManager>.Instance.GetQuestId();
			// A tutorial quest id of 0 keeps the view model's next quest id.
			if (tutorialQuestId != 0)
			{
				nextQuestId = tutorialQuestId;
			}
		}

		// ショートカットから指定
		var nextQuest = nextQuestId > 0 ? ResourceManager.QuestDatabase.GetQuest(nextQuestId) : null;
		QuestCategory category = QuestCategory.None;
		if (EngineSingleton<ShortcutManager>.Instance.ReqSelectBattleCategory != QuestCategory.None)
		{
			category = EngineSingleton<ShortcutManager>.Instance.ReqSelectBattleCategory;
			// Reset right away so the shortcut request applies to this entry only.
			EngineSingleton<ShortcutManager>.Instance.ResetReqSelectBattleCategory();
		}

		// クエストグループId
		int questGroupId = MachikoroClient.ViewModel.NextQuestGroupId;
		// The quest's own group wins over NextQuestGroupId.
		if (nextQuest != null)
		{
			questGroupId = nextQuest.QuestGroupId;
		}

		var questGroupData = ResourceManager.QuestDatabase.TryGetQuestGroup(questGroupId);
		// TryGetQuestGroup returns null when no group is found (Home clears the group id to 0); an
		// entry with Id 0 is normalised to null too.
		if (questGroupData != null && questGroupData.Id == 0)
		{
			questGroupData = null;
		}
		if (questGroupData != null)
		{
			// ショートカット情報はクエストグループ情報を優先
			category = (QuestCategory)questGroupData.CategoryId;
		}

		// 解放されていないクエストは無視
		if (!UnlockedQuest(nextQuest))
		{
			// The quest is dropped only after its group id was taken, so a locked quest still
			// selects its group screen.
			nextQuest = null;
		}

		// Passed as the third argument to the quest-select view models below: group select by
		// default, map select for the Quest category, and -1 during the tutorial.
		int sceneId = (int)UiSceneId.BattleMenuQuestGroupSelect;
		if (category == QuestCategory.Quest)
		{
			sceneId = (int)UiSceneId.BattleMenuQuestMapSelect;
		}

		if (tutorial.IsPlaying || tutorial.IsHomeMenuUnlocked == false)
		{
			// チュートリアル中
			sceneId = -1;
		}

		int mainSceneId = (int)UiSceneId.BattleMenuMain;
		BattleMenuMainViewModel mainViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<BattleMenuMainViewModel>(mainSceneId);
		// The main view model is set up on every path, even when another scene is created instead
		// of it.
		mainViewModel.Setup();

		bool isScroll = true;

		// グループ選択
		if (category != QuestCategory.None)
		{
			// Group view models are set up whenever a category is known, before any scene is
			// created below.
			if (category == QuestCategory.Quest)
			{
				int sceneIdQuestGroupMapSelect = (int)UiSceneId.BattleMenuQuestMapSelect;
				BattleMenuQuestGroupMapSelectViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<BattleMenuQuestGroupMapSelectViewModel>(sceneIdQuestGroupMapSelect);
				viewModel.Setup(category, questGroupId);
			}
			else
			{
				int sceneIdQuestGroupSelect = (int)UiSceneId.BattleMenuQuestGroupSelect;
				BattleMenuQuestGroupSelectViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<BattleMenuQuestGroupSelectViewModel>(sceneIdQuestGroupSelect);
				viewModel.Setup(category, questGroupId);
			}
		}

		// クエスト詳細
		if (category != QuestCategory.None && nextQuest != null)
		{
			// Ranking battles have no quest detail, so the group-select scene opens and the
			// ranking background is kept.
			if (nextQuest.QuestGroup.IsRankingBattle())
			{
				// ランキングバトルはクエスト詳細がない
				int nextSceneId = (int)UiSceneId.BattleMenuQuestGroupSelect;
				EngineSingleton<UiSceneManager>.Instance.CreateScene(nextSceneId);
				isScroll = false;
			}
			else if (nextQuest.QuestGroup.IsOnlineMode() && nextQuest.QuestGroup != QuestGroup.RaidQuest)
			{
				// Raid Event以外のオンライン対戦
				int sceneQuestSelect = (int)UiSceneId.BattleMenuQuestSelect;
				// Online groups other than RaidQuest open the online quest select with the quest
				// preselected.
				BattleMenuQuestSelectViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<BattleMenuQuestSelectViewModel>(sceneQuestSelect);
				viewModel.Setup(nextQuest.QuestGroupId, string.Empty, sceneId, nextQuestId);

				EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneQuestSelect);
			}
			else
			{
				// イベントなどの推奨クエスト表示
				int nextSceneId = (int)UiSceneId.BattleMenuQuestSelectForSingle;
				// Every other group opens the single-player quest select with the quest and its
				// difficulty.
				BattleMenuQuestSelectForSingleViewModel viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<BattleMenuQuestSelectForSingleViewModel>(nextSceneId);
				viewModel.Setup(nextQuest.QuestGroupId, nextQuestId, sceneId, nextQuest.Difficulty);

				EngineSingleton<UiSceneManager>.Instance.CreateScene(nextSceneId);
			}
		}
		else if (category != QuestCategory.None || questGroupData != null)
		{
			if (category == QuestCategory.Quest)
			{
				int sceneIdQuestGroupMapSelect = (int)UiSceneId.BattleMenuQuestMapSelect;
				EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneIdQuestGroupMapSelect);
			}
			else
			{
				int sceneIdQuestGroupSelect = (int)UiSceneId.BattleMenuQuestGroupSelect;
				EngineSingleton<UiSceneManager>.Instance.CreateScene(sceneIdQuestGroupSelect);

				if (category == QuestCategory.Ranking)
				{
					isScroll = false;
				}
			}
		}
		else
		{
			// Neither a category nor a group: fall back to the main battle menu.
			EngineSingleton<UiSceneManager>.Instance.CreateScene(mainSceneId);
		}

		// 背景設定
		BattleMenuUi uiRoot = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
		if (uiRoot != null)
		{
			// isScroll is false only on the ranking paths.
			if (isScroll)
			{
				uiRoot.BG.ResetBG();
			}
			else
			{
				uiRoot.BG.SetupBGTypeRanking();
			}
		}
	}

	/// <summary>
	/// Returns the IsPlayable flag of the status entry whose QuestId matches, searched in the
	/// status list of the quest's group. A null quest, a missing group status or a missing entry
	/// all give false.
	/// </summary>
	private bool UnlockedQuest(QuestData questData)
	{
		if (questData == null)
		{
			return false;
		}

		// クエストのステータスが解放済みかチェック
		var viewModel = MachikoroClient.ViewModel;
		var questGroup = viewModel.GetQuestGroupStatus(questData.QuestGroupId);
		if (questGroup == null)
		{
			return false;
		}

		for (int i = 0; i < questGroup.Count; ++i)
		{
			var questStatus = questGroup.Values[i];
			if (questStatus.QuestId == questData.Id)
			{
				return questStatus.IsPlayable;
			}
		}

		// ステータスが見つからない（クエスト開放クリア情報を消された可能性）
		return false;
	}
	#endregion

	#region BattleMenuScene Main
	public void Main_Enter(StateMachine sm)
	{
		AudioManager.PlayBgm(27, 0.0f);

		// The main camera stays off while the menu is shown; FadeOut_Enter turns it back on.
		Engine.SetEnbaleMainCamera(false);
	}

	public void Main_Exit(StateMachine sm)
	{

	}

	public void Main_Tick(StateMachine sm)
	{
		// Reserving FadeOut does not end this tick; the tutorial check below still runs.
		if (EngineSingleton<UiSceneManager>.Instance.IsFinished)
		{
			sm.ReserveState((int)State.FadeOut);
		}

		// チュートリアルの表示チェック
		if (!isTutorialFinish)
		{
			// Retries only while no tutorial is playing, so tutorials never overlap.
			if (!EngineSingleton<Machikoro.TutorialManager>.Instance.IsPlaying)
			{
				isTutorialFinish = !EngineSingleton<Machikoro.TutorialManager>.Instance.PlayBattleMenuTutorial();
			}
		}
	}
	#endregion

	#region BattleMenuScene FadeOut
	/// <summary>
	/// Re-enables the camera and disables announcements until FadeOut_Exit. It then starts a
	/// horizontal wipe and fades the BGM out over 1.5 seconds.
	/// </summary>
	public void FadeOut_Enter(StateMachine sm)
	{
		Engine.SetEnbaleMainCamera(true);
		SetDisableAnnounce();

		Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
		Engine.TransitionManager.StartTransition();

		AudioManager.StopBgm(1.5f);
	}

	public void FadeOut_Exit(StateMachine sm)
	{
		ResetDisableAnnounce();
		EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.HideChat();	// チャットは起動されているが非表示していれば閉じる
	}

	public void FadeOut_Tick(StateMachine sm)
	{
		// Waits for the wipe to finish, hides the menu, clears the Photon traffic stats and loads
		// the level named by the UI scene manager. For the Battle level it also saves and shows a
		// tip.
		if (Engine.TransitionManager.IsCompleted == true)
		{
			BattleMenuUi menu = EngineSingleton<UIManager>.Instance.GetBattleMenuUi();
			if (menu != null)
			{
				menu.BG.Hide();
				menu.Hide();
			}

			// パケットのトラフィック情報をクリア
			var photonClient = EngineSingleton<PhotonManager>.Instance.Client;
			var photonPeer = photonClient.loadBalancingPeer;
			photonPeer.TrafficStatsReset();

			playerStatusUI.HideMenu();
			LoadLevel(EngineSingleton<UiSceneManager>.Instance.NextLevel);

			// for tips test
			if (EngineSingleton<UiSceneManager>.Instance.NextLevel == "Battle")
			{
				// バトルに飛ぶ前にセーブしておく（バトル中に通知が入ってきてデータが変更される事を防ぐため）
				EngineSingleton<MachikoroClient>.Instance.SaveSaveModel();

				SystemUi systemUi = EngineSingleton<UIManager>.Instance.GetSystemUi();
				if (systemUi != null && systemUi.TipsMenuRoot != null)
				{
					int tipsId = GetTipsId();
					systemUi.TipsMenuRoot.ShowMenu();
					systemUi.TipsMenuRoot.SetTips(tipsId);
				}
			}
		}
	}

	/// <summary>
	/// Picks a random BattleStart tip for the quest of the room held by the quest-info view model.
	/// </summary>
	private int GetTipsId()
	{
		var viewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<BattleMenuQuestInfoViewModel>((int)UiSceneId.BattleMenuQuestInfo);
		int tipsId = TipsMenuViewModel.GetRandomTipsId(Tips.TipsCategory.BattleStart, viewModel.Room.QuestId);

		return tipsId;
	}
	#endregion

	#endregion

	/// <summary>
	/// Announcements are disabled here and re-enabled on leaving FadeIn. The state machine is sized
	/// from the State member count, and its four states are registered with their Enter, Tick and
	/// Exit handlers.
	/// </summary>
	protected override void PostInit()
	{
		SetDisableAnnounce();

		TraceLog();

		Engine.EnvController.SetEnvMode(EnvMode.Title);
		if (Engine.MainCamera != null)
		{
			Engine.MainCamera.CameraPivotY = 0.5f;
		}

		stateMachine = this.gameObject.AddComponent<StateMachine>();
		// The End member is counted in the size, but no handler is registered for it.
		stateMachine.Reset(Enum.GetNames(typeof(State)).Length);
		stateMachine.RegisterState((int)State.Setup, State.Setup.ToString(), Setup_Enter, Setup_Tick, Setup_Exit);
		stateMachine.RegisterState((int)State.FadeIn, State.FadeIn.ToString(), FadeIn_Enter, FadeIn_Tick, FadeIn_Exit);
		stateMachine.RegisterState((int)State.Main, State.Main.ToString(), Main_Enter, Main_Tick, Main_Exit);
		stateMachine.RegisterState((int)State.FadeOut, State.FadeOut.ToString(), FadeOut_Enter, FadeOut_Tick, FadeOut_Exit);
	}
}
