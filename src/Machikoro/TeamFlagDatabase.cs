/*
 * Loads team flag rows into a map keyed by Id, resolving each row's FlagType string into a
 * TeamFlagType as it is added. It returns flags by id, or null. DataMap is null until Setup runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Machikoro
{
	[Serializable]
	public class TeamFlagData
	{
		public int Id;              // ID.
		public string Label;		// アイテムラベル名 (Excel 内).
		public string Name;			// アイテムの名前.
		public string FlagType;		// アイテムの種類 (文字列).
		public int FlagOption;      // アイテムオプション。
		public bool Default;        // 所有していない場合に、デフォルトとしてマップに登録されている

		public TeamFlagType Type;	// 変換された種類.
	}

	public class TeamFlagDatabase
	{
		public TeamFlagDatabase()
		{
		}

		/// <summary>
		/// データメンバ
		/// </summary>
		public Dictionary<int, TeamFlagData> DataMap { get; private set; }

		/// <summary>
		/// チーム旗情報を取得
		/// </summary>
		public TeamFlagData GetData(int flagId)
		{
			TeamFlagData data;
			if (this.DataMap.TryGetValue(flagId, out data))
			{
				return data;
			}
			else return null;
		}

		/// <summary>
		/// チーム旗情報のセットアップ
		/// </summary>
		public bool Setup(TeamFlagData[] list)
		{
			// Each Setup builds a fresh map, dropping flags from any earlier call.
			this.DataMap = new Dictionary<int, TeamFlagData>();

			for (var i = 0; i < list.Length; i++)
			{
				var data = list[i];
                data.Type = data.FlagType.ToEnum<TeamFlagType>();
                // A repeated Id makes Add throw, leaving only the earlier rows stored.
                this.DataMap.Add(data.Id, data);
			}

			return true;
		}
	}
}
