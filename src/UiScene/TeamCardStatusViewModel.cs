using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// チーム施設の建築ビューモデル
    /// </summary>
    public class TeamCardStatusViewModel : UiSceneViewModel
    {
        /// <summary>
        /// データ
        /// </summary>
        public Machikoro.TeamCardViewModel TeamCard { get; private set; }

        /// <summary>
        /// 戻りシーンID
        /// </summary>
        public UiSceneId PrevSceneId { get; private set; }

        /// <summary>
        /// 貢献ガード
        /// </summary>
        public bool CanUpgrade { get; private set; }



        /// <summary>
        /// パラメータの設定
        /// </summary>
        /// <param name="card"></param> 表示するデータ
        /// <param name="prevScene"></param> 戻りシーンID
        /// <param name="canUpgrade"></param> 貢献ガード
        public void Setup(Machikoro.TeamCardViewModel card, UiSceneId prevScene, bool canUpgrade)
        {
            // Stores the card, return scene and upgrade guard read by TeamCardStatusView on
            // FadeIn.
            this.TeamCard = card;
            this.PrevSceneId = prevScene;
            this.CanUpgrade = canUpgrade;
        }
    }
}
