/*
 * List-entry button that shows one avatar's icon. SetAvatorInfo stores the entry's data index and
 * card id, which callers read back through GetIndex and GetAvatorId. The SetSelected override
 * swaps the board and highlight objects, then passes the call on to ButtonBase.
 */
using UnityEngine;
using UnityEngine.UI;


namespace UI
{
    /// <summary>
    /// 一つのアバター情報を表示するUIコントロール
    /// </summary>
    public class AvatarListButton : ButtonBase
    {
        public Image ImangeObj;
        public GameObject Key;
        public GameObject[] SelectObj;
        public GameObject BoardObj;

        /// <summary>
        /// Index of this entry in the backing data list, not in the pool of visible rows. The list
        /// passes it in each time it reuses this button for another entry.
        /// </summary>
        private int dataIndex;
        private int myAvatorId;
        private int Level;

        public GameObject LevelObj;
        public ImageFontValueRoot AvatarLevel;

        /// <summary>
        /// 有効かどうかを取得する。
        /// </summary>
        public bool IsEnable { get; private set; }

        /// <summary>
        /// アバター情報をセットする。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="cardId"></param>
        /// <param name="imageId"></param>
        public void SetAvatorInfo(int index, int cardId, int imageId)
        {
            dataIndex = index;
            myAvatorId = cardId;
            if(null != ImangeObj)
            {
                // The icon is looked up by imageId, which is separate from the card id stored
                // above, so the two ids can differ.
                ImangeObj.overrideSprite = ResourceManager.GetAvatarIcon(imageId);
            }
        }

        public int GetIndex()
        {
            return dataIndex;
        }
        public int GetAvatorId()
        {
            return myAvatorId;
        }

        /// <summary>
        /// ここで手動でボタンの明示を変更する
        /// </summary>
        /// <param name="set"></param>
        /// <param name="soundOn"></param>
        public override void SetSelected(bool set, bool soundOn = false, bool isRefresh = false)
        {
            if(null != BoardObj)
            {
                // When selected, BoardObj is hidden and every SelectObj entry is shown.
                // Deselecting does the reverse, and unassigned groups are skipped.
                BoardObj.SetActive(!set);
            }
            if(null != SelectObj)
            {
                for(int i = 0; i < SelectObj.Length; i++) { SelectObj[i].SetActive(set); }
            }
            // The visuals are swapped first, then the base selection logic runs with the same
            // arguments.
            base.SetSelected(set, soundOn, isRefresh);
        }
    }
}
