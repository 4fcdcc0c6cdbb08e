/*
 * Two serializable tip records. TipsData carries category, view type, text, file name, NPC id, a
 * level min/max pair and a quest id. DownloadTipsData keeps only id, text and file name.
 */
using System;
namespace Tips
{
    /// <summary>
    /// Tipsデータ
    /// </summary>
    [Serializable]
    public class TipsData
    {
        public int Id;
        public TipsCategory CategoryType;
        public TipsViewType ViewType;
        public string Title;
        public string Text;
        public string FileName;
        public int NpcId;
        /// <summary>
        /// LevelLimitMin and LevelLimitMax hold the two ends of the level range.
        /// </summary>
        public int LevelLimitMin;
        public int LevelLimitMax;
        public int QuestId;
    }

    /// <summary>
    /// ダウンロード中に表示するTipsデータ
    /// </summary>
    [Serializable]
    public class DownloadTipsData
    {
        public int Id;
        public string Text;
        public string FileName;
    }

}
