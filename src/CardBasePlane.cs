/*
 * Builds the base under a battle card. SetColor places a colour plate chosen by player colour,
 * rarity and width, plus a card-type overlay. SetLandmarkBase places an unbuilt or built landmark
 * plate. Both destroy the previous models first, and both shift the new model by WidthOffset times
 * (width - 1). Widths over 2 return early and leave the old models in place.
 */
using UnityEngine;
using System;
using Machikoro;
using Machikoro.Battle;

public class CardBasePlane : EngineBehaviour
{
	/// <summary>
	/// Indexed in blocks of 8 per player colour (0, 8, 16, 24), plus 0/2/4/6 for rarity, plus width
	/// - 1. Example: P3, SS, width 2 gives 16 + 4 + 1 = 21.
	/// </summary>
	public GameObject[] ColorPrefabs;
	/// <summary>
	/// Index is width - 1 for an unbuilt landmark and width + 1 for a built one, so four entries
	/// cover widths 1 and 2.
	/// </summary>
	public GameObject[] LandMarkPrefabs;
	/// <summary>
	/// Two entries per card type, one per width; index is the type base (0, 2, 4, 6, 8) plus width
	/// - 1.
	/// </summary>
	public GameObject[] CardColorPrefabs;
	public Vector3 WidthOffset;
	GameObject planeModel;
	GameObject colorModel;
	BattleResources resources;
	bool isLandmark = false;

	public void SetBattleResources(BattleResources res)
	{
		resources = res;
	}

	/// <summary>
	/// Sets both flash shader toggles together; does nothing until a plane model exists.
	/// </summary>
	public void SetPlayerFlash(bool set)
	{
		if (planeModel == null)
		{
			return;
		}

		MeshRenderer rend = planeModel.GetComponent<MeshRenderer>();
		rend.material.SetFloat("_ToggleFlash1", (set == true)? 1:0);
		rend.material.SetFloat("_ToggleFlash2", (set == true)? 1:0);
	}

	public void SetColor(PlayerViewModel player, CardViewModel card, int width)
	{
		isLandmark = false;

		if (width > 2)
		{
			return;
		}

		if (planeModel != null)
		{
			Destroy(planeModel);
			planeModel = null;
		}
		if (colorModel != null)
		{
			Destroy(colorModel);
			colorModel = null;
		}

		int colorIndex = 0;
		// Team2v2_P2 and Team2v2_P4 use the third and fourth colour blocks; any value not listed
		// keeps block 0.
		switch (player.PlayerColorIndex) {
		case EPlayerColor.P1:
		case EPlayerColor.Team3v1_P1:
		case EPlayerColor.Team1v3_P1:
			colorIndex = 0;
			break;
		case EPlayerColor.P2:
		case EPlayerColor.Team3v1_P2:
		case EPlayerColor.Team1v3_P2:
			colorIndex = 8;
			break;
		case EPlayerColor.P3:
		case EPlayerColor.Team2v2_P2:
		case EPlayerColor.Team3v1_P3:
		case EPlayerColor.Team1v3_P3:
			colorIndex = 16;
			break;
		case EPlayerColor.P4:
		case EPlayerColor.Team2v2_P4:
		case EPlayerColor.Team3v1_P4:
		case EPlayerColor.Team1v3_P4:
			colorIndex = 24;
			break;
		}

		// Rarities other than S, SS and SSS use offset 0.
		int cardRarity = 0;
		if (card.Rarity == CardRarity.S) {
			cardRarity = 2;
		} else if (card.Rarity == CardRarity.SS) {
			cardRarity = 4;
		} else if (card.Rarity == CardRarity.SSS) {
			cardRarity = 6;
		}

		int prefabIndex = colorIndex + cardRarity + width - 1;

		// centerOffset is width - 1: 0 for width 1 and 1 for width 2.
		int halfLength = ((width - 1) * 2);
		int centerOffset = halfLength / 2;

		planeModel = InstantiatePrefab(ColorPrefabs[prefabIndex], gameObject);
		planeModel.transform.localPosition = WidthOffset * centerOffset;

		MeshRenderer rend = planeModel.GetComponent<MeshRenderer>();
		// resources comes from SetBattleResources; its texture is applied only when present.
		if (resources.BasePlaneTexture != null) {
			rend.material.SetTexture ("_d", resources.BasePlaneTexture);
		}

		// Create card base picture
		int cardIndex = -1;
		switch (card.Type) {
		case CardType.Blue:
			cardIndex = 0;
			break;
		case CardType.Green:
			cardIndex = 2;
			break;
		case CardType.Purple:
			cardIndex = 4;
			break;
		case CardType.Red:
			cardIndex = 6;
			break;
		case CardType.Landmark:
			cardIndex = 8;
			break;
		}
		// Card types not listed leave cardIndex at -1 and get no overlay.
		if (cardIndex >= 0)
		{
			cardIndex += width - 1;
			colorModel = InstantiatePrefab(CardColorPrefabs[cardIndex], gameObject);
			colorModel.transform.localPosition = WidthOffset * centerOffset;
		}
	}

	public void SetLandmarkBase(int width, bool isBuilt)
	{
		isLandmark = true;

		if (width > 2)
		{
			return;
		}

		if (planeModel != null)
		{
			Destroy(planeModel);
			planeModel = null;
		}
		if (colorModel != null)
		{
			Destroy(colorModel);
			colorModel = null;
		}

		int halfLength = ((width - 1) * 2);
		int centerOffset = halfLength / 2;

		int prefabIndex = width - 1;
		if (isBuilt)
		{
			prefabIndex += 2;	// for complete
		}

		planeModel = InstantiatePrefab(LandMarkPrefabs[prefabIndex], gameObject);

		planeModel.transform.localPosition = WidthOffset * centerOffset;
	}
}
