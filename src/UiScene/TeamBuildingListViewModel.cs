using System.Collections.Generic;
using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// チーム > 施設一覧のビューモデルクラス
    /// </summary>
    public class TeamBuildingListViewModel : UiSceneViewModel
    {
        /// <summary>
        /// デッキデータ(タウン用)
        /// </summary>
        public Machikoro.DeckViewModel Deck { get; private set; }

        /// <summary>
        /// シーンID
        /// </summary>
        public UiSceneId PrevSceneId { get; private set; }

        /// <summary>
        /// 表示用のカードリスト
        /// </summary>
        public List<Machikoro.TeamCardViewModel> CardList { get; private set; }

        /// <summary>
        /// 貢献ガード
        /// </summary>
        public bool CanUpgrade { get; private set; }


        /// <summary>
        /// パラメータの設定
        /// </summary>
        /// <param name="prevScene"></param> シーンID
        /// <param name="deck"></param> デッキ情報（タウン用）
        /// <param name="cardList"></param> 表示用のカードリスト
        /// <param name="canUpgrade"></param> 貢献ガード
        public void Setup(UiSceneId prevScene, Machikoro.DeckViewModel deck, List<Machikoro.TeamCardViewModel> cardList, bool canUpgrade)
        {
            this.PrevSceneId = prevScene;
            this.Deck = deck;
            // A null list becomes empty, so the window never gets null to draw.
            this.CardList = (cardList == null) ? new List<Machikoro.TeamCardViewModel>() : cardList;
            this.CanUpgrade = canUpgrade;
        }
    }
}
