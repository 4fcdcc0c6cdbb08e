namespace ExitGames.Client.Photon.LoadBalancing {
	public enum LobbyType : byte {
		/// <summary>
		/// No member has the value 1, so SqlLobby is 2 and AsyncRandomLobby is 3.
		/// </summary>
		Default = 0,
		/// <summary>Reserved. This type will become available in the future.</summary>
		SqlLobby = 2,
		/// <summary>Reserved. This type will become available in the future.</summary>
		AsyncRandomLobby = 3
	}
}
