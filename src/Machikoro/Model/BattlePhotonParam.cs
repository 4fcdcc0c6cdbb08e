/*
 * Carries only the app version string for the multiplayer room connection.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// マルチバトルの部屋の接続先
	/// </summary>
	[Serializable]
	public class BattlePhotonParam
	{
		public string app_version;
	}
}
