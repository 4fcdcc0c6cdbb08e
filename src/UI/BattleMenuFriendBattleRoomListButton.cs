/*
 * Fills one room entry from a quest id and the host's name and avatar. It shows the avatar bust,
 * player name, quest group title, battle mode text, quest title, and a cost label with one of
 * three cost icons. The row index, quest id and quest data are kept and exposed through GetIndex,
 * QuestId and QuestData.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuFriendBattleRoomListButton : EngineBehaviour
    {
        public Image AvatarIcon;
        public Text PlayerName;
        public Text BattleGroupText;
        public Text BattleModeText;
        public Text QuestName;
        public Text CostNum;
        public GameObject CostDiamond;
        public GameObject CostHeart;
        public GameObject CostStamina;

        /// <summary>
        /// Stays -1 until SetInfo is first called.
        /// </summary>
        private int dataIndex = -1;

        private void Awake()
        {
        }

        private void Update()
        {
        }

        public int QuestId { get; private set; }
        public Machikoro.QuestData QuestData { get; private set; }

        public void SetInfo(int index, string playerName, int avatarId, int questId)
        {
            var quest = ResourceManager.QuestDatabase.GetQuest(questId);
            // The group title and battle mode come from this first quest lookup; the quest is read
            // again below into QuestData for the title and cost fields.
            var questGroup = ResourceManager.QuestDatabase.GetQuestGroup(quest.QuestGroupId);

            var questGroupType = quest.QuestGroup;
            var battleMode = quest.BattleMode;

            dataIndex = index;
            if (AvatarIcon != null)
            {
                AvatarIcon.overrideSprite = ResourceManager.GetAvatarBustImage(avatarId);
            }

            if (PlayerName != null)
            {
                PlayerName.text = playerName;
            }

            if (BattleGroupText != null)
            {
                BattleGroupText.text = questGroup.Title;
            }

            if (BattleModeText != null)
            {
                BattleModeText.text = Machikoro.QuestTextManager.GetBattleModeText(battleMode);
            }

            QuestId = questId;
            QuestData = ResourceManager.QuestDatabase.GetQuest(questId);
            if (QuestData != null)
            {
                if (QuestName != null)
                {
                    QuestName.text = QuestData.Title;
                }

                // Exactly one cost icon is active when the cost type is Diamond, Heart or Stamina;
                // any other type leaves all three hidden.
                if (CostDiamond != null)
                {
                    CostDiamond.SetActive(QuestData.CostType == Machikoro.ItemType.Diamond);
                }

                if (CostHeart != null)
                {
                    CostHeart.SetActive(QuestData.CostType == Machikoro.ItemType.Heart);
                }

                if (CostStamina != null)
                {
                    CostStamina.SetActive(QuestData.CostType == Machikoro.ItemType.Stamina);
                }

                if (CostNum != null)
                {
                    // The cost count is formatted through the MissionCost text entry.
                    CostNum.text = ResourceManager.CommonTextTable.GetFormatText("MissionCost", QuestData.Cost.num);
                }
            }
        }

        public int GetIndex()
        {
            return dataIndex;
        }
    }
}
