/*
 * Shows a quest difficulty either as a button (text plus a sprite) or as a title (coloured text).
 * SetInfo sets the mode, writes the difficulty into the matching widgets and turns ButtonRoot and
 * TitleRoot on or off; SetDifficulty alone updates only the widgets of the current mode. Awake
 * applies the current property values, which default to difficulty 0 in Button mode.
 */
using UI;
using UnityEngine;

namespace UI
{
    public class BattleMenuQuestMapDifficultyButton : EngineBehaviour
    {
        public enum ViewMode
        {
            Button,
            Title,
        }

        public UnityEngine.UI.Text ButtonText;
        public UnityEngine.UI.Text TitleText;
        public UnityEngine.UI.Image Image;
        public UnityEngine.Sprite[] ImageList;
        public UnityEngine.Color[] TextColorList;

        public GameObject ButtonRoot;
        public GameObject TitleRoot;

        /// <summary>
        /// One text key per difficulty, from Normal through Chaos.
        /// </summary>
        public static readonly string[] TextKeyName = new string[]
        {
            "QuestChangeLevelButtonNormal",
            "QuestChangeLevelButtonHard",
            "QuestChangeLevelButtonSuper",
            "QuestChangeLevelButtonUltra",
            "QuestChangeLevelButtonUltimate",
            "QuestChangeLevelButtonChaos",
        };

        public ViewMode CurrentViewMode { get; private set; }
        public int Difficulty { get; private set; }

        void Awake()
        {
            SetInfo(Difficulty, CurrentViewMode);
        }

        public void SetActive(bool isActive)
        {
            if (gameObject.activeSelf != isActive)
            {
                gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// The difficulty indexes ImageList and TextColorList directly, so it must be within their
        /// lengths. Widgets of the other mode are left unchanged, so switching modes needs SetInfo.
        /// </summary>
        public void SetDifficulty(int difficulty)
        {
            Difficulty = difficulty;

            if (CurrentViewMode == ViewMode.Button)
            {
                if (ButtonText != null)
                {
                    ButtonText.text = Machikoro.QuestTextManager.GetBattleDifficlutyText(difficulty);
                }

                if (Image != null && ImageList != null)
                {
                    Image.overrideSprite = ImageList[difficulty];
                }
            }
            else
            {
                if (TitleText != null)
                {
                    TitleText.text = Machikoro.QuestTextManager.GetBattleDifficlutyText(difficulty);

                    if (TextColorList != null)
                    {
                        TitleText.color = TextColorList[difficulty];
                    }
                }
            }
        }

        public void SetInfo(int difficulty, ViewMode viewMode)
        {
            // The mode is set before SetDifficulty because that method branches on it.
            CurrentViewMode = viewMode;
            SetDifficulty(difficulty);

            if (ButtonRoot != null)
            {
                ButtonRoot.SetActive(viewMode == ViewMode.Button);
            }

            if (TitleRoot != null)
            {
                TitleRoot.SetActive(viewMode == ViewMode.Title);
            }
        }

    }
}
