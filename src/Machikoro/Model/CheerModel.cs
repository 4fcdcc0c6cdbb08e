/*
 * Whether a cheer has been given, plus the number sent.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// 応援の状態
	/// </summary>
	[Serializable]
	public class CheerModel
	{
		public bool cheered;
		public int sent_count;
	}
}
