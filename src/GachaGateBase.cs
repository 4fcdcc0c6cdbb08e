/*
 * Engine behaviour exposing one public method, PlaySoundOpen, which takes no arguments.
 */
using UnityEngine;
using Machikoro;

public class GachaGateBase : EngineBehaviour
{
	public void PlaySoundOpen()
	{
	}
}
