/*
 * Fills one row of the ranking list for a single player: placement icon and movement arrow, name,
 * avatar, coin count, owned landmark icons and the reach marker. SetBattleContext has to come
 * first, because SetPlayer reads the player, stage and card data from that context on every call.
 * The owning list passes the player index and that player's rank from its previous update, and the
 * arrow is chosen by comparing that rank with the current one.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
using Machikoro.Battle;

namespace UI
{
    public class BattleTurnPlayerInfo : EngineInitializeBehaviour
    {
        public Image PlacementIcon;
        public Sprite[] PlacementTextures;

        public Text NameText;

        public Image AvatarIcon;

        public ImageFontValueRoot CoinCount;

        public Image[] LandMarks;

        public GameObject ReachLabel;

        public GameObject ArrowUp;
        public GameObject ArrowDown;
        public GameObject ArrowSame;

        BattleContext battleContext;

        /// <summary>
        /// PlayerLabel children, gathered in Awake and again in SetPlayer if Awake has not yet
        /// filled the array.
        /// </summary>
        PlayerLabel[] playerColors;

        int playerIndex;

        void Awake()
        {
            playerColors = GetComponentsInChildren<PlayerLabel>(true);
        }

        public void SetBattleContext(BattleContext context)
        {
            battleContext = context;
        }

        public void SetPlayer(int index, int prevPlacement, bool isTeam)
        {
            playerIndex = index;
            PlayerViewModel player = battleContext.Players[playerIndex];

            if (playerColors == null)
            {
                playerColors = GetComponentsInChildren<PlayerLabel>(true);
            }

            for (int i = 0; i < playerColors.Length; ++i)
            {
                playerColors[i].SetPlayerData(battleContext, player);
            }

            int placement = player.GetWinningPlacement();
            // The placement value indexes PlacementTextures directly, so the array needs one
            // sprite per placement number that can occur.
            PlacementIcon.sprite = PlacementTextures[placement];

            ArrowUp.SetActive(false);
            ArrowDown.SetActive(false);
            ArrowSame.SetActive(false);

            // A smaller placement number ranks higher: previous 2 and now 1 shows ArrowUp,
            // previous 1 and now 2 shows ArrowDown, and equal values show ArrowSame.
            if (placement < prevPlacement)
            {
                ArrowUp.SetActive(true);
            }
            else if (placement > prevPlacement)
            {
                ArrowDown.SetActive(true);
            }
            else
            {
                ArrowSame.SetActive(true);
            }

            NameText.text = player.Name;

            AvatarIcon.sprite = ResourceManager.GetAvatarBustImage(player.AvatarImageId);

            CoinCount.SetValue(player.Coin);

            int landmarkCount = battleContext.Stage.GetPlayerLandmarkCount(playerIndex);
            // Slots below the stage's landmark count are shown and the rest are hidden; a count of
            // 2 with 4 slots shows slots 0 and 1.
            for (int i = 0; i < LandMarks.Length; ++i)
            {
                if (i < landmarkCount)
                {
                    LandMarks[i].gameObject.SetActive(true);
                }
                else
                {
                    LandMarks[i].gameObject.SetActive(false);
                }
            }

            {
                // A second pass sets the icon sprites. It scans every board location (dice value
                // by row) and takes primary, activated placements owned by this player whose card
                // is a landmark, filling slots in scan order.
                int landMarkCount = 0;
                StageViewModel stage = battleContext.Stage;
                for (int j = 0; j < stage.DiceValueCount; ++j)
                {
                    for (int k = 0; k < stage.TotalRowCount; ++k)
                    {
                        PlacementInfo info = stage.GetPlacementInfo(new Location(j, k));
                        if (info == null)
                        {
                            continue;
                        }

                        if (info.IsPrimary && info.IsActivated && info.PlayerIndex == playerIndex)
                        {
                            ulong id = info.BattleCardId;
                            bool isLandmark = battleContext.IsLandmarkCard(id);
                            if (isLandmark)
                            {
                                CardViewModel landmark = battleContext.GetBattleCard(id);
                                LandMarks[landMarkCount].sprite = ResourceManager.GetCardIcon(landmark.Bid);
                                ++landMarkCount;
                            }
                        }
                    }
                }
            }

            // The reach marker follows the context's check for this player index.
            ReachLabel.SetActive(battleContext.IsPlayerReach(playerIndex));
        }

        public void SetVisible(bool set)
        {
            gameObject.SetActive(set);
        }

        public bool IsVisible()
        {
            return gameObject.activeSelf;
        }
    }
}
