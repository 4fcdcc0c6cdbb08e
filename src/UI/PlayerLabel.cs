/*
 * Marks a player label by setting its Image's override sprite to the SpriteList entry picked by
 * player color. SetPlayerData also keeps the battle context and player view model it was given.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro.Battle;

namespace UI
{
    public class PlayerLabel : EngineBehaviour
    {
        public Sprite[] SpriteList;
        private EPlayerColor colorIndex;
        private PlayerViewModel playerData;
        private BattleContext battleContext;

        public int SpriteCount
        {
            get
            {
                return SpriteList.Length;
            }
        }

        void Start()
        {
            var image = GetComponent<Image>();

        }

        /// <summary>
        /// Stores the color first, then leaves the sprite unchanged if SpriteList is missing or the
        /// color's int value falls outside 0..Length-1; for example, with 4 sprites, index 4 is
        /// ignored.
        /// </summary>
        public void SetPlayerColorIndex(EPlayerColor color)
        {
            this.colorIndex = color;
            var image = GetComponent<Image>();

            if (SpriteList == null)
            {
                return;
            }

            int index = (int)colorIndex;
            if (index < 0)
            {
                return;
            }

            if (index >= SpriteList.Length)
            {
                return;
            }

            image.overrideSprite = SpriteList[index];
        }

        /// <summary>
        /// Uses the same sprite selection as SetPlayerColorIndex, but takes the color from the
        /// player model. That model must not be null, because it is read before any check.
        /// </summary>
        public void SetPlayerData(Machikoro.Battle.BattleContext context,Machikoro.Battle.PlayerViewModel player)
        {
            battleContext = context;
            playerData = player;

            this.colorIndex = player.PlayerColorIndex;
            var image = GetComponent<Image>();

            int index = (int)colorIndex;
            Sprite[] spriteList = SpriteList;

            if (spriteList == null)
            {
                return;
            }
            if (index < 0)
            {
                return;
            }

            if (index >= spriteList.Length)
            {
                return;
            }

            image.overrideSprite = spriteList[index];
        }
    }
}
