/*
 * Cycles one icon through a player's active status effects, showing one per second of game time.
 * AddIconState appends a state after removing any stored state of the opposite dice kind, and
 * activates the object when the list was empty. Update shows the next state each time the timer
 * runs out, with a round counter colored green or red when the state has rounds left. With an
 * empty list, Update deactivates the object, so after ClearIcons the icon is hidden on the next
 * frame Update runs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UI
{
    public class BattlePlayerStateIcon : EngineBehaviour
    {
        /// <summary>
        /// The enum values index StateIcons, so the sprite array must follow this order.
        /// </summary>
        public enum EStateIcon
        {
            OneDice,        //!<奇数の目
            TwoDice,        //!<偶数の目

            HalfBuildCost,  //!<建設コスト半減
            DoubleBuildCost,//!<建設コスト倍

            HalfIncome,     //!<収入半減
            DoubleIncome,   //!<収入倍

            CantUseChara,   //!<キャラ使用不可

            DiceOdd,        //!<ゾロ目
            DiceEven,       //!<ピンゾロ

            ExtraTurn,      //!<ターン追加
        }

        /// <summary>
        /// A round above zero shows the counter. positive picks the green style, otherwise red.
        /// </summary>
        public class SState
        {
            public int round;
            public bool positive;
            public EStateIcon icon;
        }

        private float changeTimer;
        public Sprite[] StateIcons;
        public Image IconImage;
        public ImageFontValueDigit RoundNum;
        public Image RoundIcon;

        private int stateIndex;
        private List<SState> stateIconList = new List<SState>();
        private float changeRate = 1.0f;

        void Update()
        {
            if (this.stateIconList.Count > 0)
            {
                this.changeTimer -= Engine.GameDeltaTime;
                // Resets an index left past the end after states were removed, and zeroes the
                // timer to force an immediate redraw.
                if (this.stateIndex >= this.stateIconList.Count)
                {
                    this.stateIndex = 0;
                    this.changeTimer = 0f;
                }

                if (this.changeTimer <= 0.0f)
                {
                    SState State = this.stateIconList[stateIndex];
                    IconImage.sprite = StateIcons[(int)State.icon];
                    if (State.round > 0)
                    {
                        this.RoundNum.gameObject.SetActive(true);
                        this.RoundIcon.gameObject.SetActive(true);
                        this.RoundNum.SetValue(State.round);
                        var mat = EngineSingleton<ImageFontValueMaterials>.Instance;
                        if (State.positive)
                        {
                            this.RoundNum.SetColor(EFontValueColor.Green);
                            // Entries 1 and 2 of the shared material set go with the green and red
                            // counters.
                            this.RoundIcon.material = mat.Materials[1];
                        }
                        else
                        {
                            this.RoundNum.SetColor(EFontValueColor.Red);
                            this.RoundIcon.material = mat.Materials[2];
                        }
                    }
                    else
                    {
                        this.RoundNum.gameObject.SetActive(false);
                        this.RoundIcon.gameObject.SetActive(false);
                    }

                    // Advances and wraps around. For example, with three states the order is 0, 1,
                    // 2, 0.
                    ++this.stateIndex; 
                    if (this.stateIndex >= this.stateIconList.Count)
                    {
                        this.stateIndex = 0;
                    }
                    // The next change comes after changeRate seconds of game time.
                    this.changeTimer = this.changeRate;
                }
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        public void AddIconState(EStateIcon icon, int round, bool positive)
        {
            if (this.stateIconList.Count <= 0)
            {
                // The first state reactivates the object so that Update runs again.
                this.gameObject.SetActive(true);
            }

            {
                var diceIcon = icon;
                // OneDice and TwoDice are paired as opposites, as are DiceOdd and DiceEven. Other
                // icons have no opposite, and nothing is removed for them.
                switch (icon)
                {
                    case EStateIcon.OneDice: diceIcon = BattlePlayerStateIcon.EStateIcon.TwoDice; break;
                    case EStateIcon.TwoDice: diceIcon = BattlePlayerStateIcon.EStateIcon.OneDice; break;
                    case EStateIcon.DiceOdd: diceIcon = BattlePlayerStateIcon.EStateIcon.DiceEven; break;
                    case EStateIcon.DiceEven: diceIcon = BattlePlayerStateIcon.EStateIcon.DiceOdd; break;
                    default:
                        break;
                }

                if (diceIcon != icon)
                {
                    // Walks backward so RemoveAt does not shift entries not yet checked. Only the
                    // opposite is removed, so adding the same icon twice keeps both entries.
                    for (int i = this.stateIconList.Count - 1; i >= 0; --i)
                    {
                        // ステート上書き, 保存された互換ステートを先に削除
                        if (this.stateIconList[i].icon == diceIcon)
                        {
                            this.stateIconList.RemoveAt(i);
                        }
                    }
                }
            }

            SState State = new SState();
            State.icon = icon;
            State.round = round;
            State.positive = positive;

            this.stateIconList.Add(State);
        }

        public void ClearIcons()
        {
            stateIconList.Clear();
        }
    }
}
