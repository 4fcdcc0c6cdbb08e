/*
 * Drives the visual and audio effects for one slot of a building on the battle board. Setup stores
 * the resources and stage card, then SetBuildingData picks the colors and creates child particle
 * systems based on card type, width and slot index. Play methods either start a particle at once
 * or store a positive delay, which BatchUpdate counts down with Engine.GameDeltaTime before
 * playing. Suspended and disabled-space flags merge into one indicator state, so the shared
 * CardSuspendedIndicator shows one texture at a time, with a popup and sound on each change.
 * BatchUpdate also polls the stage card to start or stop the protect effect.
 */
using UnityEngine;
using System.Collections;
using Machikoro;
using Machikoro.Battle;
using UI;

/// <summary>
/// 建物のエフェクトを管理.
/// </summary>
public class BattleCardEffect : EngineBehaviour
{
	/// <summary>
	/// The single state shown by CardSuspendedIndicator. When both flags are set, UpdateIndicator
	/// gives Suspended priority over DisabledSpace.
	/// </summary>
	private enum IndicatorState
	{
		None,
		Suspended,		///< 貸し・停止.
		DisabledSpace,	///< 開拓不可スペース.
	}

	/// <summary>
	/// Selects the popup that PlayIndicatorEffect shows. Suspended and DisabledSpace share one
	/// prefab and sound, and the two reverse cases share another.
	/// </summary>
	private enum IndicatorEffect
	{
		Suspended,
		Unsuspended,
		DisabledSpace,
		UndisabledSpace,
	}

	public BattleCardSuspendedIndicator CardSuspendedIndicator;
	public GameObject CoinsRoot;
	public Animation CoinAnimation;
	public UnityEngine.UI.Text CardNameText;
	public ImageFontValueRoot CoinValue;
	public GameObject DisableSpaceIndicator;		///< 開拓不可スペース演出.
	public Color CardBlue;
	public Color CardGreen;
	public Color CardRed;
	public Color CardPurple;
	public Color CardLandmark;
	public Color CardHouse;
    public Color CardDeco;

	/// <summary>
	/// Indexed by (int)playerColorIndex in SetBuildingData, and an index outside the array falls
	/// back to white. Components such as 20f/255f express 0..255 channel values in Unity's 0..1
	/// range.
	/// </summary>
	public Color[] ComboColors = new Color[]{
		new Color(1f, 20f/255f, 20f/255f),
		new Color(0, 30f/255f, 1f),
		new Color(1f, 1f, 20f/255f),
		new Color(20f/255f, 1f, 20f/255f),
		new Color(1f, 100f/255f, 30f/255f),
		new Color(0, 150f/255f, 1f)
	};
	public GameObject ComboSetEffect1Prefab;
	public GameObject ComboSetEffect2Prefab;
	public GameObject ComboOnEffect1Prefab;
	public GameObject ComboOnEffect2Prefab;
	/// <summary>
	/// Holds at most one combo effect. PlayComboSetEffect and PlayComboOnEffect both destroy the
	/// current instance before creating theirs, so one replaces the other.
	/// </summary>
	private GameObject comboParticle = null;
	/// <summary>
	/// Multiplied by (Width-1) to place effects, coins and the suspended indicator. A Width of 1
	/// gives zero offset, and a Width of 2 gives one WidthOffset.
	/// </summary>
	public Vector3 WidthOffset;
	/// <summary>
	/// Number of slots the building covers, copied from cardData.Battle.Width. OnDeactivate resets
	/// it to 1.
	/// </summary>
	public int Width;
	/// <summary>
	/// This slot's position inside its building, and 0 marks the first slot. Build particles and
	/// the power sound are set up only at index 0, and the suspended indicator shows only there.
	/// OnDeactivate sets -1.
	/// </summary>
	public int WidthIndex;
	
	private BattleStageCard stageCard;				///< 開拓前の元データ.
	private ParticleScaling particleOnActivate;		///< エフェクト.
	private GameObject playerBuildObj;				
	private GameObject playerSelectObj;
	private ParticleSystem particlePlayerSelect;
	/// <summary>
	/// Width the current player-select effect was built for. A repeat call with the same width
	/// keeps the existing effect.
	/// </summary>
	private int selectWidth;
	private ParticleSystem particlePower;
	private ParticleSystem particlePowerSub;
	private ParticleSystem particleDecideDice;
	private ParticleSystem particleBuild;
	/// <summary>
	/// A positive delay means the matching particle is waiting for BatchUpdate to play it. Zero or
	/// less means nothing is pending.
	/// </summary>
	private float powerDelay = 0;
	private float powerSubDelay = 0;
	private float decideDiceDelay = 0;
	private float buildDelay = 0;
	private GameObject protectEffect;
	/// <summary>
	/// -1 means no sound, and PlayPowerEffectSound skips negative ids. It is set only for slot 0 of
	/// Blue, Green, Red and Purple cards.
	/// </summary>
	private int powerEffectSoundId = -1;
	private Color fontColor;
    private EFontValueColor fontValueColor;
    private Color comboColor;

    private BattleResources battleResources = null;
    private float particlePlayingTime = 0.0f;

    private CardViewModel cardData = null;
	private int playerIndex = 0;
	private EPlayerColor playerColorIndex = EPlayerColor.P2;

	public bool IsSuspendedCard
	{
		get;
		private set;
	}
	public bool IsDisabledSpace
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Starts as None, the enum default. UpdateIndicator compares it with its previous value so
	/// indicator work runs only on a change.
	/// </summary>
	private IndicatorState CurrentIndicatorState
	{
		get;
		set;
	}

    /// <summary>
    /// Returns the prefab at index 8 for landmarks or for cards whose rarity cast to int is 5 or
    /// more. Otherwise it returns null, and a null card also yields null.
    /// </summary>
    private GameObject GetParticlePrefab( CardViewModel card)
    {
        if ( card == null) {
            return null;
        }
        CardRarity rarity = card.Rarity;
        if ( CardType.Landmark == card.Type || 5 <= (int)rarity) {
            return this.battleResources.Prefabs[ 8];
        }
        return null;
    }
	
	/// <summary>
	/// 設定
	/// </summary>
	public void Setup( BattleResources resources, BattleStageCard card)
    {
        // Must run before the other methods, since battleResources is used by SetBuildingData, the
        // popups and the select effect. DisableSpaceIndicator is hidden before OnDeactivate, so
        // that method's ShowDisableIndicator(false) call returns early with no popup or sound.
        this.battleResources = resources;
        this.stageCard = card;
        this.CoinsRoot.SetActive( false);
        this.DisableSpaceIndicator.SetActive( false);
        this.OnDeactivate();
        this.CardSuspendedIndicator.gameObject.SetActive( false);
	}

	
	/// <summary>
	/// 非開拓時.
	/// </summary>
	public void OnDeactivate()
    {
        // Clears the slot data. The indicator is updated only when it is not None, so a card that
        // never showed one triggers no popup here.
        WidthIndex = -1;
        Width = 1;
        if ( IndicatorState.None != this.CurrentIndicatorState) {
            this.UpdateIndicator( false, false);
        }
        ShowDisableIndicator( false);
	}
	
	/// <summary>
	/// 開拓完了
	/// </summary>
	public void SetBuildingData( int player, EPlayerColor colorIndex, int widthIndex, CardViewModel card)
    {
        // Requires a non-null card and a prior Setup, because the card is dereferenced and
        // battleResources is read below.
        this.playerIndex = player;
        this.playerColorIndex = colorIndex;
        this.cardData = card;
        this.WidthIndex = widthIndex;
        this.Width = this.cardData.Battle.Width;
        this.CardNameText.text = this.cardData.Name;
        this.fontColor = Color.white;
        this.fontValueColor = EFontValueColor.OverlayCardHouse;
        // Card types not listed keep white text and the OverlayCardHouse value color.
        switch ( this.cardData.Type) {
            case CardType.Blue:
                this.fontColor = this.CardBlue;
                this.fontValueColor = EFontValueColor.OverlayCardBlue;
                break;
            case CardType.Green:
                this.fontColor = this.CardGreen;
                this.fontValueColor = EFontValueColor.OverlayCardGreen;
                break;
            case CardType.Red:
                this.fontColor = this.CardRed;
                this.fontValueColor = EFontValueColor.OverlayCardRed;
                break;
            case CardType.Purple:
                this.fontColor = this.CardPurple;
                this.fontValueColor = EFontValueColor.OverlayCardPurple;
                break;
            case CardType.Landmark:
                this.fontColor = this.CardLandmark;
                this.fontValueColor = EFontValueColor.OverlayCardLandmark;
                break;
            case CardType.House:
                this.fontColor = this.CardHouse;
                this.fontValueColor = EFontValueColor.OverlayCardHouse;
                break;
            case CardType.Deco:
                this.fontColor = this.CardDeco;
                this.fontValueColor = EFontValueColor.OverlayCardDeco;
                break;
            default:
                break;
        }
        this.comboColor = Color.white;
        // The player color enum is used directly as an index into ComboColors, so only values
        // inside the array get a combo color.
        if ( this.ComboColors.IsValidIndex( (int)(this.playerColorIndex))) {
            this.comboColor = this.ComboColors[ (int)(this.playerColorIndex)];
        }
        
        
        this.CardNameText.color = this.fontColor;
        if ( this.CoinValue != null) {
            this.CoinValue.ShowsPlusSign = true;
            this.CoinValue.SetColor( this.fontValueColor);
		}

		CardRarity rarity = cardData.Rarity;
		// Previous effects are destroyed so repeated calls do not pile up children. The fields are
		// nulled and the delays zeroed, so BatchUpdate has no pending play aimed at a removed
		// system.
		DestroyEffect( this.particleOnActivate);
		DestroyEffect( this.particlePower);
		DestroyEffect( this.particlePowerSub);
		DestroyEffect( this.particleDecideDice);
		DestroyEffect( this.particleBuild);
		this.particleOnActivate = null;
		this.particlePower = null;
		this.particlePowerSub = null;
		this.particleDecideDice = null;
		this.particleBuild = null;
		this.powerDelay = this.powerSubDelay = this.decideDiceDelay = this.buildDelay = 0.0f;
        // The ParticleScaling from this prefab is stored only so the next call to this method can
        // destroy it.
        GameObject particlePrefab = GetParticlePrefab( this.cardData);
		if ( null != particlePrefab) {
			// Each call to SetBuildingData instantiates new child effects after destroying the
			// previous ones.
			GameObject go = EngineBehaviour.InstantiatePrefab( particlePrefab, this.gameObject, false);
			this.particleOnActivate = go.GetComponent<ParticleScaling>();
		}
		

		// A value of -1 means no effect. Each colored type uses the single-slot prefab when Width
		// <= 1 and the wide variant otherwise. Only Red and Purple get a receiving-side particle,
		// and only slot 0 gets a build particle and sound. For example, a Green card with Width 2
		// at WidthIndex 1 gets pre 10 and decide 60, no build particle and sound id -1. Other
		// types get no particles.
		int particlePreIndex = -1;
		int particleIndex = -1;
		int particleDecideDice = -1;
		int particleBuild = -1;
		this.powerEffectSoundId = -1;
		switch ( cardData.Type) {
		case CardType.Blue:
			if ( Width <= 1) {
				particlePreIndex = 11;
				particleDecideDice = 57;
			} else {
				particlePreIndex = 12;
				particleDecideDice = 58;
			}
			if ( WidthIndex == 0) {
				particleBuild = 66;
				this.powerEffectSoundId = 549;
			}
			break;
		case CardType.Green:
			if ( Width <= 1) {
				particlePreIndex = 9;
				particleDecideDice = 59;
			} else {
				particlePreIndex = 10;
				particleDecideDice = 60;
			}
			if ( WidthIndex == 0) {
				particleBuild = 67;
				this.powerEffectSoundId = 550;
			}
			break;
		case CardType.Red:
			if ( Width <= 1) {
				particlePreIndex = 13;
				particleIndex = 15;
				particleDecideDice = 61;
			} else {
				particlePreIndex = 14;
				particleIndex = 16;
				particleDecideDice = 62;
			}
			if ( WidthIndex == 0) {
				particleBuild = 65;
				this.powerEffectSoundId = 551;
			}
			break;
		case CardType.Purple:
			if ( Width <= 1) {
				particlePreIndex = 17;
				particleIndex = 19;
				particleDecideDice = 63;
			} else {
				particlePreIndex = 18;
				particleIndex = 20;
				particleDecideDice = 64;
			}
			if ( WidthIndex == 0) {
				particleBuild = 68;
				this.powerEffectSoundId = 552;
			}
			break;
		}

		// Each block below creates its prefab under this object at the width offset and stops it
		// at once, so it plays only on request. A null prefab slot leaves the field null, and the
		// matching Play and Stop methods then do nothing.
		if ( particlePreIndex != -1) {
			// 掛ける側のエフェクト.
			GameObject effPrefab = battleResources.Prefabs[particlePreIndex];
			if ( effPrefab != null) {
				GameObject go = EngineBehaviour.InstantiatePrefab( effPrefab, this.gameObject, false);
				go.transform.localPosition = WidthOffset * (Width-1);
				this.particlePower = go.GetComponent<ParticleSystem>();
				this.particlePower.Stop();
				this.powerDelay = 0.0f;
			}
		}
		if ( particleIndex != -1) {
			// 受ける側のエフェクト.
			GameObject effPrefab = battleResources.Prefabs[particleIndex];
			if ( effPrefab != null) {
				GameObject go = EngineBehaviour.InstantiatePrefab( effPrefab, this.gameObject, false);
				go.transform.localPosition = WidthOffset * (Width-1);
				this.particlePowerSub = go.GetComponent<ParticleSystem>();
				this.particlePowerSub.Stop();
				this.powerSubDelay = 0.0f;
			}
		}
		if ( particleDecideDice != -1) {
			// ダイス決定エフェクト
			GameObject effPrefab = battleResources.Prefabs[particleDecideDice];
			if ( effPrefab != null) {
				GameObject go = EngineBehaviour.InstantiatePrefab( effPrefab, this.gameObject, false);
				go.transform.localPosition = WidthOffset * (Width-1);
				this.particleDecideDice = go.GetComponent<ParticleSystem>();
				this.particleDecideDice.Stop();
				this.decideDiceDelay = 0.0f;
			}
		}
		if ( particleBuild != -1) {
			// ビルドエフェクト
			GameObject effPrefab = battleResources.Prefabs[particleBuild];
			if ( effPrefab != null) {
				GameObject go = EngineBehaviour.InstantiatePrefab( effPrefab, this.gameObject, false);
				go.transform.localPosition = WidthOffset * (Width-1);
				this.particleBuild = go.GetComponent<ParticleSystem>();
				this.particleBuild.Stop();
				this.buildDelay = 0.0f;
			}
		}


		// コインの位置
		if ( CoinsRoot != null) {
			// Only x follows the width offset, while y and z keep their scene values.
			Vector3 coinPos = this.CoinsRoot.transform.localPosition;
			coinPos.x = (WidthOffset * (Width-1)).x;
			this.CoinsRoot.transform.localPosition = coinPos;
		}

		// Removes any protect effect left from the previous building. BatchUpdate creates it again
		// if the stage card still reports protection.
		StopProtectEffect();
	}
	
	/// <summary>
	/// コインエフェクト
	/// </summary>
	public void PlayCoinEffect( int coin, float delay)
	{
		// Shows the coin amount with a plus sign, alongside the name animation.
		this.StartCoinEffectCoroutine( true, coin, delay);
	}
	
	/// <summary>
	/// 特殊効果時のエフェクト.
	/// </summary>
	public void PlayEffect( float delay)
	{
		// Same sequence as PlayCoinEffect, but with the coin number hidden.
		this.StartCoinEffectCoroutine( false, 0, delay);
	}
	
	/// <summary>
	/// コイン演出のコルーチンを開始.
	/// </summary>
	private void StartCoinEffectCoroutine( bool showsCoin, int coin, float delay)
	{
		// The previous routine is stopped first, so only one routine controls CoinsRoot, and a
		// quick repeat call starts its delay again.
		this.StopCoinEffectCoroutine();
		CoinEffectCoroutine = this.CoinEffectRoutine( showsCoin, coin, delay);
		this.StartCoroutine( CoinEffectCoroutine);
	}
	
	/// <summary>
	/// コイン演出のコルーチンを停止.
	/// </summary>
	private void StopCoinEffectCoroutine()
	{
		if ( CoinEffectCoroutine != null) {
			this.StopCoroutine( CoinEffectCoroutine);
		}
	}

	/// <summary>
	/// コイン演出のルーチン.
	/// </summary>
	private IEnumerator CoinEffectCoroutine;
	/// <summary>
	/// A negative delay skips the wait, while zero still yields one WaitForSeconds(0). After the
	/// animation starts, one frame passes before WaitWhile polls CoinAnimation.isPlaying, and then
	/// CoinsRoot is hidden.
	/// </summary>
	private IEnumerator CoinEffectRoutine( bool showsCoin, int coin, float delay)
	{
		if ( 0.0f <= delay) {
			yield return new WaitForSeconds( delay);
		}

		this.PlayCoinNameEffect( showsCoin, coin);

		// 次フレームまでのはず
		yield return null;

		yield return new WaitWhile( () => this.CoinAnimation.isPlaying);

		this.CoinsRoot.SetActive( false);
	}

	/// <summary>
	/// Activates CoinsRoot before anything plays. The coin value is hidden when showsCoin is false.
	/// </summary>
	private void PlayCoinNameEffect( bool showsCoin, int coin)
	{
		this.CoinsRoot.SetActive( true);

		if ( this.CoinValue != null) {
			// コイン獲得演出
			CoinValue.gameObject.SetActive( showsCoin);
			if ( showsCoin)
			{
				CoinValue.ShowsPlusSign = true;
				CoinValue.SetValue( coin, 0);
				float rate = 1.5f;
				float time = 0.25f;
				float power = 0.25f;
				// The offset works out to 0.25 / 32 = 0.0078125.
				float offset = time / 32;
				CoinValue.PlayWaveScaleAnim( rate, time, power, offset); 
			}
		}
		
		CoinAnimation.Play( "BattleCardEffectAnim");

		// 効果演出
		if ( this.WidthIndex < 1) {
			// Only slot 0, or an unplaced slot at -1, starts the power effect, so a wide building
			// plays it once.
			this.PlayPowerEffect( 0);
		}
	}

	/// <summary>
	/// 貸し・停止インジケーター表示を更新.
	/// </summary>
	public void ShowSuspendedIndicator( bool shows)
	{
		// Changes only the suspended flag and keeps the current disabled-space flag.
		this.UpdateIndicator( shows, this.IsDisabledSpace);
	}
	
	/// <summary>
	/// 開拓不可スペースのインジケーター表示切替.
	/// </summary>
	public void ShowDisableIndicator( bool shows)
    {
        // Returning when the state already matches prevents repeat popups and sounds. This toggles
        // the DisableSpaceIndicator object and does not touch IsDisabledSpace.
        if ( DisableSpaceIndicator.activeSelf == shows) {
            return;
        }
        DisableSpaceIndicator.SetActive( shows);
        if ( QualityManager.LimitParticles) {
            return;
        }

		// Both branches below overwrite these initial values.
		string textID = string.Empty;
		BattlePrefabs prefab = BattlePrefabs.BattleStartCanvas;
		int sfxID = 0;
		if ( shows) {
			textID = "StatusEffDisableSpace";
			prefab = BattlePrefabs.EffBattleStatusDown1;
			sfxID = 9;
		} else {
			textID = "StatusEffUnDisableSpace";
			prefab = BattlePrefabs.EffBattleCancellation1;
			sfxID = 556;
		}
		
        // Falls back to this object's world position when no stage card is set.
        BattleStatusEffect se = battleResources.StatusEffectManager;
        Vector3 pos = this.gameObject.transform.position;
        if ( this.stageCard != null) {
            pos = this.stageCard.ModelPosition;
        }
		string text = ResourceManager.BattleTextTable.GetFormatText( textID);
        se.StartEffectWorldPos( prefab, pos, text, 0.0f);

        AudioManager.PlaySystemSound( sfxID, 1.0f, false);
    }
	
	/// <summary>
	/// Stores the new flags, picks the state with Suspended first, and demotes Suspended to None on
	/// slots other than 0. Nothing visible happens unless the state changed. For example, at slot 0
	/// with disabled set, changing suspended from false to true moves DisabledSpace to Suspended.
	/// The texture then switches and the Suspended popup plays.
	/// </summary>
	private void UpdateIndicator( bool isSuspended, bool isDisabled)
	{
		IndicatorState lastState = this.CurrentIndicatorState;
		bool lastCardSuspended = this.IsSuspendedCard;
		bool lastSpaceDisabled = this.IsDisabledSpace;
		this.IsSuspendedCard = isSuspended;
		this.IsDisabledSpace = isDisabled;
		if ( this.IsSuspendedCard) {
			this.CurrentIndicatorState = IndicatorState.Suspended;
		} else if ( this.IsDisabledSpace) {
			this.CurrentIndicatorState = IndicatorState.DisabledSpace;
		} else {
			this.CurrentIndicatorState = IndicatorState.None;
		}

		if ( this.CurrentIndicatorState == IndicatorState.Suspended) {
			// Slots other than the first never show the suspended indicator. The first slot shows
			// it shifted by WidthOffset*(Width-1) to cover the whole building.
			if ( this.WidthIndex != 0) {
				this.CurrentIndicatorState = IndicatorState.None;
			}
		}
		
		if ( lastState != this.CurrentIndicatorState) {
			if ( null != CardSuspendedIndicator) {
				switch ( this.CurrentIndicatorState) {
				case IndicatorState.Suspended:
					Vector3 widthIndicatorPos = this.CardSuspendedIndicator.transform.localPosition;
					widthIndicatorPos.x = (WidthOffset * (Width-1)).x;
					this.CardSuspendedIndicator.transform.localPosition = widthIndicatorPos;
					this.CardSuspendedIndicator.gameObject.SetActive( true);
					this.CardSuspendedIndicator.SetSuspendTexture();
					this.CardSuspendedIndicator.Play();
					// The popup plays only when the suspended flag itself flipped, not when the
					// state changed through the disabled flag.
					if ( lastCardSuspended != this.IsSuspendedCard) {
						this.PlayIndicatorEffect( IndicatorEffect.Suspended);
					}
					break;
				case IndicatorState.DisabledSpace:
					Vector3 indicatorPos = this.CardSuspendedIndicator.transform.localPosition;
					// The disabled-space mark stays at x 0 and does not follow the width offset.
					indicatorPos.x = 0.0f;
					this.CardSuspendedIndicator.transform.localPosition = indicatorPos;
					this.CardSuspendedIndicator.gameObject.SetActive( true);
					this.CardSuspendedIndicator.SetCrossTexture();
					this.CardSuspendedIndicator.Play();
					if ( lastSpaceDisabled != this.IsDisabledSpace) {
						this.PlayIndicatorEffect( IndicatorEffect.DisabledSpace);
					}
					break;
				case IndicatorState.None:
					// Stop runs only when the indicator is showing, because Stop starts the
					// fade-out that later deactivates the object.
					if ( this.CardSuspendedIndicator.IsShowing) {
						this.CardSuspendedIndicator.Stop();
					}
					// The suspended flag is checked before the disabled flag, so only one popup
					// plays.
					if ( lastCardSuspended != this.IsSuspendedCard) {
						this.PlayIndicatorEffect( IndicatorEffect.Unsuspended);
					} else if ( lastSpaceDisabled != this.IsDisabledSpace) {
						this.PlayIndicatorEffect( IndicatorEffect.UndisabledSpace);
					}
					break;
				};
			}
		}
	}
	
	/// <summary>
	/// Maps the effect type to a text key, prefab and sound id. With LimitParticles set, both the
	/// popup and the sound are skipped.
	/// </summary>
	private void PlayIndicatorEffect( IndicatorEffect type)
	{
        if ( QualityManager.LimitParticles) {
            return;
        }
        string textID = string.Empty;
        BattlePrefabs prefab = BattlePrefabs.BattleStartCanvas;
		int sfxID = 0;
		switch ( type) {
		case IndicatorEffect.Suspended:
			textID = "StatusEffSuspend";
			prefab = BattlePrefabs.EffBattleStatusDown1;
			sfxID = 9;
			break;
		case IndicatorEffect.Unsuspended:
			textID = "StatusEffUnSuspend";
			prefab = BattlePrefabs.EffBattleCancellation1;
			sfxID = 556;
			break;
		case IndicatorEffect.DisabledSpace:
			textID = "StatusEffDisableSpace";
			prefab = BattlePrefabs.EffBattleStatusDown1;
			sfxID = 9;
			break;
		case IndicatorEffect.UndisabledSpace:
			textID = "StatusEffUnDisableSpace";
			prefab = BattlePrefabs.EffBattleCancellation1;
			sfxID = 556;
			break;
		}

		BattleStatusEffect se = battleResources.StatusEffectManager;
		Vector3 pos = this.gameObject.transform.position;
		if ( this.stageCard != null) {
			pos = this.stageCard.ModelPosition;
		}
		string text = ResourceManager.BattleTextTable.GetFormatText( textID);
		se.StartEffectWorldPos( prefab, pos, text, 0.0f);

		AudioManager.PlaySystemSound( sfxID, 1.0f, false);
	}
	
	/// <summary>
	/// プレイヤー選択時のエフェクト
	/// </summary>
	public void PlayPlayerSelectEffect( int player, int width)
	{
		// An existing effect of the same width is kept. Otherwise it is destroyed and rebuilt for
		// the new width.
		if ( this.playerSelectObj != null) {
			if ( width == this.selectWidth) {
				// エフェクト作り直しの必要なし
				return;
			} 
			// 古いほうを削除
			Destroy( this.playerSelectObj);
			this.playerSelectObj = null;
			this.particlePlayerSelect = null;
		}

		this.selectWidth = width;
		// Width 1 gives index 23 and width 2 gives index 24.
		int prefabIndex = 23 + (selectWidth-1);
		GameObject prefab = battleResources.Prefabs[prefabIndex];
		if ( prefab != null) {
			this.playerSelectObj = EngineBehaviour.InstantiatePrefab( prefab, this.gameObject, false);
			// 見た目の中央
			if ( this.selectWidth > 1) {
				// Shifts the wide effect by 3.5 units along x.
				this.playerSelectObj.transform.localPosition -= new Vector3(3.5f, 0);
			}
			this.particlePlayerSelect = this.playerSelectObj.GetComponentInChildren<ParticleSystem>();
			this.particlePlayerSelect.Play();
		}
	}
	
	/// <summary>
	/// プレイヤー選択時のエフェクトを停止.
	/// </summary>
	public void StopPlayerSelectEffect()
	{
		// Stops emission and hides the object, then destroys it after one second.
		if ( this.playerSelectObj != null) {
			this.particlePlayerSelect.Stop();
			this.playerSelectObj.SetActive( false);
			Destroy( this.playerSelectObj, 1.0f);
			this.playerSelectObj = null;
			this.particlePlayerSelect = null;
		}
	}
	
	/// <summary>
	/// エフェクト再生（デフォルト）
	/// </summary>
	public void PlayPowerEffect( float delay)
    {
        // With a delay of 0 or less, the sound plays now and the particle plays unless
        // LimitParticles is set. A positive delay is stored, and BatchUpdate later plays both.
        if ( this.particlePower != null) {
            this.powerDelay = delay; 
            if ( this.powerDelay <= 0) {
                this.PlayPowerEffectSound();
                if ( QualityManager.LimitParticles) {
                    return;
                }
                this.particlePower.Play();
            }
        }
	}
	
	/// <summary>
	/// エフェクト再生2（デフォルト2）
	/// </summary>
	public void PlayPowerEffectSub( float delay)
    {
        // Unlike PlayPowerEffect, the limit is checked first, so not even the delay is stored.
        // This path has no sound.
        if ( QualityManager.LimitParticles) {
            return;
        }
        if ( this.particlePowerSub != null) {
            this.powerSubDelay = delay; 
            if ( this.powerSubDelay <= 0) {
                this.particlePowerSub.Play();
            }
		}
	}
	
	/// <summary>
	/// エフェクト停止（デフォルト）
	/// </summary>
	public void StopPowerEffect()
	{
		if ( this.particlePower != null) {
			// Zeroing the delay also cancels a play still pending in BatchUpdate.
			this.powerDelay = 0.0f;
			this.particlePower.Stop();
		}
	}
	
	/// <summary>
	/// エフェクト停止2（デフォルト2）
	/// </summary>
	public void StopPowerEffectSub()
	{
		if ( this.particlePowerSub != null) {
			this.powerSubDelay = 0.0f;
			this.particlePowerSub.Stop();
		}
	}
	
	/// <summary>
	/// 建物設置確定時のコンボエフェクト
	/// </summary>
	public void PlayComboSetEffect()
    {
        // Does nothing before SetBuildingData, since comboColor and Width come from it.
        if ( this.cardData == null) {
            return;
        }
        if ( QualityManager.LimitParticles) {
            return;
        }
        if ( this.comboParticle != null) {
            Destroy( this.comboParticle);
            this.comboParticle = null;
        }
        // Width 1 uses the first prefab, and any other width uses the second.
        if ( Width == 1) {
            this.comboParticle = EngineBehaviour.InstantiatePrefab( this.ComboSetEffect1Prefab, this.gameObject, false);
        } else {
            this.comboParticle = EngineBehaviour.InstantiatePrefab( this.ComboSetEffect2Prefab, this.gameObject, false);
        }
		if ( this.comboParticle != null) {
			ParticleSystem[] particles = this.comboParticle.GetComponentsInChildren<ParticleSystem>();
			if ( particles != null) {
				for ( int i = 0; i < particles.Length; ++i) {
					// Tints every child particle with the player's combo color.
					particles[i].startColor = this.comboColor;
				}
			}
		}
	}
	
	/// <summary>
	/// 建物設置永続時のコンボエフェクト
	/// </summary>
	public void PlayComboOnEffect()
    {
        // Same flow as PlayComboSetEffect with the On prefabs. Because both share comboParticle,
        // each replaces the other.
        if ( this.cardData == null) {
            return;
        }
        if ( QualityManager.LimitParticles) {
            return;
        }
        if ( this.comboParticle != null) {
            Destroy( this.comboParticle);
            this.comboParticle = null;
        }
        if ( Width == 1) {
            this.comboParticle = EngineBehaviour.InstantiatePrefab( this.ComboOnEffect1Prefab, this.gameObject, false);
        } else {
            this.comboParticle = EngineBehaviour.InstantiatePrefab( this.ComboOnEffect2Prefab, this.gameObject, false);
        }
		if ( this.comboParticle != null) {
			ParticleSystem[] particles = this.comboParticle.GetComponentsInChildren<ParticleSystem>();
			if ( particles != null) {
				for ( int i = 0; i < particles.Length; ++i) {
					particles[i].startColor = this.comboColor;
				}
			}
		}
	}
	
	/// <summary>
	/// ダイス決定時エフェクトの再生
	/// </summary>
	public void PlayDecideDiceEffect( float delay = 0.0f)
    {
        // Follows the same pattern as PlayPowerEffect, with the dice-decide sound hook.
        if ( this.particleDecideDice != null) {
            this.decideDiceDelay = delay; 
            if ( this.decideDiceDelay <= 0) {
                this.PlayDiceDecideEffectSound();
                if ( QualityManager.LimitParticles) {
                    return;
                }
                this.particleDecideDice.Play();
            }
        }
	}

	/// <summary>
	/// ダイス決定時エフェクトの停止.
	/// </summary>
	public void StopDecideDiceEffect()
	{
		if ( this.particleDecideDice != null) {
			this.particleDecideDice.Stop();
			this.decideDiceDelay = 0.0f;
		}
	}
	
	/// <summary>
	/// 建築時エフェクトの再生
	/// </summary>
	public void PlayBuildEffect( float delay = 0.0f)
    {
        // Like PlayPowerEffectSub, it bails out under LimitParticles before storing any delay.
        if ( QualityManager.LimitParticles) {
            return;
        }
        if ( this.particleBuild != null) {
            this.buildDelay = delay; 
            if ( this.buildDelay <= 0) {
                this.particleBuild.Play();
            }
        }
	}

	/// <summary>
	/// 建築時エフェクトの停止.
	/// </summary>
	public void StopBuildEffect()
	{
		if ( this.particleBuild != null) {
			this.particleBuild.Stop();
			this.buildDelay = 0.0f;
		}
	}
	
	/// <summary>
	/// ランドマーク破壊防止のエフェクト
	/// </summary>
	public void PlayProtectEffect()
    {
        // BatchUpdate calls this every tick while the card is protected. The null check on
        // protectEffect keeps a single instance, and slots past 0 never create one. The prefab
        // index is 71 + Width - 1, so Width 1 gives 71 and Width 2 gives 72.
        if ( cardData == null) {
            return;
        }
        if ( WidthIndex > 0) {
            return;
        }
        if ( protectEffect != null) {
            return;
        }

		int prefabIndex = 71 + Width-1;
		GameObject prefab = battleResources.Prefabs[prefabIndex];
		this.protectEffect = EngineBehaviour.InstantiatePrefab( prefab, this.gameObject, false);
		if ( this.Width > 1) {
			this.protectEffect.transform.localPosition -= new Vector3(3.5f, 0);
		}
	}
	
	/// <summary>
	/// ランドマーク破壊防止のエフェクトを停止.
	/// </summary>
	public void StopProtectEffect()
	{
		if ( this.protectEffect != null) {
			DestroyObject( this.protectEffect);
			this.protectEffect = null;
        }
	}

	
	#region Unity events

	void Awake()
	{
		// Registration makes BatchUpdateManager call BatchUpdate, which drives the delayed plays
		// and the protect polling.
		BatchUpdateManager.Register( this);
	}

	#endregion
	
	#region EngineBehaviour events
	
    /// <summary>
    /// Counts down each pending delay, then syncs the protect effect with the stage card.
    /// </summary>
    public override void BatchUpdate()
    {
        UpdateEffect( ref this.particlePowerSub, ref this.powerSubDelay);
        UpdateEffect( ref this.particlePower, ref this.powerDelay);
        UpdateEffect( ref this.particleDecideDice, ref this.decideDiceDelay);
        UpdateEffect( ref this.particleBuild, ref this.buildDelay);

        // Polling each tick starts or removes the protect effect as the stage card's protection
        // changes.
        if ( stageCard != null) {
            if ( this.stageCard.HasProtectionEffect()) {
                this.PlayProtectEffect();
            } else {
                this.StopProtectEffect();
            }
        }
    }

    /// <summary>
    /// The delay is passed by ref so the countdown is written back to the field. For example, a
    /// delay of 0.5 with GameDeltaTime 0.2 goes to 0.3, then 0.1, then -0.1, and it fires on the
    /// third tick. The sound still plays when LimitParticles skips the particle.
    /// </summary>
    private void UpdateEffect( ref ParticleSystem particle, ref float delay)
    {
        if ( delay > 0) {
            delay -= Engine.GameDeltaTime;
            if ( delay <= 0) {
                if ( !QualityManager.LimitParticles) {
                    particle.Play();
                }
                if ( particle == this.particlePower) {
                    this.PlayPowerEffectSound();
                } else if ( particle == this.particleDecideDice) {
                    this.PlayDiceDecideEffectSound();
                }
            }
        }
    }

    /// <summary>
    /// Destroys the whole GameObject that owns the component.
    /// </summary>
    private void DestroyEffect( Component effect)
	{
		if ( effect != null) {
			Destroy( effect.gameObject);
		}
	}

    /// <summary>
    /// Ids below 0 mean no sound for this building.
    /// </summary>
    void PlayPowerEffectSound()
	{
		if (this.powerEffectSoundId < 0) {
			return;
		}
        AudioManager.PlaySystemSound( this.powerEffectSoundId, 1.0f, false);
	}
		
    private void PlayDiceDecideEffectSound()
	{
	}

	#endregion	
}
