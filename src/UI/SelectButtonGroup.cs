/*
 * Keeps one selected button among the ButtonBase children, tracked by its index in a list gathered
 * on first use, inactive children included. UpdateSelected turns off the previous button when it
 * is still selected and differs from the new one, and can play a system sound. It then finds the
 * new index and raises onSelectChange with the new and previous buttons. Reset selects the first
 * child without sound.
 */
using UnityEngine;
using System;
using UnityEngine.Assertions;
using UnityEngine.Events;

namespace UI
{
    public class SelectButtonGroup : EngineBehaviour
    {
        [Serializable]
        public class SelectChangedEvent : UnityEvent<ButtonBase,ButtonBase> { }

        /// <summary>
        /// ５つしか表示されない仕様だが５個以上のボタンをぶら下げることを許可している
        /// </summary>
        ButtonBase[] buttonList;

        /// <summary>
        /// -1 means nothing is selected. UpdateButtonList and a null selection both set it back to
        /// -1.
        /// </summary>
        int selectedIndex = -1;

        /// <summary>
        /// ボタン押下でサウンドを再生するモードをオン(初期値)、オフにする。
        /// </summary>
        public Boolean AutoSoundModeOn = true;

        /// <summary>
        /// Listeners receive the new button first and the previous one second, and either can be
        /// null.
        /// </summary>
        public SelectChangedEvent onSelectChange = new SelectChangedEvent();

        public ButtonBase GetSelectedButton()
        {
            if (selectedIndex < 0)
                return null;
            return buttonList[selectedIndex];
        }

        /// <summary>
        /// ゲーム再スタート時にボタンの数などが変わるかもしれなかっから作った関数
        /// </summary>
        public void UpdateButtonList()
        {
            // Rebuilding clears the index without changing any button's selected state.
            buttonList = GetComponentsInChildren<ButtonBase>(true);
            selectedIndex = -1;
        }

        public void UpdateSelected(ButtonBase selected, Boolean soundOn=false)
        {
            if (buttonList == null || buttonList.Length == 0)
            {
                UpdateButtonList();
            }

            ButtonBase oldSelect = null;
            // The old button is passed to the event only when it was deselected here. Reselecting
            // the same button, or one already off, passes null.
            if (selectedIndex != -1 
                && buttonList[selectedIndex] != null
                && buttonList[selectedIndex].IsSelected
                && buttonList[selectedIndex] != selected)
            {
                oldSelect = buttonList[selectedIndex];
                buttonList[selectedIndex].SetSelected(false, soundOn, false);
            }

            if (selected == null)
            {
                selectedIndex = -1;
                onSelectChange.Invoke(selected, oldSelect);
                return;
            }


            // A sound needs both the group's AutoSoundModeOn and the caller's soundOn, while the
            // deselect above uses soundOn alone.
            if (AutoSoundModeOn && soundOn)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_01,1, false);
            }
            // A button not in the gathered list leaves selectedIndex unchanged.
            for (int i = 0; i < buttonList.Length; ++i)
            {
                if (buttonList[i] == selected)
                {
                    selectedIndex = i;
                    break;
                }
            }

            onSelectChange.Invoke(selected, oldSelect);
        }

        public void Reset()
        {
            if (buttonList == null || buttonList.Length == 0)
            {
                return;
            }
            // Selects the first gathered button without sound. When no list has been gathered yet,
            // it returns without gathering one.
            UpdateSelected(this.buttonList[0], false);
        }
    }
}
