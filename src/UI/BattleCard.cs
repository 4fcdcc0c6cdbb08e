/*
 * Drives one card in the battle card list: it wraps a card detail view, decides from the battle
 * context and player whether the card can be bought or used now, and eases its transform toward
 * target values. UpdatePurchaseState fills the flags on the CardListItem and shows the
 * cannot-purchase, avatar and purchased icons. SetHelpVisible reads those same flags to pick a
 * help message, so it depends on UpdatePurchaseState having run first. SetBattleContext supplies
 * the context and player that both of these need. The target setters store values that Update
 * eases toward for about one second, and ShowCard and HideCard switch between front, back and
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Battle;

namespace UI
{
	public class BattleCard : EngineBehaviour
	{
		/// <summary>
		/// Which face is visible; None means hidden, and IsShowing is true for both Front and Back.
		/// </summary>
		enum EShowState
		{
			None,
			Front,
			Back,
		}

		private CardListItem card;
		public CardListItem Card
		{
			get { return card; }
		}

		public GameObject CardDetailPrefab;
		public GameObject CardDetailRoot;
		public CardDetailBase CardDetail { get; private set; }
		private Vector2 originalCardSize;
		private RectTransform detailTrans;

		public ButtonBase CardButton;
		public Image CardCollider;
		public GameObject AvatarObj;
		public Image AvatarImage;
		public Image AvatarBGImage;
		public Color[] AvatarColors;
		public GameObject CantPurchaseIcon;
		public GameObject PurchasesdIcon;
		public GameObject DiscardIcon;
		public GameObject HelpMessage;
		public Text HelpText;
		public GameObject CardBack;

		private EShowState showState = EShowState.None;
		public bool IsShowing { get { return showState != EShowState.None; } }
		private RectTransform trans;
		public float Width { get { return this.trans.sizeDelta.x; } }
		public Vector3 Position { get { return trans.position; } }
		private Vector3 targetPos;
		public Vector3 TargetPosition { get { return targetPos; } }
		private Quaternion targetRot;
		private Vector3 targetScale;
		public Vector3 TargetScale { get { return targetScale; } }
		/// <summary>
		/// Fraction of the remaining gap covered each frame; at zero the card only moves through
		/// instant sets.
		/// </summary>
		private float lerpRate = 0.0f;
		/// <summary>
		/// Seconds of easing left; each target setter resets it to 1, and Update stops easing once
		/// it reaches zero.
		/// </summary>
		private float checkTime = 0.0f;
		/// <summary>
		/// Last arguments of UpdatePurchaseState, stored even when that call returns early;
		/// SetHelpVisible shows nothing unless showPurchaseState is true.
		/// </summary>
		private bool showPurchaseState = false;
		private bool showPurchaseMagic = false;
		public bool ShowPurchaseState { get { return this.showPurchaseState; } }
		public bool ShowPurchaseMagic { get { return this.showPurchaseMagic; } }
		private BattleContext battleContext;
		private PlayerViewModel playerData;

		/// <summary>
		/// Creates the detail view under CardDetailRoot and hides the root until ShowCard runs.
		/// Targets start at the current transform so Update does not pull the card anywhere before
		/// a setter runs, and the root's starting size becomes the base for StretchButton.
		/// </summary>
		private void Awake()
		{
			GameObject cardView = EngineBehaviour.InstantiatePrefab(CardDetailPrefab, CardDetailRoot, false);
			CardDetail = cardView.GetComponent<CardDetailBase>();
			CardDetail.ShowIcon = true;
			CardDetail.IsBattleCard = true;
			CardDetail.HideMenu(false);

			CardDetailRoot.gameObject.SetActive(false);

			trans = this.GetComponent<RectTransform>();
			targetPos = trans.position;
			targetRot = trans.localRotation;
			targetScale = trans.localScale;

			detailTrans = CardDetailRoot.gameObject.GetComponent<RectTransform>();
			originalCardSize = detailTrans.sizeDelta;

			CardButton.AllowMoveOverHold = true;
		}

		public void DeleteObjectsForBattleCard()
		{
			CardDetail.DeleteObjectsForBattleCard();
		}

		// 最大値設定
		public void SetMaxScaleParams(float diceScale, float costScale)
		{
			CardDetail.DiceMaxScale = diceScale;
			CardDetail.CostMaxScale = costScale;
		}

		public void SetBattleContext(Machikoro.Battle.BattleContext context, PlayerViewModel player)
		{
			battleContext = context;
			playerData = player;
			CardDetail.SetActiveAwaken(false);
		}

		/// <summary>
		/// Wraps the view model in a new CardListItem, so purchase flags from an earlier card are
		/// dropped and UpdatePurchaseState must run again to fill them.
		/// </summary>
		public void SetCard(CardViewModel card, bool isNew = false)
		{
			// 山札
			this.card = new CardListItem(card);
			CardDetail.SetCard(card, isNew);
			CardDetail.ShowDeckInfo(false);
		}

		public void UpdatePurchaseState(bool set, bool magicCards)
		{
			this.showPurchaseState = set;
			this.showPurchaseMagic = magicCards;

			// The two flags are stored above this check, so the ShowPurchaseState and
			// ShowPurchaseMagic properties reflect them even when no check runs.
			if (battleContext == null || this.card == null)
			{
				return;
			}

			StageViewModel stage = battleContext.Stage;

			if (set && this.playerData != null)
			{
				bool isMagicCard = this.card.Card.Type == CardType.Magic;
				bool isPlaceable = stage.GetPlaceableLocation(this.playerData.PlayerIndex, card.Card.UniqueId).IsValid;
				bool isBlocked = this.playerData.IsTurnCardBlocked && !card.Card.IsLandmarkCard;

				// ランドマークはちょっと違う
				if (card.Card.IsLandmarkCard)
				{
					PlacementInfo placement = stage.GetPlacementInfo(card.Card.UniqueId);
					if (placement != null)
					{
						isPlaceable = !placement.IsActivated;
						card.Purchased = placement.IsActivated;
					}
					else
					{
						isPlaceable = false;
					}

					isBlocked = this.playerData.IsTurnLandmarkBlocked;
				}

				ECardUnusuableType unuseableType = ECardUnusuableType.None;
				// Only magic cards ask the battle context whether they can be used; other cards
				// start at None.
				if (card.Card.IsMagicCard)
				{
					unuseableType = battleContext.CanUseMagicCard(this.playerData.PlayerIndex, card.Card.UniqueId);
				}
				if (!card.Card.IsLandmarkCard)
				{
					// A non-landmark counts as purchased once any placement exists for its unique
					// id. The same-card ban below overwrites any earlier unusable result.
					card.Purchased = stage.GetPlacementInfo(card.Card.UniqueId) != null;

					// 建設を禁止されていた場合は建設選択させない(アトランの時計台)
					if (battleContext.LandmarkEffect.DisablePlaceSameCard &&
						battleContext.Stage.GetPlacedCardCount(card.Card.Id) > 0)
					{
						unuseableType = ECardUnusuableType.BlockedByLandMark;
					}
				}

				card.NotEnoughCoin = card.Card.BattlePrice > this.playerData.Coin;
				// Magic cards are never marked unplaceable, whatever the placement lookup
				// returned.
				card.Unplaceable = isMagicCard ? false : !isPlaceable;
				card.UnuseableType = unuseableType;
				card.IsBlocked = isBlocked;

				// True when the card kind does not match the phase: with magicCards true a
				// non-magic card has bad timing, and with it false a magic card does.
				card.BadTiming = (!isMagicCard && magicCards) || (isMagicCard && !magicCards);


				// 共通の情報を出す
				this.CantPurchaseIcon.SetActive(card.UnPurchasable);
			}
			else
			{
				// With purchase state off or no player, the icon is hidden and the card is marked
				// blocked.
				this.CantPurchaseIcon.SetActive(false);
				card.IsBlocked = true;
			}
			
			// Both icons are reset on every call, and only a placed landmark can turn one back on.
			AvatarObj.SetActive(false);
			PurchasesdIcon.SetActive(false);
			if (card.Card.IsLandmarkCard)
			{
				PlacementInfo placement = stage.GetPlacementInfo(card.Card.UniqueId);
				if (placement != null)
				{
					BattleScene scene = Engine.SceneBase as BattleScene;
					BattleStageCard stageCard = scene.GetBattleStage().GetBattleStageCard(card.Card.UniqueId);
					if (stageCard != null && stageCard.IsBasePlayerColorShowing && placement.PlayerIndex >= 0 &&
						placement.PlayerIndex < battleContext.PlayerCount)
					{
						PlayerViewModel player = battleContext.Players[placement.PlayerIndex];
						this.AvatarObj.SetActive(true);
						this.AvatarImage.overrideSprite = ResourceManager.GetAvatarBustImage(player.AvatarImageId);

						// The colour index is the player index, but in team play team 0 uses entry
						// 4 and any other team entry 5, so AvatarColors then needs at least six
						// entries; e.g. a player at index 2 on team 1 gets AvatarColors[5].
						int index = placement.PlayerIndex;
						if (player.TeamIndex >= 0)
						{
							index = player.TeamIndex == 0 ? 4 : 5;
						}
						this.AvatarBGImage.color = AvatarColors[index];
					}
					else if (placement.PlayerIndex >= battleContext.PlayerCount)
					{
						// A placement index at or past the player count shows the purchased icon
						// instead of an avatar.
						PurchasesdIcon.SetActive(true);
					}
				}
			}

			// The select frame is shown exactly when the card is purchasable.
			ShowSelectFrame(!card.UnPurchasable);
		}

		/// <summary>
		/// Help appears only when purchase state is on and the cannot-purchase icon is visible. The
		/// text comes from the first match in this order: purchased hides the message, then bad
		/// timing, not enough coin, unplaceable, unusable type and blocking card; with none of
		/// these the message is hidden.
		/// </summary>
		public void SetHelpVisible(bool set)
		{
			if (battleContext == null || playerData == null)
			{
				return;
			}

			// 何も出さないものは打てない
			if (!showPurchaseState || !CantPurchaseIcon.activeSelf)
			{
				set = false;
			}

			HelpMessage.SetActive(set);

			TextTable textTable = ResourceManager.BattleTextTable;
			if (card.Purchased)
			{
				HelpMessage.SetActive(false);
			}
			else if (card.BadTiming)
			{
				HelpText.text = textTable.GetFormatText("CardBadTiming");
			}
			else if (card.NotEnoughCoin)
			{
				HelpText.text = textTable.GetFormatText("CardNoCoin");
			}
			else if (card.Unplaceable)
			{
				HelpText.text = textTable.GetFormatText("CardUnplaceable");
			}
			else if (card.Unuseable)
			{
				switch (card.UnuseableType)
				{
				case ECardUnusuableType.Standard:
					HelpText.text = textTable.GetFormatText("CardUnuseable");
					break;
				case ECardUnusuableType.MaxCards:
					HelpText.text = textTable.GetFormatText("CardUnuseableMaxCards");
					break;
				case ECardUnusuableType.BlockedByLandMark:
					HelpText.text = textTable.GetFormatText("CardBlockedByLandmark");
					break;
				case ECardUnusuableType.SuspendDisabled:
					HelpText.text = textTable.GetFormatText("CardSuspendDisabled");
					break;
				case ECardUnusuableType.MiracleDisabled:
					HelpText.text = textTable.GetFormatText("CardMiracleDisabled");
					break;
				case ECardUnusuableType.MagicCardDisabled:
					HelpText.text = textTable.GetFormatText("CardMagicCardDisabled");
					break;
				case ECardUnusuableType.MapSizeOff:
					HelpText.text = textTable.GetFormatText("CardMapSizeOff");
					break;
				}
			}
			else if (card.IsBlocked)
			{
				// The blocking card's name comes from the battle card id the player stores for
				// cards or for landmarks, matching this card's kind.
				if (playerData.IsTurnCardBlocked && !card.Card.IsLandmarkCard)
				{
					BattleCardViewModel cardVM = battleContext.GetBattleCard(playerData.BlockingTurnCardBattleCardId);
					HelpText.text = textTable.GetFormatText("CardBlockedByCard", cardVM.Name);
				}
				else if (playerData.IsTurnLandmarkBlocked && card.Card.IsLandmarkCard)
				{
					BattleCardViewModel cardVM = battleContext.GetBattleCard(playerData.BlockingTurnLandmarkBattleCardId);
					HelpText.text = textTable.GetFormatText("CardBlockedByCard", cardVM.Name);
				}
			}
			else
			{
				HelpMessage.SetActive(false);
			}
		}

		public void SetIconVisible(bool set)
		{
			CardDetail.SetIconVisible(set);
		}

		public void ShowDiscardSelection(bool set)
		{
			DiscardIcon.SetActive(set);
		}

		public void ShowSelectFrame(bool set)
		{
			CardDetail.ShowSelectFrame(set);
		}

		/// <summary>
		/// Counts down a delayed hide set by HideCard, then eases toward the targets.
		/// </summary>
		private void Update()
		{
			if (hideDelay > 0.0f)
			{
				hideDelay -= Engine.GameDeltaTime;
				if (hideDelay <= 0.0f)
				{
					hideDelay = 0.0f;
					HideCard();
				}
			}

			if (lerpRate > 0 && checkTime > 0)
			{
				// Each frame covers lerpRate of the remaining gap, so the speed depends on frame
				// rate; e.g. a rate of 0.2 leaves 80% of the gap after one frame and about 51%
				// after three.
				trans.position = Vector3.Lerp(trans.position, targetPos, lerpRate);
				trans.localRotation = Quaternion.Lerp(trans.localRotation, targetRot, lerpRate);
				trans.localScale = Vector3.Lerp(trans.localScale, targetScale, lerpRate);
				checkTime -= Engine.GameDeltaTime;
			}
		}

		/// <summary>
		/// With instant, the position jumps now; the target is still stored, so later easing holds
		/// the card there.
		/// </summary>
		public void SetTargetPos(Vector3 pos, bool instant = false)
		{
			targetPos = pos;
			checkTime = 1.0f;		// 仕方ないのでアニメーションが1秒で終わると仮定する
			if (instant)
			{
				trans.position = pos;
			}
		}

		public void SetTargetRot(Quaternion rot, bool instant)
		{
			targetRot = rot;
			checkTime = 1.0f;
			if (instant)
			{
				trans.localRotation = rot;
			}
		}

		/// <summary>
		/// Also switches the detail to simple view when the target x scale is below 0.3, e.g. 0.25;
		/// this is judged from the target, not the current scale.
		/// </summary>
		public void SetTargetScale(Vector3 scale, bool instant = false)
		{
			targetScale = scale;
			checkTime = 1.0f;
			if (instant)
			{
				trans.localScale = scale;
			}

			// 元デッキのカードを表示無しにする
			CardDetail.SetBattleSimpleView(targetScale.x < 0.3f);
		}

		public void SetLerpRate(float rate)
		{
			lerpRate = rate;
		}

		/// <summary>
		/// The pending delayed hide is cancelled before the same-state check, so asking for the
		/// current face still stops a delayed HideCard. Front shows the detail with its open sound;
		/// back hides the detail and shows CardBack.
		/// </summary>
		public void ShowCard(bool back = false)
		{
			hideDelay = 0.0f;

			EShowState newState = back ? EShowState.Back : EShowState.Front;
			if (newState == showState)
			{
				return;
			}
			showState = newState;

			if (!back)
			{
				CardDetailRoot.gameObject.SetActive(true);
				CardDetail.ShowMenu(CardDetailBase.SoundMode.BattleOpen);
			}
			else
			{
				CardDetail.HideMenu(false);
				CardDetailRoot.gameObject.SetActive(false);
			}
			CardBack.SetActive(back);
		}

		public void ShowDeckInfo(bool set)
		{
			CardDetail.ShowDeckInfo(set);
		}

		/// <summary>
		/// Seconds until a delayed hide; when it reaches zero, Update calls HideCard with no delay.
		/// </summary>
		private float hideDelay;
		public void HideCard(float delay = 0.0f)
		{
			if (showState == EShowState.None)
			{
				return;
			}

			// A positive delay only arms the timer. A zero-delay call also clears any pending
			// delay, then hides at once and turns off every overlay icon.
			hideDelay = delay;
			if (hideDelay > 0.0f)
			{
				return;
			}
			showState = EShowState.None;
			CardDetail.HideMenu(false);
			CardDetailRoot.gameObject.SetActive(false);
			CardBack.SetActive(false);

			AvatarObj.SetActive(false);
			CantPurchaseIcon.SetActive(false);
			PurchasesdIcon.SetActive(false);
			DiscardIcon.SetActive(false);
			HelpMessage.SetActive(false);
		}

		public void EnableCollider(bool set)
		{
			// With raycastTarget off, the collider image no longer receives pointer hits.
			CardCollider.raycastTarget = set;
		}

		public void StretchButton(Vector2 stretch)
		{
			// The size is always the original size plus stretch, so calls do not add up; e.g. an
			// original of (200, 300) with (20, 0) gives (220, 300).
			Vector2 size = originalCardSize + stretch;
			detailTrans.sizeDelta = size;
		}

		private Fixed GetCardBufRateFromPlayer(PlayerViewModel player, CardViewModel card)
		{
			CardType type = card.Type;
			
			Fixed total = Fixed.FromPercent(100);
			total += Fixed.FromPercent(player.GetSupportEffectForType(type));
			total += Fixed.FromPercent(player.GetMagicEffectForType(type).IncomeRate);
			total += Fixed.FromPercent(player.GetDiceEffectForValueIndex(card.Battle.DiceValueMin));
			total += Fixed.FromPercent(player.GetItemEffectForType(type));

			return total;
		}

		private bool IsBufferdCard(PlayerViewModel player, CardViewModel card)
		{
			return GetCardBufRateFromPlayer(player, card) > Fixed.FromPercent(100);
		}
		
	}
}
