/*
 * Keeps a list of crowd avatars for each player and decides which are shown and which stage card
 * each one walks to. Setup must run first, because it creates one list per player. Awake loads the
 * avatar prefab and prepares the road data that every avatar shares, and SetupRoadData later fills
 * that data from card positions. UpdateAvatarNum grows the turn player's list to match its card
 * count and sends surplus avatars away. DistributeCharactersToBuildings and
 * UpdatePositionForPlayer pick destinations, the latter spreading avatars over dice columns in
 * proportion to simulated income. Avatars are hidden, not destroyed, so an index stays valid once
 * created.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

using Machikoro;
using Machikoro.Battle;

public class	BattleActorManager	: EngineBehaviour
{
	private GameObject							crowdAvatarPrefab			= null;
	private BattleResources						battleResources				= null;
	private	BattleStage							battleStage					= null;
	private Machikoro.Battle.BattleContext		battleContext				= null;
	/// <summary>
	/// One entry per player, indexed by player index and filled only by Setup, so every method that
	/// indexes it needs Setup to have run.
	/// </summary>
	private List< PlayerActors >				playerActors				= new List< PlayerActors >();
	/// <summary>
	/// Shared by every avatar made in AddPlayerActor: Awake sets it up, and SetupRoadData adds
	/// points and builds connections.
	/// </summary>
	private BattleRoadData						roadData					= new BattleRoadData();
	public static readonly int					ActorPerBuilding			= 1;

	public class	PlayerActors
	{
		public	List< BattleCrowdAvatar >	actorList	= new List< BattleCrowdAvatar >();
	}

	public void	Setup( BattleResources resources, BattleStage stage, Machikoro.Battle.BattleContext context )
	{
		battleResources	= resources;
		battleStage		= stage;
		battleContext	= context;

		// プレイヤーぶんのアクターリストを生成
		for ( var i = 0; i < battleContext.PlayerCount; ++i )
			playerActors.Add( new PlayerActors() );
	}

	// Use this for initialization
	void Awake()
	{
		crowdAvatarPrefab = Engine.SceneBase.GetScenePrefab( "BattleCrowdAvatarPrefab" );

		roadData.Setup();
	}

	void Start()
	{
		this.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Only the turn player's avatars below its card count may stay, and every other avatar of
	/// every player gets StartLeave. Example: a turn player with 5 cards and 3 avatars keeps all 3
	/// and gains 2 hidden ones; with 2 cards, avatar 2 leaves.
	/// </summary>
	public void	UpdateAvatarNum( int turnPlayer )
	{
		// プレイヤー一人づつ処理していく
		for ( var playerIndex = 0; playerIndex < playerActors.Count; ++playerIndex )
		{
			// 土地保有数
			var avatarNum		= battleStage.GetPlayerCardCount( playerIndex );
			var currentNum		= playerActors[ playerIndex ].actorList.Count;

			for ( var i = 0; i < currentNum; ++i )
			{
				var avatarComp	= playerActors[ playerIndex ].actorList[ i ];

				if ( playerIndex == turnPlayer && i < avatarNum )
				{
					if ( avatarComp.CurrentStageCard != null )
					{
						var stageCard	= avatarComp.CurrentStageCard;

						// A hidden avatar whose card still holds a card is shown again, and a
						// shown one leaves once its card changed owner or was emptied. An avatar
						// with no current card is left alone.
						if ( avatarComp.IsVisible() == false && stageCard.Card != null )
						{
							// オートでカード位置に移動
							avatarComp.SetVisible( true );
						}
						else if ( avatarComp.IsVisible() )
						{
							if ( stageCard.PlayerIndex != playerIndex || stageCard.Card == null )
							{
								// 立ち去る
								avatarComp.StartLeave();
							}
						}
					}
				}
				else
				{
					// 非表示
					avatarComp.StartLeave();
				}
			}

			if ( playerIndex != turnPlayer )
				continue;

			// 足りない分のアバターを追加する
			for ( ; currentNum < avatarNum; ++currentNum )
			{
				AddPlayerActor( playerIndex );
			}
		}
	}
		
	public void UpdateAllPositions (int turnPlayer) {
		DistributeCharactersToBuildings (turnPlayer);
	}

	
	/// <summary>
	/// Shape of the income tiers found in UpdatePositionForPlayer, which picks the dice values that
	/// share the avatars.
	/// </summary>
	enum ExceptionType {
		Normal,
		AllFirst,
		TwoTop,
		TwoSecond
	}


	public void UpdatePositionForPlayer (int index) {
		//reduce # of dice values we're considering by filtering out income == 0
		List<int> diceRankings = new List<int> ();

		for (int dice = 1; dice <= 12; dice++) {
			DiceValueSimulation simd = battleContext.GetPlayerDiceSimulation(battleContext.CurrentPlayerIndex, index, dice);
			if (simd.Income <= 0) {
				continue;
			}

			// Insertion sort by falling income, and the strict test puts a value after equal
			// incomes, so ties keep rising dice order. Example: incomes 3 for 2, 5 for 6 and 3 for
			// 9 rank as 6, 2, 9.
			if (diceRankings.Count == 0) {
				diceRankings.Add (dice);
			}
			else {
				bool added = false;
				for (int i = 0; i < diceRankings.Count; i++) {
					DiceValueSimulation curSimd =battleContext.GetPlayerDiceSimulation(battleContext.CurrentPlayerIndex, index, diceRankings [i]);
					if (simd.Income > curSimd.Income) {
						diceRankings.Insert (i, dice);
						added = true;
						break;
					}
				}
				if (!added) {
					diceRankings.Add (dice);
				}
			}
		}
			
		// All avatars are hidden first, and the move calls below show only those they place.
		for (var i = 0; i < playerActors[index].actorList.Count; i++) {
			playerActors [index].actorList [i].SetVisible (false);
		}

		if (diceRankings.Count == 0) {
			return ;
		}
		if (diceRankings.Count == 1) {
			MoveCharactersToBestBuilding (index, diceRankings [0] - 1, 0, playerActors [index].actorList.Count);
			return;
		}
		else if (diceRankings.Count == 2) {
			ProcessNormalDistribution (index, diceRankings);
			return;
		}
			
		// Records where each income tier starts and cuts the ranking once two changes are found.
		// Example: incomes 5, 3, 2, 2, 1 give starts 0, 1, 2 and keep three values; the closing
		// length entry makes four entries, which means Normal.
		List<int> exceptionIndexes = new List<int> ();
		exceptionIndexes.Add (0);
		for (int i = 1; i < diceRankings.Count; i++) {
			if (exceptionIndexes.Count >= 3) {
				diceRankings.RemoveRange (i, diceRankings.Count - i);
				break;
			}

			DiceValueSimulation current = battleContext.GetPlayerDiceSimulation(battleContext.CurrentPlayerIndex, index, diceRankings[i]);
			DiceValueSimulation prev = battleContext.GetPlayerDiceSimulation(battleContext.CurrentPlayerIndex, index, diceRankings[i-1]);

			if (current.Income != prev.Income) {
				//status changed
				exceptionIndexes.Add (i);
			}
		}
		exceptionIndexes.Add (diceRankings.Count);

		// Two entries mean one tier (AllFirst). Three mean two tiers: TwoSecond when one value
		// leads alone, TwoTop when the lead is shared. Anything else stays Normal.
		ExceptionType exceptType = ExceptionType.Normal;
		if (exceptionIndexes.Count == 2) {
			exceptType = ExceptionType.AllFirst;
		} else if (exceptionIndexes.Count == 3) {
			if (exceptionIndexes [1] == 1 && exceptionIndexes [2] >= 3) {
				exceptType = ExceptionType.TwoSecond;
			} else if (exceptionIndexes [1] > 1) {
				exceptType = ExceptionType.TwoTop;
			} 
		}

		switch (exceptType) {
		case ExceptionType.Normal:
			ProcessNormalDistribution (index, diceRankings);
			break;
		case ExceptionType.AllFirst:
			ProcessNormalDistribution (index, diceRankings);
			break;			
		case ExceptionType.TwoTop:
			diceRankings.RemoveRange (exceptionIndexes [1], diceRankings.Count - exceptionIndexes [1]);
			ProcessNormalDistribution (index, diceRankings);
			break;			
		// exceptionIndexes[2] equals the ranking's length, so nothing is removed.
		case ExceptionType.TwoSecond:
			diceRankings.RemoveRange (exceptionIndexes [2], diceRankings.Count - exceptionIndexes [2]);
			ProcessNormalDistribution (index, diceRankings);
			break;			
		}
	}


	/// <summary>
	/// Gives consecutive index ranges of avatars, sized by GroupActorsByDiceRanking, to the best
	/// card of each ranked column. Example: counts 3 and 1 send avatars 0 to 2 to the first column
	/// and avatar 3 to the second.
	/// </summary>
	public void ProcessNormalDistribution (int player, List<int> diceRankings) {
		int[] nums = GroupActorsByDiceRanking(player, diceRankings);
		int start = 0;
		for (int rank = 0; rank < nums.Length; rank++) {
			MoveCharactersToBestBuilding (player, diceRankings[rank] - 1, start, start + nums [rank]);
			start += nums [rank];
		}
	}

	/// <summary>
	/// Shares the avatars in proportion to income. Example: 4 avatars with incomes 6 and 2 give
	/// 0.75 and 0.25, rounded to 3 and 1. Rankings from UpdatePositionForPlayer hold only positive
	/// incomes, so the total is not zero.
	/// </summary>
	public int[] GroupActorsByDiceRanking(int player, List<int> diceRankings){
		int[] prevOrder = new int[diceRankings.Count];
		float[] proportion = new float[diceRankings.Count];

		int totalIncome = 0;
		for (int i = 0; i < diceRankings.Count; i++) {
			DiceValueSimulation simd = battleContext.GetPlayerDiceSimulation (battleContext.CurrentPlayerIndex, player, diceRankings [i]);
			totalIncome += simd.Income;
		}
		for (int i = 0; i < diceRankings.Count; i++) {
			DiceValueSimulation simd = battleContext.GetPlayerDiceSimulation (battleContext.CurrentPlayerIndex, player, diceRankings [i]);
			proportion [i] = (float)simd.Income / totalIncome;
		}

		int total = playerActors [player].actorList.Count;
		int actorsLeft = total;
		for (int i = 0; i < diceRankings.Count; i++) {
			DiceValueSimulation simd = battleContext.GetPlayerDiceSimulation (battleContext.CurrentPlayerIndex, player, diceRankings [i]);
			// Mathf.RoundToInt rounds halves to the even integer, so the counts can sum above or
			// below the avatar count; actorsLeft holds the difference.
			int num = Mathf.RoundToInt (proportion [i] * total);
			prevOrder [i] = num;
			actorsLeft -= num;
		}

		// On over-allocation, adjacent values with equal shares are reduced together so that tied
		// values keep equal counts.
		if (actorsLeft < 0) {
			//couldn't just round: may need to remove an actor
			for (int i = 1; i < diceRankings.Count; i++) {
				if (proportion [i] == proportion [i - 1]) {
					if (prevOrder [i] == prevOrder [i - 1]) {
						prevOrder [i]--;
						prevOrder [i - 1]--;
						actorsLeft += 2;
					} else {
						prevOrder [i] = prevOrder [i - 1];
						actorsLeft++;
					}
				}
			}
		}

		// Leftover excess comes off the lowest ranks first, zeroing an entry and carrying the rest
		// upward. Example: an excess of 2 with a last count of 1 sets it to 0 and takes 1 from the
		// entry before. Avatars left unassigned stay hidden.
		for (int i = prevOrder.Length - 1; actorsLeft < 0 && i >= 0; i--) {
			int remove = Mathf.Abs (actorsLeft);
			if (prevOrder [i] >= remove) {
				prevOrder [i] -= remove;
				actorsLeft = 0;
			} else {
				int left = remove - prevOrder [i];
				prevOrder [i] = 0;
				actorsLeft += left;
			}

		}

		return prevOrder;
	}


	// プレイヤーにアバターを追加する
	public void	AddPlayerActor( int playerIndex )
	{
		var playerActorCount	= playerActors[ playerIndex ].actorList.Count;

		// プレハブ作成
		var name			= "minorRole_" + playerActorCount;
		var avaterObject	= new GameObject( name );
		avaterObject.transform.parent	= this.transform;
		// Needs crowdAvatarPrefab from Awake. The new avatar is created hidden, its texture is
		// chosen by player index, and the current count becomes its list index.
		InstantiatePrefab( crowdAvatarPrefab, avaterObject, true );
		var playerAvataId	= battleContext.Players[ playerIndex ].AvatarImageId;
		var avatar			= battleResources.AvatarTextures[ playerIndex ];

		// アバター制御コンポーネント取得
		var component		= avaterObject.GetComponentInChildren< BattleCrowdAvatar >();
		component.Setup( avatar, new Vector3( 0,45,0 ), this, roadData );
		component.SetVisible( false );

		playerActors[ playerIndex ].actorList.Add( component );
	}

	// プレイヤーのアバターを削除する
	public void	RemovePlayerActor( int playerIndex, int actorIndex )
	{
		// Only hides the avatar, which keeps its slot, so other indexes do not shift and
		// GetFreeAvatar can reuse it.
		var actor	= GetPlayerActor( playerIndex, actorIndex );
		actor.SetVisible( false );
	}

	// プレイヤーのアバターを取得する
	public BattleCrowdAvatar	GetPlayerActor( int playerIndex, int actorIndex )
	{
		// Out-of-range actor indexes give null; the player index is not checked.
		if ( actorIndex < 0 || actorIndex >= playerActors[ playerIndex ].actorList.Count )
			return null;

		return	playerActors[ playerIndex ].actorList[ actorIndex ];
	}

	// 指定プレイヤーアクター数を取得
	public int GetActorCount( int playerIndex )
	{
		return playerActors[ playerIndex ].actorList.Count;
	}

	// ステージデータ設定
	public void	 SetupRoadData( BattleStageCard[][] cardDataList )
	{
		if ( cardDataList == null )
			return;

		for ( int y = 0; y < cardDataList.Length; y++ )
		{
			for ( int x = 0; x < cardDataList[ y ].Length; x++ )
			{
				var	card	= cardDataList[ y ][ x ];

				if ( card == null )
					continue;

				// 左右に一本づつ道を生成
				for ( int i = 0; i < 2; ++i )
				{
					// Each card adds two road points, offset (+3, +3) and (-3, +3) in x and z, and
					// connections are built once after all points are added.
					var pos	= card.transform.position;

					if ( i == 0 )
					{
						pos.x	+= 3.0f;
						pos.z	+= 3.0f;
					}
					else
					{
						pos.x	-= 3.0f;
						pos.z	+= 3.0f;
					}

					roadData.AddRoadData( pos );
				}
			}
		}

		roadData.setupConnectData();
	}

	// 指定プレイヤーのキャラクターをジャンプさせる
	public void	JumpCharacterForPlayer( int playerIndex )
	{
		var count = playerActors[ playerIndex ].actorList.Count;

		for ( var i = 0; i < count; ++i )
			playerActors[ playerIndex ].actorList[ i ].StartJump();
	}

	// 指定カードに乗っているキャラクターを持ち上げる
	public void	JumpCharacterAtStageCard( BattleStageCard card )
	{
		// Matches by reference against every player's avatars, so any owner's avatar on the card
		// is raised; LowerCharacterAtStageCard mirrors this.
		for ( var i = 0; i < playerActors.Count; ++i )
		{
			for ( var j = 0; j < playerActors[ i ].actorList.Count; ++j )
			{
				if ( playerActors[ i ].actorList[ j ].CurrentStageCard == card )
				{
					playerActors[ i ].actorList[ j ].StartRaiseUp();
				}
			}
		}
	}

	// 指定カードに乗っているキャラクターを下ろす
	public void	LowerCharacterAtStageCard( BattleStageCard card )
	{
		for ( var i = 0; i < playerActors.Count; ++i )
		{
			for ( var j = 0; j < playerActors[ i ].actorList.Count; ++j )
			{
				if ( playerActors[ i ].actorList[ j ].CurrentStageCard == card )
				{
					playerActors[ i ].actorList[ j ].StartRaiseDown();
				}
			}
		}
	}

	// プレイヤーのキャラクターを最も効果を得られるカードへ移動
	public void	MoveCharactersToBestBuilding( int  playerIndex, int diceValueIndex, int actorFrom, int actorTo )
	{
		// Scans one dice column for the player's activated placements with an active stage model,
		// then moves avatars actorFrom to actorTo - 1 to the highest-income card.
		var stageViewModel	= battleContext.Stage;

		ulong maxIncomeBattleCardId	= 0;
		int maxIncome				= 0;

		// カードを見ていき、プレイヤーのカードを探す
		for ( var locIndex = 0; locIndex < stageViewModel.TotalRowCount; ++locIndex )
		{
			var placeInfo	= stageViewModel.GetPlacementInfo( new Location( diceValueIndex, locIndex ) );

			if ( placeInfo == null )
				continue;

			if ( placeInfo.PlayerIndex != playerIndex )
				continue;

			if ( placeInfo.IsActivated == false )
				continue;

			// カード情報取得
			var battleCardId	= placeInfo.BattleCardId;
			var battleStageCard	= battleStage.GetBattleStageCard( battleCardId );

			if ( battleStageCard == null )
				continue;

			if ( battleStageCard.IsModelActive == false )
				continue;

			// カード取得
			var battleCard		= battleContext.GetBattleCard( battleCardId );

			// An id of zero means nothing has been found yet, so the first match is always taken,
			// and the <= test lets a later row win ties. Example: incomes 2, 4, 4 in rows 0 to 2
			// pick row 2.
			if ( maxIncomeBattleCardId == 0 || maxIncome <= battleCard.Income )
			{
				maxIncomeBattleCardId	= battleCardId;
				maxIncome				= battleCard.Income;
			}
		}

		if ( maxIncomeBattleCardId != 0 )
		{
			for ( var actorIndex = actorFrom; actorIndex < actorTo; ++actorIndex )
			{
				MoveCharacterToBuilding( playerIndex, maxIncomeBattleCardId, actorIndex );
			}
		}
	}

	// プレイヤーのキャラクターをカードへ移動
	public void	DistributeCharactersToBuildings( int playerIndex )
	{
		var max	= battleStage.GetPlayerCardCount( playerIndex );
		// Handles each battle card id once even if it is met at several locations. Ids are
		// recorded before the landmark and occupancy checks, so skipped cards stay skipped.
		List< UInt64 > cardList	= new List< ulong >();

		// 空きキャラクター確保
		var avatarIndex	= GetFreeAvatar( playerIndex );

		if ( avatarIndex == -1 )
			return;

		// カードを見ていき、自分のカードがあれば、キャラクターを移動させる
		for ( var diceValueIndex = 0; diceValueIndex < battleStage.DiceValueCount; ++diceValueIndex )
		{
			for ( var locIndex = 0; locIndex < battleStage.TotalRowCount; ++locIndex )
			{
				var card	= battleStage.GetBattleStageCard( new Location( diceValueIndex, locIndex ) );

				if ( card == null )
					continue;

				if ( card.PlayerIndex != playerIndex )
					continue;

				// カード取得
				if ( card.Card == null )
					continue;

				var battleCardId	= card.BattleCardId;

				if ( cardList.Contains( battleCardId ) )
					continue;

				cardList.Add( battleCardId );

				// メジャーランドマークなら何もしない
				if ( card.Card.IsLandmarkCard )
					continue;

				// 乗ってなければ乗せる
				if ( IsAvatarAssignedToCard( card, playerIndex ) )
					continue;

				// カードにキャラクターを配置
				MoveCharacterToBuilding( playerIndex, battleCardId, avatarIndex );

				// 空きキャラクター探す
				avatarIndex	= GetFreeAvatar( playerIndex );

				// MoveCharacterToBuilding shows the placed avatar, so GetFreeAvatar moves on to
				// the next hidden one; the walk stops when none remains.
				if ( avatarIndex == -1 )
					return;
			}
		}
	}

	// アバターがカードに乗っているか判定
	private bool	IsAvatarAssignedToCard( BattleStageCard card, int playerIndex )
	{
		if ( card == null )
			return false;

		var count	= GetActorCount( playerIndex );

		for ( var i = 0; i < count; ++i )
		{
			var avatar	= GetPlayerActor( playerIndex, i );

			// Only shown avatars count as occupying a card.
			if ( avatar.IsVisible() == false )
				continue;

			if ( avatar.CurrentStageCard == card )
				return true;
		}

		return false;
	}

	// 空きキャラクターを取得
	private int	GetFreeAvatar( int playerIndex )
	{
		var count	= GetActorCount( playerIndex );

		for ( var i = 0; i < count; ++i )
		{
			var avatar	= GetPlayerActor( playerIndex, i );

			// Free means hidden: returns the lowest such index, or -1.
			if ( avatar.IsVisible() == false )
				return i;
		}

		return -1;
	}

	// カードにキャラクターを配置
	public void	MoveCharacterToBuilding( int playerIndex, UInt64 battleCardId, int actorIndex )
	{
		var cardViewModel	= battleContext.GetBattleCard( battleCardId );

		var card			= battleStage.GetBattleStageCard( battleCardId );
		// An unknown card id or actor index leaves the avatar untouched.
		if ( card == null )
			return;
		
		var avatar			= GetPlayerActor( playerIndex, actorIndex );

		if ( avatar == null )
			return;

		// アバター表示
		avatar.SetVisible( true );

		// 移動開始
		avatar.StartMeeting( card );
	}

	// バトル終了結果開始
	public void	StartResult()
	{
		var max = battleContext.Players.Length;

		var bestCount = new int[ max ];

		for ( int i = 0; i < max; ++i )
		{
			// A winning placement of zero or less plays glad for all that player's avatars, and
			// any other plays sad.
			var winPlacement = battleContext.Players[ i ].GetWinningPlacement();

			if ( winPlacement <= 0 )
			{
				// 喜びモーション
				for ( int j = 0; j < playerActors[ i ].actorList.Count; ++j )
					GetPlayerActor( i, j ).StartGlad();
			}
			else
			{
				// がっかりモーション
				for ( int j = 0; j < playerActors[ i ].actorList.Count; ++j )
					GetPlayerActor( i, j ).StartSad();
			}
		}
	}
}
