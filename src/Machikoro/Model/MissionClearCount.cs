/*
 * Mission clear counts per mission type. Field names are upper case to match their JSON keys
 * exactly.
 */
using System;

namespace Machikoro.Model
{
	/// <summary>
	/// ミッション種類ごとのクリア数
	/// </summary>
	[Serializable]
	public class MissionClearCount
	{
		public int MAIN;
		public int DAILY;
		public int LIMITED_TIME;
		public int TOTAL;
	}
}
