using System.Collections.Generic;
using Machikoro.Model;

namespace Machikoro
{
	/// <summary>
	/// One grid cell of a deck map; the meaning of the two codes is defined elsewhere.
	/// </summary>
	public class MapTile
	{
		public int RoadType;
		public int ConnectionType;
	}
	/// <summary>
	/// 編成データ.
	/// </summary>
	public class DeckViewModel 
	{
		/// <summary>
		/// 編成ID.
		/// </summary>
		public ulong Id;
		/// <summary>
		/// 編成名.
		/// </summary>
		public string Name;
		/// <summary>
		/// マップ種類.
		/// </summary>
		public int MapType;
		/// <summary>
		/// バトルカード.
		/// </summary>
		public List<CardModel> Cards;
		/// <summary>
		/// マップのタイル情報.
		/// </summary>
		public MapTile[][] Tiles;
	}
}
