using System.Collections.Generic;
using UI;
using Machikoro;

namespace UiScene
{
    /// <summary>
    /// ミッション表示情報
    /// </summary>
    public class MissionListData
    {
        /// <summary>
        /// ユニークID
        /// </summary>
        public int uniqueId;

        /// <summary>
        /// ミッションID
        /// </summary>
        public int missionId;

        /// <summary>
        /// タイトル
        /// </summary>
        public string title;

        /// <summary>
        /// 説明
        /// </summary>
        public string info;

        /// <summary>
        /// 取得条件
        /// </summary>
        public string condition;

        /// <summary>
        /// 表示NPC
        /// </summary>
        public int npcId;

        /// <summary>
        /// 状態
        /// </summary>
        public MissionListState state;

        /// <summary>
        /// 期限付きか
        /// </summary>
        public bool hasTimeLimit;

        /// <summary>
        /// 開始時間
        /// </summary>
        public long startTime;

        /// <summary>
        /// 終了時間
        /// </summary>
        public long endTime;

        /// <summary>
        /// 残り時間
        /// </summary>
        public string timeText;

        /// <summary>
        /// 進捗率
        /// </summary>
        public float progressRate;

        /// <summary>
        /// 進捗テキスト
        /// </summary>
        public string progressText;

        /// <summary>
        /// 報酬リスト
        /// </summary>
        public List<ItemViewModel> rewardList = new List<ItemViewModel>();

        /// <summary>
        /// ショートカット種別
        /// </summary>
        public ShortcutType shortcutType;

        /// <summary>
        /// ショートカットパラメータ
        /// </summary>
        public int shortcutParam;

        /// <summary>
        /// パスポート専用
        /// </summary>
        public bool isPassport;
    }
}
