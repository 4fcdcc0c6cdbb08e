/*
 * Holds the battle scene's shared state and helpers: timing constants, UI and stage references,
 * the mapping between players and screen seats, log printing, input checks and message waiting.
 * Seat mapping converts between the battle model's player index and the on-screen position index
 * through two fixed tables rotated by ClientPosIndex. updatePlayerStatusPosList projects each
 * player panel's canvas position through the main camera onto camera-facing planes to get the
 * world positions where per-player effects appear and spawn. Every log helper ends in
 * printLogCore, which clears the waiting-log flag, so only PrintWatingLogFormat leaves it set.
 * State queries read the state machine and fall back to State.None when it is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Machikoro;
using Machikoro.Battle;
using Machikoro.Battle.Message;
using UI;


public partial class BattleScene : SceneBase {
	/// <summary>
	/// Log timings are in seconds and are passed to battleLog.Print. Default logs become skippable
	/// almost at once and close after 1.5 s. Important logs stay unskippable for 2 s and have a
	/// close time of 0.
	/// </summary>
	public const float DefaultLogUnskippableTime = 0.001f;
	public const float DefaultLogCloseTime = 1.5f;
	public const float ImportantLogUnskippableTime = 2f;
	public const float ImportantLogCloseTime = 0f;
	public const float PlayerTurnStartLogTime = 1f;
	public const float RollDiceWaitTime = 1.5f;
	public const float CardSelectionWaitTime = 0.6f;
	public const float MiracleWaitTime = 1.5f;

	public CardDatabase CardDatabase;
	public DiceDatabase DiceDatabase;
	public BattleResources BattleResources;

	GameObject battleMap;
	KludgyBattleLog battleLog;
	BattleDiceValue battleDiceValue;
	public BattleRerollDice battleRerollDice;
	BattleRolledDice[] battleRolledDice;
	LoopAnimController battleGameStartAnimControllers;
	LoopAnimController[] battleGameWinAnimControllers;
	LoopAnimController[] battleGameLoseAnimControllers;
	BattleCameraController battleCameraController;
	public BattleStage battleStage;
	BattleLights battleLight;
	BattleStageOverlay BattleStageOverlay;
	GameObject[] avatarModels = new GameObject[4];
	int medalEffectNum = 40;
	int medalEffectIndex;
	BattleMedalEffect[] medalEffects;
	BattleTurnIncomeEffect turnIncomeEffect;
	BattleMedalEffect turnIncomeMedalEffect;
	public BattleEnemyInfoRoot enemyInfo;
	public BattleResult battleResult;
	public PlayerStatusRoot playerStatus;
	public MiracleEffect miracleEffect;
	public BattleInfoWindow battleInfoWindow;
	public BattleCombo comboEffect;
	public BattlePlayerSelect playerSelectWindow;
	public BattleDiceGauge diceGauge;
	public ChatStampRoot chatList;
	public BattleTurnPlayerList turnPlayerList;
	public BattleStartTitle startTitle;
	public BattleAutoPlayWindow autoPlayWindow;
	public BattleTurnButtons turnButtons;
	public BattleMagicCardScene magicCardScene;
	public BattleStatusEffect statusEffect;
	public BattleOrderRoot orderWindow;
	public BattleRentalCardCutIn rentalCardCutIn;
	public DiceRollNavigate diceRollNavigate;
	bool isBattleChat;

	TutorialBattleBase tutorialController;
	public TutorialBattleBase TutorialController { get { return tutorialController; } }

	public ulong BattleId { get; private set; }
	public BattleSettings BattleSettings { get; private set; }
	public BattleResume BattleResume { get; private set; }
	public BattleReplay BattleReplay { get; private set; }
	public BattleResumeDataManager BattleResumeDataManager { get; private set; }

	public bool IsChatEnabled { get; private set; }
	/// <summary>
	/// Relies on the State enum order: any state from GameIdle onward allows opening a profile,
	/// unless the scene is ending.
	/// </summary>
	bool IsEnableOpenProfile { get { return GetCurrentState() >= BattleScene.State.GameIdle && !IsEnding; } }

	public bool IsEnding {
		// The reserved state is checked too, so a pending switch into an ending state already
		// counts as ending before the state machine enters it.
		get { return IsEndingState(GetCurrentState()) || IsEndingState(GetReservedState()); }
	}

	PhotonClient NetworkClient;
	public BattleLocalConfig LocalConfig;

	QuestData QuestData;
	QuestStatusViewModel QuestStatus;
	public bool IsInstantiatedData { get; private set; }
	int PlayerCount;
	int NpcCount;
	public PlayerProfileViewModel[] PlayerProfiles;
	public PlayerProfileViewModel[] HelpPlayerProfiles;
	int ClientIndex;
	int ClientPrimaryPlayerIndex;
	int ClientPosIndex;
	public bool IsGameStarted { get; private set; }
	int PreparedPlayerCount;
	int LandmarkIndex;

	public BattleContext Battle;
	BattleMessage lastMessage;
	RollDice lastRollDiceMessage;
	FixDiceValue lastFixDiceValueMessage;
	Machikoro.Battle.Message.CardEffectTarget lastCardEffectTargetMessage;
	float waitTimer;
	float unskippableTimer;
	public bool IsAwayFromKeyboard { get; private set; }
	public bool IsAwayFromKeyboardInState { get; private set; }
	public bool IsTimeOutInState { get; private set; }
	public bool IsTappedInState { get; private set; }
	float BattleTime;
	bool isPrintingWaitingLog;

	public Vector3[] PlayerEffectPosListInCanvas;
	public Vector3[] PlayerEffectDestPosList = new Vector3[Constant.MaxPlayers];   //バトルプレイヤー演出表示場所
	public Vector3[] PlayerEffectSpawnPosList = new Vector3[Constant.MaxPlayers];  //バトルプレイヤー演出生成場所
	public Vector3[] PlayerEffectFarSpawnPosList = new Vector3[Constant.MaxPlayers];
	public Vector3 MasterEffectPos = Vector3.zero;
	public Vector3 StageCenterEffectPos = Vector3.zero;
	public Vector3 SystemEffectPos = new Vector3(0, 0, 1);

	public float PlayerEffectPosCameraDistance = 200f;
	public float PlayerEffectPosPlaneDegreeX = -40f;
	public float PlayerEffectPosPlaneDistance = -100;
	public float MasterEffectPosPlaneDistance = -10;
	public float StageCnterEffectPosPlaneDistance = -10;
	Vector3 PlayerEffectDestPosOffset = new Vector3(-32, -8, 0);	// 効果表示した場所に移動してたときとの差分
	Vector3 PlayerEffectSpawnPosOffset = new Vector3(32, 32, 0);	// 物体の表示位置ではなく、スポーンさせるアバター座標はオフセット分ずらしている

	float diceRollTimer;
	float miracleWaitTimer;
	float diceValueTimer;
	/// <summary>
	/// Rows are indexed by PlayerCount (0 to 4) and columns by seat, and each cell gives the player
	/// index seated there; -1 marks an empty seat. With two players, player 1 sits in seat 2,
	/// opposite player 0.
	/// </summary>
	static readonly int[,] PosIndexToPlayerIndexTable = new int[,] {
		{ -1, -1, -1, -1 },
		{ 0, -1, -1, -1 },
		{ 0, -1, 1, -1 },
		{ 0, -1, 1, 2 },
		{ 0, 1, 2, 3 },
	};
	/// <summary>
	/// Inverse of the table above: rows by PlayerCount, columns by player index, and each cell
	/// gives the unrotated seat; -1 means that player does not exist for this count.
	/// </summary>
	static readonly int[,] PlayerIndexToPosIndexTable = new int[,] {
		{ -1, -1, -1, -1 },
		{ 0, -1, -1, -1 },
		{ 0, 2, -1, -1 },
		{ 0, 2, 3, -1 },
		{ 0, 1, 2, 3 },
	};
	static readonly Vector3[] DicePosList = new Vector3[] {
		new Vector3(0.0f, 7f, -2.5f),
		new Vector3(0.0f, 7f, -2.5f),
		new Vector3(0.0f, 7f, -2.5f),
		new Vector3(0.0f, 7f, -2.5f),
	};
	static readonly Quaternion[] DiceRotList = new Quaternion[] {
		Quaternion.AngleAxis(170, Vector3.up),
		Quaternion.AngleAxis(210, Vector3.up),
		Quaternion.AngleAxis(-50, Vector3.up),
		Quaternion.AngleAxis(30, Vector3.up),
	};
	Vector3 diceScale = Vector3.one * 2f;
	int lastDiceNum;
	int[] diceValues = new int[2];
	float prevShadowDistance;
	const float TableExtent = 40f;
	const float DiceRollDelayTimer = 1.5f;
	const float DefaultPointAnimTime = 1.0f;
	const float ShadowDistance = 250f;
	/// <summary>
	/// Card ids in this set make ShowsCardDetailInfo return false for non-landmark cards.
	/// </summary>
	HashSet<int> ShownDetailCardInfoCardIds = new HashSet<int>();

	int battleBGMNormal = 24;
	int battleBGMReach = 25;
	int battleBGMPinch = 30;
	const int kBattleBGMWin = 31;
	const int kBattleResultBGMWin = 32;
	const int kBattleResultBGMDefeat = 32;
	float bgmWaitTime;
	List<int> preBuildLandMarks = new List<int>();
	List<int> objectiveLandMarks = new List<int>();
	bool ChangesShowingGoalTiming = true;

	const float AutoPlayInputTime = 1f;
	float autoPlayInputTimer;
	bool orderSelected;
	int orderReqCardIndex = -1;
	int[] tempCoinValueList = new int[Constant.MaxPlayers];

	public bool MovesCameraOnPlaceInitialCard = false;

	int diceRollDispCount;
	bool isReroll;
	bool showMapReq;
	bool showMagicCards;
	BattleStageCard selectedCard;
	bool endTurn;
	CardViewModel touchingCard;
	CardViewModel confirmedCard;
	Location selectedLoc;
	bool cancelReq;
	bool confirmReq;
	bool overwrite;
	MagicEffect magicEffectMessage;
	int magicEffectTargetPlayerBits;
	Location SwapCardLocation;
	Location GiveCardLocation;
	bool sendCommandAutoCardEffectTarget;
	BattleMessage processedMessage;
	bool isRedistributeActivated;
	DiscardCard discardMsg;
	bool HasResetCameraOnPlayerWin;
	bool HasTutorialMessagePlayed;
	CardViewModel viewingCard;
	List<MagicEffectTarget> magicEffectTargetMessages = new List<MagicEffectTarget>();
	List<BattleScene.CardEffectMessagePack> BufferedCardEffectMessages = new List<BattleScene.CardEffectMessagePack>(20);
	float[] ZoomRateList = new float[] { 1.2f, 1.25f, 1.5f, 2f, 2.25f };
	List<ulong> discardIds = new List<ulong>();

	//--------------------------------------------------

	public void SetDiceValueTimer(float set) {
		diceValueTimer = set;
	}

	//--------------------------------------------------

	static bool IsEndingState(BattleScene.State state) {
		// Relies on the enum order: every State declared after EndingState counts as ending, so new
		// states must be placed with that in mind.
		return state > BattleScene.State.EndingState;
	}

	public BattleScene.State GetCurrentState() {
		// Returns State.None while stateMachine is null; GetPrevState and GetReservedState do the
		// same.
		if (stateMachine == null)
			return BattleScene.State.None;
		return (BattleScene.State)stateMachine.CurrentStateId;
	}

	public BattleScene.State GetPrevState() {
		if (stateMachine == null)
			return BattleScene.State.None;
		return (BattleScene.State)stateMachine.PreviousStateId;
	}

	public BattleScene.State GetReservedState() {
		if(stateMachine == null)
		{
			return BattleScene.State.None;
		}
		return (BattleScene.State)stateMachine.ReservedStateId;
	}

	public bool IsMyPlayerReach() {
		// With no players there is no local index to look up, so this returns false before
		// GetMyPlayerIndex is called.
		if (Battle.PlayerCount <= 0) { return false; }
		int playerIndex = Battle.GetMyPlayerIndex();
		return Battle.IsPlayerReach( playerIndex );
	}

	public bool IsMyPlayerTargetDiceValueReach( int diceValue ) {
		if( Battle.PlayerCount <= 0 ){ return false; }
		int playerIndex = Battle.GetMyPlayerIndex();
		return Battle.IsPlayerTargetDiceValueReach( playerIndex, diceValue );
	}

	//--------------------------------------------------

	public BattleStage GetBattleStage() {
		return battleStage;
	}

	//--------------------------------------------------

	public int GetClientPosIndex(int clientPlayerIndex) {
		// Reads the table directly, without the ClientPosIndex rotation. PlayerCount must be 0 to
		// 4 and the index 0 to 3, or the array access throws.
		return PlayerIndexToPosIndexTable[PlayerCount, clientPlayerIndex];
	}
	public int PosIndexToPlayerIndex(int posIndex) {
        // PosIndex is based on LocalPlayerIndex as 0, and PlayerIndex is index that is memorized in BattleModel
        // index moves like: **(0)**(1)(2)(3) -> (3)**(0)(1)(2) ~ (1)(2)(3)**(0).
		int playerIndex = (posIndex + ClientPosIndex) % Constant.MaxPlayers;
		// Example with four players and ClientPosIndex 1: posIndex 2 gives column (2 + 1) % 4 = 3,
		// and table[4,3] = 3. A column that hits an empty seat gives -1.
		return PosIndexToPlayerIndexTable[PlayerCount, playerIndex];
	}

	public int PlayerIndexToPosIndex(int playerIndex) {
		// Example with two players and ClientPosIndex 2: player 1 reads seat 2 and rotates to (2 -
		// 2 + 4) % 4 = 0. PosIndexToPlayerIndex(0) reads column (0 + 2) % 4 = 2 and gets player 1
		// back.
		int posIndex = PlayerIndexToPosIndexTable[PlayerCount, playerIndex];
		// A -1 seat is returned unrotated, so callers still see the empty marker.
		if (posIndex >= 0) {
			posIndex = (posIndex - ClientPosIndex + Constant.MaxPlayers) % Constant.MaxPlayers;
		}
		return posIndex;
	}

	/// <summary>
	/// Returns false only when enemyInfo or its EnemyList is missing. Otherwise it recomputes the
	/// world positions for player, master and stage-centre effects from the camera as it stands at
	/// call time.
	/// </summary>
	bool updatePlayerStatusPosList()
	{
		if( this.enemyInfo == null ) return false;
		if ( this.enemyInfo.EnemyList == null ) return false;
		// Confirm that Player List is initialized before 

		// 下記の演算で利用する画面の大きさ情報
		float w = Engine.ScreenManager.VirtualGameWidth;
		float h = Engine.ScreenManager.VirtualGameHeight;
		Vector3 hWH = new Vector3( w * 0.5f, h * 0.5f, 0f );

		Camera camera = Engine.MainCamera.Camera;
		// All planes face the camera. Their distance argument sets how far each plane sits from
		// the origin along that normal.
		Vector3 normal = -camera.transform.forward;

		Plane  effectDestPlane = new Plane( normal, PlayerEffectPosPlaneDistance );
		Plane  effectFarPlane = new Plane( normal, PlayerEffectPosPlaneDistance );
		Plane  effectStagePlane = new Plane( normal, StageCnterEffectPosPlaneDistance );

		// Canvas positions are captured on the first call that finds this list null or empty, and
		// later calls reuse them. The array is allocated at the first entry that has PlayerData,
		// so if no entry has any, the array stays null and the projection pass below is skipped.
		if( this.PlayerEffectPosListInCanvas == null || this.PlayerEffectPosListInCanvas.Length == 0 ) {
			for (int i = 0; i < Constant.MaxPlayers; i++ ) {
				// EnemyList is indexed up to Constant.MaxPlayers, so it needs at least that many
				// slots.
				BattleEnemyInfo playerInfo = this.enemyInfo.EnemyList[i];
				if (playerInfo != null && playerInfo.PlayerData != null) {
					if (this.PlayerEffectPosListInCanvas == null || this.PlayerEffectPosListInCanvas.Length == 0) {
						this.PlayerEffectPosListInCanvas = new Vector3[Constant.MaxPlayers];
					}
					this.PlayerEffectPosListInCanvas[i] = playerInfo.transform.position;
				}
			}
		}

		if( this.PlayerEffectPosListInCanvas != null && this.PlayerEffectPosListInCanvas.Length > 0 ) {
			for (int i = 0; i < Constant.MaxPlayers; i++) {
				BattleEnemyInfo playerInfo = this.enemyInfo.EnemyList[i];
				if (playerInfo != null && playerInfo.PlayerData != null) {
					Vector3 unprojectedDest = this.PlayerEffectPosListInCanvas[i];
					Vector3 unprojectedSpawn = this.PlayerEffectPosListInCanvas[i];
					// Offsets are mirrored by side. With dest x offset -32 and spawn x offset 32,
					// a panel at x = 100 gets dest 68 and spawn 132, and one at x = -100 gets -68
					// and -132. Dest moves toward the centre and spawn moves away from it. Y works
					// the same way with -8 and 32.
					if (unprojectedDest.x > 0) {
						unprojectedDest.x += PlayerEffectDestPosOffset.x;
						unprojectedSpawn.x += PlayerEffectSpawnPosOffset.x;
					} else {
						unprojectedDest.x -= PlayerEffectDestPosOffset.x;
						unprojectedSpawn.x -= PlayerEffectSpawnPosOffset.x;
					}
					if (unprojectedDest.y > 0) {
						unprojectedDest.y += PlayerEffectDestPosOffset.y;
						unprojectedSpawn.y += PlayerEffectSpawnPosOffset.y;
					} else {
						unprojectedDest.y -= PlayerEffectDestPosOffset.y;
						unprojectedSpawn.y -= PlayerEffectSpawnPosOffset.y;
					}
					// Adding half the virtual width and height turns the centre-relative canvas
					// position into a virtual game position before it is converted to screen
					// space.
					unprojectedDest += hWH;
					unprojectedSpawn += hWH;

					Vector3 effectDestScreenPos = Engine.ScreenManager.VirtualGamePosToScreenPos(unprojectedDest);
					Vector3 effectSpawnScreenPos = Engine.ScreenManager.VirtualGamePosToScreenPos(unprojectedSpawn);
					effectDestScreenPos.z = 1f; // ZzZz 無いとRaycastが距離0判定で落ちたんだ
					effectSpawnScreenPos.z = 1f; // ZzZz 無いとRaycastが距離0判定で落ちたんだ
					Ray destRay = camera.ScreenPointToRay( effectDestScreenPos );
					Ray spawnRay = camera.ScreenPointToRay( effectSpawnScreenPos );
					// The far spawn point reuses the dest ray but intersects it with the
					// stage-centre plane instead.
					Ray farSpawnRay = destRay;
					float enter;
					// On a hit, the dest point is placed a fixed 125 units along the ray rather
					// than at the plane intersection, so the plane only decides whether a point is
					// written.
					if( effectDestPlane.Raycast( destRay, out enter ) ){
						enter = 125f;
						// Results are stored by PlayerData.PlayerIndex, not by the panel slot i.
						PlayerEffectDestPosList[playerInfo.PlayerData.PlayerIndex] = destRay.GetPoint( enter );
					} else {
					}

					if( effectFarPlane.Raycast( spawnRay, out enter ) ){
						PlayerEffectSpawnPosList[playerInfo.PlayerData.PlayerIndex] = spawnRay.GetPoint( enter );
					} else {
					}

					if( effectStagePlane.Raycast( farSpawnRay, out enter ) ){
						PlayerEffectFarSpawnPosList[playerInfo.PlayerData.PlayerIndex] = farSpawnRay.GetPoint( enter );
					} else {
					}
				}
			}
		}

		// Master effects are projected from the point at half width and full height of the virtual
		// screen.
		Plane masterPlane = new Plane( normal, MasterEffectPosPlaneDistance );
		float wm = Engine.ScreenManager.VirtualGameWidth * 0.5f;
		float hm = Engine.ScreenManager.VirtualGameHeight;
		Vector3 posm = new Vector3( wm, hm, 0f );
		Vector3 screenPosm = Engine.ScreenManager.VirtualGamePosToScreenPos( posm );
		screenPosm.z = 1f; // ZzZz 無いとRaycastが距離0判定で落ちたんだ
		Ray mRay = camera.ScreenPointToRay( screenPosm );
		float mEnter;
		if( masterPlane.Raycast( mRay, out mEnter ) ){
			MasterEffectPos = mRay.GetPoint( mEnter );
		} else {
		}

		// Stage-centre effects are projected from the middle of the virtual screen.
		Plane stagePlane = new Plane( normal, StageCnterEffectPosPlaneDistance );
		float ws = Engine.ScreenManager.VirtualGameWidth * 0.5f;
		float hs = Engine.ScreenManager.VirtualGameHeight * 0.5f;
		Vector3 poss = new Vector3( ws, hs, 0f );
		Vector3 screenPoss = Engine.ScreenManager.VirtualGamePosToScreenPos( poss );
		screenPoss.z = 1f; // ZzZz 無いとRaycastが距離0判定で落ちたんだ
		Ray sRay = camera.ScreenPointToRay( screenPoss );
		float sEnter;
		if( stagePlane.Raycast( sRay, out sEnter ) ){
			StageCenterEffectPos = sRay.GetPoint( sEnter );
		} else {
		}
		return true;
	}

	void checkMessage(ref BattleMessage message, BattleMessageType type) {
		if (message.Type != BattleMessageType.None && message.Type != type) {
		}
	}

	void checkMessage(ref BattleMessage message, BattleMessageType type1, BattleMessageType type2) {
		if (message.Type != BattleMessageType.None && message.Type != type1 && message.Type != type2) {
		}
	}

	void checkCardEffectMessage(ref BattleMessage message) {
		switch (message.Type) {
		case BattleMessageType.CardEffect:
		case BattleMessageType.CardEffectSuspendCard:
		case BattleMessageType.CardEffectResumeCard:
		case BattleMessageType.CardEffectDeactivateCard:
		case BattleMessageType.CardEffectDeactivateLandmark:
		case BattleMessageType.CardEffectSwapCard:
		case BattleMessageType.CardEffectGiveCard:
		case BattleMessageType.CardEffectGetCoin:
		case BattleMessageType.CardEffectTakeCoin:
		case BattleMessageType.CardEffectDeactivateIncome:
		case BattleMessageType.CardEffectTarget:
		case BattleMessageType.GetTurnIncome:
		case BattleMessageType.None:
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// With gets true the message is read through GetMessage, otherwise through PeekMessage. The
	/// method returns false for None or any other type. Only a message of expectedType is stored in
	/// lastMessage, so callers should read lastMessage only after a true result.
	/// </summary>
	bool WaitMessage(BattleMessageType expectedType, bool gets = true) {
		BattleMessage message = gets ? Battle.GetMessage() : Battle.PeekMessage();
		checkMessage(ref message, expectedType);
		if (message.Type == BattleMessageType.None) {
			return false;
		}
		if (message.Type != expectedType) {
			return false;
		}
		lastMessage = message;
		return true;
	}

	//--------------------------------------------------

	string GetText(BattleTextId id) {
		// The enum member's name is the text table key, so renaming a BattleTextId member changes
		// which text is looked up.
		string key = id.ToString();
		return BattleResources.TextTable.GetText(key);
	}

	string GetFormatText(BattleTextId id, params object[] args) {
		return BattleResources.TextTable.GetFormatText(id.ToString(), args);
	}

	//--------------------------------------------------

	bool IsPrintingLog {
		get { return battleLog != null && battleLog.IsPlaying; }
	}

	void PrintLog(int playerIndex, float unskippableTime, float closeTime, string text) {
		printLogCore(playerIndex, unskippableTime, closeTime, text);
	}

	void PrintLog(int playerIndex, float unskippableTime, float closeTime, BattleTextId id) {
		string text = GetText(id);
		PrintLog(playerIndex, unskippableTime, closeTime, text);
	}

	void PrintFormatLog(int playerIndex, float unskippableTime, float closeTime, BattleTextId id, params object[] args) {
		string text = GetFormatText(id, args);
		PrintLog(playerIndex, unskippableTime, closeTime, text);
	}

	/// <summary>
	/// Overloads without explicit times use DefaultLogUnskippableTime and DefaultLogCloseTime.
	/// </summary>
	void PrintLog(int playerIndex, string text) {
		float unskippableTime = DefaultLogUnskippableTime;
		float closeTime = DefaultLogCloseTime;
		PrintLog(playerIndex, unskippableTime, closeTime, text);
	}

	void PrintLog(int playerIndex, BattleTextId id) {
		float unskippableTime = DefaultLogUnskippableTime;
		float closeTime = DefaultLogCloseTime;
		PrintLog(playerIndex, unskippableTime, closeTime, id);
	}

	void PrintFormatLog(int playerIndex, BattleTextId id, params object[] args) {
		float unskippableTime = DefaultLogUnskippableTime;
		float closeTime = DefaultLogCloseTime;
		string text = GetFormatText(id, args);
		PrintLog(playerIndex, unskippableTime, closeTime, text);
	}

	/// <summary>
	/// Prints with zero unskippable and close times. isPrintingWaitingLog is set after PrintLog
	/// because printLogCore clears it; swapping these steps would leave the flag false.
	/// </summary>
	void PrintWatingLogFormat(int playerIndex, BattleTextId id, params object[] args) {
		string text = GetFormatText(id, args);
		float unskippableTime = 0f;
		float closeTime = 0f;
		PrintLog(playerIndex, unskippableTime, closeTime, text);
		isPrintingWaitingLog = true;
	}

	/// <summary>
	/// Prints at most one waiting message. It returns false if one is already shown, if any log is
	/// still playing, or if the operating player is an NPC, and returns true only when it printed.
	/// </summary>
	protected bool TryPrintWaitingLog(int operatingPlayerIndex) {
		if (isPrintingWaitingLog) { return false; }
		if (IsPrintingLog) { return false; }
		if (Battle.IsNpc(operatingPlayerIndex)) { return false; }
		string playerName = Battle.GetPlayerName(operatingPlayerIndex);
		PrintWatingLogFormat(operatingPlayerIndex, BattleTextId.WaitingOthersOperation, playerName);
		return true;
	}

	protected void TryPrintWaitingLogWithDiceView(int operatingPlayerIndex) {
		if (TryPrintWaitingLog(operatingPlayerIndex)) {
			// Dice view mode is applied only when the waiting log was actually printed.
			battleLog.SetDiceViewMode(this, operatingPlayerIndex);
		}
	}

	void CloseWaitingLog() {
		// Closes only a waiting log, so an ordinary log in progress is left open.
		if (isPrintingWaitingLog) {
			CloseLog();
			isPrintingWaitingLog = false;
		}
	}

	void printLogCore(int playerIndex, float unskippableTime, float closeTime, string text) {
		battleLog.Print(this, unskippableTime, closeTime, playerIndex, text);
		isPrintingWaitingLog = false;
	}

	void SkipLog() {
		if (IsPrintingLog) {
			battleLog.Skip();
		}
	}

	void CloseLog() {
		battleLog.Close();
		isPrintingWaitingLog = false;
	}

	//--------------------------------------------------

	bool IsInputTriggered() {
		return
			InputManager.IsInputBegan(0, true) ||
			Input.anyKeyDown;
	}

	/// <summary>
	/// True for a stationary first touch or any key pressed this frame.
	/// </summary>
	bool IsInputHold() {
		return
			InputManager.IsInputStationary(0, true) ||
			Input.anyKeyDown;
	}

	bool IsSkipInput() {
		// Skipping uses the hold check, so a finger held still keeps skipping log after log.
		return IsInputHold();
	}

	/// <summary>
	/// Needs two touches held still at once. Engine.GameDeltaTime accumulates while they are held,
	/// and any frame without them resets the timer. This must be called every frame to accumulate,
	/// and after AutoPlayInputTime (1 s) it keeps returning true while both touches stay held,
	/// since the timer is not reset on trigger.
	/// </summary>
	bool IsAutoPlayTriggered() {
		bool isScreenTouch = 
			InputManager.IsInputStationary(0, true) &&
			InputManager.IsInputStationary(1, true);
		if (isScreenTouch) {
			autoPlayInputTimer += Engine.GameDeltaTime;
		} else {
			autoPlayInputTimer = 0f;
		}
		return autoPlayInputTimer >= AutoPlayInputTime;
	}

	public bool IsManualPlayTriggered ()
	{
		return InputManager.IsInputBegan(0, true);
	}

	//--------------------------------------------------
	// Callbacks

	void UpdateUiPlayersStatus(BattleMessage message) {
		// Coin totals come from the message's per-player values, not from the player models.
		for (int i = 0; i < Battle.PlayerCount; i++) {
			enemyInfo.UpdateTotalCoins(i, message.GetPlayerCoin(i), 1f);
		}
	}

	void UpdateEnemyInfoIcon()
	{
		for( int i = 0; i < Battle.PlayerCount; ++i ) {
			PlayerViewModel player = Battle.Players[i];
			enemyInfo.ClearPlayerState( i );

			// The extra-turn icon shows when the player holds a valid additional-turn card, or,
			// for the current player only, when the turn state says they roll again.
			if(BattleContext.IsValidBattleCardId(player.AdditionalTurnBattleCardId)) {
				enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.ExtraTurn, 1, true );
			} else if(Battle.PlayerTurnState.RollsAgain && i == Battle.CurrentPlayerIndex)
				enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.ExtraTurn, 1, true );

			foreach( MagicEffectInfoModel magicCardInfo in player.MagicEffects ) {
				CardViewModel battleCard = Battle.GetBattleCard(magicCardInfo.BattleCardId);
				CardMagicEffect effect = battleCard.Battle.Effect.MagicEffect;
				CardEffectParam param = battleCard.Battle.EffectParam;
				int turnCount = magicCardInfo.RestTurnCount;
				// The remaining count is shown one higher while someone other than the invoking
				// player is on turn. For example, RestTurnCount 2 displays as 3 during another
				// player's turn.
				if (Battle.CurrentPlayerIndex != magicCardInfo.InvokedPlayerIndex) {
					++turnCount;
				}
				switch (effect) {
				case CardMagicEffect.ControlDiceNum:
					// Only dice counts 1 and 2 have icons; other values add nothing.
					if (param.Values[0] == 1) {
						enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.OneDice, turnCount, true );
					}
					else if (param.Values[0] == 2 ) {
						enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.TwoDice, turnCount, true );
					}
					break;
				case CardMagicEffect.TurnIncomeBonus:
						enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.DoubleIncome, turnCount, true);
					break;
				case CardMagicEffect.TurnIncomeOnus:
						enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.HalfIncome, turnCount, false);
					break;
				case CardMagicEffect.CardPriceBonus:
						enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.DoubleBuildCost, turnCount, false);
					break;
				case CardMagicEffect.CardPriceOnus:
						enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.HalfIncome, turnCount, false);
					break;
				case CardMagicEffect.SealMagicCard:
						enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.CantUseChara, turnCount, false );
					break;
				case CardMagicEffect.ForceDiceValueOdd:
						enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.DiceOdd, turnCount, true );
						break;
				case CardMagicEffect.ForceDiceValueEven:
						enemyInfo.AddPlayerState( i, BattlePlayerStateIcon.EStateIcon.DiceEven, turnCount, true );
					break;
				default:
						// Effects with no matching icon are skipped.
						continue;
				}
			}
		}
	}

	//--------------------------------------------------
	// for Update()
	public bool IsImportantCard(CardViewModel cardData) {
		// Important means a landmark or a card of rarity S or higher; null is never important.
		return cardData != null && ( cardData.Type == CardType.Landmark || cardData.Rarity >= CardRarity.S );
	}

	public bool ShowsCardDetailInfo(CardViewModel card) {
		if(card == null) return false;
		if (IsImportantCard(card) == false) return false;
		if (card.Type == CardType.Landmark) return true;  //ランドマークだけは常時表示してるっぽ
		// Other important cards show details only while their id is not yet in
		// ShownDetailCardInfoCardIds.
		if(ShownDetailCardInfoCardIds.Contains(card.Id))
			return false;
		return true;
	}

	public void ShowPlayerSelect(int selectablePlayerBits, bool allowCancel = false) {
		playerSelectWindow.SetupList();
		playerSelectWindow.ShowMenu(allowCancel);
		battleInfoWindow.SetText(ResourceManager.BattleTextTable.GetFormatText("SelectPlayer"));
		battleInfoWindow.ShowMenu();
		for( int i = 0; i < Battle.PlayerCount; ++i ) {
			// Bit i of selectablePlayerBits enables player i. For example, 5 (0b0101) keeps
			// players 0 and 2 selectable and disables players 1 and 3.
			int playerIndexBits = 1 << i;
			if(0 == (selectablePlayerBits & playerIndexBits) || Battle.Players[i].IsBankrupt ) // バトルから死亡している方は選択対象から外す
				playerSelectWindow.DisablePlayerButton(i);
		}
	}

	public void HidePlayerSelect() {
		playerSelectWindow.HideMenu();
	}

	public bool IsPlayerSelectDone() {
		// A missing window counts as done, and GetSelectedPlayer then reports player 0.
		if(playerSelectWindow == null) return true;
		return playerSelectWindow.IsMenuComplete;
	}

	public int GetSelectedPlayer() {
		if(playerSelectWindow == null) return 0;
		return playerSelectWindow.SelectedPlayer;
	}

	public void ShowSelectStageLoc(int playerIndex,
		CardEffectSelectingTarget targetType,
		int selectablePlayerBits, int diceValueMin, int diceValueMax, bool isMagicCard = false) {
		bool isCard = targetType.SelectsCardType();
		bool isLandmark = targetType.SelectsLandmarkType();
		bool isDiceValue = targetType.SelectsDiceValueType();
		bool isSwapCard = targetType.SelectsSwapCardType();
		bool isGiveFacility = targetType.SelectsGiveFacilityType();
		bool isSuspended = targetType.SelectsSuspendedCardType();
		ESelectLocationType locationType = ESelectLocationType.LocationAll;
		ESelectLocationOption locationOption = ESelectLocationOption.OptionAll;
		int locationIndex = 0;
		CardType cardType = CardType.None;
		CardCategory cardCategory = CardCategory.None;
		int completeName = 0;
		// Flags are tested in a fixed order, so only the first true one chooses the location type.
		// The suspended-only option applies only to plain card targets, not to swap or give
		// targets.
		if (isCard) {
			locationType = ESelectLocationType.LocationCard;
			if (isSuspended) {
				locationOption = ESelectLocationOption.OptionSuspendedOnly;
			}
		} else if (isLandmark) {
			locationType = ESelectLocationType.LocationLandmark;
		} else if (isDiceValue) {
			locationType = ESelectLocationType.LocationDice;
			locationOption = ESelectLocationOption.OptionLocationIndexOnly;
		} else if (isSwapCard) {
			locationType = ESelectLocationType.LocationCard;
		} else if (isGiveFacility) {
			locationType = ESelectLocationType.LocationCard;
		} else {
			// 通常ありえないはずだが
		}
		// Card type, category, location index and completeName are passed as fixed defaults, so
		// the selectable set depends on location type, option, dice range, selectablePlayerBits
		// and isMagicCard.
		battleStage.SetUpSelectableLocationsAll(playerIndex, 
			locationType, diceValueMin, diceValueMax, selectablePlayerBits, locationOption, locationIndex, 
			cardType, cardCategory, completeName, isMagicCard);
		// Stage touch is enabled only after the selectable locations have been set up.
		SetTouchedStageEnable(true);
		battleCameraController.SetBuildCamera();
	}

	void OnPlayerTurnStart() {
		// Saves a snapshot of Battle at each player turn start when a resume manager exists;
		// without one, nothing is saved.
		if (BattleResumeDataManager != null) {
			BattleResumeDataManager.SaveBattleModel(Battle);
		}
	}

	//--------------------------------------------------

	public void None_Enter(StateMachine sm) {
	}

	public void None_Exit(StateMachine sm) {
	}

	public void None_Tick(StateMachine sm) {
	}

}
