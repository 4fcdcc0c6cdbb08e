/*
 * Builds a battle scene in stages driven by state-machine callbacks. Setup_Enter reads the battle
 * parameters, fetches every database for the settings version, and picks which player slot belongs
 * to this client (replay, offline or online). It then fills the profile arrays and configures a
 * new BattleContext. Setup_Tick advances sm.CurrentState.Step one stage per tick: resume-save
 * preparation, waiting for BattleResources to load, running InstantiateCoroutine until it sets
 * IsInstantiatedData, wiring the created UI to Battle, and finally reserving Entry or ResumeEntry.
 * Entry_Enter then counts NPCs as prepared, sorts landmarks into built and objective lists, and
 * applies tutorial starting cards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UI;
using Machikoro;
using Machikoro.Battle;

public partial class BattleScene : SceneBase
{
	/// TopSceneからのセットアップ
	public void Setup_Enter(StateMachine sm)
	{
		//開始時間
		MachikoroClient.DispCurrentTimeLog("BattleScene Setup_Enter() start");



		// BattleParameterの読込
		BattleParams battleParams = MachikoroClient.BattleParams;
		// When MachikoroClient.BattleParams is null, these four fields keep whatever they already
		// held. The rest of the method reads BattleSettings without a check, so it must hold a
		// value by this point.
		if (battleParams != null)
		{
			this.BattleId = battleParams.BattleId;
			this.BattleSettings = battleParams.BattleSettings;
			this.BattleResume = battleParams.BattleResume;
			this.BattleReplay = battleParams.BattleReplay;
		}
		// Cleared on every setup. Setup_Tick step 0 assigns it again only when the battle saves
		// resume commands outside the tutorial.
		this.BattleResumeDataManager = null;

		//バトル起動状態になる
		LocalConfig = ResourceManager.BattleLocalConfig;

		// 戦闘設定をベースに初期化
		// AIDatabase
		AIDatabase aiDatabase = ResourceManager.GetAIDatabase(BattleSettings.Version);

		// CardDatabase
		CardDatabase cardDatabase = ResourceManager.GetBattleCardDatabase(BattleSettings.Version);

		// DiceDatabase
		DiceDatabase diceDatabase = ResourceManager.GetBattleDiceDatabase(BattleSettings.Version);

		// BattleItemDatabase
		BattleItemDatabase battleItemDatabase = ResourceManager.GetBattleItemDatabase(BattleSettings.Version);

		// ChallengeDatabase
		ChallengeDatabase challengeDatabase = ResourceManager.GetBattleChallengeDatabase(BattleSettings.Version);


		//NonSleep中にはスリープしないように設定
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// クエストデータ
		QuestDatabase quests = ResourceManager.QuestDatabase;
		// TryGetValue leaves QuestData null when the quest id is absent. QuestData.BgmType and
		// QuestData.MapTime are read later without a check, so the id must exist in QuestMap.
		SortedList<int, QuestData> questMap = ResourceManager.QuestDatabase.QuestMap;
		questMap.TryGetValue(BattleSettings.QuestId, out QuestData);
		QuestStatus = MachikoroClient.ViewModel.GetQuestStatus(BattleSettings.QuestId);

		// プレイヤー数取得
		PlayerCount = BattleSettings.PlayerSettings.Length;

		// NPC数取得
		NpcCount = 0;
		// Counts the PlayerSettings entries flagged IsNpc. For example, flags false, true, true
		// give NpcCount 2 with PlayerCount 3.
		for (int i = 0; i < PlayerCount; i++)
		{
			if (BattleSettings.PlayerSettings[i].IsNpc)
			{
				NpcCount++;
			}
		}

		// クライアントインデックス取得
		//リプレイ(observe) or リプレイデータの取り出し
		if (BattleReplay != null)
		{
			// A replay has no live connection, so both indices start at slot 0 and are only moved
			// if a player id matches.
			NetworkClient = null;
			ClientIndex = 0;
			ClientPrimaryPlayerIndex = 0;

			// リプレイモードでのクライアントプレイヤーは、
			// プレイヤーIDが一致しているもの。
			ulong playerId = BattleReplay.PlayerId;

			// Takes the first slot whose PlayerId equals the replay's PlayerId. If no slot
			// matches, ClientIndex and ClientPrimaryPlayerIndex both stay 0.
			for (int i = 0; i < PlayerCount; ++i)
			{
				if (BattleSettings.PlayerSettings[i].PlayerId == playerId)
				{
					ClientIndex = i;
					ClientPrimaryPlayerIndex = i;
					break;
				}
			}

			// クライアントの位置を順に決定する
			ClientPosIndex = GetClientPosIndex(ClientPrimaryPlayerIndex);
		}

		// オンライン戦闘以外
		else if (BattleSettings.IsOnlineMode == false)
		{
			// Offline play needs no network client, and the local player is assumed to be slot 0.
			NetworkClient = null;
			ClientIndex = 0;

			// オフラインモードのクライアントプレイヤーは、Indexのゼロ番目
			ClientPrimaryPlayerIndex = 0;

			// クライアントの位置を順に決定する
			ClientPosIndex = GetClientPosIndex(ClientPrimaryPlayerIndex);
		}
		// オンライン戦闘
		else
		{
			// Photon通信
			PhotonClient photonClient = EngineSingleton<PhotonManager>.Instance.Client;
			// The Photon client is also handed to Battle.Setup below as its network client.
			NetworkClient = photonClient;

			// クライアントインデックス取得
			ClientIndex = photonClient.ClientIndex;

			// クライアントプレイヤーのインデックス
			ClientPrimaryPlayerIndex = 0;
			// Online, ClientIndex is the Photon client number and ClientPrimaryPlayerIndex is the
			// player slot, and the two can differ. For example, client 1 owning slot 2 gives
			// ClientIndex 1 and ClientPrimaryPlayerIndex 2. If no slot has a matching ClientIndex,
			// slot 0 is used.
			for (int i = 0; i < PlayerCount; i++)
			{
				if (BattleSettings.PlayerSettings[i].ClientIndex == ClientIndex)
				{
					ClientPrimaryPlayerIndex = i;
					break;
				}
			}

			// クライアントの位置を順に決定する
			ClientPosIndex = GetClientPosIndex(ClientPrimaryPlayerIndex);
		}

		// 各プレイヤーのプロフィール
		PlayerProfiles = new PlayerProfileViewModel[PlayerCount];
		// Both arrays have PlayerCount entries. They stay all null when the user is not logged in,
		// because only the logged-in branch fills them.
		HelpPlayerProfiles = new PlayerProfileViewModel[PlayerCount];

		PlayerProfileViewModel[] profiles = MachikoroClient.ViewModel.BattlePlayerProfiles;
		PlayerProfileViewModel[] helpProfiles = MachikoroClient.ViewModel.HelpCardPlayerProfiles;
		// The help profile of slot i is filled independently of the player profile, including for
		// the client's own slot.
		if (MachikoroClient.IsLogIn)
		{
			for (int i = 0; i < PlayerCount; ++i)
			{
				// The client's own slot always gets a fresh profile from SetupMyProfile instead of
				// the ViewModel's copy.
				if (ClientPrimaryPlayerIndex == i)
				{
					PlayerProfileViewModel playerProfile = new PlayerProfileViewModel();
					playerProfile.SetupMyProfile();
					PlayerProfiles[i] = playerProfile;
				}
				else if (profiles != null && i < profiles.Length)
				{
					// The bounds check means a shorter ViewModel array leaves the remaining slots
					// null instead of throwing.
					PlayerProfiles[i] = profiles[i];
				}

				if (helpProfiles != null && i < helpProfiles.Length)
				{
					HelpPlayerProfiles[i] = helpProfiles[i];
				}
			}
		}

		// チュートリアル
		if (BattleSettings.TutorialId != 0)
		{
			// Only assigned for tutorial battles; otherwise the field keeps its prior value.
			// InstantiateCoroutine later replaces it with Battle.TutorialController.
			tutorialController = TutorialBattleUtils.Play(BattleSettings.TutorialId);
		}

		//戦闘ルールを設定する
		Battle = new BattleContext();
		// Resume data takes precedence over replay data. Battle.Setup receives at most one of the
		// two, and a fresh battle receives neither.
		if (BattleResume != null)
		{
			Battle.Setup(BattleSettings, QuestStatus, aiDatabase, cardDatabase, diceDatabase, battleItemDatabase, challengeDatabase, ClientIndex, tutorialController, NetworkClient, BattleResume, null);
		}
		else if (BattleReplay != null)
		{
			Battle.Setup(BattleSettings, QuestStatus, aiDatabase, cardDatabase, diceDatabase, battleItemDatabase, challengeDatabase, ClientIndex, tutorialController, NetworkClient, null, BattleReplay);
		}
		else
		{
			Battle.Setup(BattleSettings, QuestStatus, aiDatabase, cardDatabase, diceDatabase, battleItemDatabase, challengeDatabase, ClientIndex, tutorialController, NetworkClient, null, null);
		}

		//ネット通信設定
		//コールバック登録
		Battle.OnPlayerTurnStart = OnPlayerTurnStart;

		//リソース管理
		BattleResources = gameObject.AddComponent<BattleResources>();
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad BattleResource" + "\t\t\t");
		BattleResources.Setup(BattleSettings, Battle);

		//シャドウの範囲の設定
		this.prevShadowDistance = QualitySettings.shadowDistance;
		// QualitySettings is global, so the previous shadow distance is kept in prevShadowDistance
		// before being replaced.
		QualitySettings.shadowDistance = ShadowDistance;

		//チャットのフラグ設定
		this.IsChatEnabled = ((tutorialController == null) || tutorialController.NoChat == false) && Battle.IsReplaying == false;
		// チャットの可否チェック
		TutorialManager tm = EngineSingleton<TutorialManager>.Instance;
		// Chat needs every one of these: no tutorial or a tutorial without NoChat, no replay, and
		// an unlocked home menu. For example, a replay with no tutorial still ends with chat
		// disabled.
		if (tm.IsHomeMenuUnlocked == false)
		{
			this.IsChatEnabled = false;
		}

		// 状態に合わせてチャットの表示状態を更新する
		if (this.IsChatEnabled == true)
		{
			// Chat is shown with CardSelectionWaitTime as its argument.
			EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.ShowChat(CardSelectionWaitTime);
		}
		else
		{
			EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().Chat.HideChat();
		}

		//バトルのBGM再生を変数にいれる
		battleBGMNormal = (int)QuestBgmUtils.GetBgmId(QuestData.BgmType);

		//プレイヤーステータス(画面上メニュー)を表示しておく。
		PlayerStatusRoot playerStatus = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus;
		// The status menu is shown with info updates frozen here. Setup_Tick step 3 hides it again
		// once the UI exists.
		if(playerStatus != null)
		{
			// 表示
			playerStatus.ShowMenu();

			// 情報の更新を行わないように設定する
			playerStatus.DisableUpdateInfo = true;			
		}

		//終了時間
		MachikoroClient.DispCurrentTimeLog("BattleScene Setup_Enter() end");
	}

	// SetUpが終了した際の処理
	// 待機状態を解除してターン開始する
	public void Setup_Exit(StateMachine sm)
	{
		// リソース作成が終了した事を知らせる
		SetUpComplete();

		// 全てのアナウンス表示を可能な通常状態に設定しておく
		ResetDisableAnnounce();

		//解析状況送信
		AnalysisManager.BattleStart(BattleSettings.QuestId , BattleSettings.IsRankingBattle);

		// Called with false after the completion notice, the announce reset and the analytics
		// start.
		EngineSingleton<PhotonManager>.Instance.SendAcks(false);

		MachikoroClient.DispCurrentTimeLog("BattleScene Setup_Exit()");
	}

	// セットアップ
	public void Setup_Tick(StateMachine sm)
	{
		//ステップ分けの順番でセットアップ行う
		switch (sm.CurrentState.Step)
		{
			// Each case does its work and then either increments Step or breaks without
			// incrementing. Breaking without incrementing makes the same case run again on the
			// next tick, which is how steps 1 and 2 wait.
			case 0:
				// リジューム情報保存
				// 場合によっては保存が必要なので、準備をしておく
				if (Battle.SavesResumeData == true)
				{
					// チュートリアル完了前の場合は、書き込みをしないようにする
					bool isTutorial = EngineSingleton<TutorialManager>.Instance.IsHomeMenuUnlocked == false;

					// Resume data is never prepared before the home menu is unlocked, even if the
					// battle asks for it.
					if (isTutorial == false)
					{
						// The manager is kept only when the battle also saves resume commands.
						// Otherwise this.BattleResumeDataManager stays null from Setup_Enter.
						BattleResumeDataManager manager = EngineSingleton<BattleResumeDataManager>.Instance;
						if (Battle.SavesResumeCommands == true)
						{
							// A new battle starts its own save; a resumed one keeps the one it was loaded from.
							if (!Battle.IsResumeMode) { manager.Setup(); }
							this.BattleResumeDataManager = manager;
						}
					}
				}
                // Advances whether or not anything was saved, so step 0 runs exactly once.
                sm.CurrentState.Step++;
                break;

            case 1:
                //リソースのロード完了かのチェック
                if (!BattleResources.IsLoadComplete)
                {
                    // Leaves Step at 1, so the load check repeats on every tick until the
                    // resources report completion.
                    break;
                }
				MachikoroClient.DispCurrentTimeLog("BattleSceneLoad BattleResources Load end" + "\t\t\t");

				// Reset before the coroutine starts so that step 2 waits for this run's completion
				// flag and not an earlier one.
				IsInstantiatedData = false;
				//リソースの生成
				StartCoroutine ("InstantiateCoroutine");
				//ステップ加算
				sm.CurrentState.Step++;
				break;
            case 2:
                // InstantiateCoroutine sets IsInstantiatedData only as its last statement, so
                // passing this check means every object it creates exists.
                if (!IsInstantiatedData)
                {
                    break;
                }
				MachikoroClient.DispCurrentTimeLog("BattleSceneLoad InstantiateCoroutine end" + "\t\t\t");
                // Only after this step may step 3 use enemyInfo, turnPlayerList, autoPlayWindow,
                // statusEffect, orderWindow and the other objects the coroutine assigns.
                sm.CurrentState.Step++;
                break;

            //Instantiateでリソースが生成された後の処理
			case 3:
				//敵情報のUIのセットアップ
				enemyInfo.SetBattleContext(Battle, this);

				//敵のチャット表示//
				enemyInfo.ShowChatButton(false , false);

                //ステージ操作のカメラ有効を設定//
				SetTouchedStageEnable(false);

				//戦闘プレイヤー選択リストの設定//
				playerSelectWindow.SetupList();

                //戦闘プレイヤーリスト設定//
				turnPlayerList.SetBattleContext(Battle);
				// The turn list is bound to Battle first and then hidden, so it already has its
				// context when it is shown later.
				turnPlayerList.gameObject.SetActive(false);

				//奇跡表示を非アクティブに//
				miracleEffect.RootObj.SetActive(false);

				//連続攻撃表示を非アクティブに//
				comboEffect.gameObject.SetActive(false);

				//戦闘開始タイトル表示を非アクティブに//
				startTitle.gameObject.SetActive(false);

				//オートプレイを非アクティブに//
				autoPlayWindow.SetBattleContext(Battle);
				// Like the turn list, the auto-play window gets Battle before it is deactivated.
				autoPlayWindow.gameObject.SetActive(false);

				//ターン中のボタン情報を初期化////
				turnButtons.HideAll();

				//リプレイ中はターン終了ボタンを有効化しない
				turnButtons.SetReplayEnabled(Battle.IsReplayMode);

				//特殊演出のセットアップ//
				statusEffect.Setup(Battle, this.BattleResources);

				//ターンの順番//
				orderWindow.SetContext(Battle);

				//戦闘ポジションウィンドウを非アクティブに
				RegisterButtons(orderWindow.gameObject);
				// The order window's buttons are registered before the window is hidden.
				orderWindow.HideMenu();

				//次のステップに移行//
				sm.CurrentState.Step++;

				// Tipsメニューが存在する場合は非表示に切り替える
				SystemUi systemUi = EngineSingleton<UIManager>.Instance.GetSystemUi();
				// The Tips menu is optional, so both the system UI and its root are checked before
				// hiding.
				if(systemUi != null && systemUi.TipsMenuRoot != null)
				{
					systemUi.TipsMenuRoot.HideMenu();
				}

				// 戦闘中はプレイヤー情報を表示しないため、
				// 通常時には表示状態になっている可能性があるので、
				// ここで強制的に非表示状態にする。
				PlayerStatusRoot playerStatus = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().PlayerStatus;
				if(playerStatus != null)
				{
					playerStatus.HideMenu();
				}

				// バトル用TOPメニューのセットアップ
				UiScene.BattleTopMenuViewModel topViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.BattleTopMenuViewModel>((int)UiSceneId.BattleTopMenu);
				// The view model is set up before CreateScene so that the new BattleTopMenu scene
				// starts from populated data.
				topViewModel.Setup();

				// シーン化リクエスト
				EngineSingleton<UiSceneManager>.Instance.CreateScene((int)UiSceneId.BattleTopMenu, -1, false);

				// Step was incremented earlier in this case, so the next tick goes to step 4.
				break;

			case 4:

				//戦闘BGMの再生
				PlayBattleBGM(BGMType.Normal);

				//次の状態に移行//
				if (Battle.IsResumeMode)
				{
					// Resume mode enters ResumeEntry instead of Entry, so Entry_Enter's landmark
					// and tutorial setup does not run on this path.
					sm.ReserveState((int)State.ResumeEntry);
				}
				else
				{
					sm.ReserveState((int)State.Entry);
				}
 
				break;
		}
	}

	//リソース生成コルーチン
	private IEnumerator InstantiateCoroutine() {

		// battleMapRoot作成
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad InstantiateCoroutine" + "\t\t\t");
        // The map gets its own root under the scene root, separate from the stage, the light and
        // the dice objects.
        battleMap = new GameObject("mapRoot");
		battleMap.transform.parent = Engine.SceneRoot.transform;

		// Map生成
		GameObject map = InstantiatePrefab(BattleResources.MapPrefab, this.battleMap, true);
        // The map prefab may lack a BattleBG; the resource and sky setup runs only when one is
        // present.
        BattleBG battleBG = map.GetComponent<BattleBG>();
        if (battleBG != null)
        {
            battleBG.SetBattleResources(BattleResources);
            battleBG.SetSkyMaterialTexture();
        }

		// Stage生成
		GameObject stagePrefab = GetScenePrefab("BattleStage");
		GameObject stageParent = InstantiatePrefab(stagePrefab, Engine.SceneRoot, true);
		// battleStage.Setup starts here, and the coroutine waits for battleStage.IsSetup near its
		// end before reading stage positions.
		battleStage = stageParent.GetComponent<BattleStage>();
		battleStage.Setup(this);

		// lightRoot作成
		GameObject lightParent = new GameObject("lightRoot");
		lightParent.transform.parent = Engine.SceneRoot.transform;
		{
			// ライティング生成
			GameObject obj = InstantiatePrefab(BattleResources.LightPrefab, lightParent, true);
			// battleLight must come from the light prefab, because SetupLights is called on it
			// with QuestData.MapTime right after.
			battleLight = obj.GetComponent<BattleLights>();
		}

		// ライティング初期化
		battleLight.SetupLights(QuestData.MapTime);

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		// Map生成Flag
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad Map " + "\t\t\t");
		// Each yield return null pauses the coroutine until the next frame, which spreads the
		// instantiation cost across frames.
		yield return null;

		// Overlay生成
		GameObject prefab = BattleResources.Prefabs[7];
		{
			GameObject instance = InstantiateUiPrefab(prefab, true);
			BattleStageOverlay = instance.GetComponent<BattleStageOverlay>();
		}
		BattleStageOverlay.Setup(this);

		// Overlay生成Flag
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad Overlay" + "\t\t\t");
		yield return null;

		// log生成
		GameObject logPrefab = BattleResources.Prefabs[1];
		{
			GameObject instance = InstantiateUiPrefab(logPrefab, true);
			battleLog = instance.GetComponent<KludgyBattleLog>();
		}
		battleLog.Setup(this);

		// log生成Flag
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad Log" + "\t\t\t\t\t");
		yield return null;

		// バトル開始Pref
		GameObject gameStartPrefab = BattleResources.Prefabs[0];
		GameObject gameStartInstance = InstantiateUiPrefab(gameStartPrefab, true);
		LoopAnimController[] controllers = gameStartInstance.GetComponentsInChildren<LoopAnimController>(true);
		// Only the first LoopAnimController of the start prefab is kept, so the prefab must
		// contain at least one; the win and lose prefabs keep their whole arrays.
		battleGameStartAnimControllers = controllers[0];

		// バトル勝利
		GameObject fightWinPrefab = BattleResources.Prefabs[3];
		{
			GameObject instance = InstantiateUiPrefab(fightWinPrefab, true);
			battleGameWinAnimControllers = instance.GetComponentsInChildren<LoopAnimController>(true);
		}

		// バトル敗北
		GameObject fightLosePrefab = BattleResources.Prefabs[4];
		{
			GameObject instance = InstantiateUiPrefab(fightLosePrefab, true);
			battleGameLoseAnimControllers = instance.GetComponentsInChildren<LoopAnimController>(true);
		}

		// タイトル生成Flag
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad StartWinLose" + "\t\t\t");
        yield return null;

		// BattleValueの取得
		GameObject battleValuePrefab = BattleResources.Prefabs[2];
		{
			GameObject instance = InstantiateUiPrefab(battleValuePrefab, true);
			// The dice value and the reroll dice both come from children of the same instance,
			// searched including inactive objects.
			battleDiceValue = instance.GetComponentInChildren<BattleDiceValue>(true);

			// リロールダイスの取得
			battleRerollDice = instance.GetComponentInChildren<BattleRerollDice>(true);
		}

		// Dice生成
		{
			GameObject battleRolledDicePrefab = BattleResources.Prefabs[5];
			// The array has four slots but the loop fills PlayerSettings.Length of them. That
			// requires at most four players, and unused slots stay null.
			battleRolledDice = new BattleRolledDice[4];

			int playerCount = BattleSettings.PlayerSettings.Length;
			for (int i = 0; i < playerCount; ++i)
			{
				// インスタンス
				GameObject instance = InstantiatePrefab(battleRolledDicePrefab, Engine.SceneRoot, true);
				battleRolledDice[i] = instance.GetComponent<BattleRolledDice>();

				// セットアップ
				int diceId = BattleSettings.PlayerSettings[i].DiceId;
				// Each player's rolled dice is set up with the DiceId from that player's settings.
				battleRolledDice[i].SetUpDice(diceId, false);
			}
		}

		//Serverモデルの中にある、playerがnullでない場合、ステータスの表示をさせる
		yield return null;

		// Player status is configured only when the server model has a player. Otherwise
		// playerStatus keeps its earlier value, which is later passed to battleResult.
		if (MachikoroClient.ViewModel.ServerModel.player != null)
		{
  		    //プレイヤーステータスの取得
  		    GlobalMenuUi globalUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
			if(globalUi != null)
			{
				playerStatus = globalUi.PlayerStatus;
			}
  		    // バトル用のプレイヤー情報を表示に適用する
            playerStatus.SetPlayerInfo(MachikoroClient.ViewModel.PlayerInfo);

            playerStatus.SetVisiblePlayerIcon(true);
  		    playerStatus.HideMenu();
		}
		//チュートリアル//
		tutorialController = Battle.TutorialController;

		// MedalEffect生成用のプレハブ取得
		medalEffects = new BattleMedalEffect[medalEffectNum];
		{
			GameObject medalEffectPrefab = BattleResources.Prefabs[26];
			GameObject prefabSub = BattleResources.Prefabs[28];
			GameObject medalRoot = new GameObject("medalRoot");
			medalRoot.transform.SetParent(Engine.SceneRoot.transform);

			// With a null main prefab the medal root is still created, but every medalEffects
			// entry stays null. The sub prefab is used without its own null check.
			if (medalEffectPrefab != null)
			{
				// MedalEffect生成
	            for (int i = 0; i < medalEffects.Length; ++i)
	            {
	                GameObject instance = InstantiatePrefab(medalEffectPrefab, medalRoot, false);
	                GameObject subInstance = InstantiatePrefab(prefabSub, medalRoot, false);
	                medalEffects[i] = instance.GetComponent<BattleMedalEffect>();
	                medalEffects[i].SubParticle = subInstance.GetComponent<ParticleSystem>();

                    // Yields after even indices only. For example, medalEffectNum 5 yields after i
                    // = 0, 2 and 4, spreading the work over three extra frames.
                    if( i % 2 == 0 )
                    {
                        MachikoroClient.DispCurrentTimeLog("BattleSceneLoad MedalEffect" + i + "\t\t\t");
                        yield return null;
                    }
                }
	        }
		}
    
		// TurnIncome表示用Pref
		{
			GameObject incomeEffectPrefab = BattleResources.Prefabs[32];
			// turnIncomeEffect stays unassigned when this prefab is null, yet the block below
			// parents to it, so a non-null prefab 27 needs prefab 32 as well.
			if (incomeEffectPrefab != null)
			{
				// 生成
				GameObject instance = InstantiatePrefab(incomeEffectPrefab, Engine.SceneRoot, false);
				turnIncomeEffect = instance.GetComponent<BattleTurnIncomeEffect>();
			}
		}
    
		// TurnIncome表示用メダルエフェクト
		{
			GameObject medalEffectPrefab = BattleResources.Prefabs[27];
			GameObject prefabSub = BattleResources.Prefabs[29];

			if (medalEffectPrefab != null)
			{
				// 生成
				GameObject instance = InstantiatePrefab(medalEffectPrefab, this.turnIncomeEffect.gameObject, false);
                GameObject subInstance = InstantiatePrefab(prefabSub, this.turnIncomeEffect.gameObject, false);
                turnIncomeMedalEffect = instance.GetComponent<BattleMedalEffect>();
                turnIncomeMedalEffect.SubParticle = subInstance.GetComponent<ParticleSystem>();
                // Halves the sub-particle delay of this one effect only; the pooled medalEffects
                // keep their own delays.
                turnIncomeMedalEffect.SubParticleDelayTime *= 0.5f;

                // キャラの後ろに表示する設定
				instance.transform.localRotation = Quaternion.AngleAxis(90.0f, Vector3.right);
                subInstance.transform.localRotation = Quaternion.AngleAxis(90.0f, Vector3.right);
			}
		}
		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad TurnIncome, MedalEff2" + "\t\t\t");
        yield return null;

		// 敵情報
		GameObject battleEnemyPrefab = GetUiPrefab("BattleEnemyWindow");
		GameObject battleEnemyWindow = InstantiateUiPrefab(battleEnemyPrefab, true);
		enemyInfo = battleEnemyWindow.GetComponentInChildren<BattleEnemyInfoRoot>();
		RegisterButtons(battleEnemyWindow);

		// Four destination positions, one per possible player, filled by
		// updatePlayerStatusPosList.
		PlayerEffectDestPosList = new Vector3[4];
		this.updatePlayerStatusPosList();

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad EnemyWindow" + "\t\t\t\t");
        yield return null;

		// 勝利情報
		GameObject resultPrefab = GetUiPrefab("BattleResult");
		{
			GameObject instance = InstantiateUiPrefab(resultPrefab, true);
			battleResult = instance.GetComponentInChildren<BattleResult>();
		}
		// Receives whichever PlayerStatusRoot playerStatus currently holds.
		battleResult.SetPlayerStatus(playerStatus);

		List<PlayerProfileViewModel> teamPlayer = new List<PlayerProfileViewModel>();
		PlayerProfileViewModel helpPlayer = null;

		// Finds the first human slot that belongs to this client. If there is none, clientPlayer
		// stays -1 and helpPlayer stays null.
		int clientPlayer = -1;
		for(int i = 0 ; i < this.Battle.PlayerCount ; ++i)
		{
			if (this.Battle.IsClientPlayer(i) == true && this.Battle.IsNpc(i) == false)
			{
				clientPlayer = i;
				helpPlayer = this.HelpPlayerProfiles[i];
				break;
			}
		}
		
		// Team and raid battles list the client's human teammates. For example, with the client in
		// slot 0, a human ally in slot 2 and an NPC ally in slot 1, teamPlayer holds only
		// PlayerProfiles[2].
		if (Battle.IsTeamBattle == true || Battle.IsRaidBattle == true)
		{
			for (int i = 0; i < Battle.PlayerCount; i++) 
			{
				if (i != clientPlayer &&
					Battle.IsSameTeam (i, clientPlayer) && this.Battle.IsNpc(i) == false) 
				{
					teamPlayer.Add (PlayerProfiles [i]);
				}
			}
		}

		// Gets the battle id, the context, the human teammates and the help profile of the
		// client's human slot.
		battleResult.SetUp(BattleId, Battle, teamPlayer, helpPlayer);

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad BattleREsult" + "\t\t\t\t");
        yield return null;

		// 奇跡
		GameObject miraclePrefab = GetUiPrefab("Miracle");
		{
			GameObject instance = InstantiateUiPrefab(miraclePrefab, true);
			miracleEffect = instance.GetComponentInChildren<MiracleEffect>();
		}

		// BattleInfoWindow
		GameObject battleInfoWindowPrefab = GetUiPrefab("BattleInfoWindow");
		{
		    GameObject instance = InstantiateUiPrefab(battleInfoWindowPrefab, true);
		    battleInfoWindow = instance.GetComponentInChildren<BattleInfoWindow>();
		}

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad Miracle, BattleInfo" + "\t\t\t");
        yield return null;

		// 連続攻撃表示用
		GameObject battleComboPref = GetUiPrefab("BattleCombo");
		{
			GameObject instance = InstantiateUiPrefab(battleComboPref, true);
			comboEffect = instance.GetComponentInChildren<BattleCombo>(true);
		}

		// 対象選択ウィンドウ
		GameObject playerSelectPrefab = GetUiPrefab("BattlePlayerSelect");
		{
			GameObject instance = InstantiateUiPrefab(playerSelectPrefab, true);
			playerSelectWindow = instance.GetComponentInChildren<BattlePlayerSelect>(true);
		}
        // The player-select window is bound to Battle and hidden right away; step 3 later builds
        // its list with SetupList.
        playerSelectWindow.SetBattleContext(Battle, this);
        playerSelectWindow.HideMenu();

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad Combo, PlayerSelect" + "\t\t\t\t");
        yield return null;

		// ダイスゲージ
		GameObject diceGaugePrefab = GetUiPrefab("BattleDiceGauge");
		{
			GameObject instance = InstantiateUiPrefab(diceGaugePrefab, true);
			diceGauge = instance.GetComponentInChildren<BattleDiceGauge>(true);
		}

		//所持しているダイスの取得
		int index = ClientPrimaryPlayerIndex;
		// The drag dice always uses the dice of the client's primary player slot, not of every
		// client-controlled slot.
		BattleDragDice diceDrag = new BattleDragDice(this.BattleResources, BattleSettings.PlayerSettings[index].DiceId);
		diceGauge.SetDragDice(diceDrag);

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad DiceGauge" + "\t\t\t\t\t\t\t");
        yield return null;

		// チャット
		chatList = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi().ChatStamp;

		// ターン名簿
		GameObject turnListPrefab = GetUiPrefab("BattleNumTurn");
		{
			GameObject instance = InstantiateUiPrefab(turnListPrefab, true);
			turnPlayerList = instance.GetComponentInChildren<BattleTurnPlayerList>(true);
		}

		// 戦闘開始タイトル
		GameObject beginTitlePrefab = GetUiPrefab("BattleStartTitle");
		{
			GameObject instance = InstantiateUiPrefab(beginTitlePrefab, true);
			startTitle = instance.GetComponentInChildren<BattleStartTitle>(true);
		}

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad Chat, Turn, StartTitle" + "\t\t\t");
        yield return null;

		// オートプレイ
		GameObject autoPlayPrefab = GetUiPrefab("BattleAutoPlay");
		{
			GameObject instance = InstantiateUiPrefab(autoPlayPrefab, true);
			autoPlayWindow = instance.GetComponentInChildren<BattleAutoPlayWindow>(true);
		}

		// 自身のターンボタン
		GameObject myTurnButtonPrefab = GetUiPrefab("BattleMyTurnButton");
		{
			GameObject instance = InstantiateUiPrefab(myTurnButtonPrefab, true);
			turnButtons = instance.GetComponentInChildren<BattleTurnButtons>();
			RegisterButtons(instance);
		}
		// Turn buttons are set up here; step 3 later hides them all and sets their replay state.
		turnButtons.Setup(Battle);

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad AutoPLay, TurnButtons" + "\t\t\t");
        yield return null;
		
		// スキルカード使用
		GameObject magicUsePref = GetUiPrefab("CharacterCardUse");
		{
			GameObject instance = InstantiateUiPrefab(magicUsePref, true);
			magicCardScene = instance.GetComponentInChildren<BattleMagicCardScene>();
		}

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad CharaCardUse" + "\t\t\t");
        yield return null;
		
		// 特殊演出
		GameObject statusEffectPrefab = GetUiPrefab("BattleStatusEffectRoot");
		{
			GameObject instance = InstantiateUiPrefab(statusEffectPrefab, true);
			statusEffect = instance.GetComponent<BattleStatusEffect>();
		}
		// The status effect is registered with BattleResources here, and step 3 calls
		// statusEffect.Setup with the same resources.
		BattleResources.SetStatusEffectManager(statusEffect);

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad StatusEffect" + "\t\t\t");
        yield return null;

		// ターンの順番
		GameObject orderWindowPrefab = GetUiPrefab("BattleOrderPosition");
		{
			//生成
			GameObject instance = InstantiateUiPrefab(orderWindowPrefab, true);
			orderWindow = instance.GetComponentInChildren<BattleOrderRoot>(true);
		}

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad OrderPos" + "\t\t\t");
        yield return null;

		// レンタルフレンドカード
		GameObject rentalCutInPrefab = GetUiPrefab("BattleRentalFriendCardCutIn");
		{
			//生成
			GameObject instance = InstantiateUiPrefab(rentalCutInPrefab, true);
			// No yield follows this block, so the rental cut-in and the dice-roll navigation are
			// created in the same frame.
			rentalCardCutIn = instance.GetComponent<BattleRentalCardCutIn>();
		}

		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad FriendCard" + "\t\t\t");

		// キャラ発言
		GameObject diceRollNavigatePrefab = GetUiPrefab("BattleDiceRollNavigate");
		{
			// 生成
			GameObject instance = InstantiateUiPrefab(diceRollNavigatePrefab, true);
			diceRollNavigate = instance.GetComponentInChildren<DiceRollNavigate>(true);
		}
		//ロードでのオブジェクト生成の重さを下げるために、ループ中に少しずつ作成していっている
		MachikoroClient.DispCurrentTimeLog("BattleSceneLoad DiceRollNavigate" + "\t\t\t");

		// ステージ生成を待機
		while (battleStage.IsSetup == false)
		{
			// Polls once per frame until the stage started earlier reports IsSetup, because
			// GetLocPosition below needs a ready stage.
			yield return null;
		}

		// With rate at 1.0 each camera's Pos.x equals its column's x.
		float rate = 1.0f;
		// Picks the middle row by integer division. TotalRowCount 5 gives row 2, and 4 gives row
		// 1.
		int row = (Battle.Stage.TotalRowCount - 1) / 2;
		Vector3 rightLimit = battleStage.GetLocPosition((BattleSettings.MapWidth - 1), row);
		battleCameraController = FindObjectOfType<BattleCameraController>();
		// One camera entry per dice value, so DiceAreaCamera needs at least MapWidth entries. For
		// example, dice value 1 uses index 0 and column 0.
		for (int diceValue = 1; diceValue <= BattleSettings.MapWidth; diceValue++)
		{
			int diceValueIndex = diceValue - 1;
			Vector3 lookAt = battleStage.GetLocPosition(diceValueIndex, row);
			BattleCameraController.CameraParams cameraParam = battleCameraController.DiceAreaCamera[diceValueIndex];
			// The interpolation rate is halved, and the camera position and look-at point are
			// aligned on the column's x.
			cameraParam.InterpRate *= 0.5f;
			cameraParam.Pos.x = lookAt.x * rate;
			cameraParam.LookAt.x = lookAt.x;
		}

		// DataのInstantiate終了
		IsInstantiatedData = true;
	}

	//戦闘開始
	public void Entry_Enter(StateMachine sm)
	{
		// フェード終了
		Engine.TransitionManager.EndTransition();

		// メインカメラを有効化
		Engine.SetEnbaleMainCamera(true);

		// カメラの初期化
		// オープニング
		this.battleCameraController.SetAnimCamera("BattleCamOpeningClip");

		// 戦闘準備が完了したプレイヤーの数にNPCの数を加算（Skip処理に必要）
		for(int i = 0 ; i < this.Battle.PlayerCount ; ++i)
		{
			// PreparedPlayerCount is added to, not reset, so each NPC counts as already prepared.
			// Two NPCs among four players add 2.
			if(this.Battle.IsNpc(i) == true)
			{
				this.PreparedPlayerCount++;
			}
		}

		// ダイスの数値を初期化
		lastDiceNum = 1;

		//ランドマークの建築済みを取得//
		for (int i = 0; i < this.Battle.LandmarkCount; ++i)
        {
			// Landmarks are walked by index into LandmarkBattleCardIdList, and each card id is
			// resolved to a stage location.
			ulong battleCardId = this.Battle.LandmarkBattleCardIdList[i];
			Location location = this.Battle.Stage.GetLocation(battleCardId);
			// A landmark with no valid location joins neither list.
			if (location.IsValid == false)
			{
				continue;
			}
			PlacementInfo placementInfo = this.Battle.Stage.GetPlacementInfo(location);
			// The assert reports a missing placement, and the check after it still skips that
			// landmark instead of dereferencing null.
			this.Battle.checkAssert(placementInfo != null);
			if (placementInfo != null)
			{
				// Both lists store the landmark index i, not the card id. Activated landmarks
				// count as already built; the rest become objectives.
				if (placementInfo.IsActivated == true)
				{
					// ランドマーク建築済みカード
					this.preBuildLandMarks.Add(i);
				}
				else
				{
					// ランドマークのインデックスを取得
					this.objectiveLandMarks.Add(i);
				}
			}
		}

		// チュートリアルの初期配置チェック
		if (this.tutorialController != null && this.tutorialController.SkipIntro == true)
		{
			// 初期配置を配置する
			if(this.tutorialController.InitialCards != null)
			{
				// InitialCards is indexed by player slot, so Battle.Players must have at least as
				// many entries.
				for(int playerIndex = 0 ; playerIndex < this.tutorialController.InitialCards.Length ; ++playerIndex)
				{
					//プレイヤーインデックスを指定して初期配置カードリストを取得
					TutorialBattleBase.SInitialCards initialCards = this.tutorialController.InitialCards[playerIndex];
					PlayerViewModel player = this.Battle.Players[playerIndex];
					for(int cardIndex = 0 ; cardIndex < initialCards.cardBiDs.Length ; ++cardIndex)
					{
						//プレイヤー,カードインデックスを指定して配置カードを取得
						string cardBid = initialCards.cardBiDs[cardIndex];
						// Tutorial cards are named by string ids and resolved to battle card ids
						// in the player's talon.
						ulong cardId = player.GetBattleCardIdInTalon(cardBid);

						//各カードの有効稼働ダイス目最小値取得
						CardViewModel card = this.Battle.GetBattleCard(cardId);
						// The first coordinate is the card's lowest dice value minus one, and the
						// second comes from locations. For example, DiceValueMin 3 with locations
						// entry 1 gives Location(2, 1).
						Location location = new Location(card.Battle.DiceValueMin - 1, initialCards.locations[cardIndex]);

						// カードをロケーションに移動
						this.Battle.DirectPlacePlayerCardForTutorial(playerIndex, cardId, location);
						// Counts every card placed here in the player's InitialSetupCount.
						player.InitialSetupCount++;
					}
				}
	          }
	
			// Runs once after every tutorial card is placed, and only when the tutorial skips its
			// intro.
			this.PlaceAllCardInStageModel();
		}

		// 初期配置時に必要な手札演出を実行しておく
		enemyInfo.LockHandCardView(0);

		// 事前にGCを走らせておく、バトル開始時にタイマー処理が動き始める端末があるため。
		System.GC.Collect();

		// ゲーム開始
        IsGameStarted = true;
	}

	//戦闘開始処理の終了
	public void Entry_Exit(StateMachine sm)
	{
		// カードの見た目を元に戻す。
		enemyInfo.NormalHandCardView(0);
	}
}
