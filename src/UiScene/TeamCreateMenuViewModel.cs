using UnityEngine;

namespace UiScene
{
    /// <summary>
    /// チーム作成 > メニューのビューモデルクラス
    /// </summary>
    public class TeamCreateMenuViewModel : UiSceneViewModel
    {
        /// <summary>
        /// チーム名
        /// </summary>
        public string TeamName { get; set; }

        /// <summary>
        /// チーム説明文
        /// </summary>
        public string TeamComment { get; set; }

        /// <summary>
        /// 参加受付
        /// </summary>
        public bool IsRecruting { get; set; }

        /// <summary>
        /// チームスタイル
        /// </summary>
        public Machikoro.TeamStyle TeamStyle { get; set; }

        /// <summary>
        /// エンブレムアイコンID
        /// </summary>
        public int EmblemIconId { get; set; }

        /// <summary>
        /// エンブレム背景ID
        /// </summary>
        public int EmblemBgId { get; set; }

        /// <summary>
        /// エンブレムフレームID
        /// </summary>
        public int EmblemFrameId { get; set;}


        /// <summary>
        /// パラメータ設定
        /// </summary>
        public void Setup()
        {
            // Defaults for a new team: empty name and comment, open to join, normal style.
            this.TeamName = string.Empty;
            this.TeamComment = string.Empty;
            this.IsRecruting = true;
            this.TeamStyle = Machikoro.TeamStyle.normal;
            // Icon starts at 0 while background and frame start at 1.
            this.EmblemIconId = 0;
            this.EmblemBgId = 1;
            this.EmblemFrameId = 1;
        }
    }
}
