/*
 * Fills a friend panel with a player's name, avatar and ranking. Setup hides the whole panel for a
 * null player. It shows the ranking position as digits or a no-rank marker, and sets the league
 * badge to either the league image or a fallback sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattlePlayerFriend : EngineBehaviour
    {
        public Text Name;

        public PlayerStatusAvatar Avatar;

        public ImageValueRootAdjustPosition Level;

        public GameObject NoLevel;

        public Image Rank;

        public Sprite NoRankSprite;

        public void SetVisible(bool set)
        {
            this.gameObject.SetActive(set);
        }

        public void Setup(Machikoro.Battle.PlayerViewModel player, Machikoro.PlayerProfileViewModel profile)
        {
            if (player == null)
            {
                this.gameObject.SetActive(false);
                return;
            }

            this.gameObject.SetActive(true);
            this.Name.text = player.Name;

            this.Avatar.SetPlayerInfo(player.AvatarImageId, false);

            if (profile != null && profile.Ranking != null)
            {
                var rank = profile.Ranking.Rank;

                // 順位のないプレイヤーには非表示
                if (rank <= 0)
                {
                    this.Level.gameObject.SetActive(false);
                    this.NoLevel.SetActive(true);
                }
                else
                {
                    // For example, rank 12 shows the number 12 and hides NoLevel.
                    this.Level.gameObject.SetActive(true);
                    this.Level.SetValue(rank, 0f);
                    this.NoLevel.SetActive(false);
                }

                // A league of 0 or below uses NoRankSprite. A positive league fetches its badge
                // image.
                var hasRank = profile.Ranking.League > 0 ? true : false;

                if (hasRank)
                {
                    this.Rank.overrideSprite = ResourceManager.GetRankingLeagueImage(profile.Ranking.League);
                }
                else
                {
                    this.Rank.overrideSprite = NoRankSprite;
                }
            }
            else
            {
                // Without profile or ranking data, only Level and the badge are reset. NoLevel
                // keeps whatever visibility it had before.
                this.Level.gameObject.SetActive(false);
                this.Rank.overrideSprite = NoRankSprite;
            }
        }
    }
}
