/*
 * Plays the telop sound and keeps its id so StopSound can stop that one sound; -1 means none is
 * playing.
 */
using UnityEngine;
using Machikoro;

public class GachaCameraAnimatorManager : EngineBehaviour
{
	int soundId = -1;
	
	public void PlaySoundStartEffect()
	{
		soundId = AudioManager.PlaySystemSound((int)SoundConstants.SoundScene52ID.SE_TELOP, 1, false);
	}

	public void PlaySoundStartQuake()
	{
	}

	public void StopSound()
	{
		if (soundId >= 0) 
		{
			AudioManager.StopSytemSound (soundId);
			soundId = -1;
		}
	}
}
