/*
 * Shows the income animation for one stage cell, or a buyout price while a card is being placed.
 * PlayCardInfo and PlayPlaceSelection both call Stop first to reset every field, then load data
 * and enter a timed state. InternalUpdate, called each frame by the owner, counts that time down
 * and moves Combo to Income to Spend and back to Combo, while Price stays where it is. Per-player
 * income is held in IncomePlayerList and drawn by the matching child in IncomeList, so both arrays
 * share player indices.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Machikoro;
using Machikoro.Battle;

public class BattleStageCardInfo : EngineBehaviour
{
	[Header("==== CardTypeIcon ====")]
	public Sprite CardTypeIconBlue;
	public Sprite CardTypeIconGreen;
	public Sprite CardTypeIconRed;
	public Sprite CardTypeIconPurple;

	[Header("==== Income ====")]
	public BattleStageCardInfoIncome[] IncomeList;

	[Header("==== Combo ====")]
	public CanvasGroup ComboCanvasGroup;
	public Animation ComboAnim;
	public ImageFontValueRoot ComboValue;
	public String ComboAnimState;
	public Image[] ComboImages;

	[Header("==== Overwrite ====")]
	public GameObject OverwriteRoot;
	public Animator OverwriteAnimator;
	public ImageFontValueRoot OverwritePriceValue;
	private Int32 OverwriteAnimParamId;

	[Header("==== Timing ====")]
	public float ComboStateTime = 0.6f;
	public float IncomeStateTime = 0.25f;
	public float SpendStateTime = 1.00f;
	public float PriceStateTime = 0.6f;

	[Header("==== Color ====")]
	public Color[] PositivePlayerColors = new Color[] {
		new Color(255.00f / 255.0f,  64.00f / 255.0f,  64.00f / 255.0f),
		new Color(  0.00f / 255.00f, 102.00f / 255.0f, 255.00f / 255.0f),
		new Color(253.00f / 255.00f, 255.00f / 255.0f,  47.00f / 255.0f),
		new Color( 95.00f / 255.00f, 251.00f / 255.0f,  95.00f / 255.0f),
		new Color(240.00f / 255.00f, 105.00f / 255.0f,  62.00f / 255.0f),
		new Color( 59.00f / 255.00f, 190.00f / 255.0f, 255.00f / 255.0f),
		new Color(242.00f / 255.00f,  60.00f / 255.0f,  82.00f / 255.0f),
	};
	public Color[] NegativePlayerColors = new Color[] {
		new Color(166.00f / 255.0f,   0.00f / 255.0f,   0.00f / 255.0f),
		new Color(  0.00f / 255.00f, 104.00f / 255.0f, 207.00f / 255.0f),
		new Color(163.00f / 255.00f, 153.00f / 255.0f,   0.00f / 255.0f),
		new Color(  0.00f / 255.00f, 161.00f / 255.0f,   0.00f / 255.0f),
		new Color(238.00f / 255.00f,  68.00f / 255.0f,   0.00f / 255.0f),
		new Color(  0.00f / 255.00f, 170.00f / 255.0f, 238.00f / 255.0f),
		new Color(238.00f / 255.00f,  28.00f / 255.0f,   0.00f / 255.0f),
	};
	public Color CardTypeColorBlue = new Color(148.00f / 255.00f, 189.00f / 255.00f, 255.00f / 255.00f);
	public Color CardTypeColorGreen = new Color(135.00f / 255.00f, 255.00f / 255.00f, 151.00f / 255.00f);
	public Color CardTypeColorRed = new Color(255.00f / 255.00f, 152.00f / 255.00f, 152.00f / 255.00f);
	public Color CardTypeColorPurple = new Color(208.00f / 255.00f, 156.00f / 255.00f, 255.00f / 255.00f);

	[Header("==== Reference ====")]
	public RectTransform RectTransform;
	public float ZoomScale;
	public String OverwriteAnimParam = "CanOverwrite";
	private float baseScale;

	private BattleScene BattleScene;
	private Location Location;
	// 操作した側
	private Int32 DicePlayerIndex;
	// 収入の起こったプレイヤー
	private Int32 CardPlayerIndex;
	private CardType CardType;
	private CardEffectIncomeType EffectIncomeType;
	private Int32 Bonus;
	/// <summary>
	/// Income is a struct, so Clear and Set must be called on the array element itself, as Stop and
	/// PlayCardInfo do; calling them on a local copy would leave the array unchanged.
	/// </summary>
	private Income[] IncomePlayerList = new Income[4];
	private Int32 Price;
	private Boolean CanPlace;
	private Boolean CanPay;

	public Boolean IsActive { get; private set; }
	private State CurrentState;
	/// <summary>
	/// When this reaches zero the next state reloads its full time, so any overshoot from the frame
	/// delta is dropped rather than carried over.
	/// </summary>
	private Single RemainedCurrentStateTime;

	private void Awake()
	{
		OverwriteRoot.SetActive(false);
		// Read in Awake so SetZoomScale(false) can restore the prefab's original scale; this falls
		// back to GetComponent when the serialized RectTransform is unassigned.
		if (RectTransform == null) {
			RectTransform = GetComponent<RectTransform>();
		}
		baseScale = RectTransform.localScale.x;
	}

	// Use this for initialization
	private void Start()
	{
		RectTransform = RectTransform ?? GetComponent<RectTransform>();
		ComboCanvasGroup.alpha = 0.0f;
		OverwriteAnimParamId = Animator.StringToHash(OverwriteAnimParam);
	}

	/// <summary>
	/// Both Play methods call this first so nothing from a previous display carries over.
	/// </summary>
	public void Stop()
	{
		IsActive = false;
		BattleScene = null;
		Location = Location.InvalidLocation;
		DicePlayerIndex = -1;
		CardPlayerIndex = -1;
		CardType = CardType.None;
		EffectIncomeType = CardEffectIncomeType.Normal;
		Bonus = 0;
		for (var i = 0; i < IncomePlayerList.Length; ++i) {
			IncomePlayerList[i].Clear();
		}
		Price = 0;
		CanPlace = false;
		CanPay = false;
		CurrentState = State.None;
		RemainedCurrentStateTime = 0;
		ComboCanvasGroup.alpha = 0.0f;
		ComboAnim.Stop();
		for (var i = 0; i < IncomeList.Length; ++i) {
			IncomeList[i].Stop();
		}
		OverwriteRoot.SetActive(false);
	}

	public void SetZoomScale(Boolean set)
	{
		if (set) {
			RectTransform.localScale = new Vector3(ZoomScale, ZoomScale, 1.0f);
		} else {
			RectTransform.localScale = new Vector3(baseScale, baseScale, 1.0f);

		}
	}

	/// <summary>
	/// Returns early, leaving the item stopped, when the cell has no placement, is not the
	/// placement's primary cell, has no owner or card, or the simulated income entry is missing.
	/// The simulation is read from the card player's data at the owner's index, then at the cell's
	/// dice value and row.
	/// </summary>
	public void PlayCardInfo(BattleScene battleScene, Location location)
	{
		Stop();

		var battle = battleScene.Battle;
		var stage = battle.Stage;
		var placementInfo = stage.GetPlacementInfo(location);
		if (placementInfo == null) {
			return;
		}
		if (!placementInfo.IsPrimary) {
			return;
		}
		if (0 > placementInfo.PlayerIndex) {
			return;
		}
		var card = battle.GetBattleCard(placementInfo.BattleCardId);
		if (card == null) {
			return;
		}
		var dicePlayerIndex = placementInfo.PlayerIndex;
		var cardPlayerIndex = placementInfo.PlayerIndex;
		// For cards that pay on other players' turns, the paying player is found by walking seats
		// in turn order from the current player, skipping the owner and dead players. With 4
		// players, current player 2 and owner 2: j=0 gives 2 and is skipped, and j=1 gives 3,
		// which is taken if alive. If nobody qualifies, the current player index is kept.
		switch (card.Battle.Effect.Turn) {
			case CardEffectTurn.OthersTurn: {
				cardPlayerIndex = battle.CurrentPlayerIndex;
				for (var j = 0; j < battle.PlayerCount; ++j) {
					var playerIndex = (cardPlayerIndex + j) % battle.PlayerCount;
					if (playerIndex == dicePlayerIndex) {
						continue;
					}
					if (!battle.IsPlayerAlive(playerIndex)) {
						continue;
					}
					cardPlayerIndex = playerIndex;
					break;
				}
				break;
			}
			default: {
				break;
			}
		}
		if (!Utils.IsValidIndex(battle.Players, cardPlayerIndex)) {
			return;
		}
		var cardPlayer = battle.Players[cardPlayerIndex];
		var simulation = cardPlayer.DiceSimulations[dicePlayerIndex];
		var incomeInfo = simulation.DiceValues[location.DiceValue].IncomeInfos[location.RowIndex];
		if (incomeInfo == null) {
			return;
		}
		var effectIncomeType = card.Battle.Effect.IncomeType;
		BattleScene = battleScene;
		Location = location;
		DicePlayerIndex = -1;
		CardPlayerIndex = dicePlayerIndex;
		CardType = card.Type;
		EffectIncomeType = effectIncomeType;
		var bonus = Fixed.FromInt(0);
		if (incomeInfo != null) {
			bonus = incomeInfo.CalcTotalEffect();
		}
		Bonus = bonus.Percent;
		var income = incomeInfo.CalcEffectedIncome(true);
		var incomeTimes = incomeInfo.IncomeTimes;
		IncomePlayerList[dicePlayerIndex].Set(income, incomeTimes, EffectIncomeType);
		// Becomes active when there is a bonus or any income slot would show; the loop stops at
		// the first slot that shows. Otherwise IsActive stays false from Stop and InternalUpdate
		// ignores the item.
		IsActive |= 0 != Bonus;
		for (var i = 0; !IsActive && i < IncomePlayerList.Length; ++i) {
			IsActive |= IncomePlayerList[i].Shows;
		}

		if (IsActive) {
			ChangeComboStatus();
		}
	}

	public void PlayPlaceSelection(BattleScene battleScene, Location location, Boolean canPlace, Int32 price, Boolean canPay)
	{
		Stop();

		BattleScene = battleScene;
		Location = location;
		CanPlace = canPlace;
		Price = price;
		CanPay = canPay;
		// A negative price means there is nothing to show and the item stays inactive; zero and
		// above enter the Price state.
		IsActive = 0 <= Price;
		if (IsActive) {
			ChangePriceStatus();
		}
	}

	public void InternalUpdate()
	{
		if (!IsActive) {
			return;
		}
		if (CurrentState == State.None) {
			return;
		}

		RemainedCurrentStateTime -= Engine.GameDeltaTime;
		if (RemainedCurrentStateTime <= 0.0f) {
			switch (CurrentState) {
				case State.Combo: {
					ChangeIncomeStatus();
					break;
				}
				case State.Income: {
					ChangeSpendStatus();
					break;
				}
				case State.Spend: {
					ChangeComboStatus();
					break;
				}
				// ChangePriceStatus returns at once here because the state is already Price, so a
				// price display lasts until Stop even though its time of 0 passes this check every
				// frame.
				case State.Price: {
					ChangePriceStatus();
					break;
				}
			}
		}
	}

	private void ChangeComboStatus()
	{
		CurrentState = State.Combo;
		RemainedCurrentStateTime = ComboStateTime;
		// With Bonus 0 this state is only a pause of ComboStateTime before the incomes play again.
		if (0 != Bonus) {
			PlayBonus(CardPlayerIndex, Bonus);
		}
	}
	private void ChangeIncomeStatus()
	{
		CurrentState = State.Income;
		RemainedCurrentStateTime = IncomeStateTime;
		for (var i = 0; i < IncomePlayerList.Length; ++i) {
			var incomeInfo = IncomePlayerList[i];
			var shows = incomeInfo.Shows;
			if (shows) {
				var income = incomeInfo.Amount;
				// A Normal income plays as a gain when it is zero or positive, and as a spend of
				// its absolute amount when negative: -3 calls PlaySpend with 3. Special and
				// Undetermined types always go through PlayIncome, which picks their own
				// animation.
				if (CardEffectIncomeType.Normal != EffectIncomeType || 0 <= income) {
					PlayIncome(i, income);
				} else if (0 > income) {
					PlaySpend(i, -income);
				}
			}
		}
	}
	private void ChangeSpendStatus()
	{
		CurrentState = State.Spend;
		RemainedCurrentStateTime = SpendStateTime;
	}
	private void ChangePriceStatus()
	{
		// Prevents the repeated calls from InternalUpdate from restarting the price coroutine
		// every frame.
		if (CurrentState == State.Price) {
			return;
		}

		CurrentState = State.Price;
		RemainedCurrentStateTime = 0.0f;

		if (CanPlace) {
			PlayPrice(Price, CanPay);
		}
	}

	public void PlayIncome(Int32 playerIndex, Int32 income)
	{
		switch (EffectIncomeType) {
			case CardEffectIncomeType.Normal: {
				var card = GetCardTypeColor(CardType);
				var icon = GetCardTypeSprite(CardType);
				// For a type without an icon, the child keeps the sprite it already had.
				IncomeList[playerIndex].PlayIncome(playerIndex, income, card, icon);
				break;
			}
			case CardEffectIncomeType.Special: {
				IncomeList[playerIndex].PlaySpecial(playerIndex);
				break;
			}
			case CardEffectIncomeType.Undetermined: {
				IncomeList[playerIndex].PlayUndetermined(playerIndex);
				break;
			}
		}
	}
	public void PlaySpend(Int32 playerIndex, Int32 spend)
	{
		var playerColorIndex = (Int32)BattleScene.Battle.Players[playerIndex].PlayerColorIndex;
		var spendColor = NegativePlayerColors[playerColorIndex];
		IncomeList[playerIndex].PlaySpend(playerIndex, spend, spendColor);
	}

	public void PlayBonus(Int32 playerIndex, Int32 percnet)
	{
		var playerColorIndex = (Int32)BattleScene.Battle.Players[playerIndex].PlayerColorIndex;
		var bonusColor = PositivePlayerColors[playerColorIndex];
		for (var i = 0; i < ComboImages.Length; ++i) {
			ComboImages[i].color = bonusColor;
		}
		ComboValue.ShowsPlusSign = true;
		ComboValue.SetValue(percnet);
		ComboAnim.Play(ComboAnimState);
	}

	public void PlayPrice(Int32 price, Boolean canPay)
	{
		OverwriteRoot.SetActive(true);
		OverwritePriceValue.SetValue(price);
		StartCoroutine(OverwriteAnimaterSetFlagRoutine(canPay));
	}

	private IEnumerator OverwriteAnimaterSetFlagRoutine(Boolean canPay)
	{
		yield return null;
		OverwriteAnimator.SetBool(OverwriteAnimParamId, canPay);
	}

	private Sprite GetCardTypeSprite(CardType type)
	{
		switch (type) {
			case CardType.Blue: return CardTypeIconBlue;
			case CardType.Green: return CardTypeIconGreen;
			case CardType.Red: return CardTypeIconRed;
			case CardType.Purple: return CardTypeIconPurple;
		}
		return null;
	}
	private Color GetCardTypeColor(CardType type)
	{
		switch (type) {
			case CardType.Blue: return CardTypeColorBlue;
			case CardType.Green: return CardTypeColorGreen;
			case CardType.Red: return CardTypeColorRed;
			case CardType.Purple: return CardTypeColorPurple;
		}
		return Color.white;
	}

	private struct Income
	{
		public Int32 Amount;
		public Boolean Shows;

		public void Clear()
		{
			Amount = 0;
			Shows = false;
		}

		public void Set(Int32 income, Int32 incomeTimes, CardEffectIncomeType incomeType)
		{
			Amount = income;
			// Shown when the amount is nonzero, when it was applied zero times, or when the type
			// is not Normal. A Normal income of 0 with IncomeTimes 2 is hidden, while 0 with
			// IncomeTimes 0 is shown.
			Shows = 0 != income || 0 == incomeTimes || CardEffectIncomeType.Normal != incomeType;
		}
	}
	private enum State
	{
		None,
		Combo,
		Income,
		Spend,
		Price,
	}

}
