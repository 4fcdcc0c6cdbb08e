/*
 * Holds town naming data in paired collections. Each symbol and style entry goes both into a
 * SortedList keyed by a sort value and into a Dictionary keyed by id, and town names go into a
 * plain list. Before storing, style A entries and town names get their display name from a
 * ResourceManager text table keyed by the entry's id. Both style kinds pad their category lists
 * with default function data up to the enum counts. Lookups by id return null when the id is
 * missing.
 */
using System.Collections;
using System.Collections.Generic;

namespace Machikoro
{
	/// <summary>
	/// 街づくり名前システムデータベース
	/// </summary>
	public class TownNameSystemDatabase
	{
		public SortedList<int, TownSymbolNameData> SymbolNameSortMap { get; private set; }
		public SortedList<int, TownStyleData> StyleASortMap { get; private set; }
		public SortedList<int, TownStyleData> StyleBSortMap { get; private set; }
		public Dictionary<int, TownSymbolNameData> SymbolNameMap { get; private set; }
		public Dictionary<int, TownStyleData> StyleAMap { get; private set; }
		public Dictionary<int, TownStyleData> StyleBMap { get; private set; }
		public List<TownNameData> NameDataMap { get; private set; }

		/// <summary>
		/// 発展値に関するソートクラス
		/// </summary>
		public class SymbolSortCompare : IComparer<int>
		{
			/// <summary>
			/// Orders keys from highest to lowest and never returns 0, so this comparer never
			/// reports two keys as equal. Example: Compare(3, 5) returns 1, which puts 5 before 3.
			/// </summary>
			public int Compare(int x, int y)
			{
				return (x > y) ? -1 : 1;
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TownNameSystemDatabase()
		{
			// シンボル名一覧を設定
			this.SymbolNameSortMap = new SortedList<int, TownSymbolNameData>(new SymbolSortCompare());

			// 様式A一覧を設定
			this.StyleASortMap = new SortedList<int, TownStyleData>();

			// 様式B一覧を設定
			this.StyleBSortMap = new SortedList<int, TownStyleData>();

			// 名称一覧を設定
			this.NameDataMap = new List<TownNameData>();

			this.SymbolNameMap = new Dictionary<int, TownSymbolNameData>();
			this.StyleAMap = new Dictionary<int, TownStyleData>();
			this.StyleBMap = new Dictionary<int, TownStyleData>();
		}

		/// <summary>
		/// シンボル名データを取得する
		/// </summary>
		/// <param name="typeId"></param>
		/// <returns></returns>
		public TownSymbolNameData GetSymbolNameData(int typeId)
		{
			TownSymbolNameData data;
			if (SymbolNameMap.TryGetValue(typeId, out data))
			{
				return data;
			}
			return null;
		}
		/// <summary>
		/// スタイルAデータを取得する
		/// </summary>
		/// <param name="typeId"></param>
		/// <returns></returns>
		public TownStyleData GetStyleAData(int typeId)
		{
			TownStyleData data;
			if (StyleAMap.TryGetValue(typeId, out data))
			{
				return data;
			}
			return null;
		}
		/// <summary>
		/// スタイルBデータを取得する
		/// </summary>
		/// <param name="typeId"></param>
		/// <returns></returns>
		public TownStyleData GetStyleBData(int typeId)
		{
			TownStyleData data;
			if (StyleBMap.TryGetValue(typeId, out data))
			{
				return data;
			}
			return null;
		}

		/// <summary>
		/// 名称データ取得
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public TownNameData GetTownNameData(int id)
		{
			// Linear scan in which the first matching id wins.
			for (int i = 0; i < this.NameDataMap.Count; i++)
			{
				if (this.NameDataMap[i].Id == id)
				{
					return this.NameDataMap[i];
				}
			}

			return null;
		}

		#region Method : Regist
		/// <summary>
		/// 街のシンボルを登録する
		/// </summary>
		/// <param name="list"></param>
		public bool RegisterSymbolName(TownSymbolNameData[] list)
		{
			foreach (TownSymbolNameData data in list)
			{
				// The development percent is cast to int and used as the sort key. The id
				// dictionary's Add throws on a repeated id, and any entries added before it stay
				// stored.
				SymbolNameSortMap.Add((int)data.TotalDevelopmentPercent, data);
				SymbolNameMap.Add(data.Id, data);
			}

			return true;
		}

		/// <summary>
		/// 街の様式Aを登録する
		/// </summary>
		/// <param name="list"></param>
		public bool RegisterStyleA(TownStyleData[] list)
		{
			foreach (TownStyleData data in list)
			{
				// 属性値の展開
				UpdateStyleA(data);

				// Both SortKey and Id must be unique within style A, because each Add throws on a
				// repeated key. The name is filled in before the entry is stored.
				this.StyleASortMap.Add(data.SortKey, data);
				this.StyleAMap.Add(data.Id, data);
			}

			return true;
		}

		/// <summary>
		/// 街の様式Bを登録する
		/// </summary>
		/// <param name="list"></param>
		public bool RegisterStyleB(TownStyleData[] list)
		{
			foreach (TownStyleData data in list)
			{
				// 属性値の展開
				UpdateStyleB(data);

				// Follows the same uniqueness rule as style A, but no name is looked up for style
				// B.
				this.StyleBSortMap.Add(data.SortKey, data);
				this.StyleBMap.Add(data.Id, data);
			}

			return true;
		}

		/// <summary>
		/// 街の名称を登録する
		/// </summary>
		/// <param name="list"></param>
		public bool RegisterTownName(TownNameData[] list)
		{
			foreach (TownNameData data in list)
			{
				// 名称テキストの展開
				UpdateTownNameText(data);

				// The list accepts repeated ids; GetTownNameData returns the first one registered.
				this.NameDataMap.Add(data);
			}

			return true;
		}
		#endregion


		#region Method : Util
		/// <summary>
		/// スタイルデータ属性値展開
		/// </summary>
		/// <param name="data"></param>
		private void UpdateStyleData(TownStyleData data)
		{
			#region 建物
			// 小カテゴリリストの初期化
			if (null == data.BaseCategoryValue)
			{
				data.BaseCategoryValue = new List<TownNameSystemFuncData>();
			}
			int baseNum = Utils.EnumLength<TownBuildingBaseCategory>();
			UpdateStyleDataBase(data.BaseCategoryValue, baseNum);

			// 細カテゴリリストの初期化
			if (null == data.SubCategoryValue)
			{
				data.SubCategoryValue = new List<TownNameSystemFuncData>();
			}
			int subNum = Utils.EnumLength<TownBuildingSubCategory>();
			UpdateStyleDataBase(data.SubCategoryValue, subNum);
			#endregion
		}
		/// <summary>
		/// Makes sure the first maxNum slots are all non-null: nulls inside the existing range are
		/// replaced, and missing slots are appended. Entries beyond maxNum are left as they are.
		/// Example: with maxNum 4, the list [x, null] becomes [x, new, new, new].
		/// </summary>
		private void UpdateStyleDataBase(List<TownNameSystemFuncData> funcDataList, int maxNum)
		{
			if (funcDataList == null)
			{ return; }

			int currentNum = funcDataList.Count;
			for (int i = 0; i < maxNum; i++)
			{
				if (i < currentNum)
				{
					if (funcDataList[i] == null)
					{
						TownNameSystemFuncData funcData = new TownNameSystemFuncData();
						funcDataList[i] = funcData;
					}
				}
				else
				{
					TownNameSystemFuncData funcData = new TownNameSystemFuncData();
					funcDataList.Add(funcData);
				}
			}
		}
		private void UpdateStyleA(TownStyleData data)
		{
			TextTable table = ResourceManager.GetTextTable(ResourceManager.ETextTable.TownNameStyleA);
			// The text key is the id written as a decimal string.
			data.Name = table.GetText(data.Id.ToString());

			UpdateStyleData(data);
		}
		private void UpdateStyleB(TownStyleData data)
		{
			UpdateStyleData(data);
		}
		private void UpdateTownNameText(TownNameData data)
		{
			TextTable table = ResourceManager.GetTextTable(ResourceManager.ETextTable.TownName);
			data.Name = table.GetText(data.Id.ToString());
		}
		#endregion
	}
}
