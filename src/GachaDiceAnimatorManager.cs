/*
 * Gates the dice roll sound behind a flag that starts false, so nothing plays until ResetData
 * turns it on.
 */
using UnityEngine;
using Machikoro;

public class GachaDiceAnimatorManager : EngineBehaviour
{
	bool			canPlaySound;

	public void PlaySoundRollDice()
	{
		if( canPlaySound )
		{
			AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_GACHAANASENSE, 1, false);
		}
	}
	
	public void ResetData()
	{
		canPlaySound = true;
	}
	
	public void StopSound()
	{
		canPlaySound = false;
	}
}
