/*
 * Drives the battle screen's turn-control buttons: end turn, card swap, the confirm pair,
 * character, cancel, map and the replay panel. Outside code shows, hides, lights up or relabels
 * each one through a setter. Setup must supply a BattleContext before SetChangeCardsVisible,
 * SetMapButtonVisible or HideAll run, because those read its tutorial flag and then force the
 * button hidden. The confirm buttons follow a world position: SetConfirmButtonsPosition stores it
 * and Update projects it again every frame while they are active. Swap arrows are spawned into a
 * list and destroyed together by ClearSwapArrows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Battle;

namespace UI
{
    public class BattleTurnButtons : EngineBehaviour
    {
        public ButtonBase EndTurnButton;
        public Animator EndButtonAnim;
        public ButtonBase ChangeCardsButton;
        public Animator ChangeButtonAnim;

        public GameObject ConfirmBtns;
        /// <summary>
        /// Last world position given to SetConfirmButtonsPosition; Update feeds it back in each
        /// frame so the buttons stay over the same board point.
        /// </summary>
        private Vector3 confirmBtnPos;
        /// <summary>
        /// Base size captured once in Awake and used by SetConfirmButtonsScale, so repeated scale
        /// calls multiply this base and don't compound.
        /// </summary>
        private Vector2 confirmBtnDefaultWidth;
        public GameObject CharacterButton;
        public Animator CharacterAnim;
        public GameObject ReplayRoot;
        public Animator ReplayAnim;
        public Image ReplaySpeedImage;
        public Sprite[] ReplaySpeedSprites;

        public Text EndTurnText;
        public Text SwapCardsText;

        public GameObject SwapArrowPrefab;

        public GameObject CancelButton;

        public GameObject MapButton;

        /// <summary>
        /// Guards ShowReplayButtons and HideReplayButtons so the In or Out animation is not
        /// restarted while already in that state.
        /// </summary>
        public bool ReplayShowing { get; private set; }

        // Animation Id
        static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
        /// <summary>
        /// Selected and Normal are bool parameters on the button animators, set together by the
        /// three glow setters.
        /// </summary>
        static readonly int AnimationStateNameHash_Selected = Animator.StringToHash("Selected");
        static readonly int AnimationStateNameHash_Normal = Animator.StringToHash("Normal");

        BattleContext battleContext;

        /// <summary>
        /// Tracks which label SwapCardsText shows; starting at true means a first call with
        /// landMark true changes nothing, not even the glow.
        /// </summary>
        bool isLandMarkText = true;

        /// <summary>
        /// Every arrow from AddSwapArrow is kept here so ClearSwapArrows can destroy them all at
        /// once.
        /// </summary>
        List<GameObject> SwapArrowList = new List<GameObject>();

        public bool IsSwapCardVisible
        {
            get
            {
                return ChangeCardsButton.gameObject.activeSelf;
            }
        }

        public bool IsEndTurnVisible
        {
            get
            {
                return EndTurnButton.gameObject.activeSelf;
            }
        }

        void Awake()
        {
            if (ConfirmBtns != null)
            {
                RectTransform[] rects = ConfirmBtns.GetComponentsInChildren<RectTransform>(true);
                // Unity's GetComponentsInChildren puts the component on ConfirmBtns itself first,
                // so rects[0] is the root's own RectTransform, the same one SetConfirmButtonsScale
                // resizes.
                confirmBtnDefaultWidth = rects[0].sizeDelta;
            }
        }

        public void Setup(BattleContext context)
        {
            battleContext = context;
        }

        void Update()
        {
            // Keep the confirm buttons pos (the map will be moved)
            if (ConfirmBtns.activeInHierarchy)
            {
                SetConfirmButtonsPosition(confirmBtnPos);
            }
        }

        /// <summary>
        /// Disable buttons in Tutorial
        /// </summary>
        bool IsDisableButtonsForTutorial()
        {
            // One tutorial flag covers every button that calls this; callers respond by hiding the
            // button, not by making it non-interactable.
            if (battleContext.IsAnyButtonDisabledForTutorial)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Active the change cards button
        /// </summary>
        /// <param name="set">Wether the button should be active</param>
        public void SetChangeCardsVisible(bool set)
        {
            if (IsDisableButtonsForTutorial())
            {
                // The tutorial overrides the caller, so even a request of true leaves the button
                // hidden.
                set = false;
            }

            ChangeCardsButton.gameObject.SetActive(set);
        }

        public void SetChangeCardGlow(bool set)
        {
            // Turning the glow off also sets Normal to true so the animator has an explicit state
            // to go back to; turning it on leaves Normal untouched.
            ChangeButtonAnim.SetBool(AnimationStateNameHash_Selected, set);
            if (!set)
            {
                ChangeButtonAnim.SetBool(AnimationStateNameHash_Normal, true);
            }
        }

        public void SetChangeCardText(bool landMark, bool canBuyLandmark)
        {
            // Returning early when the mode is unchanged means the glow is refreshed only on a
            // switch; a change in canBuyLandmark alone, in the same mode, leaves the glow as it
            // was.
            if (isLandMarkText == landMark)
            {
                return;
            }

            isLandMarkText = landMark;

            // Starts from the hand-cards text and replaces it with the landmarks text in landmark
            // mode.
            string newText = ResourceManager.BattleTextTable.GetFormatText("HandCards");
            if (landMark)
            {
                newText = ResourceManager.BattleTextTable.GetFormatText("LandMarks");
            }

            // Glow only in landmark mode when a landmark is affordable; switching back to hand
            // mode always turns it off.
            SetChangeCardGlow(landMark && canBuyLandmark);

            SwapCardsText.text = newText;
        }

        /// <summary>
        /// Set the visibility of the end turn button
        /// </summary>
        /// <param name="set">Should it be vissible</param>
        public void SetEndTurnVisible(bool set)
        {
            EndTurnButton.gameObject.SetActive(set);
        }

        public void SetEndTurnGlow(bool set)
        {
            EndButtonAnim.SetBool(AnimationStateNameHash_Selected, set);
            if (!set)
            {
                EndButtonAnim.SetBool(AnimationStateNameHash_Normal, true);
            }
        }

        public void SetEndTurnText(string text)
        {
            EndTurnText.text = text;
        }

        public void SetEndTurnEnabled(bool set)
        {
            // Sets only whether the button can be pressed; visibility is set separately, so the
            // button can be visible but disabled.
            EndTurnButton.interactable = set;
        }

        public void SetConfirmButtonsVisible(bool set)
        {
            ConfirmBtns.SetActive(set);
        }

        public void SetConfirmButtonsPosition(Vector3 worldPos)
        {
            confirmBtnPos = worldPos;
            Camera camera = Engine.MainCamera.Camera;
            ScreenManager screenManager = Engine.ScreenManager;
            // Subtracting half the virtual size moves the origin to the middle of the virtual
            // screen; with an 800x600 virtual size, a point at (400,300) ends up at (0,0).
            Vector3 center = new Vector3(-screenManager.VirtualGameWidth * 0.5f,
                -screenManager.VirtualGameHeight * 0.5f, 0.0f);
            // World point to screen pixels through the main camera, then into virtual game units
            // before the centre offset is added.
            Vector3 pos = camera.WorldToScreenPoint(worldPos);
            pos = screenManager.ScreenPosToVirtualGamePos(pos);
            ConfirmBtns.transform.position = pos + center;
        }

	    public void SetConfirmButtonsScale(float scale)
	    {
            RectTransform rt = ConfirmBtns.GetComponent<RectTransform>();

            // Only the width is scaled and the height keeps its Awake value; a 200x80 base with
            // scale 1.5 gives 300x80.
            Vector2 sizeDelta = confirmBtnDefaultWidth;
            sizeDelta.x *= scale;

            rt.sizeDelta = sizeDelta;
	    }

        public void SetCharacterButtonVisible(bool set)
        {
            CharacterButton.SetActive(set);
            // Showing the character button also starts its glow, and hiding it clears the glow.
            SetCharacterButtonGlow(set);
        }

        public void SetCharacterButtonGlow(bool set)
        {
            CharacterAnim.SetBool(AnimationStateNameHash_Selected, set);
            if (!set)
            {
                CharacterAnim.SetBool(AnimationStateNameHash_Normal, true);
            }
        }

        public void AddSwapArrow(Vector3 worldPos)
        {
            // Each arrow is parented under this object, so it lives in the same UI space as the
            // buttons.
            GameObject swapArrow = InstantiatePrefab(SwapArrowPrefab, gameObject);

            // Raises the arrow 50 virtual units above the projected point; the projection itself
            // is the same one used for the confirm buttons.
            Vector3 deltaPos = new Vector3(0.0f, 50.0f, 0.0f);
            Camera camera = Engine.MainCamera.Camera;
            ScreenManager screenManager = Engine.ScreenManager;
            Vector3 center = new Vector3(-screenManager.VirtualGameWidth * 0.5f,
                -screenManager.VirtualGameHeight * 0.5f, 0.0f);
            Vector3 pos = camera.WorldToScreenPoint(worldPos);
            pos = screenManager.ScreenPosToVirtualGamePos(pos);
            swapArrow.transform.position = pos + center + deltaPos;

            SwapArrowList.Add(swapArrow);
        }
        public void ClearSwapArrows()
        {
            for (int i = 0; i < SwapArrowList.Count; ++i)
            {
                // Destroy is deferred to the end of the frame, but the list is cleared now, so
                // later Add calls start from an empty list.
                Destroy(SwapArrowList[i]);
            }
            SwapArrowList.Clear();
        }

        public void SetCancelButtonVisible(bool set)
        {
            CancelButton.SetActive(set);
        }

        public void SetMapButtonVisible(bool set)
        {
            if (IsDisableButtonsForTutorial())
            {
                set = false;
            }

            MapButton.SetActive(set);
        }

        public void SetReplayEnabled(bool set)
        {
            // Toggles the whole replay root without touching ReplayShowing, so the shown or hidden
            // state is kept while the root is disabled.
            ReplayRoot.SetActive(set);
        }

        public void ShowReplayButtons()
        {
            if (ReplayShowing)
            {
                return;
            }

            ReplayShowing = true;
            ReplayAnim.Play(AnimationNameHash_In);
        }

        public void HideReplayButtons()
        {
            if (!ReplayShowing)
            {
                return;
            }

            ReplayShowing = false;
            ReplayAnim.Play(AnimationNameHash_Out);
        }

        public void SetReplaySpeed(int speedIndex)
        {
            // Out-of-range indexes are ignored and the previous speed sprite stays.
            if (speedIndex < 0 || speedIndex >= ReplaySpeedSprites.Length)
            {
                return;
            }

            // overrideSprite is drawn in place of the Image's sprite, which itself is left
            // unchanged.
            ReplaySpeedImage.overrideSprite = ReplaySpeedSprites[speedIndex];
        }

        /// <summary>
        /// Hide all buttons
        /// </summary>
        public void HideAll()
        {
            // The replay root is disabled without the Out animation and without resetting
            // ReplayShowing, and the glow on the end-turn and card-swap buttons is not cleared.
            SetEndTurnVisible(false);
            SetChangeCardsVisible(false);
            SetConfirmButtonsVisible(false);
            SetCharacterButtonVisible(false);
            SetCancelButtonVisible(false);
            SetMapButtonVisible(false);
            SetReplayEnabled(false);
        }
    }
}
