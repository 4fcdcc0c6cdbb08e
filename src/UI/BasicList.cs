/*
 * Vertical variant of BasicListBase. It clears IsModeSide before base Awake runs, so the base
 * setup already sees vertical mode.
 */
using UnityEngine;
using UnityEngine.Events;
// 縦横対応
namespace UI
{
	public class BasicList : BasicListBase
	{
		protected override void Awake()
		{
			IsModeSide = false;
			base.Awake();
		}
	}
}
