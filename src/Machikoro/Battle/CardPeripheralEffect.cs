/*
 * Collects per-battle side effects for cards: income bonuses grouped by card type or by card
 * category, each tagged with the battle card id that granted it, plus three block flags. Callers
 * add entries and set flags, then read them back through the getters. Reset clears every list and
 * flag so one instance can be reused. For a key with no entries, the getters return null rather
 * than an empty list.
 */
using System;
using System.Collections.Generic;

// 発動時に選択するカードを効果参照カードでブロックする効果をON
// 上書きするカードを効果参照カードでブロックする効果をON
// 魔法カードの選択効果を無効する効果をON
// カードの効果値を増加・減少させた時の値のままのカードの効果値を保持したモデル 
namespace Machikoro.Battle {
    public class CardPeripheralEffectModel {
        private bool blockActivatingCard;
        private bool blockOverwriteCard;
        private bool blockSelectingMagicTarget;
        /// <summary>
        /// Type keys and category keys live in separate dictionaries, so a CardType and a
        /// CardCategory that cast to the same int never collide.
        /// </summary>
        private Dictionary<int, List<CardPeripheralEffectItemModel>> IncomeBonusOfType = new Dictionary<int, List<CardPeripheralEffectItemModel>>();
        private Dictionary<int, List<CardPeripheralEffectItemModel>> IncomeBonusOfCategory = new Dictionary<int, List<CardPeripheralEffectItemModel>>();

        public CardPeripheralEffectModel() { }

        public void Reset() {
            IncomeBonusOfType.Clear();
            IncomeBonusOfCategory.Clear();

            blockActivatingCard = false;
            blockOverwriteCard = false;
            blockSelectingMagicTarget = false;
        }

        // 情報追加
        public void AddIncomeBonus(CardType type, int value, ulong battleCardId) {
            var key = (int)type;
            AddIncomeBonus(ref IncomeBonusOfType, key, value, battleCardId);
        }
        
        public void AddIncomeBonus(CardCategory category, int value, ulong battleCardId) {
            var key = (int)category;
            AddIncomeBonus(ref IncomeBonusOfCategory, key, value, battleCardId);
        }

        /// <summary>
        /// Creates the list the first time a key is used, then appends to it. Entries are not
        /// merged, so adding twice for the same card leaves two items under that key.
        /// </summary>
        private void AddIncomeBonus(ref Dictionary<int, List<CardPeripheralEffectItemModel>> dictionary, int key, int value, ulong battleCardId) {
            if (!dictionary.ContainsKey(key)) {
                dictionary.Add(key, new List<CardPeripheralEffectItemModel>());
            }
            dictionary[key].Add(new CardPeripheralEffectItemModel(battleCardId, value));
        }

        public void SetBlockActivatingCard(bool flg) {
            blockActivatingCard = flg;
        }   

        public void SetBlockOverwriteCard(bool flg) {
            blockOverwriteCard = flg;
        }

        public void SetBlockSelectingMagicTarget(bool flg) {
            blockSelectingMagicTarget = flg;
        }


        // 情報取得
        public List<CardPeripheralEffectItemModel> GetIncomePeripheralEffectOfCardType(CardType type) {
            var key = (int)type;
            if (IncomeBonusOfType.ContainsKey(key)) {
                return IncomeBonusOfType[key];
            }
            return null;
        }

        public List<CardPeripheralEffectItemModel> GetIncomePeripheralEffectOfCardCategory(CardCategory category) {
            var key = (int)category;
            if (IncomeBonusOfCategory.ContainsKey(key)) {
                return IncomeBonusOfCategory[key];
            }
            return null;
        }

        public bool IsBlockActivatingCard() {
            return blockActivatingCard;
        }

        public bool IsBlockOverwriteCard() {
            return blockOverwriteCard;
        }

        public bool IsBlockSelectingMagicTarget() {
            return blockSelectingMagicTarget;
        }
    }

    // battleCardIdをキーにする
    public class CardPeripheralEffectItemModel : IEquatable<CardPeripheralEffectItemModel> {
        public ulong BattleCardId;
        public int Effect;

        public CardPeripheralEffectItemModel(ulong battleCardId, int effect) {
            BattleCardId = battleCardId;
            Effect = effect;
        }

        /// <summary>
        /// Explicit interface implementation, so this comparison is used only when the item is seen
        /// as IEquatable, as generic collections do.
        /// </summary>
        bool IEquatable<CardPeripheralEffectItemModel>.Equals(CardPeripheralEffectItemModel obj) {
            if (obj == null) return false;
            return BattleCardId == obj.BattleCardId;
        }


        public override int GetHashCode() {
            return BattleCardId.GetHashCode();
        }
    }
}
