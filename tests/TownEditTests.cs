using System.Collections.Generic;
using Machikoro;
using Machikoro.Model;
using TownCreation;
using Xunit;

public class TownEditTests
{
    static DeckViewModel TownDeck(params CardModel[] cards)
    {
        var deck = new DeckViewModel { MapType = 1, Cards = new List<CardModel>(cards), Tiles = new MapTile[12][] };
        for (int y = 0; y < deck.Tiles.Length; y++)
        {
            deck.Tiles[y] = new MapTile[15];
            for (int x = 0; x < 15; x++) deck.Tiles[y][x] = new MapTile();
        }
        return deck;
    }

    [Fact]
    public void EditedTownIsSavedBackToItsDeckAndLoadsAgain()
    {
        var deck = TownDeck(new CardModel { id = 11, card_id = 2001, x = 0, y = 0 }, new CardModel { id = 12, card_id = 1001, x = 4, y = 4 });
        deck.Tiles[3][5].RoadType = (int)ERoadType.Type_Road;
        var town = new TownData();
        town.SetToDeck(deck, false);
        Assert.Equal(ERoadType.Type_Road, town.GetTileData(5, 3).RoadType);

        // What the editor hands back: the moved bakery and a building the deck does not hold.
        town.BuildingList = new List<CardModel> { new CardModel { id = 11, x = 6, y = 1 }, new CardModel { id = 99, x = 9, y = 9 } };
        town.SetTileData(7, 2, new STileData(ERoadType.Type_Rail, EConnectType.N1S1E0W0, ERotation.Deg90));
        town.MapType = 2;
        town.SaveToDeck();

        Assert.Equal(2, deck.MapType);
        Assert.Equal(2, deck.Cards.Count);
        Assert.Equal(6, deck.Cards[0].x);
        Assert.Equal(1, deck.Cards[0].y);
        Assert.Equal(4, deck.Cards[1].x);
        var again = new TownData();
        again.SetToDeck(deck, false);
        Assert.Equal(ERoadType.Type_Rail, again.GetTileData(7, 2).RoadType);
        Assert.Equal(EConnectType.N1S1E0W0, again.GetTileData(7, 2).ConnectType);
        Assert.Equal(ERotation.Deg0, again.GetTileData(7, 2).Rotation);
    }

    [Fact]
    public void TownGoldHashChangesWithEachValueTheServerChecks()
    {
        string hash = MachikoroClient.GetTownGoldHash(5UL, 120, 3, "ticket-a");
        Assert.Equal(hash, MachikoroClient.GetTownGoldHash(5UL, 120, 3, "ticket-a"));
        Assert.NotEqual(hash, MachikoroClient.GetTownGoldHash(6UL, 120, 3, "ticket-a"));
        Assert.NotEqual(hash, MachikoroClient.GetTownGoldHash(5UL, 121, 3, "ticket-a"));
        Assert.NotEqual(hash, MachikoroClient.GetTownGoldHash(5UL, 120, 4, "ticket-a"));
        Assert.NotEqual(hash, MachikoroClient.GetTownGoldHash(5UL, 120, 3, "ticket-b"));
    }
}
