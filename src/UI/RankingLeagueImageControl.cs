/*
 * Picks the league sprite by using the integer value of the league enum as an index into
 * ImageList, so the array order must follow the enum values.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
/// <summary>
/// ランキングリーグ画像を管理する
/// </summary>
public class RankingLeagueImageControl : EngineBehaviour
{
	public Image	LeagueImage;
	public Sprite[]	ImageList;

	public RankingLeagueType League { get; private set;}
	public void SetLeague(RankingLeagueType league)
	{
		League = league;
		if(LeagueImage!=null && ImageList!=null)
		{
			LeagueImage.overrideSprite = ImageList[(int)league];
		}
		
	}
}
} // namespace UI
