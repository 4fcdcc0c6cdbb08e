/*
 * Bit flags where GameAndActor equals Game | Actor, setting both bits.
 */
using System;

namespace ExitGames.Client.Photon.LoadBalancing {
	[Flags]
	public enum PropertyTypeFlag : byte {
		None = 0x0,
		Game = 0x1,
		Actor = 0x2,
		GameAndActor = 0x3
	}
}
