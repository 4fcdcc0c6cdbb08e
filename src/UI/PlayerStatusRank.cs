/*
 * Shows a league image, a rank number, a no-data marker and rank text, each optional. A rank of
 * zero or below counts as no ranking data.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{

// プレイヤーステータスランキング描画管理
public class PlayerStatusRank : EngineBehaviour {
	public Image RankImage = null;
	public Sprite NoneDataSprite = null;
	public ImageValueRootAdjustPosition RankValue = null;
	public GameObject RankNoneData = null;
	public Text RankText = null;

	public void SetRank(RankingLeagueType rankingRank, int rank) {
		if(RankImage != null) {
			// Leagues above None get their image. Otherwise NoneDataSprite replaces the image if
			// it is set; if it is not set, the image object is hidden. The object's active state
			// is only changed when NoneDataSprite is unset.
			bool active = rankingRank > RankingLeagueType.None;
			// ハメロン画像は置き換えずに非表示にするので
			if(NoneDataSprite == null){
				RankImage.gameObject.SetActive(active);
			}
			if(active) {
				RankImage.overrideSprite = ResourceManager.GetRankingLeagueImage(rankingRank);
			} else {
				if(NoneDataSprite != null) {
					RankImage.overrideSprite = NoneDataSprite;
				}
			}
		}
		
		if(RankValue != null) {
			if(rank <= 0) {
				RankValue.gameObject.SetActive(false);
			}
			else {
				RankValue.gameObject.SetActive(true);
				RankValue.SetValue(rank, 0.0f);
			}
		}

		if(RankNoneData != null) {
			RankNoneData.SetActive(rank <= 0);
		}

		if(RankText != null) {
			if(rank <= 0) {
				RankText.text = ResourceManager.CommonTextTable.GetText("ProfileNoneRankingData");
			} else {
				RankText.text = rank.ToString();
			}
		}
	}
}

}
