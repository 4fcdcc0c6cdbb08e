/*
 * Pop-up window where the player picks an auto-play strategy or leaves the battle. ShowMenu seeds
 * the choice from the player's current AI id and plays the In animation. Each strategy button
 * resolves an AI id from the battle's AI database, stores it on the player and the profile view
 * model, marks it confirmed and closes the window. Leaving goes through a Yes/No pop-up that
 * Update polls until it closes. SetBattleContext must be called before a strategy or leave action,
 * and ShowMenu before a strategy is chosen.
 */
using System.Collections;
using Machikoro;
using Machikoro.Battle;
using UiScene;
using UnityEngine;

namespace UI
{
    public class BattleAutoPlayWindow : EngineInitializeBehaviour
    {
        public Animator WindowAnimator;

        /// <summary>
        /// Guards ShowMenu and HideMenu so repeated calls are ignored.
        /// </summary>
        private bool isShowing;

        public GameObject LeaveButton;
        public ButtonBase[] AIButtons;

        private BattleContext battleContext;
        private PlayerViewModel playerData;

        private PopUpRoot popUpWindow;

        /// <summary>
        /// True while the leave confirmation pop-up opened by this window is pending.
        /// </summary>
        private bool confirmingLeave;

        public bool IsShowing { get { return isShowing; } }

        /// <summary>
        /// Reset on each ShowMenu and set only when a strategy button is chosen, so callers can
        /// tell a pick from a plain close.
        /// </summary>
        public bool IsAIConfirmed { get; set; }
        public int SelectedAIId { get; set; }

        /// <summary>
        /// Full state paths, so Play targets the Base Layer states.
        /// </summary>
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        private void Awake()
        {
            RegisterButtons(this.gameObject);
            popUpWindow = EngineSingleton<UIManager>.Instance.GetPopUpWindowInstance();
        }

        /// <summary>
        /// バトルコンテキスト
        /// </summary>
        /// <param name="context">バトルコンテキスト</param>
        public void SetBattleContext(BattleContext context)
        {
            this.battleContext = context;
        }

        public void ShowLeaveButton(bool set)
        {
            if (LeaveButton != null) {
                LeaveButton.SetActive(set);
            }
        }

        protected override void Update()
        {
            base.Update();

            // Once the shared pop-up has closed, its pressed button decides the outcome: Yes
            // leaves the game and closes this window, and anything else only clears the flag.
            if (confirmingLeave && popUpWindow.IsShowing == false) {
                confirmingLeave = false;
                if (popUpWindow.PressedButton.ButtonID == EButtonID.Common_Window_Yes) {
                    battleContext.LeaveGame();
                    HideMenu();
                }
            }
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            switch (buttonPressed.ButtonID)
            {
                case EButtonID.Common_Back: //戻る
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
                    HideMenu();
                    return true;
                case EButtonID.Battle_AI_EarnMoney: //お金を稼ぐ
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                    // The resulting id also depends on whether magic cards are enabled in this
                    // battle.
                    SelectAiType(battleContext.AIDatabase.GetPlayerAIId(PlayerAiType.EarnMoney, battleContext.IsMagicCardEnabled));
                    HideMenu();
                    return true;
                case EButtonID.Battle_AI_BuyLand: //土地を購入
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                    SelectAiType(battleContext.AIDatabase.GetPlayerAIId(PlayerAiType.BuyLand, battleContext.IsMagicCardEnabled));
                    HideMenu();
                    return true;
                case EButtonID.Battle_AI_Conserve: //資金を節約
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                    SelectAiType(battleContext.AIDatabase.GetPlayerAIId(PlayerAiType.Conserve, battleContext.IsMagicCardEnabled));
                    HideMenu();
                    return true;
                case EButtonID.Battle_AI_Hinder: //邪魔をする
                    AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                    SelectAiType(battleContext.AIDatabase.GetPlayerAIId(PlayerAiType.Hinder, battleContext.IsMagicCardEnabled));
                    HideMenu();
                    return true;
				case EButtonID.Battle_Leave:    //退出ボタン
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_04);
                    string detailtext = ResourceManager.BattleTextTable.GetFormatText("LeaveBattle");
                    PopUpInfo data = new PopUpInfo(EPopUpLayout.Button2, detailtext);
                    popUpWindow.ShowMenu(data);
                    // The window stays open; Update finishes the leave after the pop-up closes.
                    confirmingLeave = true;
					return true;
                default:
                    break;
            }

            return base.ButtonClicked(buttonPressed);
        }

        public void ShowMenu(PlayerViewModel player)
        {
            if (isShowing) { return; }
            playerData = player;
            IsAIConfirmed = false;
            SelectedAIId = playerData.AiId;
            isShowing = true;

            // Cancels a HideRoutine still waiting from an earlier HideMenu, which would otherwise
            // deactivate the reopened window.
            StopCoroutine("HideRoutine");
            this.gameObject.SetActive(true);
            WindowAnimator.Play(AnimationNameHash_In);
        }

        public void HideMenu()
        {
            if (!isShowing) { return; }
            isShowing = false;

            WindowAnimator.Play(AnimationNameHash_Out);
            StartCoroutine("HideRoutine", "Out");
        }

        public IEnumerator HideRoutine(string animName)
        {
            // The first wait gives the Animator time to enter the Out state before its
            // normalizedTime is read; the loop then polls every 0.1 s until the clip has played
            // once.
            yield return new WaitForSeconds(0.1f);
            while (WindowAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return new WaitForSeconds(0.1f);
            }
            this.gameObject.SetActive(false);
        }

        private void SelectAiType(int aiId)
        {
            SelectedAIId = aiId;
            // Stored as AiIdLocal, while ShowMenu seeds the choice from AiId.
            playerData.AiIdLocal = SelectedAIId;

            // The profile screen's view model receives the same id.
            UiScene.PlayerProfileViewModel profileViewModel = EngineSingleton<UiSceneManager>.Instance.GetViewModel<UiScene.PlayerProfileViewModel>((int)UiSceneId.PlayerProfile);
            profileViewModel.SetAiId(SelectedAIId);

            IsAIConfirmed = true;
        }
    }
}
