/*
 * Represents one turn-order card. Setup gives the card its slot index and box design, and
 * SetPlayer fills it with a player's avatar, name and optional title once that player takes it.
 * The Play methods switch its Animator between the entry, selected, win and lose states.
 * PlayerData stays null until SetPlayer runs, and BattleOrderRoot relies on that to tell taken
 * cards from free ones. PlaySelectCard reads PlayerData, so it must come after SetPlayer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleOrderCard : EngineBehaviour
    {
        /// <summary>
        /// Null until SetPlayer runs; a non-null value marks the card as taken.
        /// </summary>
        public Machikoro.Battle.PlayerViewModel PlayerData
        {
            get;
            private set;
        }
        public int CardIndex
        {
            get;
            private set;
        }

        public Animator CardAnimation;

        public Image BGImage;
        public Image AvatarImage;
        public Text NameText;

        public Material[] BGMaterials;
        public Sprite[] BoxTopSprites;
        public Sprite[] BoxBottomSprites;

        public Image BoxTop;
        public Image BoxBottom;

        public PlayerTitleIconBase PlayerTitle;

        private Machikoro.Battle.BattleContext battleContext = null;       //<! 現在のバトル情報

        private static readonly int AnimationNameHash_BattleOrderIn = Animator.StringToHash("Base Layer.BattleOrderIn");
        private static readonly int AnimationNameHash_BattleOrderCheck = Animator.StringToHash("Base Layer.BattleOrderCheck");
        private static readonly int AnimationNameHash_BattleOrderResultWin = Animator.StringToHash("Base Layer.BattleOrderResultWin");
        private static readonly int AnimationNameHash_BattleOrderResultLose = Animator.StringToHash("Base Layer.BattleOrderResultLose");

        /// <summary>
        /// type indexes both box sprite arrays, so it must be below the length of each.
        /// BattleOrderRoot passes values 0 to 3.
        /// </summary>
        public void Setup(Machikoro.Battle.BattleContext context, int index, int type)
        {
            this.CardIndex = index;
            this.battleContext = context;

            this.BoxTop.sprite = this.BoxTopSprites[type];
            this.BoxBottom.sprite = this.BoxBottomSprites[type];
        }

        public void SetPlayer(Machikoro.Battle.PlayerViewModel player)
        {
            this.PlayerData = player;
            // The bust image is looked up from the player's avatar ID. The name comes straight
            // from the view model.
            this.AvatarImage.sprite = ResourceManager.GetAvatarBustImage(this.PlayerData.AvatarImageId);
            this.NameText.text = player.Name;

            // When no title record exists, the badge object is hidden rather than left showing the
            // previous player's title.
            Machikoro.PlayerTitleData titleData = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(player.PlayerTitleId);
            if (titleData != null)
            {
                this.PlayerTitle.gameObject.SetActive(true);
                this.PlayerTitle.SetInfo(titleData.Name, titleData.RarityType);
            }
            else
            {
                this.PlayerTitle.gameObject.SetActive(false);
            }
        }

        public void PlayCardIn()
        {
            // Each Play call jumps straight to the named state by its full-path hash.
            this.CardAnimation.Play(AnimationNameHash_BattleOrderIn);
        }

        public void PlaySelectCard()
        {
            this.CardAnimation.Play(AnimationNameHash_BattleOrderCheck);

            // The player's color enum value picks the background material. For example, color
            // value 2 uses BGMaterials[2], so the array must cover every color value.
            var colorIndex = (int)this.PlayerData.PlayerColorIndex;
            this.BGImage.material = this.BGMaterials[colorIndex];
        }

        public void PlayCardWin()
        {
            this.CardAnimation.Play(AnimationNameHash_BattleOrderResultWin);
        }

        public void PlayCardLose()
        {
            this.CardAnimation.Play(AnimationNameHash_BattleOrderResultLose);
        }
    }
}
