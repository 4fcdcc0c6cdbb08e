/*
 * Represents the slots on the card board. Location is a zero-based pair of a dice-value column and
 * a row, with value equality and pairwise addition. PlacementInfo wraps a PlacementInfoModel
 * together with its Location. Most PlacementInfo properties forward to the wrapped model, so
 * writes land there. Location, ComboCount, ComboId and IsActiveTurn live only on the wrapper. The
 * model holds two states: a valid BattleCardId means the slot is occupied, and a PlayerIndex of
 * zero or more means the card is activated. The Place, Activate, Deactivate and Remove methods
 * move a slot between these states.
 */
using System;

using LitJson;
using UnityEngine;

namespace Machikoro.Battle
{
	public struct Location
    {
        /// <summary>
        /// Zero-based column; the DiceValue property exposes it as the one-based dice face, so
        /// index 0 is face 1.
        /// </summary>
        public int DiceValueIndex;
		public int RowIndex;	// カードの位置

        /// <summary>
        /// Sentinel with both coordinates -1; IsValid is false for it, and Invalidate writes the
        /// same pair.
        /// </summary>
        public static Location InvalidLocation = new Location(-1, -1);

        public Location(int diceValueIndex, int rowIndex)
        {
            this.DiceValueIndex = diceValueIndex;
			this.RowIndex = rowIndex;
        }
	
		public int DiceValue {
			get {
				return this.DiceValueIndex + 1;
			}
			set {
				this.DiceValueIndex = value - 1;
			}
		}

        /// <summary>
        /// Both coordinates must be non-negative, so a location with only one negative part still
        /// counts as invalid.
        /// </summary>
        public bool IsValid { get { return this.DiceValueIndex >= 0 && this.RowIndex >= 0; } }

        public void Invalidate()
        {
            this.DiceValueIndex = -1;
            this.RowIndex = -1;
        }

        public override string ToString()
        {
            return String.Format("{0}, {1}", this.DiceValueIndex, this.RowIndex);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        /// <summary>
        /// Adds coordinates pairwise, e.g. (2, 1) + (1, 0) gives (3, 1); there is no bounds check,
        /// so a sum can fall off the board or become invalid.
        /// </summary>
        public static Location operator +(Location lhs, Location rhs)
        {
            return new Location(lhs.DiceValueIndex + rhs.DiceValueIndex, lhs.RowIndex + rhs.RowIndex);
        }

        public static bool operator ==(Location lhs, Location rhs)
        {
            return (lhs.DiceValueIndex == rhs.DiceValueIndex) && (lhs.RowIndex == rhs.RowIndex);
        }

        public static bool operator !=(Location lhs, Location rhs)
        {
            return !(lhs == rhs);
        }
    }

    public class PlacementInfo
    {
        /// <summary>
        /// Backing store for the slot state; Reset and the Place methods write into it through the
        /// forwarding properties below.
        /// </summary>
        private PlacementInfoModel Model;

        public PlacementInfo(PlacementInfoModel model, Location loc)
        {
            this.Model = model;
            this.Location = loc;
            this.ComboCount = 0;

        }

        public Location Location { get; private set; }
        public int ComboCount { get; set; }
        public int ComboId { get; set; }

        // このカードを発生させたプレイヤーのインデックス
        public int PlayerIndex
        {
            get { return this.Model.PlayerIndex; }
            set { this.Model.PlayerIndex = value; }
        }

        // 対象のカード
        public ulong BattleCardId
        {
            get { return this.Model.BattleCardId; }
            set { this.Model.BattleCardId = value; }
        }

        // カードの幅人数
        public int Width
        {
            get { return this.Model.Width; }
            set { this.Model.Width = value; }
        }

        // カードを登録したプレイヤーは一人何番目か？
        public int WidthIndex
        {
            get { return this.Model.WidthIndex; }
            set { this.Model.WidthIndex = value; }
        }

        // 取りやめ状態
        public bool IsSuspended
        {
            get { return this.Model.IsSuspended; }
            set { this.Model.IsSuspended = value; }
        }

        // カードの使用状態. 
        // 使用カードが選択されていない場合は、この値を反映しない.
        public bool IsActiveTurn { get; set; }

        // カードが発動しているかどうか.
        public bool IsActivated
        {
            get
            {
                return (this.PlayerIndex >= 0);
            }
        }

        // 空き地かどうか.
        public bool IsFree
        {
            get
            {
                return !BattleContext.IsValidBattleCardId(this.BattleCardId);
            }
        }

        public bool IsPrimary
        {
            get
            {
                // True only for the first slot (WidthIndex 0) of an occupied placement, so a card
                // spanning several slots is primary in just one of them.
                return !this.IsFree && (this.WidthIndex == 0);
            }
        }

        // 現在選択されているプレイヤーが有効化できるカードかどうか.
        // MEMO: このメソッド内 で IsActiveCard を呼び出しているので、
        // 先に他のチェックを済ましてから最後に呼ぶこと.
        public bool IsActiveOnTurn(BattleContext battle, int turnPlayer)
        {
            bool isActiveOnTurn = false;

            // If the card cannot be found, the result is false and IsActiveCard is never called.
            BattleCardViewModel card = battle.GetBattleCard(this.BattleCardId);
            if (card != null)
            {
                isActiveOnTurn = battle.IsActiveCard(turnPlayer, this.PlayerIndex, this.BattleCardId);
            }
            return isActiveOnTurn;
        }

        public void Reset()
        {
            // Location, ComboCount, ComboId and IsActiveTurn are left untouched; only the
            // model-backed state is cleared.
            this.PlayerIndex = -1;
            this.BattleCardId = 0;
            this.Width = 0;
            this.WidthIndex = 0;
            this.IsSuspended = false;
        }

        public void PlaceLandmark(ulong battleCardId, int width, int widthIndx, bool defaultActivated)
        {
            // 127 is non-negative, so IsActivated is true at once when defaultActivated is set;
            // otherwise -1 leaves the landmark inactive until ActivateLandmark. IsSuspended is not
            // cleared here.
            this.PlayerIndex = (defaultActivated ? 127 : -1);
            this.BattleCardId = battleCardId;
            this.Width = width;
            this.WidthIndex = widthIndx;
        }

        public void ActivateLandmark(int playerIndex)
        {
            this.PlayerIndex = playerIndex;
        }

        public void Deactivate()
        {
            this.PlayerIndex = -1;
        }

        public void PlacePlayerCard(int playerIndex, ulong battleCardId, int width, int widthIndx)
        {
            // Unlike PlaceLandmark, this stores the owner's index directly, so a player card
            // counts as activated as soon as it is placed.
            this.PlayerIndex = playerIndex;
            this.BattleCardId = battleCardId;
            this.Width = width;
            this.WidthIndex = widthIndx;
        }

        public void RemovePlayerCard()
        {
            this.Reset();
        }
    }

}
