/*
 * Drives one quest tile in a scrolling quest-selection strip. SetQuestId loads the quest's data
 * and decides whether the tile can be pressed: it must be opened and not blocked by an exhausted
 * try limit. It also toggles the new, cleared and boss badges and the challenge icons, and picks
 * one character layout from the NPC count and battle mode before filling that layout's bust
 * images. SetSelectMode, SetChallengeInfo and the position and visibility helpers are called
 * separately afterwards. SetSelectMode relies on the IsEnable flag that SetQuestId stores, and the
 * RectTransform cached in Awake backs SetPosition and GetPosition.
 */
using Machikoro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;


namespace UI
{
    /// <summary>
    /// The list reuses the same instance for different quests as it scrolls, so SetQuestId sets
    /// each badge and root it touches explicitly rather than relying on a fresh prefab state.
    /// </summary>
    public class BattleMenuSingleQuestButton : EngineBehaviour
    {
        public ButtonBase BaseButton;

        public Animator SelectMapAnimator;

        public GameObject NewState;

        public GameObject ClearedState;

        /// <summary>
        /// Slot i is shown only when the quest lists a challenge at index i that the challenge
        /// database resolves to non-null data.
        /// </summary>
        public GameObject[] ChallengeRoot;

        /// <summary>
        /// Indexed with the same index as the three-element flag array built in SetChallengeInfo,
        /// so it should hold at most three entries.
        /// </summary>
        public GameObject[] ChallengeClearRoot;

        /// <summary>
        /// Indexed by QestCharaMode values, so it needs at least five entries in the enum's order:
        /// One, Two, Three, TwoOnTwo, ThreeOnOne.
        /// </summary>
        public GameObject[] CharacterRoot;

        /// <summary>
        /// 人数に合わせた背景GameObjectの配列定義
        /// </summary>
        private enum QestCharaMode
        {
            /// <summary>
            /// The numeric values are used directly as CharacterRoot indexes, so reordering them
            /// changes which GameObject each layout uses.
            /// </summary>
            One = 0,       // 0, 1人
            Two,           // 1, 2人
            Three,         // 2, 3人
            TwoOnTwo,      // 3, 2v2
            ThreeOnOne,    // 4, 3v1
        };

        public Image CharaOne;
        /// <summary>
        /// CharaTwo and CharaThree are filled in a loop up to the quest's NPC count, so each needs
        /// at least that many images.
        /// </summary>
        public Image[] CharaTwo;
        public Image[] CharaThree;
        /// <summary>
        /// CharaTwoOnTwo and CharaThreeOnOne are filled in a loop over their own length, so the
        /// quest must have at least that many NPCs.
        /// </summary>
        public Image[] CharaTwoOnTwo;
        public Image[] CharaThreeOnOne;
        public GameObject BossRoot;

        /// <summary>
        /// Shown only when the quest has a try limit and no tries remain.
        /// </summary>
        public GameObject DisableBlkRoot;

        /// <summary>
        /// Full "Base Layer.&lt;state&gt;" path hashes passed straight to Animator.Play.
        /// </summary>
        private static readonly int AnimationNameHash_Unreleased = Animator.StringToHash("Base Layer.Unreleased");
        private static readonly int AnimationNameHash_Select = Animator.StringToHash("Base Layer.Select");
        private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");

        /// <summary>
        /// Cached in Awake; while it is null, SetPosition does nothing and GetPosition returns
        /// zero.
        /// </summary>
        private RectTransform trans;

        /// <summary>
        /// The quest's index in the list; when the tile is tapped, the list compares it with its
        /// current index.
        /// </summary>
        public int ButtonIndex { get; private set; }
        public int QuestId { get; private set; }
        public QuestData QuestData { get; private set; }
        /// <summary>
        /// Mirrors the isOpened argument; SetSelectMode ignores calls while this is false.
        /// </summary>
        public bool IsEnable { get; private set; }

        private void Awake()
        {
            if (trans == null)
            {
                trans = GetComponent<RectTransform>();
            }
        }

        private void Update()
        {
        }

        /// <summary>
        /// Call this before SetSelectMode, because it stores IsEnable, which SetSelectMode checks.
        /// </summary>
        public void SetQuestId(int index, int questId, bool isOpened, bool isNew, bool isCleared, bool isBoss)
        {
            ButtonIndex = index;
            IsEnable = isOpened;
            QuestId = questId;
            // The rest of the method reads QuestData without a null check, so the quest database
            // must know questId.
            QuestData = ResourceManager.QuestDatabase.GetQuest(questId);

            // 挑戦回数制限
            {
                var questStatus = MachikoroClient.ViewModel.GetQuestStatus(questId);
                bool tryLimited = false;
                // A quest counts as try-limited only when a status exists, that status has a
                // limit, and CanTry is false; a missing status means no limit.
                if( questStatus != null && questStatus.HasTryLimit ) {   // 挑戦回数制限は少なくとも1回以上
                    tryLimited = !questStatus.CanTry;
                }
                if (DisableBlkRoot != null) {
                    DisableBlkRoot.SetActive(tryLimited);
                }
                if (BaseButton != null) {
                    // Pressing needs both conditions: an opened quest whose tries are used up is
                    // still drawn, with the block overlay, but cannot be pressed.
                    BaseButton.interactable = !tryLimited && IsEnable;
                }
            }

            // Only closed quests are forced into Unreleased here; opened quests keep their
            // animator state until SetSelectMode plays Select or Normal.
            if (!IsEnable && SelectMapAnimator != null)
            {
                // クエスト開放アニメーションにメモリを積まないように、ここでは常に [off] 状態を強制する
                SelectMapAnimator.Play(AnimationNameHash_Unreleased);
            }

            // The activeSelf comparison skips SetActive when the flag already matches.
            if (NewState != null && NewState.activeSelf != isNew)
            {
                NewState.SetActive(isNew);
            }

            if (ClearedState != null && ClearedState.activeSelf != isCleared)
            {
                ClearedState.SetActive(isCleared);
            }

            int npcCount = QuestData.NpcList.Length;
            if (CharacterRoot != null)
            {
                // One and two NPCs map directly to a layout. With three NPCs, BattleMode picks 2v2
                // or 3v1 and anything else falls back to the plain three layout. For example, 3
                // NPCs in TwoOnTwo mode turns on only index 3. Any count other than 1 to 3 leaves
                // every layout off.
                CharacterRoot[(int)QestCharaMode.One].SetActive(npcCount == 1);
                CharacterRoot[(int)QestCharaMode.Two].SetActive(npcCount == 2);

                bool isNpc3 = (npcCount == 3);
                CharacterRoot[(int)QestCharaMode.TwoOnTwo].SetActive(isNpc3 && QuestData.BattleMode == BattleMode.TwoOnTwo);
                CharacterRoot[(int)QestCharaMode.ThreeOnOne].SetActive(isNpc3 && QuestData.BattleMode == BattleMode.ThreeOnOne);

                // Reads back activeSelf, which reflects the SetActive calls just above, so Three
                // is on only when neither versus layout was chosen.
                bool isThreeOne = (isNpc3 && (!CharacterRoot[(int)QestCharaMode.TwoOnTwo].activeSelf && !CharacterRoot[(int)QestCharaMode.ThreeOnOne].activeSelf));
                CharacterRoot[(int)QestCharaMode.Three].SetActive(isThreeOne);
            }

            // --------------------------------------------------------------------------------------------------- //
            // NPCバストイメージ読込み
            // --------------------------------------------------------------------------------------------------- //
            if (CharacterRoot[(int)QestCharaMode.One].activeSelf)
            {
                // The chain runs only for the layout turned on above. Each NPC id maps through
                // QuestNpcMap to an avatar, and that avatar's bust sprite is applied as
                // overrideSprite.
                if (CharaOne != null)
                {
                    int npcId = QuestData.NpcList[0].Id;
                    var questNpc = ResourceManager.QuestDatabase.QuestNpcMap[npcId];
                    CharaOne.overrideSprite = ResourceManager.GetAvatarBustImage(questNpc.AvatarId);
                }
            }
            else if (CharacterRoot[(int)QestCharaMode.Two].activeSelf)
            {
                if (CharaTwo != null)
                {
                    for (int i = 0; i < npcCount; i++)
                    {
                        int npcId = QuestData.NpcList[i].Id;
                        var questNpc = ResourceManager.QuestDatabase.QuestNpcMap[npcId];
                        CharaTwo[i].overrideSprite = ResourceManager.GetAvatarBustImage(questNpc.AvatarId);
                    }
                }
            }
            else if (CharacterRoot[(int)QestCharaMode.TwoOnTwo].activeSelf) // 2on2
            {
                if (CharaTwoOnTwo != null)
                {
                    // Bounded by the image array's length rather than npcCount, unlike the Two and
                    // Three branches.
                    for (int i = 0; i < CharaTwoOnTwo.Length; i++)
                    {
                        int npcId = QuestData.NpcList[i].Id;
                        var questNpc = ResourceManager.QuestDatabase.QuestNpcMap[npcId];
                        CharaTwoOnTwo[i].overrideSprite = ResourceManager.GetAvatarBustImage(questNpc.AvatarId);
                    }
                }
            }
            else if (CharacterRoot[(int)QestCharaMode.ThreeOnOne].activeSelf) // 3on1
            {
                if (CharaThreeOnOne != null)
                {
                    for (int i = 0; i < CharaThreeOnOne.Length; i++)
                    {
                        int npcId = QuestData.NpcList[i].Id;
                        var questNpc = ResourceManager.QuestDatabase.QuestNpcMap[npcId];
                        CharaThreeOnOne[i].overrideSprite = ResourceManager.GetAvatarBustImage(questNpc.AvatarId);
                    }
                }
            }
            else if (CharacterRoot[(int)QestCharaMode.Three].activeSelf)
            {
                if (CharaThree != null)
                {
                    for (int i = 0; i < npcCount; i++)
                    {
                        int npcId = QuestData.NpcList[i].Id;
                        var questNpc = ResourceManager.QuestDatabase.QuestNpcMap[npcId];
                        CharaThree[i].overrideSprite = ResourceManager.GetAvatarBustImage(questNpc.AvatarId);
                    }
                }
            }
            // --------------------------------------------------------------------------------------------------- //

            // チャレンジバフ獲得アイコン
            if (ChallengeRoot != null)
            {
                // A null Challenge array hides every icon through ResetAllChallengeData.
                if (QuestData.Challenge != null)
                {
                    for (int i = 0; i < ChallengeRoot.Length; i++)
                    {
                        ChallengeData challengeData = null;
                        // Slots past the quest's challenge count stay hidden; for example, 3 slots
                        // and 2 challenges hide slot 2.
                        if (i < QuestData.Challenge.Length)
                        {
                            challengeData = ResourceManager.ChallengeDataBase.GetChallengeData(QuestData.Challenge[i]);
                        }

                        bool isActive = (challengeData != null);

                        if (ChallengeRoot[i].activeSelf != isActive)
                        {
                            ChallengeRoot[i].SetActive(isActive);
                        }
                    }
                }
                else
                {
                    ResetAllChallengeData();
                }
            }

            // ボスのみ表示
            if (BossRoot != null)
            {
                BossRoot.SetActive(isBoss);
            }
        }

        /// <summary>
        /// Hides every challenge icon, calling SetActive only on icons that are currently active.
        /// </summary>
        private void ResetAllChallengeData()
        {
            if (ChallengeRoot != null)
            {
                for (int i = 0; i < ChallengeRoot.Length; i++)
                {
                    if (ChallengeRoot[i].activeSelf)
                    {
                        ChallengeRoot[i].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Closed quests keep the Unreleased state forced by SetQuestId, even if the list marks
        /// them as selected.
        /// </summary>
        public void SetSelectMode(bool isSelect)
        {
            if (!IsEnable)
            {
                return;
            }

            if (SelectMapAnimator != null)
            {
                if (isSelect)
                {
                    SelectMapAnimator.Play(AnimationNameHash_Select);
                }
                else
                {
                    SelectMapAnimator.Play(AnimationNameHash_Normal);
                }
            }
        }

        /// <summary>
        /// Flag i drives ChallengeClearRoot[i]; null entries are skipped.
        /// </summary>
        public void SetChallengeInfo(bool isClear1, bool isClear2, bool isClear3)
        {
            bool[] isChallengeCleard = new bool[] { isClear1, isClear2, isClear3 };
            for (int i = 0; i < ChallengeClearRoot.Length; i++)
            {
                if (ChallengeClearRoot[i] != null)
                {
                    ChallengeClearRoot[i].SetActive(isChallengeCleard[i]);
                }
            }
        }

        public void SetVisible(bool visible)
        {
            // Compares against the object's own activeSelf flag, not its hierarchy state, and
            // toggles only when the value changes.
            if (IsVisible() != visible)
            {
                gameObject.SetActive(visible);
            }
        }

        public bool IsVisible()
        {
            return gameObject.activeSelf;
        }

        public void SetPosition(Vector3 pos)
        {
            if (trans != null)
            {
                trans.localPosition = pos;
            }
        }

        /// <summary>
        /// Returns the local position, which the list compares against zero to find the tile
        /// nearest the origin.
        /// </summary>
        public Vector3 GetPosition()
        {
            if (trans != null)
            {
                return trans.localPosition;
            }
            else
            {
                return Vector3.zero;
            }
        }
    }
}
