/*
 * Shows a card's building icon on a construction sign. Awake creates the icon under BuildingRoot
 * and keeps its BuildingIconBase. SetCardIcon then makes it visible and fills it from the card,
 * and ignores a null card.
 */
using UnityEngine;
using UI;

public class ConstructionSign : EngineBehaviour
{
	public GameObject BuildingIconPrefab;
	public GameObject BuildingRoot;
	BuildingIconBase iconBase;

	void Awake()
	{
		if (BuildingIconPrefab != null) {
			GameObject obj = InstantiatePrefab (BuildingIconPrefab, BuildingRoot);
			iconBase = obj.GetComponentInChildren<BuildingIconBase> (true);
		}
	}

	public void SetCardIcon(Machikoro.CardViewModel card)
	{
		if (card == null) {
			return;
		}

		iconBase.SetVisible (true);
		iconBase.SetCardListItem (new Machikoro.CardListItem (card));
	}
}
