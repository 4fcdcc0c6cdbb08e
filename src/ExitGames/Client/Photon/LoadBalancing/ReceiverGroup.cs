namespace ExitGames.Client.Photon.LoadBalancing {
	/// <summary>
	/// Byte values run from 0 to 2, and Others, at 0, is what an unset field holds.
	/// </summary>
	public enum ReceiverGroup : byte {
		Others = 0,	// used with raise event
		All = 1	,	// used with raise event
		MasterClient = 2	// used with raise event
	}
}
