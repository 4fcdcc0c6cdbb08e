/*
 * Plays the build animation for a stage card and hands the model back once it has landed.
 * PlayEffect moves this effect onto the card's model node, puts the card model under
 * BuildingPosRoot, sets the smoke and rarity visuals, and starts PlayCoroutine. That coroutine
 * polls the fall animator and calls OnBuildingFallComplete when the animation ends, which releases
 * the card held in stageCard. PlaySmokeEffect plays smoke alone and hides the object after three
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class BuildEffect : EngineBehaviour
{
	public bool IsPlaying
	{
		get
		{
			// Particle.loop が true なので終了を迎えていたとしても
			// collcection が立たないので、タイマーとかで終了を判定しないとダメそう
			return gameObject.activeSelf && MainParticle.isPlaying;
		}
	}

	public GameObject BuildingPosRoot;
	public Renderer SmokeRenderer;
	public GameObject[] RarityList;
	public Material[] SmokeMaterials;

	public ParticleSystem MainParticle;
	public Animator FallAnimation;

	private BattleStageCard stageCard;

	private ParticleSystem SmokeParticle;
	private float DefaultSmokeParticleStartDelay;

	private void Awake()
	{
		SmokeParticle = SmokeRenderer.GetComponent<ParticleSystem>();
		// Stored so PlayEffect can restore the delay after PlaySmokeEffect has set it to zero.
		DefaultSmokeParticleStartDelay = SmokeParticle.startDelay;
	}

	public void PlayEffect(BattleStageCard card)
	{
		if (null == card || null == card.Card)
		{
			return;
		}
	
		gameObject.SetActive(true);
		if (!QualityManager.LimitParticles)
		{
			SmokeRenderer.gameObject.SetActive(true);
		}
		else
		{
			SmokeRenderer.gameObject.SetActive(false);

		}
		FallAnimation.gameObject.SetActive(true);
		// 置き場所
		var t = card.ModelNull.transform;
		transform.SetParent(t.parent, true);
		transform.localPosition = t.localPosition;
		transform.localScale = t.localScale;
		transform.localRotation = t.localRotation;

		stageCard = card;

		stageCard.AttachModelTo(BuildingPosRoot);

		// 初期値補正
		var colorIndex = (int)stageCard.PlayerColorIndex;
		// An out-of-range colour index falls back to the last material: with five materials, index
		// -1 or 7 uses material 4.
		if (colorIndex < 0 || colorIndex >= SmokeMaterials.Length)
		{
			colorIndex = SmokeMaterials.Length - 1;
		}
		var material = SmokeMaterials[colorIndex];
		SmokeRenderer.material = material;
		SmokeParticle.startDelay = DefaultSmokeParticleStartDelay;

		var rarityIndex = 0;

		// Only non-landmark cards above rarity A, compared by enum value, get a nonzero index: S
		// is 1, SS is 2 and SSS is 3. The loop below then activates just the entry at that index.
		if (stageCard.Card.Rarity > Machikoro.CardRarity.A && stageCard.Card.Type != Machikoro.CardType.Landmark)
		{
			switch (stageCard.Card.Rarity)
			{
				case Machikoro.CardRarity.S:
					rarityIndex = 1;
					break;
				case Machikoro.CardRarity.SS:
					rarityIndex = 2;
					break;
				case Machikoro.CardRarity.SSS:
					rarityIndex = 3;
					break;
			}
		}

		for (var i = 0; i < RarityList.Length; ++i)
		{
			RarityList[i].SetActive(i == rarityIndex);
		}

		// Stopping the smoke coroutine keeps a pending three-second deactivation from hiding this
		// build effect partway through.
		StopCoroutine("PlaySmokeCoroutine");
		StartCoroutine("PlayCoroutine");
	}

	private IEnumerator PlayCoroutine()
	{
		yield return new WaitForSeconds(0.1f);
		// OnBuildingFallComplete clears stageCard, so its calls on later frames return at once.
		while (IsPlaying)
		{
			var animInfo = FallAnimation.GetCurrentAnimatorStateInfo(0);
			if (animInfo.normalizedTime >= 1.0f)
			{
				OnBuildingFallComplete();
			}
			yield return null;
		}
		EndEffect();
	}

	public void OnBuildingFallComplete()
	{
		if (null == stageCard)
		{
			return;
		}

		// 建物が建ったあとのアピールはこのエフェクト以外に任せる
		stageCard.AttachModelTo(null);
		if (stageCard.Card.IsLandmarkCard && stageCard.PlayerIndex == 127)
		{
			stageCard.ShowLandmarkPlane(true);
		}
		else
		{
			stageCard.ShowBaseColorPlane(true);
		}

		// 幅広カードの考慮
		for (var i = 1; i < stageCard.Width; ++i)
		{
			var loc = stageCard.Location + new Machikoro.Battle.Location(i, 0);
			var item = stageCard.BattleStage.GetBattleStageCard(loc);
			if (null != item)
			{
				if (item.Card.IsLandmarkCard && item.PlayerIndex == 127)
				{
					item.ShowLandmarkPlane(true);
				}
				else
				{
					item.ShowBaseColorPlane(true);
				}
			}
		}

		stageCard.PlayAppearAnim();
		stageCard = null;
	}

	public void EndEffect()
	{
		gameObject.SetActive(false);
		// ほぼ自然終了と一緒なのでシステム的に呼ぶとかはしたくない

		StopCoroutine("PlayCoroutine");
		// If the fall never finished, this still releases the model and shows the planes;
		// otherwise stageCard is already null and nothing happens.
		OnBuildingFallComplete();
	}

	public void PlaySmokeEffect(BattleStageCard card)
	{
		if (null == card || null == card.Card)
		{
			return;
		}

		if (QualityManager.LimitParticles)
		{
			return;
		}

		gameObject.SetActive(true);
		SmokeRenderer.gameObject.SetActive(true);
		FallAnimation.gameObject.SetActive(false);
		// 置き場所
		var t = card.ModelNull.transform;
		transform.SetParent(t.parent, true);
		transform.localPosition = t.localPosition;
		transform.localScale = t.localScale;
		transform.localRotation = t.localRotation;

		stageCard = card;

		stageCard.AttachModelTo(null);

		// 初期値補正

		SmokeParticle.startDelay = 0.0f;

		for (var i = 0; i < RarityList.Length; ++i)
		{
			RarityList[i].SetActive(false);
		}
		StartCoroutine("PlaySmokeCoroutine");
	}

	private IEnumerator PlaySmokeCoroutine()
	{
		yield return new WaitForSeconds(3.0f);
		gameObject.SetActive(false);
		StopCoroutine("PlaySmokeCoroutine");
	}
}
