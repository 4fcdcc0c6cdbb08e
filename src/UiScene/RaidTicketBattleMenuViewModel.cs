/*
 * A plain data holder with three public int fields (difficlty, ticketId and haveItemNum) and no
 * behaviour.
 */
using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// レイドチケットを使用するクエストスタート時に使用するビューモデル
    /// </summary>
    public class RaidTicketBattleMenuViewModel
    {
        public int difficlty;
        public int ticketId;
        /// <summary>チケットの所持数/英雄商店のチケットの購入上限数</summary>
        public int haveItemNum;
    }
}
