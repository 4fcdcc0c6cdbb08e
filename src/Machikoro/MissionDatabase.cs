/*
 * Keeps main, daily and limited missions in three separate maps keyed by mission id. All three
 * setup methods feed the same private loader. UpdateText then fills each mission's title, content,
 * cleared content and condition from that category's own text tables. Because the maps are created
 * once and never cleared, each category is loaded once. The same id may appear in more than one
 * category and get different text.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Machikoro
{
public class MissionDatabase
{
    public MissionDatabase()
    {
        // The maps exist from construction, so the setup methods add into them and lookups before
        // setup see empty maps, not null.
        this.MainMissionMap = new Dictionary<int, MissionData>();
        this.DailyMissionMap = new Dictionary<int, MissionData>();
        this.LimitedMissionMap = new Dictionary<int, MissionData>();
    }

    /// <summary>
    /// メインミッションデータメンバ
    /// </summary>
	public Dictionary<int, MissionData> MainMissionMap { get; private set; }

    /// <summary>
    /// デイリーミッションデータメンバ
    /// </summary>
    public Dictionary<int, MissionData> DailyMissionMap { get; private set; }

    /// <summary>
    /// リミテッドミッションデータメンバ
    /// </summary>
    public Dictionary<int, MissionData> LimitedMissionMap { get; private set; }

    /// <summary>
    /// ミッション情報のセットアップ
    /// </summary>
    public bool SetupMainMission(MissionData[] list)
	{
		var map = this.MainMissionMap;
		// The three public setups differ only in which map they pass to SetupMission.
		return this.SetupMission(list, map);
	}

    /// <summary>
    /// デイリーミッション情報のセットアップ
    /// </summary>
    public bool SetupDailyMission(MissionData[] list)
	{
		var map = this.DailyMissionMap;
		return this.SetupMission(list, map);
	}

    /// <summary>
    /// リミテッドミッション情報のセットアップ
    /// </summary>
    public bool SetupLimitedMission(MissionData[] list)
	{
		var map = this.LimitedMissionMap;
		return this.SetupMission(list, map);
	}

	/// <summary>
	/// Add throws ArgumentException on a repeated id. Rows before the repeat stay in the map, and
	/// the method returns true only when every row was added.
	/// </summary>
	private bool SetupMission(MissionData[] list, Dictionary<int, MissionData> map)
    {
        for(var i = 0; i < list.Length; i++)
		{
			var data = list[i];
            map.Add(data.id, data);
		}

        return true;
    }
	/// <summary>
	/// ミッション情報のテキストを反映させます
	/// </summary>
	public void UpdateText()
	{
		// タイトルテキスト取得
		var main_title_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionMainTitle);
		// All twelve tables are fetched once, before any loop, so each category's loop does only
		// lookups.
		var daily_title_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionDailyTitle);
		var limited_title_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionLimitedTitle);
		
		// コンテンツテキスト取得 
		var main_content_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionMainContent);
		var daily_content_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionDailyContent);
		var limited_content_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionLimitedContent);
		
		// クリアコンテンツテキスト取得 
		var main_cleared_content_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionMainClearedContent);
		var daily_cleared_content_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionDailyClearedContent);
		var limited_cleared_content_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionLimitedClearedContent);
		
		// 条件テキスト取得 
		var main_condition_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionMainCondition);
		var daily_condition_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionDailyCondition);
		var limited_condition_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.MissionLimitedCondition);
		#region main
		// main
		{
			// Main missions read only the main tables, keyed by the mission id as text. The four
			// fields are overwritten on every call, so calling this again after a language change
			// refreshes them.
			var values = this.MainMissionMap.Values;
			foreach (var mission in values)
			{
				string title = main_title_ttd.GetText(mission.id.ToString());
				string content = main_content_ttd.GetText(mission.id.ToString());
				string cleared_content = main_cleared_content_ttd.GetText(mission.id.ToString());
				string condition = main_condition_ttd.GetText(mission.id.ToString());
				mission.title = title;
				mission.content = content;
				mission.cleared_content = cleared_content;
				mission.condition = condition;
			}
		}
		#endregion
		#region daily
		// daily
		{
			// Daily missions use the daily tables, so a daily id that also exists as a main id
			// gets its own text.
			var values = this.DailyMissionMap.Values;
			foreach (var mission in values)
			{
				string title = daily_title_ttd.GetText(mission.id.ToString());
				string content = daily_content_ttd.GetText(mission.id.ToString());
				string cleared_content = daily_cleared_content_ttd.GetText(mission.id.ToString());
				string condition = daily_condition_ttd.GetText(mission.id.ToString());
				mission.title = title;
				mission.content = content;
				mission.cleared_content = cleared_content;
				mission.condition = condition;
			}
		}
		#endregion
		#region limited
		// limited
		{
			// Limited missions follow the same pattern with the limited tables.
			var values = this.LimitedMissionMap.Values;
			foreach (var mission in values)
			{
				string title = limited_title_ttd.GetText(mission.id.ToString());
				string content = limited_content_ttd.GetText(mission.id.ToString());
				string cleared_content = limited_cleared_content_ttd.GetText(mission.id.ToString());
				string condition = limited_condition_ttd.GetText(mission.id.ToString());
				mission.title = title;
				mission.content = content;
				mission.cleared_content = cleared_content;
				mission.condition = condition;
			}
		}
		#endregion
	}
}
}
