/*
 * Shows and hides a quest detail popup through a small state machine advanced in Update. ShowMenu
 * activates the object, plays the in clip and sets OpenStart, and Update moves on to Opening and
 * then Opened once the clip has finished. StartClose plays the out clip, and Update deactivates
 * the object through HideMenu when that clip ends. Awake creates one detail view from QuestPrefab
 * under QuestRoot, and the quest, difficulty and balloon setters forward to it, doing nothing if
 * it was not created.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleMenuQuestInfoDetail : EngineBehaviour
    {
        /// <summary>
        /// States are declared in flow order so IsOpened can compare with &gt;=.
        /// </summary>
        private enum State : int
        {
            Closed = 0,
            OpenStart,
            Opening,
            Opened,
            CloseStart,
            Closing,
        }

        private static readonly int StringToHash_AniName_QuestInfoDetailIn = Animator.StringToHash("Base Layer.QuestInfoDetailIn");
        private static readonly int StringToHash_AniName_QuestInfoDetailOut = Animator.StringToHash("Base Layer.QuestInfoDetailOut");

        public Animator Animator;
        
        // クエストリスト
        public GameObject QuestPrefab;          // クエストリストのプレハブ
        public GameObject QuestRoot;            // クエストリストのルート
        private BattleMenuQuestSelectForSingleDetaile questDetaile;
        private State currentState;

        public bool IsClosed()
        {
            return this.currentState == State.Closed;
        }

        public bool IsOpened()
        {
            // CloseStart and Closing also count as opened, since they follow Opened in the enum.
            return this.currentState >= State.Opened;
        }

        private void Awake()
        {
            if (QuestPrefab != null && QuestRoot != null)
            {
                var go = InstantiatePrefab(QuestPrefab, QuestRoot, false);
                questDetaile = go.GetComponent<BattleMenuQuestSelectForSingleDetaile>();
                // The detail view's decide button starts disabled in this popup.
                questDetaile.SetEnableDecideButton(false);
            }

            RegisterButtons(gameObject);
        }

        private void Update()
        {
            switch(this.currentState)
            {
                case State.Closed:
                    {
                        break;
                    }
                case State.OpenStart:
                    {
                        // One frame is spent here before the clip is checked, so the Animator has
                        // started the clip Play asked for and IsPlaying reads its time rather than
                        // the previous state's.
                        currentState = State.Opening;
                        break;
                    }
                case State.Opening:
                    {
                        if (IsPlaying()) { break; }
                        currentState = State.Opened;
                        break;
                    }
                case State.Opened:
                    {
                        break;
                    }
                case State.CloseStart:
                    {
                        currentState = State.Closing;
                        break;
                    }
                case State.Closing:
                    {
                        // When the out clip ends, HideMenu deactivates the object and sets the
                        // state back to Closed.
                        if (IsPlaying()) { break; }
                        HideMenu();
                        break;
                    }
            }
        }

        public void ShowMenu()
        {
            gameObject.SetActive(true);

            Animator.Play(StringToHash_AniName_QuestInfoDetailIn);
            currentState = State.OpenStart;

            AudioManager.PlaySystemSound(1, 1f, false);
        }

        public void HideMenu()
        {
            gameObject.SetActive(false);

            currentState = State.Closed;
        }

        public void StartClose()
        {
            Animator.Play(StringToHash_AniName_QuestInfoDetailOut);
            currentState = State.CloseStart;

            AudioManager.PlaySystemSound(2, 1f, false);
        }

        /// <summary>
        /// A supplied list replaces the detail view's quest list; with null only the current quest
        /// and raid difficulty are updated. Either way, the difficulty display is then set from the
        /// quest data when the id is found.
        /// </summary>
        public void SetQuestId(System.Collections.Generic.List<Machikoro.QuestStatusViewModel> questList, int questId, int raidDifficluty = 0)
        {
            if (questDetaile != null)
            {
                // コードからリストを与えられる場合は
                if(questList != null)
                {
                    questDetaile.ResetQuestList(questList, questId);
                }
                else
                {
                    questDetaile.UpdateCurrentQuest(questId, raidDifficluty);

                }

                var quest = ResourceManager.QuestDatabase.GetQuest(questId);
                if (quest != null)
                {
                    SetDifficulty(quest.Difficulty);
                }
            }
        }

        public void SetDifficulty(int difficulty)
        {
            if (questDetaile != null)
            {
                questDetaile.SetupDifficulty(difficulty, BattleMenuQuestMapDifficultyButton.ViewMode.Title);
            }
        }

        public void ResetQuestBalloon()
        {
            if(questDetaile != null)
            {
                questDetaile.ResetBalloon();
            }
        }

        public void SetQuestBalloon(System.Collections.Generic.List<string> staminaText)
        {
            if (this.questDetaile == null)
            {
                return;
            }

            // A null or empty list leaves the existing balloons untouched.
            if (staminaText != null && staminaText.Count > 0)
            {
                this.questDetaile.SetStaminaBalloon(staminaText);
            }
        }

        private bool IsPlaying()
        {
            if (this.Animator == null)
            {
                return false;
            }

            return (this.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);
        }
    }
}
