/*
 * Keeps building type and car definitions in two dictionaries keyed by id. The Register methods
 * add whole arrays, and the Get methods return null for an unknown id instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Machikoro
{
	/// <summary>
	/// NPCデータベース
	/// </summary>
	public class TownNpcDatabase
	{
		public Dictionary<int, TownBuildingTypeData> BuildingTypeData { get; private set; }
		public Dictionary<int, TownNpcData> CarData { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TownNpcDatabase()
		{
			this.BuildingTypeData = new Dictionary<int, TownBuildingTypeData>();
			this.CarData = new Dictionary<int, TownNpcData>();
		}

		/// <summary>
		/// 建物タイプデータ取得
		/// </summary>
		/// <param name="typeId"></param>
		/// <returns></returns>
		public TownBuildingTypeData GetBuildingTypeData(int typeId)
		{
			TownBuildingTypeData data;
			if (this.BuildingTypeData.TryGetValue(typeId, out data))
			{
				return data;
			}
			return null;
		}
		/// <summary>
		/// 車データを取得する
		/// </summary>
		/// <param name="carId"></param>
		/// <returns></returns>
		public TownNpcData GetCarData(int carId)
		{
			TownNpcData data;
			if (this.CarData.TryGetValue(carId, out data))
			{
				return data;
			}
			return null;
		}

		#region Method : Regist
		/// <summary>
		/// 建物タイプデータを登録する
		/// </summary>
		/// <param name="list"></param>
		public bool RegisterBuildingTypes(TownBuildingTypeData[] list)
		{
			foreach (TownBuildingTypeData data in list)
			{
				// Dictionary.Add throws on a repeated id, which stops registration with the
				// earlier entries already stored. The method returns true whenever it finishes.
				this.BuildingTypeData.Add(data.Id, data);
			}

			return true;
		}
		/// <summary>
		/// 車データを登録する
		/// </summary>
		/// <param name="list"></param>
		public bool RegisterCars(TownNpcData[] list)
		{
			foreach (TownNpcData data in list)
			{
				// Follows the same duplicate rule as building types.
				this.CarData.Add(data.Id, data);
			}

			return true;
		}
		#endregion
	}
}
