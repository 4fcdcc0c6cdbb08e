/*
 * Keeps an editable town layout made of a tile grid and a list of placed building cards. A layout
 * is loaded either from a player deck with SetToDeck or from a bundled team template with
 * SetTeamData. Only the deck path remembers its source, and SaveToDeck writes tile types and card
 * positions back into that deck. The grid is indexed [x][y] while deck tiles are indexed [y][x],
 * so every copy swaps the indices.
 */
using Machikoro;
using Machikoro.Model;
using System.Collections.Generic;


namespace TownCreation
{
	public struct STileData
	{
		public ERoadType RoadType;
		public EConnectType ConnectType;
		public ERotation Rotation;

		public STileData( ERoadType roadType, EConnectType connectType, ERotation rotation)
		{
			RoadType = roadType;
			ConnectType = connectType;
			Rotation = rotation;
		}

		/// <summary>
		/// Rotation is not read from MapTile, so every tile loaded this way starts at Deg0.
		/// </summary>
		public STileData( MapTile mapTile )
		{
			RoadType = (ERoadType)mapTile.RoadType;
			ConnectType = (EConnectType)mapTile.ConnectionType;
			Rotation = ERotation.Deg0;
		}
	}

	public class TownData
	{
		public int MapType;
		public STileData[][] TileTable;
		public List<CardModel> BuildingList = new List<CardModel>();
		private DeckViewModel baseDeck = null;

		public bool IsOthersTown { get; private set; }
		public bool IsTeamTown { get; private set; }

		public TownData()
		{
			// The grid is a fixed 15 columns of 12 tiles. Width and Height come from these sizes,
			// with Height read from column 0.
			TileTable = new STileData[15][];
			for( int i = 0; i < TileTable.Length; ++i )
			{
				TileTable[i] = new STileData[12];
			}
		}

		public int Width
		{
			get { return TileTable.Length; }
		}

		public int Height
		{
			get { return TileTable[0].Length; }
		}

		public DeckViewModel BaseDeck
		{
			get
			{
				return baseDeck;
			}
		}

		public void SetTileData(int x, int y, STileData data)
		{
			TileTable[x][y] = data;
		}

		public STileData GetTileData(int x, int y)
		{
			return TileTable[x][y];
		}

		public void SetToDeck( DeckViewModel deck,  bool isOthersTown )
		{
			// A null deck leaves all existing state unchanged, including the previous baseDeck.
			if (deck == null) return;
			baseDeck = deck;
			MapType = deck.MapType;
			IsOthersTown = isOthersTown;
			IsTeamTown = false;

			for( int y = 0; y < Height; ++y )
			{
				for( int x = 0; x < Width; ++x )
				{
					TileTable[x][y] = new STileData( deck.Tiles[ y ][ x ] );
				}
			}

			int cardCount = deck.Cards.Count;
			BuildingList.Clear();
			for( int i = 0; i < cardCount; ++i )
			{
				BuildingList.Add(deck.Cards[i]);
			}
		}

		public void SaveToDeck()
		{
			// SetTeamData sets baseDeck to null, so saving a team town does nothing.
			if (baseDeck == null) return;

			baseDeck.MapType = MapType;
			for (int x = 0; x < Width; ++x)
			{
				for( int y = 0; y < Height; ++y )
				{
					// Only road and connection types are written back; rotation is not stored in
					// the deck.
					baseDeck.Tiles[y][x].RoadType = (int)( TileTable[x][y].RoadType );
					baseDeck.Tiles[y][x].ConnectionType = (int)( TileTable[x][y].ConnectType );
				}
			}

			// Cards are matched by id and only x and y are copied. The first deck card with a
			// matching id wins, and list entries with no matching id are skipped.
			for( int i = 0; i < BuildingList.Count; ++i )
			{
				for( int j = 0; j < baseDeck.Cards.Count; ++j )
				{
					if (baseDeck.Cards[j].id == BuildingList[i].id )
					{
						baseDeck.Cards[j].x = BuildingList[i].x;
						baseDeck.Cards[j].y = BuildingList[i].y;
						break;
					}
				}
			}
		}

		public void SetTeamData( List<TeamCardViewModel> cardList )
		{
			if (cardList == null) return;
			IsOthersTown = false;
			IsTeamTown = true;
			baseDeck = null;

			// The flags and baseDeck have already changed at this point, so a missing asset leaves
			// the old tiles and buildings in place with the team flags set.
			var textAsset = ResourceManager.GetTextAsset("TeamTownDataList");
			if( textAsset == null ) return;

			var decks = JsonMapper.ToObject<DeckModel[]>( textAsset.text );

			int mapType = 0;

			// Template 1 is chosen as soon as any rail building has a town width of 4. If no rail
			// card has width 4, mapType stays 0.
			for (int i = 0; i < cardList.Count; ++i)
			{
				if( !cardList[i].ReferenceCard.Town.BuildingData.HasRail ) continue;
				if (cardList[i].ReferenceCard.Town.Width == 4)
				{
					mapType = 1;
					break;
				}
			}


			// Falls back to template 0 when the asset holds fewer templates than the chosen index.
			if (mapType >= decks.Length) mapType = 0;

			MapType = decks[mapType].map_base;
			for (int y = 0; y < Height; ++y)
			{
				for (int x = 0; x < Width; ++x)
				{
					ERoadType type = Machikoro.ERoadType.Type_Base;
					type = (ERoadType)decks[mapType].tiles[y][x];

					TileTable[x][y] = new STileData(type, EConnectType.Empty, ERotation.Deg0);
				}

			}
		


			int cardCount = cardList.Count;
			BuildingList.Clear();
			for (int i = 0; i < cardCount; ++i)
			{
				var card = new CardModel();
				card.card_id = cardList[i].ReferenceCard.Id;
				card.level = cardList[i].Level;
				// The position comes from the first template card whose card_id equals this card's
				// CardID. A card that is absent from the template is never added to BuildingList.
				for (int j = 0; j < decks[mapType].cards.Count; ++j)
				{
					if( cardList[i].CardID != decks[mapType].cards[j].card_id ) continue;

					card.x = decks[mapType].cards[j].x;
					card.y = decks[mapType].cards[j].y;
					BuildingList.Add(card);
					break;
				}
			}	
		}
	}

	public class TownDataSpec
	{
		public const int LatestVersion = 2;
	}
}
