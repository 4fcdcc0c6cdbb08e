/*
 * Stores town base records keyed by Id, returns them by id or null, and counts those marked
 * ForTown. UpdateText replaces each record's name, help and theme name with localized text.
 * dataMap is only created by Setup, so every other member throws if called before it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Machikoro
{
	/// <summary>
	/// 街情報のデータベース
	/// </summary>
	public class TownBaseDatabase
	{	

		private Dictionary<int, TownBaseData> dataMap;
		public TownBaseDatabase()
		{
		}

		/// <summary>
		/// 街情報の取得
		/// </summary>
		public TownBaseData GetTownBaseData(int id)
		{
			TownBaseData data;
			if(dataMap.TryGetValue(id,out data))
			{
				return data;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// 街専用背景の枚数をカウント
		/// </summary>
		public int GetTownBGNum()
		{
			int num = 0;
			// The count walks every record on each call, nothing is cached, so it follows any
			// later changes to ForTown.
			foreach (var data in dataMap.Values)
			{
				if (data.ForTown == true)
				{
					num++;
				}
			}

			return num;
		}


		/// <summary>
		/// 情報のセットアップ.
		/// </summary>
		public bool Setup(TownBaseData[] list)
		{
			// A new map per call discards earlier records, and a repeated Id throws.
			dataMap = new Dictionary<int, TownBaseData>();
			for (int i = 0;i<list.Length;++i)
			{
				TownBaseData data = list[i];
				dataMap.Add(data.Id, data);
			}
			return true;
		}


		/// <summary>
		/// ローカライズテキストを反映させます
		/// </summary>
		public void UpdateText()
		{
			TextTable name_tt = ResourceManager.GetTextTable(ResourceManager.ETextTable.TownBaseName); 
			TextTable help_tt = ResourceManager.GetTextTable(ResourceManager.ETextTable.TownBaseHelp);
			TextTable theme_tt = ResourceManager.GetTextTable(ResourceManager.ETextTable.TownBaseThemeName);
			
			foreach(var data in dataMap.Values)
			{
				// All three tables are keyed by the id as text, and the three fields are
				// overwritten on every call.
				string data_id = data.Id.ToString();
				string name = name_tt.GetText(data_id);
				string help = help_tt.GetText(data_id);
				string theme_name = theme_tt.GetText(data_id);
				data.Name = name;
				data.Help = help;
				data.ThemeName = theme_name;
			}
		}
	}
}
