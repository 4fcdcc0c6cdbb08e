/*
 * Limits the dice shoot sound to a set count per roll: after Reset and SetDiceCount(3), the first
 * three calls play it and later calls are silent.
 */
using UnityEngine;
using Machikoro;

public class GachaDiceRootAnimatorManager : EngineBehaviour
{
	private int canSoundCount;
	private int currentSoundCount;

	public void SetDiceCount(int diceCount)
	{
		canSoundCount = diceCount;
	}

	public void Reset()
	{
		currentSoundCount = 0;
	}

	public void PlaySoundShootDice()
	{
		if (currentSoundCount >= canSoundCount) {
			return;	
		}

		AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_PON, 1, false);
		++currentSoundCount;
	}
}
