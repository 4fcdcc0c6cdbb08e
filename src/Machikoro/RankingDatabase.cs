/*
 * Holds ranking records keyed by ranking id. When asked for an unknown id, it falls back to the
 * latest id. Lookups narrow from ranking, to ranking type, to league, stopping at null.
 * Registering walks both the individual and team league trees, resolving league names into enums
 * and calling Setup on every reward before storing the ranking.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Machikoro
{
/// <summary>
/// ランキングデータベース.
/// </summary>
public class RankingDatabase
{
	/// <summary>
	/// インスタンス生成.
	/// </summary>
	public RankingDatabase()
	{
		this.RankingMap = new Dictionary<ulong, RankingData>();
	}
	/// <summary>
	/// ランキングのデータメンバ。
	/// </summary>
	public Dictionary<ulong, RankingData> RankingMap { get; private set; }

    /// <summary>
    /// ランキングデータの取得.
    /// </summary>
    public RankingData GetRankingData(ulong rankingId)
    {
        if (this.RankingMap.ContainsKey(rankingId) == false)
        {
            // An unknown id falls back to the largest key. For example, with keys 1, 2 and 5, a
            // request for 9 returns ranking 5. If the map is empty, Max throws
            // InvalidOperationException.
            rankingId = RankingMap.Keys.Max();
        }
        RankingData data;
        if (this.RankingMap.TryGetValue(rankingId, out data))
        {
            return data;
        }
        else return null;
    }
	/// <summary>
	/// ランキングタイプデータの取得.
	/// </summary>
	public RankingTypeData GetRankingData(ulong rankingId, RankingType type)
	{
		var data = this.GetRankingData(rankingId);
		if (data == null) return null;

		return data.GetRankingTypeData(type);
	}
	/// <summary>
	/// ランキングリーグデータの取得.
	/// </summary>
	public RankingLeagueData GetRankingLeagueData(ulong rankingId, RankingType type, RankingLeagueType league)
	{
		// Each level returns null when the level above it is missing.
		var data = this.GetRankingData(rankingId, type);
		if (data == null) return null;

		return data.GetRankingLeagueData(league);
	}

	/// <summary>
	/// ランキング情報のセットアップ。
	/// </summary>
	public bool RegisterRankingData(RankingData[] list)
	{
		for (var i = 0; i < list.SafeLength(); i++)
		{
			var data = list[i];
			{
                // The individual and team trees get the same treatment: each league's string
                // becomes a RankingLeagueType, and every reward in every rank is set up.
                var leagues = data.individual.leagues;
                for (var j = 0; j < leagues.SafeLength(); j++)
                {
                    var lv = leagues[j];
                    lv.league_type = lv.league.ToEnum<RankingLeagueType>();
                    for (var k = 0; k < lv.ranks.SafeLength(); k++)
                    {
                        var rank = lv.ranks[k];
                        for (var m = 0; m < rank.rewards.SafeLength(); m++)
                        {
                            var reward = rank.rewards[m];
                            reward.Setup();
                        }
                    }
                }
			}
			{
                var leagues = data.team.leagues;
                for (var j = 0; j < leagues.SafeLength(); j++)
                {
                    var lv = leagues[j];
                    lv.league_type = lv.league.ToEnum<RankingLeagueType>();
                    for (var k = 0; k < lv.ranks.SafeLength(); k++)
                    {
                        var rank = lv.ranks[k];
                        for (var m = 0; m < rank.rewards.SafeLength(); m++)
                        {
                            var reward = rank.rewards[m];
                            reward.Setup();
                        }
                    }
                }
			}
			// The ranking is stored only after its rewards are set up. A repeated id throws here,
			// after that setup has already changed the objects.
			this.RankingMap.Add(data.id, data);
		}

		return true;
	}

}
}
