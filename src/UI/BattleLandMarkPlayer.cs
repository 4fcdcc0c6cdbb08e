/*
 * Recolors every PlayerLabel under this object to one player's color, for a sign shown while
 * something is being built.
 */
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 建造中の看板
    /// </summary>
    public class BattleLandMarkPlayer : EngineBehaviour
    {
        PlayerLabel[] playerLable = null; //！<プレイヤーラベル

        // Use this for initialization
        void Start()
        {
            // The labels are collected once here, so SetPlayer needs Start to have run first.
            // Labels added as children later are not included.
            playerLable = GetComponentsInChildren<PlayerLabel>();
        }

        public void SetPlayer(int playerID)
        {
            for (int i = 0; i < playerLable.Length; ++i)
            {
                // The player ID is cast straight to the color enum, so ID n uses color value n.
                playerLable[i].SetPlayerColorIndex((Machikoro.Battle.EPlayerColor)playerID);
            }
        }
    }
}
