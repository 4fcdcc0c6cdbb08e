/*
 * Shows a list of cards one at a time. ShowMenu activates the object and stores the list, then
 * Update steps through a state machine. Each card is revealed with an animation and particle
 * effect chosen by its rarity, a timer runs out, and the UI waits in Wait until the back button is
 * pressed. Each back press either hides the current card and opens the next one or, after the last
 * card, ends the run so IsPlaying turns false. The state, the card index and the single waitTime
 * timer are shared by Update, OpenCard and the button handler, and only the Wait state accepts
 * input.
 */
using UnityEngine;
using System.Collections.Generic;

using Machikoro;

namespace UI
{
	/// <summary>
	/// カードプレゼントUIのクラスです。
	/// </summary>
	public class TutorialPresentCardUI : EngineBehaviour
	{
		/// <summary>
		/// エフェクトの種類
		/// </summary>
		private enum EEffectType
		{
			/// <summary>
			/// These values are also used as indices into EffectList, so Silver is 0, Gold 1 and
			/// Rainbow 2, and the list has to follow that order.
			/// </summary>
			Silver,     // シルバー
			Gold,       // ゴールド
			Rainbow,    // レインボー
		}

		/// <summary>
		/// 状態
		/// </summary>
		private enum State
		{
			/// <summary>
			/// None means idle, and IsPlaying reports true in every other state.
			/// </summary>
			None = 0,	// なし
			Start,		// 開始
			ClosedCard,	// 裏のカード
			StartEffect,// 開始演出
			OpenCard,	// オープンカード
			OpenWait,	// オープンカード
			Wait,       // 待ち
			End,        // 終わり
		}

		public GameObject BattleCardRoot;	// 戦闘カードのルート
		public GameObject BattleCardPrefab;	// 戦闘カードのプレハブ
		public Animator Animator;			// アニメーション
		public ParticleSystem[] EffectList;	// エフェクトのリスト

		private BattleCard BattleCard;	// バトルカード

		List<CardViewModel> cardList;	// カードリスト
		string animationBaseName;		// アニメーション名
		private State currentState = State.None;	// 状態
		/// <summary>
		/// Index of the next card to open. OpenCard increments it after each reveal, so it equals
		/// the number of cards shown so far.
		/// </summary>
		int openCardIndex = 0;			// オープンしたカードのインデックス
		/// <summary>
		/// A value of -1 means the current card gets no particle effect.
		/// </summary>
		int startEffectId = 0;			// 開始演出のエフェクトID
		/// <summary>
		/// One timer shared by the ClosedCard, OpenCard and OpenWait stages and counted down by
		/// Engine.GameDeltaTime.
		/// </summary>
		float waitTime = 0.0f;          // 待ち時間

		/// <summary>
		/// メニュー表示
		/// </summary>
		public void ShowMenu(List<CardViewModel> list, string infoText)
		{
			gameObject.SetActive(true);

			// The list reference is kept without copying and is read by index as cards open.
			SetCardList(list);

            currentState = State.Start;
		}

		/// <summary>
		/// メニュー非表示
		/// </summary>
		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 演出が終了しているか
		/// </summary>
		/// <returns>終了していたらtrue</returns>
		public bool IsPlaying()
		{
			// True from ShowMenu until the End state has been handled, that is, while cards are
			// still being presented.
			return currentState != State.None;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		void Awake()
		{
			// バトルカード作成
			GameObject go = InstantiateUiPrefab(BattleCardPrefab, true);
			go.transform.SetParent(BattleCardRoot.transform);
			BattleCard = go.GetComponentInChildren<BattleCard>(true);

			// ボタン登録
			RegisterButtons(gameObject);
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		void Update()
		{
			switch (currentState)
			{
			case State.Start:
				// カード開始
				openCardIndex = 0;
				// OpenCard replaces this with 0.65 when a card exists, so the value only remains
				// when the list is empty.
				waitTime = 0.15f;
				OpenCard();
				break;
			case State.ClosedCard:
				// カードを閉じていく
				if (waitTime > 0.0f)
				{
					// Short pause, set to 0.1 seconds by ClickButton, between hiding the previous
					// card and opening the next one.
					waitTime -= Engine.GameDeltaTime;
				}
				else
				{
					OpenCard();
				}
				break;
			case State.StartEffect:
				// エフェクト再生
				if (startEffectId >= 0)
				{
					EffectList[startEffectId].Play();
				}
				currentState = State.OpenCard;
				break;
			case State.OpenCard:
				// Counts down the 0.65 seconds set in OpenCard so the open animation plays before
				// any input is accepted.
				if (waitTime > 0.0f)
				{
					waitTime -= Engine.GameDeltaTime;
				}
				else
				{
					currentState = State.OpenWait;
				}
				break;
			case State.OpenWait:
				// waitTime is already at or below zero on arrival from OpenCard, so this stage
				// normally passes to Wait on the next frame.
				if (waitTime > 0.0f)
				{
					waitTime -= Engine.GameDeltaTime;
				}
				else
				{
					currentState = State.Wait;
				}
				break;
			// Stays here until ButtonClicked moves the state on, because ButtonClicked ignores
			// buttons in every other state.
			case State.Wait:
				// 画面タッチ
				if (!InputManager.IsInputNone(0) )
				{
				}
				break;
			case State.End:
				// 終了
				currentState = State.None;
				break;
			}
		}

		/// <summary>
		/// カードリストをセット
		/// </summary>
		/// <param name="list">カードリスト</param>
		private void SetCardList(List<CardViewModel> list)
		{
			cardList = list;
		}

		//----------------------------
		// カード開始
		//----------------------------
		private void OpenCard()
		{
			// Reached when the list is empty or every card has been shown. For an empty list,
			// ShowMenu therefore goes straight to Wait.
			if(openCardIndex >= cardList.Count)
			{
				// もうカードを開ける枚数が無い
                // 待ち状態にしておく
				currentState = State.Wait;
				return;
			}

			// カード情報セット
			BattleCard.SetCard( cardList[openCardIndex],false );

			BattleCard.ShowDeckInfo(false);
			BattleCard.ShowCard(false);

			// アニメーション決定
			animationBaseName = GetAnimationName( cardList[openCardIndex] );

			// カード開閉アニメーション再生
			Animator.Rebind();
			// The clip name is the rarity name plus "In", e.g. "CardOpenSilver" becomes
			// "CardOpenSilverIn".
			Animator.Play(animationBaseName + "In");

			StartEffect( cardList[openCardIndex] );

			waitTime = 0.65f;
            currentState = State.StartEffect;

			AudioManager.PlaySystemSound((int)Sound.SeId.SE_100, 1.0f, false);

			// 次のカードを開く
			openCardIndex++;
		}

		//----------------------------------
		// アニメーション名決定
		//----------------------------------
		private string GetAnimationName(CardViewModel card)
		{
			if(card == null)
			{
				return "CardOpenGorld";
			}

			// Relies on the order of CardRarity values: SS or higher gets rainbow, S or higher
			// gets "CardOpenGorld", and anything lower gets silver.
			if(card.Rarity >= CardRarity.SS )
			{
				return "CardOpenRainbow";
			}
			else if(card.Rarity >= CardRarity.S )
			{
				return "CardOpenGorld";
			}
			else
			{
				return "CardOpenSilver";
			}
		}

		//---------------------------------
		// 演出開始
		//---------------------------------
		private void StartEffect(CardViewModel card)
		{
			// With no card or no effect list, -1 makes the StartEffect stage skip playing.
			if(card == null || EffectList == null)
			{
				// 演出無し
				startEffectId = -1;
				return;
			}

			int effectId = (int)TutorialPresentCardUI.EEffectType.Silver;

			if( card.Rarity >= CardRarity.SS )
			{
				effectId = (int)TutorialPresentCardUI.EEffectType.Rainbow;
			}
			else if( card.Rarity >= CardRarity.S )
			{
				effectId = (int)TutorialPresentCardUI.EEffectType.Gold;
			}

			startEffectId = effectId;

			// Clear removes particles left from an earlier reveal, so the Play in Update starts
			// fresh.
			EffectList[startEffectId].Clear();
		}

		//-----------------------------------------
		// ボタンクリック
		//-----------------------------------------
		private void ClickButton()
		{
			// Example with three cards: after the third reveal openCardIndex is 3, so the next
			// back press ends the run instead of closing a card.
			if(openCardIndex < cardList.Count)
			{
				// カード戻し
				waitTime = 0.1f;
				// Hides the current card with zero duration. ClosedCard then waits 0.1 seconds and
				// opens the next one.
				BattleCard.HideCard(0.0f);
				currentState = State.ClosedCard;
			}
			else
			{
				// 終了
				currentState = State.End;
			}
		}

		/// <summary>
		/// ボタンが押されたとき呼ばれます。
		/// </summary>
		/// <param name="buttonPressed">押下されたボタン</param>
		public override bool ButtonClicked(ButtonBase buttonPressed)
		{
            // Outside Wait every button is consumed by returning true, so taps during animations
            // neither open details nor advance.
            if(currentState != State.Wait)
            {
                return true;
            }

			// カードなら詳細見る
			if( buttonPressed.ButtonID == EButtonID.Building_Type )
			{
				// Only buttons that carry a GachaResult open the detail popup, but every button
				// with this id is still consumed.
				GachaResult gachaResult = buttonPressed.GetComponent<GachaResult>();
				if (gachaResult != null )
				{
					// カードの詳細開く
					CardDetailPopup cardDetailPopup = EngineSingleton<UIManager>.Instance.GetBuildingWindow();
					cardDetailPopup.ShowMenu(CardDetailBase.SoundMode.Result);
					cardDetailPopup.SetCard(gachaResult.CardData, gachaResult.IsNewCard);
				}
				return true;
			}
			else if( buttonPressed.ButtonID == EButtonID.Common_Back )
			{
                ClickButton();
                return true;
            }

			return base.ButtonClicked(buttonPressed);
		}

		//-----------------------------------------
		// アニメーションを再生していたらtrue
		//-----------------------------------------
		private bool IsPlayingAnimation()
		{
			if(Animator == null){
				return false;
			}
			return (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		}
	}
}
