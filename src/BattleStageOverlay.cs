/*
 * Keeps one BattleStageCardInfo per occupied stage cell and places each over the 3D stage. Setup
 * must run first because it creates the 60-slot Items array that Stop and Update read. Each Play
 * method stops the current display, then positions and creates items through AdjustPositions and
 * resets their zoom before giving each item its data. Update keeps items following the camera
 * while playing and ticks every active item.
 */
using UnityEngine;
using System;
using Machikoro;
using Machikoro.Battle;

public class BattleStageOverlay : EngineBehaviour
{
	public Boolean IsPlaying { get; private set; }
	public Boolean IsPrimaryInfoMode { get; private set; }
	private BattleStageCardInfo[] Items;
	[SerializeField]
	private GameObject ItemPrefab;
	private BattleScene BattleScene;
	public Boolean IsDebugEnabled;

	private Single ComboStateTime = 1.0f;
	private Single IncomeStateTime = 0.10f;
	private Single SpendStateTime = 1.10f;
	private Vector3 UiWorldPosOffset = new Vector3(0, 2.5f, 0);
	private Vector2 UiPosOffset = new Vector3(0, 0);

	/// <summary>
	/// Uses 12 slots per row, so dice index 3 in row 2 maps to slot 27; the 60 slots made in Setup
	/// hold five such rows.
	/// </summary>
	private static Int32 LocToItemIndex(Location loc)
	{
		return loc.DiceValueIndex + loc.RowIndex * 12;
	}
	/// <summary>
	/// Maps to the virtual game resolution and moves the origin to its centre: with a 1280x720
	/// virtual size, the point (640, 360) becomes (0, 0).
	/// </summary>
	private Vector2 ScreenPosToUiPos(Vector3 screenPos)
	{
		var screenManager = Engine.ScreenManager;
		var offset = new Vector2(-screenManager.VirtualGameWidth * 0.5f, -screenManager.VirtualGameHeight * 0.5f);
		var virtualPos = (Vector3)screenManager.ScreenPosToVirtualGamePos(screenPos);
		var uiPos = new Vector2(virtualPos.x, virtualPos.y) + offset;
		return uiPos;
	}

	public void Setup(BattleScene battleScene)
	{
		BattleScene = battleScene;
		Items = new BattleStageCardInfo[60];
	}

	/// <summary>
	/// Items are created lazily here, one per non-free cell, and placed 2.5 world units above the
	/// card; free cells never get an item, so PlayCardInfo skips them.
	/// </summary>
	public void AdjustPositions()
	{
		Camera camera = Engine.MainCamera.Camera;
		var battle = BattleScene.Battle;
		var battleStage = BattleScene.battleStage;
		var stage = battle.Stage;
		var diceValueCount = stage.DiceValueCount;
		var totalRowCount = stage.TotalRowCount;
		for (var iy = 0; iy < totalRowCount; ++iy) {
			for (var ix = 0; ix < diceValueCount; ++ix) {
				var loc = new Location(ix, iy);
				var placeInfo = stage.GetPlacementInfo(loc);
				if (placeInfo.IsFree) {
					continue;
				}
				var stageCard = battleStage.GetBattleStageCard(loc);
				Vector3 worldPos = UiWorldPosOffset;
				if (IsPrimaryInfoMode) {
					worldPos += stageCard.ModelPosition;
				} else {
					worldPos += stageCard.BasePosition;
				}
				Vector3 screenPos = camera.WorldToScreenPoint(worldPos);
				Vector2 uiPos = ScreenPosToUiPos(screenPos) + UiPosOffset;
				var index = LocToItemIndex(loc);
				// 必要に応じて生成
				if (null == Items[index]) {
					var itemGo = InstantiatePrefab(ItemPrefab, gameObject, true);
					Items[index] = itemGo.GetComponent<BattleStageCardInfo>();
				}
				var item = Items[index];
				item.RectTransform.anchoredPosition = uiPos;
			}
		}
	}

	public void SetZoomScale(Boolean set)
	{
		if (null == Items) {
			return;
		}
		for (var i = 0; i < Items.Length; ++i) {
			if (null != Items[i]) {
				Items[i].SetZoomScale(set);
			}
		}
	}

	public void PlayDiceResult(Int32 dicePlayerIndex)
	{
		PlayCardInfo();
	}

	/// <summary>
	/// Each existing item runs its own PlayCardInfo, which decides from the simulation whether it
	/// becomes active.
	/// </summary>
	public void PlayCardInfo()
	{
		if (IsPlaying) {
			Stop();
		}

		IsPlaying = true;
		IsPrimaryInfoMode = true;
		AdjustPositions();
		SetZoomScale(false);

		var battle = BattleScene.Battle;
		var battleStage = BattleScene.battleStage;
		var stage = battle.Stage;
		var diceValueCount = stage.DiceValueCount;
		var totalRowCount = stage.TotalRowCount;
		for (var iy = 0; iy < totalRowCount; ++iy) {
			for (var ix = 0; ix < diceValueCount; ++ix) {
				var loc = new Location(ix, iy);
				var index = LocToItemIndex(loc);
				var item = Items[index];
				if (null != item) {
					item.PlayCardInfo(BattleScene, loc);
				}
			}
		}
	}

	/// <summary>
	/// With buyout enabled, every row and dice index in the range is tested. For each spot where
	/// the card can be placed, each covered cell that holds an overwritable card gets an item
	/// showing that card's buyout price. The item is flagged payable when the player's coin reaches
	/// the placement price. Without buyout, the items are only stopped.
	/// </summary>
	public void PlayPlaceSelection(Int32 playerIndex, UInt64 battleCardId, Int32 diceValueIndexMin, Int32 diceValueIndexMax, Int32 width)
	{
		var battle = BattleScene.Battle;
		var stage = battle.Stage;
		var battleStage = BattleScene.battleStage;
		var battleCard = battle.GetBattleCard(battleCardId);

		if (IsPlaying) {
			Stop();
		}

		IsPlaying = true;
		IsPrimaryInfoMode = true;
		AdjustPositions();
		SetZoomScale(false);

		if (battle.IsStageCardBuyoutEnabled) {
			for (var ix = diceValueIndexMin; ix <= diceValueIndexMax; ++ix) {
				for (var iy = 0; iy < stage.TotalRowCount; ++iy) {
					var loc = new Location(ix, iy);
					var price = 0;
					var placable = stage.CanPlaceOnLocation(playerIndex, battleCardId, loc, out price);
					var payable = battle.Players[playerIndex].Coin >= price;
					if (placable) {
						// 怒涛の重複処理
						for (var x = 0; x < width; ++x) {
							// A width-2 card tested at dice index 4 checks cells 4 and 5 in the
							// same row. When several spots cover one cell, the later call stops
							// and replaces the earlier display on that item.
							var subLoc = new Location(ix + x, iy);
							var subPlacementInfo = stage.GetPrimaryPlacementInfo(subLoc);
							if (subPlacementInfo != null) {
								var subBattleCard = battle.GetBattleCard(subPlacementInfo.BattleCardId);
								if (subBattleCard != null && subBattleCard.IsOverwritable) {
									var subPrice = subBattleCard.BattleBuyoutPrice;
									var index = LocToItemIndex(subLoc);
									var item = Items[index];
									if (null == item) {
										var itemGo = InstantiatePrefab(ItemPrefab, gameObject, true);
										item = itemGo.GetComponent<BattleStageCardInfo>();
										Items[index] = item;
									}
									if (null != item) {
										item.PlayPlaceSelection(BattleScene, loc, placable, subPrice, placable && payable);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	public void PlayPlaceSelection(Int32 playerIndex, UInt64 battleCardId)
	{
		var battle = BattleScene.Battle;
		var battleCard = battle.GetBattleCard(battleCardId);
		// Card dice values start at 1 and indices at 0, so a card for values 2 to 3 covers indices
		// 1 and 2.
		var diceValueIndexMin = battleCard.Battle.DiceValueMin - 1;
		var diceValueIndexMax = battleCard.Battle.DiceValueMax - 1;
		var width = battleCard.Battle.Width;
		PlayPlaceSelection(playerIndex, battleCardId, diceValueIndexMin, diceValueIndexMax, width);
	}

	public void PlayPlaceSelection(Int32 playerIndex, UInt64 battleCardId, Location loc)
	{
		var battle = BattleScene.Battle;
		var stage = battle.Stage;
		var battleStage = BattleScene.battleStage;
		var battleCard = battle.GetBattleCard(battleCardId);

		if (IsPlaying) {
			Stop();
		}

		IsPlaying = true;
		IsPrimaryInfoMode = true;
		AdjustPositions();
		SetZoomScale(false);

		if (battle.IsStageCardBuyoutEnabled) {
			var price = 0;
			var placable = stage.CanPlaceOnLocation(playerIndex, battleCardId, loc, out price);
			var payable = battle.Players[playerIndex].Coin >= price;
			if (placable) {
				// 怒涛の重複処理
				for (var x = 0; x < battleCard.Battle.Width; ++x) {
					var subLoc = new Location(loc.DiceValueIndex + x, loc.RowIndex);
					var subPlacementInfo = stage.GetPrimaryPlacementInfo(subLoc);
					if (subPlacementInfo != null) {
						var subBattleCard = battle.GetBattleCard(subPlacementInfo.BattleCardId);
						if (subBattleCard != null && subBattleCard.IsOverwritable) {
							var subPrice = subBattleCard.BattleBuyoutPrice;
							var index = LocToItemIndex(subLoc);
							var item = Items[index];
							if (null == item) {
								var itemGo = InstantiatePrefab(ItemPrefab, gameObject, true);
								item = itemGo.GetComponent<BattleStageCardInfo>();
								Items[index] = item;
							}
							if (null != item) {
								item.PlayPlaceSelection(BattleScene, loc, placable, subPrice, placable && payable);
							}
						}
					}
				}
			}
		}
	}

	public void Stop()
	{
		IsPlaying = false;
		IsPrimaryInfoMode = false;
		for (var i = 0; i < Items.Length; ++i) {
			if (null != Items[i]) {
				Items[i].Stop();
			}
		}
	}

	public void Update()
	{
		if (IsPlaying) {
			AdjustPositions();
		}
		// Items are ticked whenever they are active; the overlay's Stop clears that flag on each
		// item.
		for (var i = 0; i < Items.Length; ++i) {
			if (null != Items[i]) {
				if (Items[i].IsActive) {
					Items[i].InternalUpdate();
				}
			}
		}
	}
}
