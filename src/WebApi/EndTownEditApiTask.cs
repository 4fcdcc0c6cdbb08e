/*
 * Saves town edits. The constructor compares each edited deck, at most once for each id, with the
 * server's copy at the same index and keeps only the decks that differ. TaskCoroutine then sends
 * one save request for each kept deck, in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Machikoro;
using Machikoro.Model;

namespace WebApi
{
    /// <summary>
    /// 街の編集の終わり: 編集した街のデッキ (同じ ID は一度だけ) のうち、サーバーの内容と違うものを保存する
    /// </summary>
    public class EndTownEditApiTask : AppWebApiTask
    {
        /// <summary>
        /// Ids with no local deck are skipped; the server copy at the same index counts as the
        /// saved version.
        /// </summary>
        public EndTownEditApiTask(params ulong[] deckIds)
        {
            var vm = MachikoroClient.ViewModel;
            ModifiedDecks = new List<DeckModel>();
            foreach (ulong deckId in deckIds.Distinct())
            {
                int index = vm.GetDeckIndex(deckId);
                if (index < 0)
                {
                    continue;
                }
                DeckModel edited = MachikoroViewModel.CreateDeckModel(vm.GetDeck(index));
                edited.id = deckId;
                // A missing server copy, or a server list too short, makes the deck count as
                // modified.
                DeckModel saved = (vm.ServerModel.decks != null && index < vm.ServerModel.decks.Length) ? vm.ServerModel.decks[index] : null;
                if (saved == null || !IsSameTown(edited, saved))
                {
                    ModifiedDecks.Add(edited);
                }
            }
        }

        public List<DeckModel> ModifiedDecks { get; private set; }

        public bool IsModified { get { return ModifiedDecks.Count > 0; } }

        public override bool UsesInputBlockPlane { get { return true; } }

        // 名前、背景、カードの位置、タイル
        private static bool IsSameTown(DeckModel a, DeckModel b)
        {
            // The server's map_base is a flag id, so it is converted before being compared.
            if (a.name != b.name || a.map_base != FlagTypeUtils.FlagIdToId(FlagType.TownBg, b.map_base))
            {
                return false;
            }
            // Cards become sorted "id:x:y" strings, so their order does not matter and only the id
            // and position count.
            var cardsA = (a.cards ?? new List<CardModel>()).Select(c => c.id + ":" + c.x + ":" + c.y).OrderBy(s => s);
            var cardsB = (b.cards ?? new List<CardModel>()).Select(c => c.id + ":" + c.x + ":" + c.y).OrderBy(s => s);
            // Tiles are flattened row by row, so the same values in the same order count as equal.
            var tilesA = (a.tiles ?? new int[0][]).SelectMany(row => row);
            var tilesB = (b.tiles ?? new int[0][]).SelectMany(row => row);
            // no tiles sent and blank tiles are the same town
            return cardsA.SequenceEqual(cardsB) && (tilesA.SequenceEqual(tilesB) || !tilesA.Concat(tilesB).Any(t => t != 0));
        }

        public override IEnumerator TaskCoroutine()
        {
            // One DecksDeckIdPost for each modified deck; with no modified decks the step list is
            // empty.
            return RunSteps(ModifiedDecks.Select(deck => (Func<WebApiBase>)(() => new DecksDeckIdPost(deck.id, deck))).ToList());
        }
    }
}
