/*
 * An indexed audio clip array whose Count is zero while Assets is null.
 */
using UnityEngine;

public class AudioClipAssets : EngineBehaviour
{
	public int	Index;
	public AudioClip[] Assets;

	/// <summary>
	/// 要素数.
	/// </summary>
	public int Count
	{
		get
		{
			return (Assets != null) ? Assets.Length : 0;
		}
	}
}
