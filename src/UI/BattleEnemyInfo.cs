//-----------------------------------------------------------
//   バトル画面上部の他プレイヤー情報のベース
//   NPC及びLocalプレイヤー以外共通部分
//   真横,斜め上,対面が継承している
//-----------------------------------------------------------
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Machikoro.Battle;

namespace UI
{
// ########################## CLASS ##########################
//! 		バトル：敵のUI
public class BattleEnemyInfo : EngineInitializeBehaviour
{
	//--------------------------------------------------
	//	定数
	//--------------------------------------------------
	private const float				tickTime			= 1f;

	//--------------------------------------------------
	//	変数
	//--------------------------------------------------
	private PlayerViewModel		playerData;
	/// <summary>
	/// Must be assigned through SetBattleContext before SetPlayer runs. SetPlayer reads
	/// battleContext.Players whenever the player's TeamIndex is zero or more, and the auto-play
	/// coroutine looks up AI data through it on every tick.
	/// </summary>
	private BattleContext		battleContext;

	public int	LocationIndex;

	public UnityEngine.UI.Image 	AvatarIcon;					// アバター画像
	public Animator					AvatarAnimation;			// アバターアニメーション
	public ImageFontValueRoot 		MoneyLabel;					// 所持金表示
	public Animator					MoneyAnimator;				// 所持金の表示アニメーション
	/// <summary>
	/// Guards StartMoneyAttention and EndMoneyAttention so that each plays its animation only once
	/// per change of state. It changes only when MoneyAnimator is assigned.
	/// </summary>
	private bool					isMoneyAttention;			// 所持金の強調が有効かどうか
	public ImageFontValueRoot 		IncomeLabel;				// 収入表示
	public UnityEngine.UI.Text 		PlayerName;					// プレイTypeの表示
													
	/// <summary>
	/// Initialize sets this to true before calling SetTimer(0, 0). That makes SetTimer take its
	/// hide branch, play the Out animation and leave the gauge hidden at start.
	/// </summary>
	private bool					timerShowing;				// タイマーが出てるか	
	public Animator					TimeGaugeAnim;				// ゲージのアニメ
	public CommonGauge				TimeGauge;					// 制限時間ゲージ
	/// <summary>
	/// Filled in Awake from TimeGaugeAnim's children. SetTimer recolours these labels for the shown
	/// player on every call that has a live timer.
	/// </summary>
	private PlayerLabel[]			timeGaugeLabels;			// ゲージ下部ラベル

	/// <summary>
	/// Starts false, so the first SetReachVisible(false) plays no ReachOut.
	/// </summary>
	private bool					isReach;					// リーチ状態かどうか
	public Animator					ReachAnim;					// リーチ演出用アニメーション
	public Animator					TurnParticle;				// ターン中に表示される演出
	public Animator					PlacementAnim;				// 順位変動演出
	public UnityEngine.UI.Image 	PlacementImage;				// 順位バッチ
	public UnityEngine.Sprite[]		PlacementTextures;			// 順位バッチ画像
	public BattleChatBalloon		ChatBallon;					// スタンプ表示スペース
	public Animator					ZoomAnimator;				// ズーム演出
	/// <summary>
	/// Set only when ZoomAnimator is present. ZoomIn and ZoomOut then toggle it, each playing its
	/// animation once per change.
	/// </summary>
	private bool					isZoomed;
	public Animator					CoinAttentionAnimator;
	/// <summary>
	/// Mirrors the state of CoinAttentionAnimator in the same way that isMoneyAttention tracks
	/// MoneyAnimator.
	/// </summary>
	private bool					isIncomeAttention;
	public GameObject				AutoPlayObj;				// オートプレイ表示
	public GameObject[]				AutoPlaySetting;			// オートプレイ設定表示
	public CardHandManager			CardManager;				// 手札管理
	/// <summary>
	/// These are hashes of full state paths including "Base Layer.", because Update compares one
	/// against AnimatorStateInfo.fullPathHash. Animator.Play accepts the same hashes.
	/// </summary>
	private static readonly int		AnimationNameHash_BattleCoinCountIdle		= Animator.StringToHash("Base Layer.BattleCoinCountIdle");
	private static readonly int		AnimationNameHash_BattleAvatarIdle			= Animator.StringToHash("Base Layer.BattleAvatarIdle");
	private static readonly int		AnimationNameHash_In						= Animator.StringToHash("Base Layer.In");
	private static readonly int		AnimationNameHash_Out						= Animator.StringToHash("Base Layer.Out");
	private static readonly int		AnimationNameHash_BattlePositionChange		= Animator.StringToHash("Base Layer.BattlePositionChange");
	private static readonly int		AnimationNameHash_BattleCoinCount			= Animator.StringToHash("Base Layer.BattleCoinCount");
	private static readonly int		AnimationNameHash_BattleAvatarCoinUp		= Animator.StringToHash("Base Layer.BattleAvatarCoinUp");
	private static readonly int		AnimationNameHash_BattleAvatarCoinDown		= Animator.StringToHash("Base Layer.BattleAvatarCoinDown");
	private static readonly int		AnimationNameHash_BattleTimer1P2PIn			= Animator.StringToHash("Base Layer.BattleTimer1P2PIn");
	private static readonly int		AnimationNameHash_BattleTimer1P2POut		= Animator.StringToHash("Base Layer.BattleTimer1P2POut");
	private static readonly int		AnimationNameHash_ReachIn					= Animator.StringToHash("Base Layer.ReachIn");
	private static readonly int		AnimationNameHash_ReachOut					= Animator.StringToHash("Base Layer.ReachOut");
	private static readonly int		AnimationNameHash_PlayerSelect				= Animator.StringToHash("Base Layer.PlayerSelect");
	private static readonly int		AnimationNameHash_PlayerUnSelect			= Animator.StringToHash("Base Layer.PlayerUnSelect");
	private static readonly int		AnimationNameHash_ZoomIn					= Animator.StringToHash("Base Layer.ZoomIn");
	private static readonly int		AnimationNameHash_ZoomOut					= Animator.StringToHash("Base Layer.ZoomOut");
	private static readonly int		AnimationNameHash_BattleCoinAttention		= Animator.StringToHash("Base Layer.BattleCoinAttention");

	//--------------------------------------------------
	//	プロパティ
	//--------------------------------------------------
	public PlayerViewModel PlayerData{
		get{
			return playerData;
		}
	}

	public bool IsChatVisbile{
		get{
			return ChatBallon.IsVisible;
		}
	}

	public bool IsDeckVisible{ get{ return deckVisible;} }
	public float TimeCurrent{ get{ return timeCurrent; } }

	// ########################## PUBLIC FUNCTIONS ##########################

	//--------------------------------------------------
	//	初期化
	//--------------------------------------------------
	private void Awake()
	{
		// The true argument includes inactive children, so labels under objects hidden at Awake
		// are still coloured by SetPlayer.
		playerLabel = GetComponentsInChildren<PlayerLabel>(true);
		Engine.SceneBase.RegisterButtons( gameObject );
		if( CardManager != null ){
			// Card state changes are allowed from the start. AllowChangeState can switch this off
			// later.
			CardManager.SetAllowChangeState( true );
		}

		// Called without includeInactive, so only labels active when Awake runs are collected.
		timeGaugeLabels = TimeGaugeAnim.gameObject.GetComponentsInChildren<PlayerLabel>();
	}

	protected override void Initialize()
	{
		base.Initialize();
		timerShowing		= true;
		SetTimer( 0.0f, 0.0f );
	}

	public void SetBattleContext(BattleContext context){
		battleContext = context;
	}

	//--------------------------------------------------
	//	更新
	//--------------------------------------------------
	void Update () 
	{
		// coinTimer is set by SetMoneyValue and counts down by game time. While it is positive,
		// the counting sound repeats roughly every soundInterval seconds.
		if( coinTimer > 0f ){
			coinTimer -= Engine.GameDeltaTime;

			// 以下タイマー減少時のカウント音
			countSETimer -= Engine.GameDeltaTime;
			if( countSETimer <= 0f ){
				AudioManager.PlaySystemSound((int)countSE);
				// countSETimer is zero or below here, so the overshoot is added. For example, with
				// an interval of 0.05 and a timer at -0.01, the next sound waits 0.06 seconds.
				countSETimer = soundInterval - countSETimer;
			}

			// This is the frame on which the count runs out, and both animators return to idle.
			if( coinTimer <= 0f ){
				MoneyAnimator.Play( AnimationNameHash_BattleCoinCountIdle );
				AvatarAnimation.Play( AnimationNameHash_BattleAvatarIdle );
			}
		}
		else if(MoneyAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationNameHash_BattleCoinCount){
			// 変化中状態で、アニメーションが待機になったらカウント演出用の処理を待機に戻す
			MoneyAnimator.Play( AnimationNameHash_BattleCoinCountIdle );
			AvatarAnimation.Play( AnimationNameHash_BattleAvatarIdle );
		}

		// Ticks the turn timer down and re-feeds SetTimer every frame. When timeCurrent crosses
		// zero, SetTimer clamps it to 0 and plays the gauge's Out animation.
		if( timeCurrent > 0.0f )
		{
			timeCurrent -= Engine.GameDeltaTime;

			SetTimer( timeMax, timeCurrent );
		}
	}

	//--------------------------------------------------
	//	カードデッキ表示切り替え
	//--------------------------------------------------
	public void SetDeckVisible( bool set ){
		// Repeating the current state does nothing. Because deckVisible starts false, an initial
		// SetDeckVisible(false) plays no Out.
		if( deckVisible == set ){ return;}
		deckVisible = set;
		if( set ){
			DeckAnimator.Play( AnimationNameHash_In );
		}
		else{
			DeckAnimator.Play( AnimationNameHash_Out );
		}
	}

	//--------------------------------------------------
	//	プレイヤー状態追加
	//--------------------------------------------------
	public void AddPlayerState( BattlePlayerStateIcon.EStateIcon icon , int round , bool positive ){
		PlayerStateIcon.AddIconState( icon , round , positive );
	}

	//--------------------------------------------------
	//	プレイヤー状態クリア
	//--------------------------------------------------
	public void ClearPlayerState(){
		PlayerStateIcon.ClearIcons();
	}

	#region カード関連

	/// <summary>
	/// Negative counts are clamped to 0. Counts below Length-1 pick their own sprite, and anything
	/// higher uses the last one. With 4 sprites, a count of 2 shows DeckSprites[2], and a count of
	/// 3 or 10 shows DeckSprites[3].
	/// </summary>
	public void UpdateDeckCardsCount( int count ){
		if( count < 0 ){ count = 0; }
		DeckCards.SetValue( count , 0f );
		if( count < (DeckSprites.Length - 1) ){
			DeckImage.overrideSprite = DeckSprites[count];
		}
		else{
			DeckImage.overrideSprite = DeckSprites[DeckSprites.Length - 1];
		}
	}

	/// <summary>
	/// The card methods in this region forward to CardManager. With no CardManager assigned, they
	/// do nothing or return false or null.
	/// </summary>
	public void UpdateCards( bool forPurchase ){
		if( CardManager != null ){
			CardManager.UpdateCards( playerData , forPurchase );
		}
	}
	
	// ************************ カード使用可能状態変更時 ************************
	public void UpdatePurchaseStates( bool set , bool magicCards ){
		if( CardManager != null ){
			CardManager.UpdatePurchaseStates( set , magicCards );
		}
	}

	public void CheckUnConfirmCard(){
		if( CardManager != null ){
			CardManager.CheckUnConfirmCard();
		}
	}

	public bool HasPurchasableCard(){
		if( CardManager != null ){
			return CardManager.HasPurchsableCard();
		}
		return false;
	}
	// ************************ カード捨て札モード移行 ************************
	public void StartDiscardState( int discardNum ){
		if( CardManager != null ){
			CardManager.StartDiscardState( discardNum );
		}
	}

	public void ConfirmDiscard( ulong[] discardList ){
		if( CardManager != null ){
			CardManager.ConfirmDiscard( discardList );
		}
	}

	public System.Collections.Generic.List<BattleCard> GetDiscardSelection(){
		if( CardManager != null ){
			return CardManager.DiscardList;
		}
		return null;
	}

	public void ShowNavigationCardSelect( Machikoro.CardViewModel card ){
		if( CardManager != null ){
			CardManager.ShowNavigationCardSelect( card );
		}
	}
	// ************************ 確定カード確認アイコン表示・非表示 ************************
	public void SetConfirmCardIconVisible( bool set ){
		if( CardManager != null ){
			CardManager.SetConfirmCardIconVisible( set );
		}
	}

	// ************************ プレイヤーが確定したカードを設定 ************************
	public void SetPlayerConfirmedCard( ulong cardId ){
		if( CardManager != null ){
			CardManager.SetPlayerConfirmedCard( cardId );
		}
	}

	#endregion

	//--------------------------------------------------
	//	表示プレイヤー設定
	public void SetPlayer( PlayerViewModel player , int locationIndex )
	{
		// This requires SetBattleContext to have run, since the labels and the ally check read
		// battleContext. prevPlacement is not updated here, so the next UpdateWinningPlacement
		// still plays the change animation once, because prevPlacement starts at -1.
		playerData	= player;
		AvatarIcon.overrideSprite	= ResourceManager.GetAvatarBustImage( playerData.AvatarImageId );

		// ラベルの色をプレイヤー依存に
		for( int i = 0;i < playerLabel.Length;++i ){
			playerLabel[i].SetPlayerData( battleContext , playerData );
		}

		PlayerName.text = playerData.Name;

		MoneyLabel.SetValue( playerData.Coin , 1f );
		// The colour is offset from Player1P by the player's colour index. For example, colour
		// index 2 gives Player1P + 2.
		IncomeLabel.SetColor( (EFontValueColor)(EFontValueColor.Player1P + (int)player.PlayerColorIndex) );
		IncomeLabel.SetValue( playerData.TurnIncome , 1f );
		int placement = playerData.GetWinningPlacement();
		// The placement value indexes PlacementTextures directly.
		PlacementImage.overrideSprite		= PlacementTextures[placement];
		bool isAlly = false;
		// A negative TeamIndex means no team, so isAlly stays false.
		if( playerData.TeamIndex >= 0 ){
			PlayerViewModel localPlayer = battleContext.Players[battleContext.LocalPlayerIndex];
			if( localPlayer.TeamIndex == playerData.TeamIndex ){
				isAlly = true;
			}
		}
		if( CardManager != null ){
			CardManager.SetBattleContext( battleContext , player );
			if( isAlly ){
				// 味方はカード綺麗に、シチュレーションは強制で表でいいはず
			}
		}
	}

	//--------------------------------------------------
	//	順位更新
	public void UpdateWinningPlacement()
	{
		// Does nothing until SetPlayer has assigned a player.
		if( playerData == null ){
			return;
		}
		int placement = playerData.GetWinningPlacement();
		// The badge and animation change only when the placement differs from the last one seen
		// here.
		if( prevPlacement == placement ){ return; }
		prevPlacement = placement;
		PlacementImage.overrideSprite		= PlacementTextures[placement];
		PlacementAnim.Play( AnimationNameHash_BattlePositionChange );
	}

	//--------------------------------------------------
	//	数値表示更新
	public void SetMoneyValue( int value )
	{
		// Uses a count duration of one second.
		SetMoneyValue( value , 1f );
	}
	public void SetMoneyValue( int value , float time )
	{
		// Equal values skip the effects but still reach SetValue below. coinTimer becomes time -
		// 0.3, so time 1 gives 0.7 seconds of counting. A time of 0.3 or less plays no count
		// animation, though the sound below still plays once.
		if( MoneyLabel.GetValue() != value ){
			bool playAnimation = coinTimer > 0f;
			coinTimer = time - 0.3f;
			
			// If a count was already running, the animators snap to idle instead of restarting,
			// while coinTimer and the repeating sound continue with the new duration.
			if( !playAnimation && coinTimer > 0f ){
				MoneyAnimator.Play( AnimationNameHash_BattleCoinCount );
				// The label still holds the old value here, because SetValue runs last, so this
				// comparison tells a rise from a fall.
				if( value > MoneyLabel.GetValue() ){
					AvatarAnimation.Play( AnimationNameHash_BattleAvatarCoinUp );
				}
				else{
					AvatarAnimation.Play( AnimationNameHash_BattleAvatarCoinDown );
				}
			}
			else if( playAnimation ){
				MoneyAnimator.Play( AnimationNameHash_BattleCoinCountIdle );
				AvatarAnimation.Play( AnimationNameHash_BattleAvatarIdle );
			}
			if( value > MoneyLabel.GetValue() ){ countSE = Sound.BattleSeId.SE_45; }
			else{ countSE = Sound.BattleSeId.SE_46; }

			AudioManager.PlaySystemSound((int)countSE);
			// The first repeat comes 0.05 to 0.07 seconds later, because of the random jitter.
			countSETimer = soundInterval + Random.Range(0f , 0.02f);
		}

		MoneyLabel.SetValue( value , time );
	}
	/// <summary>
	/// Update calls this every frame while the timer runs. The gauge shows only when both the
	/// current and maximum times are positive. A negative current time is stored as 0.
	/// </summary>
	public void SetTimer( float time , float current )
	{
		timeMax			= time;
		timeCurrent		= Mathf.Max( current , 0f );
		if( timeCurrent > 0.0f && timeMax > 0.0f )
		{
			// ゲージ下ラベルの色　自分の味方なら青にする
			if( timeGaugeLabels != null ){
				for( int i=0;i<timeGaugeLabels.Length;++i ){
					timeGaugeLabels[i].SetPlayerData( battleContext , playerData );
				}
			}
			// The In animation plays only on the change from hidden to shown, not on every frame.
			if( !timerShowing ){
				TimeGaugeAnim.Play( AnimationNameHash_BattleTimer1P2PIn );
			}

			// The rate is the remaining time divided by the maximum, so 3 seconds left of 12 gives
			// 0.25.
			TimeGauge.SetGaugeRate( timeCurrent / timeMax );
			timerShowing			= true;
		}
		else
		{
			// The Out animation plays only on the change from shown to hidden.
			if( timerShowing ){
				TimeGaugeAnim.Play( AnimationNameHash_BattleTimer1P2POut );
			}
			timerShowing			= false;
		}
	}

	public void SetReachVisible( bool set )
	{
		// The object is activated before the early return, so even a call that repeats the current
		// state leaves it active.
		ReachAnim.gameObject.SetActive( true );
		if( isReach == set ){ return; }
		if( set ){
			ReachAnim.Play( AnimationNameHash_ReachIn );
		}
		else{
			ReachAnim.Play( AnimationNameHash_ReachOut );
		}
		isReach = set;
	}

	/// <summary>
	/// Unlike ZoomIn and ZoomOut, this plays on ZoomAnimator on every call without checking
	/// isZoomed or leaving it changed.
	/// </summary>
	public void SetPlayerTurn( bool set ){
		TurnParticle.gameObject.SetActive( set );
		if( set ){
			ZoomAnimator.Play( AnimationNameHash_PlayerSelect );
		}
		else{
			ZoomAnimator.Play( AnimationNameHash_PlayerUnSelect );
		}
		if( CardManager != null ){
			// Asks the hand to run its position adjustment with CardManager's maximum count.
			CardManager.RequsetPostionAdjust( CardManager.MaxAdjustCount );
		}
	}

	public void ShowStamp( int stampID ){
		ChatBallon.ShowMenu();
		ChatBallon.SetStamp( stampID );
	}

	// ************************ カード状態変更 ************************
	public void ChangeCardState( CardHandManager.EHandState state , bool lockState , bool clearConfirmed = true ){
		// clearConfirmed defaults to true, so callers keep the confirmed card only by passing
		// false.
		if( CardManager == null ){ return; }
		CardManager.ChangeState( state , lockState , clearConfirmed );
	}

	public void ShowConfirmedCardOnTouch( bool set ){
		if( CardManager == null ){ return; }
		CardManager.ShowConfirmOnTouch = set;
	}

	public void AllowChangeState( bool set ){
		if( CardManager == null ){ return; }
		CardManager.SetAllowChangeState( set );
	}

	public void LockConfirmedState( bool set ){
		if( CardManager == null ){ return; }
		CardManager.LockConfirm = set;
	}

	public void SetAllowCardInput( bool set ){
		if( CardManager == null ){ return; }
		CardManager.AllowInput = set;
	}

	public CardHandManager.EHandState CurrnetCardState(){
		// With no CardManager, this reports Rest, so IsViewingHandCards and IsSelectingHandCards
		// both read false.
		if( CardManager == null ){ return CardHandManager.EHandState.Rest;}
		return CardManager.CurrentState;
	}

	public Machikoro.CardViewModel GetConfirmedCard(){
		if( CardManager == null ){ return null; }
		return CardManager.ConfirmedCard;
	}

	public Machikoro.CardViewModel GetTouchingCard(){
		if( CardManager == null ){ return null; }
		return CardManager.TouchingCard;
	}

	public bool IsViewingHandCards(){
		if( CardManager == null ){ return false; }
		return CardManager.CurrentState == CardHandManager.EHandState.View;
	}

	public bool IsSelectingHandCards(){
		if( CardManager == null ){ return false; }
		return CardManager.CurrentState == CardHandManager.EHandState.Select;
	}

	public void SetMagicCardEffectPos( bool set ){
		if( CardManager == null ){ return;}
		CardManager.MagicShowForEffect = set;
	}

	// 破産
	public void SetBankrupt(){
		// Clears the reach and turn effects first, so their animations do not run over the greyed
		// display.
		SetReachVisible( false );
		SetPlayerTurn( false );
		// Only active Image children are found, so images that are inactive now keep their
		// colours. The images named "Black" and "PlayerButton" are skipped. The three-argument
		// Color sets alpha to 1, so dimmed images become opaque.
		Image[] allImage = GetComponentsInChildren<Image>();
		for( int i = 0;i < allImage.Length;++i ){
			if( allImage[i].name == "Black" ){ continue; }
			if( allImage[ i].name == "PlayerButton"){continue; }
			allImage[i].color = new Color( 0.4f , 0.4f , 0.4f );
		}
		MoneyLabel.gameObject.SetActive( false );
		IncomeLabel.gameObject.SetActive( false );
		PlayerName.color = new Color( 0.4f , 0.4f , 0.4f );
	}

	//--------------------------------------------------
	//	アイコンのズームイン・アウト(ターン中は掛けると処理が被って表示がおかしくなる ターン終わり時ON 始まりでOFFで使用する
	public void ZoomIn(){
		// If ZoomAnimator is missing, isZoomed stays false, and a later ZoomOut does nothing.
		if( isZoomed ){ return;}
		if( ZoomAnimator != null ){
			ZoomAnimator.Play( AnimationNameHash_ZoomIn );
			isZoomed = true;
		}
	}
	public void ZoomOut(){
		if( isZoomed  == false ){ return; }
		if( ZoomAnimator != null ){
			ZoomAnimator.Play( AnimationNameHash_ZoomOut );
			isZoomed = false;
		}
	}

	//--------------------------------------------------
	//	所持金のまわる測度の影響を大きく見せる演出
	public void StartIncomeAttention(){
		if( isIncomeAttention ){ return; }
		if( CoinAttentionAnimator != null ){
			CoinAttentionAnimator.Play( AnimationNameHash_BattleCoinAttention );
			isIncomeAttention = true;
		}
	}
	public void EndIncomeAttention(){
		if( isIncomeAttention == false ){ return; }
		if( CoinAttentionAnimator != null ){
			// CoinAttentionAnimator is returned to the BattleCoinCountIdle state, the same one
			// MoneyAnimator uses after a count.
			CoinAttentionAnimator.Play( AnimationNameHash_BattleCoinCountIdle );
			isIncomeAttention = false;
		}
	}
	public void StartMoneyAttention(){
		if( isMoneyAttention ){ return; }
		if( MoneyAnimator != null ){
			// SetMoneyValue can later play BattleCoinCount on this same animator while
			// isMoneyAttention stays true. In that case, EndMoneyAttention still plays idle once.
			MoneyAnimator.Play( AnimationNameHash_BattleCoinAttention );
			isMoneyAttention = true;
		}
	}
	public void EndMoneyAttention(){
		if( isMoneyAttention == false ){ return; }
		if( MoneyAnimator != null){
			MoneyAnimator.Play( AnimationNameHash_BattleCoinCountIdle );
			isMoneyAttention = false;
		}
	}

	// ########################## PRIVATE FUNCTIONS ##########################
	//--------------------------------------------------
	// オートプレイ状態のチェック
	void OnEnable(){
		// Starting the coroutine by name ties this call to the exact method name
		// CheckAutoPlayCoroutine. It runs again every time the component is enabled.
		StartCoroutine( "CheckAutoPlayCoroutine" );
	}
	public IEnumerator CheckAutoPlayCoroutine(){
		// Polls once a second until SetPlayer has supplied a player.
		while( playerData == null ){ yield return new WaitForSeconds( 1f ); }
		while( true )
		{
			// Checks every 0.1 seconds. NPCs are skipped entirely, so their name text is not
			// refreshed here.
			yield return new WaitForSeconds( 0.1f );
			if( playerData.IsNpc ){ continue; }
			int aiId			= 1;
			PlayerName.text		= playerData.Name;
			// The local player uses the local AI id and auto-play flag, and other players use the
			// shared ones. The marker is toggled only when its state disagrees with the flag.
			if( playerData.IsLocalPlayer )
			{
				aiId			= playerData.AiIdLocal;
				if( AutoPlayObj.activeSelf && !playerData.IsAutoPlayLocal ){
					AutoPlayObj.SetActive( false );
				}
				else if( AutoPlayObj.activeSelf == false && playerData.IsAutoPlayLocal ){
					AutoPlayObj.SetActive( true );
				}
			}
			else
			{
				aiId			= playerData.AiId;
				if( AutoPlayObj.activeSelf && !playerData.IsAutoPlay ){
					AutoPlayObj.SetActive( false );
				}
				else if( AutoPlayObj.activeSelf == false && playerData.IsAutoPlay ){
					AutoPlayObj.SetActive( true );
				}
			}

			if( AutoPlaySetting != null )
			{
				Machikoro.AIData aiData = battleContext.AIDatabase.GetAIData( aiId );
				for( int i = 0; i < AutoPlaySetting.Length; ++i ){
					// Exactly one setting object is active, at index (AIType - 1) % 5. AIType 3
					// selects index 2, and AIType 6 wraps to 0. AIType 0 gives -1 in C#, so none
					// is active.
					AutoPlaySetting[i].SetActive( i==((int)aiData.AIType-1)%5 );
				}
			}
		}
	}

	//--------------------------------------------------
	//	順位表示
	int			prevPlacement					= -1;
	
	//--------------------------------------------------
	//	タイマー
	float		coinTimer						= 0f;
	/// <summary>
	/// Used as a divisor only after SetTimer has checked that it is positive.
	/// </summary>
	float		timeMax							= 0f;
	float		timeCurrent						= 0f;

	//--------------------------------------------------
	//	コイン数値変化関連
	Sound.BattleSeId		countSE;
	float			countSETimer				= 0f;
	/// <summary>
	/// This is the base gap in seconds between count sounds. SetMoneyValue adds jitter to the first
	/// gap only.
	/// </summary>
	float			soundInterval				= 0.05f;

	//--------------------------------------------------
	//	プレイヤーカードデータ
	bool deckVisible = false;

	[Header("プレイヤーカード表示・非表示アニメーションを再生するためのAnimatorコンポーネント")]
	//! カードデッキのアニメーション
	public Animator				DeckAnimator;
	/// <summary>
	/// DeckCards, DeckImage and DeckSprites are driven by UpdateDeckCardsCount.
	/// </summary>
	public ImageFontValueRoot	DeckCards;
	public UnityEngine.UI.Image					DeckImage;
	public UnityEngine.Sprite[]	DeckSprites;
	/// <summary>
	/// AddPlayerState and ClearPlayerState call this without a null check, so it must be assigned.
	/// </summary>
	public BattlePlayerStateIcon	PlayerStateIcon;
	/// <summary>
	/// Filled in Awake with inactive children included, and recoloured for the shown player by
	/// SetPlayer.
	/// </summary>
	PlayerLabel[]				playerLabel;			// プレイヤー
}
}
