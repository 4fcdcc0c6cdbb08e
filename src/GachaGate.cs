/*
 * Controls a gacha gate. Setup instantiates one of four rarity gate prefabs under GateRoot and
 * caches its Animator, while mainAnim moves the gate in, down and back. Setup must run before
 * OpenGate, IsGateOpenComplete or SetPlaySpeed, because they use the cached gate Animator.
 */
using UnityEngine;
using Machikoro;

public class GachaGate : EngineInitializeBehaviour
{
	public GameObject GateRoot;
	public Animator mainAnim;
	public GameObject[] RarityGates;

	private Animator gateAnim;
	private CardRarity rarity;

	public void Setup(CardRarity rarity)
	{
		this.rarity = rarity;
		GameObject gateObj;
		GameObject rarityObj = null;
		// RarityGates needs at least four entries: SS or higher uses index 3, S uses index 2, A
		// uses index 1, and everything else uses index 0.
		if(rarity >= CardRarity.SS)
		{
			rarityObj = RarityGates[3];
		}
		else if(rarity == CardRarity.S)
		{
			rarityObj = RarityGates[2];
		}
		else if(rarity == CardRarity.A)
		{
			rarityObj = RarityGates[1];
		}
		else
		{
			rarityObj = RarityGates[0];
		}
		gateObj = InstantiatePrefab(rarityObj, GateRoot);
		gateAnim = gateObj.GetComponentInChildren<Animator>();
	}

	public bool IsAnimComplete()
	{
		// Either the idle or the wait state counts as done, so callers can poll this from both
		// resting states.
		return mainAnim.GetCurrentAnimatorStateInfo(0).IsName("GachaGateIdle") ||
					 mainAnim.GetCurrentAnimatorStateInfo(0).IsName("GachaGateWait");
	}

	public float AnimPlayRate()
	{
		return mainAnim.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}

	public bool IsGateOpenComplete()
	{
		return gateAnim.GetCurrentAnimatorStateInfo(0).IsName("GachaGateDone");
	}

	public void PlayFirst()
	{
		mainAnim.Play("GachaGateIn");
	}

	public void PlayNormal()
	{
		mainAnim.Play("GachaGateFall");
	}
	
	public void MoveBack()
	{
		mainAnim.Play("GachaGateBack");
	}

	public void OpenGate()
	{
		gateAnim.Play("GachaGateOpen");
	}
	
	public void SetPlaySpeed(float speed)
	{
		mainAnim.speed = speed;
		gateAnim.speed = speed;
	}

	public void PlaySoundSkyOpen()
	{
	}

	public void PlaySoundDoorFall()
	{
	}

	public void PlaySoundDoorSet()
	{
	}

}
