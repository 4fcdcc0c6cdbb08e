/*
 * Shows a card's rarity marker during the gacha reveal. ShowRarity activates the object, plays the
 * rarity-in animation, turns on the marker that matches the card's rarity, and moves the marker
 * root under the character root or the building root. HideRarity only deactivates the object.
 */
using UnityEngine;
using Machikoro;

public class GachaRarity : EngineBehaviour
{
	public Animator GachaAnim;
	public RectTransform BuildingRoot;
	public RectTransform CharaRoot;
	public RectTransform RarityRoot;
	public GameObject[] Rarity;

	static readonly int AnimationNameHash_GachaRarerityIn = Animator.StringToHash("Base Layer.GachaRarerityIn");

	#region レアリティ表示

	/// <summary>カードのレアリティを表示</summary>
	/// <param name="card">カード情報</param>
	public void ShowRarity(CardViewModel card)
	{
		gameObject.SetActive(true);

		GachaAnim.Play(AnimationNameHash_GachaRarerityIn);

		for (int i = 0; i < Rarity.Length; i++)
		{
			// Markers are indexed by the rarity value minus one, so a rarity whose value is 3
			// turns on Rarity[2] and the earlier markers off.
			if (i == (int)card.Rarity - 1)
			{
				Rarity[i].SetActive(true);
				// From SS up the loop stops after the match, so markers after it keep their
				// previous state.
				if (card.Rarity >= CardRarity.SS)
				{
					break;
				}
			}
			else
			{
				Rarity[i].SetActive(false);
			}
		}

		if (card.IsMagicCard)
		{
			// Passing false keeps the local position, so the markers follow the new parent's
			// layout.
			RarityRoot.SetParent(CharaRoot, false);
		}
		else
		{
			RarityRoot.SetParent(BuildingRoot, false);
		}
	}

	/// <summary>カードのレアリティを非表示</summary>
	public void HideRarity()
	{
		gameObject.SetActive(false);
	}

	#endregion
}
