/*
 * Drives the 3D bingo-machine gacha presentation: it loads one dice per drawn card, launches the
 * dice, then opens them one at a time to reveal each card's model with rarity-tiered particles and
 * sounds. Callers set the results first, then start the roll and shoot the dice. For each card
 * they show the dice, wait for the roll, open it and show the building. resultList, resultCount
 * and openCard carry state between these calls.
 */
using UnityEngine;
using Machikoro;
using System.Collections.Generic;

public class GachaBingoMachine : EngineInitializeBehaviour
{
	public GameObject BingoSystemRoot;
	public Animator BingoMachineAnimator;

	public GameObject DiceRoot;
	public Animator DiceAnimator;
	public GachaDice[] DiceList;
	private int resultCount;

	public GameObject DiceOpenRoot;
	public Animator DiceOpenAnimator;

	public ParticleSystem ParticleBGB;
	public ParticleSystem ParticleBGA;
	public ParticleSystem ParticleBGS;
	public ParticleSystem ParticleOpen;
	public GachaDice OpenDice;
	public GameObject BuildingRoot;
	public GameObject CharaPrefab;

	public GachaDiceRootAnimatorManager DiceRootAnimatorManger;
	public GachaDiceAnimatorManager DiceAnimatorManager;

	private GameObject buildingModel;

	private CardViewModel openCard;

	private List<CardViewModel> resultList;

	// Effect関連
	public GameObject GachaGround;
	public GameObject GachaGroundNormal;
	public GameObject Bingo;
	public GameObject BingoNormal;
	public GameObject SSEffect;
	public GameObject SEffect;
	public GameObject NormalEffect;

	public void SetResultList(List<CardViewModel> result, bool isNormal)
	{
		// A list longer than DiceList is rejected outright and leaves all previous state
		// untouched, since each result needs its own dice slot.
		if(result.Count < 0 || result.Count > DiceList.Length)
		{
			return;
		}

		resultList = result;
		GachaGround.SetActive(!isNormal);
		GachaGroundNormal.SetActive(isNormal);
		Bingo.SetActive(!isNormal);
		BingoNormal.SetActive(isNormal);

		var highRarity = CardRarity.D;
		this.resultCount = result.Count;
		for(int i = 0; i < DiceList.Length; ++i)
		{
			DiceList[i].gameObject.SetActive(false);
			if((i >= result.Count))
			{
				continue;
			}

			if(result[i].Rarity > highRarity)
			{
				highRarity = result[i].Rarity;
			}

			DiceList[i].SetDice(result[i]);
		}

		// Effect処理
		SSEffect.SetActive(false);
		SEffect.SetActive(false);
		NormalEffect.SetActive(false);
		// Only the highest rarity picks the effect: a list of A, S and B cards shows the S effect,
		// and a single SS card anywhere shows the SS effect.
		if(highRarity >= CardRarity.SS)
		{
			SSEffect.SetActive(true);
		}
		else if(highRarity >= CardRarity.S)
		{
			SEffect.SetActive(true);
		}
		else
		{
			NormalEffect.SetActive(true);
		}
	}

	public void StartRollAnim()
	{
		BingoMachineAnimator.Play("GachaBingoRollIn");
		if(DiceRootAnimatorManger != null)
		{
			DiceRootAnimatorManger.Reset();
			// Passing resultCount caps the shoot sound at one per drawn dice, so SetResultList
			// must have run first.
			DiceRootAnimatorManger.SetDiceCount(resultCount);
		}
	}

	public void ShootDice()
	{
		AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_PON, 1, false);
		for(int i = 0; i < resultList.Count; ++i)
		{
			if(i >= resultList.Count)
			{
				continue;
			}

			DiceList[i].gameObject.SetActive(true);
		}

		DiceAnimator.Play("GachaDiceLaunchAll");
	}

	public bool IsShootDiceComplete()
	{
		/**
		 * Animationの20フレーム毎に次のdiceが射出されるので、countに合わせて待つ
		 */ 
		float shootInterval = 20.0f;
		// The interval cancels out, leaving resultCount / DiceList.Length plus a 0.2 margin,
		// capped at 1; with 3 results and 10 dice slots, the launch counts as done at 0.5 of the
		// animation.
		float shootTime = (resultCount * shootInterval) / (DiceList.Length * shootInterval);
		shootTime = Mathf.Min(1, shootTime + 0.2f);

		return DiceAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= shootTime;
	}

	public void ShowResultTable()
	{
		BingoSystemRoot.SetActive(false);
		DiceOpenRoot.SetActive(true);
	}

	public void ShowResultDice(CardViewModel card)
	{
		openCard = card;
		ParticleOpen.gameObject.SetActive(false);
		ParticleBGB.gameObject.SetActive(false);
		ParticleBGA.gameObject.SetActive(false);
		ParticleBGS.gameObject.SetActive(false);
		OpenDice.gameObject.SetActive(true);

		OpenDice.SetDice(card);
		BuildingRoot.SetActive(false);
		if(buildingModel != null)
		{
			DestroyObject(buildingModel);
			buildingModel = null;
		}

		GameObject CharaObject = null;
		// Magic cards share CharaPrefab and take the card's detail image as the first material's
		// main texture; other cards instantiate their own model prefab by Bid.
		if(card.IsMagicCard == true)
		{
			CharaObject = CharaPrefab;
			buildingModel = InstantiatePrefab(CharaObject, BuildingRoot);		
			var image = ResourceManager.GetMagicCardDetailImage(card.Bid);
			if(image != null) {
				var meshRanderer = buildingModel.GetComponentInChildren<MeshRenderer>(true);
				meshRanderer.materials[0].SetTexture("_MainTex", image.texture);
			}	
		}
		else
		{
			CharaObject = ResourceManager.GetCardModelPrefab(card.Bid);
		buildingModel = InstantiatePrefab(CharaObject, BuildingRoot);	
		}
		// Re-enables the dice roll sound, which StopSound may have muted, before the open
		// animation plays.
		ResetSound();
		DiceOpenAnimator.Play("GachaDiceOpen");			
		AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_HAPPY01, 1, false);
	}

	public bool IsRollComplete()
	{
		// The open animation counts as rolled once its first layer passes 60% of its length.
		return DiceOpenAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.6f;
	}

	public void OpenDiceEffect()
	{
		ResetSound();
		DiceOpenAnimator.Play("GachaDiceOpen", 0, 0.99f);
		ParticleOpen.gameObject.SetActive(true);
	}

	public void ShowBuilding()
	{
		DiceOpenAnimator.Play("GachaDiceIdle");
		OpenDice.gameObject.SetActive(false);
		BuildingRoot.SetActive(true);

		if(buildingModel != null)
		{
			BuildingControl ctrl = buildingModel.GetComponentInChildren<BuildingControl>();
			if(ctrl != null)
			{
				ctrl.QueueAnimation("loop");
				ctrl.ShowFloor( true );

			}
		}

		// These tiers match GachaDice.SetDice: below A uses the B particles and first star sound,
		// A uses the second, and anything above A uses the S particles and third sound.
		if(openCard.Rarity < CardRarity.A)
		{
			ParticleBGB.gameObject.SetActive(true);
			AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_GACHA_STAR01, 1, false);
		}
		else if(openCard.Rarity == CardRarity.A)
		{
			ParticleBGA.gameObject.SetActive(true);
			AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_GACHA_STAR02, 1, false);
		}
		else
		{
			ParticleBGS.gameObject.SetActive(true);
			AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_GACHA_STAR03, 1, false);
		}
	}
	
	public void ResetSound()
	{
		if (DiceAnimatorManager != null) 
		{
			DiceAnimatorManager.ResetData ();
		}
	}
	
	public void StopSound()
	{
		if (DiceAnimatorManager != null) 
		{
			DiceAnimatorManager.StopSound ();
		}		
	}
}
