/*
 * Modal window that shows the details of one avatar. Initialize registers the close and favorite
 * buttons for click dispatch, then calls OnWindowClosed so the window starts hidden. Callers fill
 * it with SetAvatar and open it with ShowMenu. ShowMenu plays the open animation and, when a
 * WindowAnimator is set, disables Common_UI input. A Back click goes to HideMenu, and
 * OnWindowClosed restores Common_UI input and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
namespace UI
{
    public class AvatarDetailWindow : EngineInitializeBehaviour
    {
        //各表示要素のプレハブからの参照。
        public Text NameLabel;
        public GameObject LevelRoot;

        public ImageFontValueRoot LevelLabelNow;
        public ImageFontValueRoot LevelLabelMax;

        public GameObject DiceCountRoot;
        public ImageFontValueDigit DiceCountLabel;

        public GameObject RarityRoot;
        public RarityLabel RarityImage;

        public GameObject ModelRoot;

        public ButtonBase CloseButton;      // 閉じるボタン
        public ButtonBase CloseButtonBG;    // 背景Groupに付けられているボタン
        public ButtonBase CloseButtonBG2;
        public ButtonBase FavoriteButton;
        public GameObject FavoriteOn;
        public GameObject FavoriteOff;
        public GameObject AvatarTextBG;         public AvatarDiceText AvatarTextRoot;
        public GameObject DiceTextBG;           public Text DiceText;
        public GameObject NewIcon;              //NEW表示

        public Animator EffectAnimation;                //タップエフェクト用Animator
        private static readonly int AnimationNameHash_BuildingDetailWindowOppen = Animator.StringToHash("Base Layer.BuildingDetailWindowOppen");
        public GameObject BGBlack;
        public GameObject[] AvatarRarities;     //アバターレアリティの表示
        private ShowMode showmode;

        void Start()
        {
        }

        public enum ShowMode
        {
            Avatar,
            Dice,
        }
        //対応するデータ。
        private AvatarData avatar;
        private DiceData dice;

        public Image modelImage;
        GameObject modelObj;

        public Animator WindowAnimator;

        protected override void Initialize()
        {
            base.Initialize();

            if (null != CloseButton)
            {
                RegisterButton(CloseButton);
            }

            if (null != CloseButtonBG)
            {
                RegisterButton(CloseButtonBG);
            }

            if (null != CloseButtonBG2)
            {
                RegisterButton(CloseButtonBG2);
            }

            if (null != FavoriteButton)
            {
                RegisterButton(FavoriteButton);
            }

            // Starts the window closed. Without a WindowAnimator this only deactivates the object
            // and leaves Common_UI input alone.
            OnWindowClosed();
        }

        public void SetAvatar(AvatarData avatar)
        {
            // Only the first two AvatarDiceText rows are shown, and SetShow fills them with fixed
            // placeholder text.
            int showCount = 2;
            this.avatar = avatar;

            NameLabel.text = avatar.Name;
            LevelRoot.SetActive(true);
            DiceCountRoot.SetActive(false);
            RarityRoot.SetActive(true);
            // In avatar mode the favorite toggle, the dice count and the dice text are all turned
            // off. Only the avatar's level, rarity and description areas stay visible.
            FavoriteButton.gameObject.SetActive(false);
            AvatarTextBG.SetActive(true);           AvatarTextRoot.SetShow(showCount);
            DiceTextBG.SetActive(false);
            NewIcon.SetActive(false);

            // アバターのモデル
            if (null != modelImage)
            {
                // Assigns the base sprite by avatar Id. An overrideSprite already set on
                // modelImage would still be drawn in its place.
                modelImage.sprite = ResourceManager.GetAvatarIcon(avatar.Id);
                modelImage.gameObject.SetActive(true);
            }
            RarityImage.gameObject.SetActive(true);
            RarityImage.SetRarity(avatar.Rarity);
            if (AvatarRarities != null && AvatarRarities.Length > 0)
            {
                // Rarity is 1-based. Rarity 1 lights AvatarRarities[0] and rarity 3 lights [2]. A
                // rarity outside 1..Length leaves every marker off.
                int AvatarIndex = (int)avatar.Rarity - 1;
                for (int i = 0; i < AvatarRarities.Length; i++)
                {
                    AvatarRarities[i].SetActive(AvatarIndex == i);
                }
            }
        }

        public override bool ButtonClicked(ButtonBase buttonPressed)
        {
            // The base class handles the click first. Only clicks it leaves unhandled reach the
            // Back and favorite checks.
            if (base.ButtonClicked(buttonPressed))
            {
                return true;
            }

            if (EButtonID.Common_Back == buttonPressed.ButtonID)
            {
                HideMenu();
                return true;
            }
            if (EButtonID.Building_Favorite == buttonPressed.ButtonID)
            {
                if (null != avatar)
                {
                }
                return true;
            }

            return false;
        }

        public void ShowMenu()
        {
            // Stops any coroutine started on this behaviour under the name "HideRoutine", so a
            // pending close cannot deactivate the window just after it reopens.
            StopCoroutine("HideRoutine");

            gameObject.SetActive(true);
            if (null != BGBlack)
            {
                BGBlack.SetActive(true);
            }

            if (null != CloseButton)
            {
                CloseButton.gameObject.SetActive(true);
                CloseButton.interactable = true;
            }

            if (null != CloseButtonBG)
            {
                CloseButtonBG.gameObject.SetActive(true);
                CloseButtonBG.interactable = true;
            }

            if (null != CloseButtonBG2)
            {
                CloseButtonBG2.gameObject.SetActive(true);
                CloseButtonBG2.interactable = true;
            }
            if (null != WindowAnimator)
            {
                // Rebind resets the Animator, so the open animation starts from its first frame
                // even if the window is reopened in the middle of an animation.
                WindowAnimator.Rebind();
                WindowAnimator.Play(AnimationNameHash_BuildingDetailWindowOppen);
                // Common_UI input is disabled only when a WindowAnimator exists. OnWindowClosed
                // re-enables it under the same condition, so the two calls stay paired.
                EngineSingleton<UIManager>.Instance.SetUIEnableState(EUITag.Common_UI, false);
            }
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
        }

        public void HideMenu()
        {
            // A window that is already hidden is ignored, so repeated Back clicks do not run the
            // close steps again.
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (null != WindowAnimator)
            {
            }
            else
            {
                OnWindowClosed();
            }

            // Close buttons are made non-interactable while the window closes. ShowMenu turns them
            // back on at the next open.
            if (null != CloseButton)
            {
                CloseButton.interactable = false;
            }
            if (null != CloseButtonBG)
            {
                CloseButtonBG.interactable = false;
            }
            if (null != CloseButtonBG2)
            {
                CloseButtonBG2.interactable = false;
            }
            if (null != modelObj)
            {
            }

            OnWindowClosed();
        }

        //表示が終わったとき。
        public void OnWindowClosed()
        {
            // Destroys the held model object, if there is one, and clears the reference so a later
            // close does not try to destroy it again.
            if (null != modelObj)
            {
                Destroy(modelObj);
                modelObj = null;
            }

            if (null != WindowAnimator)
            {
                // Gives input back to the common UI that ShowMenu disabled.
                EngineSingleton<UIManager>.Instance.SetUIEnableState(EUITag.Common_UI, true);
            }

            // Deactivating the GameObject is what hides the window. Initialize calls this method,
            // so a new window also starts inactive.
            gameObject.SetActive(false);
        }
    }
}
