/*
 * Holds the cheer and help counts and their diamond and gold rewards delivered at login, mapped
 * from JSON by field name.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ログイン時に届いた応援・助っ人の報酬
	/// </summary>
	[Serializable]
	public class AfterLoginStatus
	{
		public int cheer_count;
		public int cheer_diamond;
		public int help_count;
		public int help_gold;
	}
}
