/*
 * Shows one quest level button and runs its unlock effect. SetTypeLocked and SetInfo switch
 * between a locked look and a filled, clickable one. StartUnlock shows the locked look; Update
 * then waits 0.65 seconds, applies again the data stored by the last SetInfo, plays the Unlock
 * animation state and waits for it to finish. IsUnlocking stays true from StartUnlock until that
 * animation ends.
 */
using UI;
using UnityEngine;

namespace UI
{
    public class BattleMenuQuestMapButtonLevel : EngineBehaviour
    {

        /// <summary>
        /// The order matches the difficulty values 0 to 5 that index SpriteList.
        /// </summary>
        public enum SpriteType
        {
            Normal = 0,
            Hard,
            Super,
            Ultra,
            Ultimate,
            Chaos
        }

        public UnityEngine.UI.Image ButtonImage;
        public ButtonBase Button;
        public GameObject UnlockButton;
        public GameObject UnLockStartButton;
        public GameObject BossLabel;
        public Animator UnLockAnimator;
        public GameObject NewRoot;
        public GameObject PresentDiamondRoot;

        public Sprite[] SpriteList;
        public Sprite TutorialSprite;

        /// <summary>
        /// Hash of the full state path, so Play can target the Unlock state in the base layer.
        /// </summary>
        private static readonly int AnimationNameHash_Unlock = Animator.StringToHash("Base Layer.Unlock");

        /// <summary>
        /// questData, isTutorial and difficluty are stored by SetInfo so that the unlock sequence
        /// in Update can apply them again.
        /// </summary>
        private UiScene.BattleMenuQuestData questData;
        private bool isTutorial;
        private int difficluty;

        public void SetActive(bool isActive)
        {         
            gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Shows the lock overlay, turns off the unlock highlight, boss label and badges, and makes
        /// the button not clickable; the stored data is left as it is.
        /// </summary>
        public void SetTypeLocked()
        {
            if (UnlockButton != null)
            {
                UnlockButton.SetActive(true);
            }

            if (UnLockStartButton != null)
            {
                UnLockStartButton.SetActive(false);
            }


            if (BossLabel != null)
            {
                BossLabel.SetActive(false);
            }

            if (Button != null)
            {
                Button.interactable = false;
            }

            if (NewRoot != null)
            {
                NewRoot.SetActive(false);
            }

            if (PresentDiamondRoot != null)
            {
                PresentDiamondRoot.SetActive(false);
            }
        }

        public void SetInfo(UiScene.BattleMenuQuestData data, bool isTutorial, int difficulty)
        {
            questData = data;
            difficluty = difficulty;
            this.isTutorial = isTutorial;

            if (UnlockButton != null)
            {
                UnlockButton.SetActive(false);
            }

            if (UnLockStartButton != null)
            {
                UnLockStartButton.SetActive(false);
            }

            if (BossLabel != null)
            {
                // The label is hidden only for tutorial data.
                BossLabel.SetActive(!isTutorial);
            }

            if (Button != null)
            {
                // Setting false first means the second assignment is a change from false to true,
                // even when the button was already clickable.
                Button.interactable = false;
                Button.interactable = true;
            }

            if (ButtonImage != null)
            {
                if (isTutorial)
                {
                    ButtonImage.overrideSprite = TutorialSprite;
                }
                else
                {
                    // difficluty is used directly as an index, so it must fall within SpriteList;
                    // tutorials use TutorialSprite instead.
                    ButtonImage.overrideSprite = SpriteList[difficluty];
                }
            }

            if (NewRoot != null)
            {
                // The badges follow the data, so data must not be null here.
                NewRoot.SetActive(data.IsNew);
            }

            if (PresentDiamondRoot != null)
            {
                PresentDiamondRoot.SetActive(data.IsPresentDiamond);
            }
        }

        /// <summary>
        /// Needs an earlier SetInfo call, because the sequence in Update reuses the stored
        /// questData.
        /// </summary>
        public void StartUnlock()
        {
            SetTypeLocked();

            waitTime = 0.65F;
            currentState = State.StartUnlockEvent;
        }

        private enum State
        {
            None,
            
            StartUnlockEvent,
            Unlocking,
        }
        private State currentState = State.None;


        /// <summary>
        /// Seconds left before the unlock animation starts, counted down by GameDeltaTime.
        /// </summary>
        private float waitTime;

        public bool IsUnlocking()
        {
            return (currentState != State.None);
        }

        void Update()
        {

            switch (currentState)
            {
                case State.None:
                    break;

                case State.StartUnlockEvent:
                    // At 60 frames per second, the 0.65-second wait lasts about 39 frames.
                    if (waitTime > 0)
                    {
                        waitTime -= Engine.GameDeltaTime;
                    }
                    else
                    {
                        // Applying SetInfo again removes the lock overlay and brings back the
                        // sprite and badges before the highlight and animation are shown.
                        SetInfo(questData, isTutorial, difficluty);
                        if (UnLockStartButton != null)
                        {
                            UnLockStartButton.SetActive(true);
                        }
                        
                        if (UnLockAnimator != null)
                        {
                            UnLockAnimator.Play(AnimationNameHash_Unlock);
                        }

                        currentState = State.Unlocking;
                        break;
                    }
                    break;

                case State.Unlocking:
                    // The state stays in Unlocking while the animation reports progress below one.
                    if (IsUnlockAnimation())
                    {
                        
                    }
                    else
                    {
                        if (UnLockStartButton != null)
                        {
                            UnLockStartButton.SetActive(false);
                        }
                        

                        currentState = State.None;
                        break;
                    }
                    break;

            }
        }

        /// <summary>
        /// Without an animator, the unlock ends on the next frame. A normalizedTime below 1 means
        /// the current state has not finished its first play.
        /// </summary>
        private bool IsUnlockAnimation()
        {
            if (UnLockAnimator == null)
            {
                return false;
            }

            // If the highlight object is hidden, the wait ends at once.
            if (!UnLockStartButton.activeSelf)
            {
                return false;
            }

            if (UnLockAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                return true;
            }

            return false;
        }

    }
}
