/*
 * Builds the dice model and particle effect shown for one gacha card, choosing the prefabs by the
 * card's rarity tier.
 */
using UnityEngine;
using Machikoro;

public class GachaDice : EngineInitializeBehaviour
{
	public GameObject DicePos;
	private GameObject DiceModel;
	private GameObject Particle;

	public void SetDice(CardViewModel card)
	{
		var scene = Engine.SceneBase;

		// The old model and particle are destroyed first, so calling SetDice again on the same
		// dice swaps its visuals rather than stacking them.
		if(DiceModel != null)
		{
			DestroyObject(DiceModel);
			DiceModel = null;
		}

		if(Particle != null)
		{
			DestroyObject(Particle);
			Particle = null;
		}


		GameObject prefab;
		// There are three tiers: below A uses the B prefabs, exactly A uses the A prefabs, and
		// anything above A uses the S prefabs; the model goes under DicePos and the particle under
		// this object.
		if (card.Rarity < CardRarity.A)
		{
			prefab = scene.GetScenePrefab("DiceGacha001B");
			DiceModel = InstantiatePrefab(prefab, DicePos);
			prefab = scene.GetScenePrefab("ParticleDiceGachaB");
			Particle = InstantiatePrefab(prefab, gameObject);
		}
		else if(card.Rarity == CardRarity.A)
		{
			prefab = scene.GetScenePrefab("DiceGacha002A");
			DiceModel = InstantiatePrefab(prefab, DicePos);
			prefab = scene.GetScenePrefab("ParticleDiceGachaA");
			Particle = InstantiatePrefab(prefab, gameObject);
		}
		else
		{
			prefab = scene.GetScenePrefab("DiceGacha003S");
			DiceModel = InstantiatePrefab(prefab, DicePos);
			prefab = scene.GetScenePrefab("ParticleDiceGachaS");
			Particle = InstantiatePrefab(prefab, gameObject);
		}
	}

	public void PlaySoundRollDice()
	{
		AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_GACHAANASENSE, 1, false);
	}
}
