/*
 * Holds game progress records keyed by Id and returns them by id, or null when the id is unknown.
 * Each record's string Id2 is converted into a GameProgress value as it is registered.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Machikoro
{
public class GameProgressDatabase
{
	public GameProgressDatabase()
	{
		this.Data = new Dictionary<int, GameProgressData>();
	}

	/// <summary>
	/// データメンバ
	/// </summary>
	public Dictionary<int, GameProgressData> Data { get; private set; }

	/// <summary>
	/// 進行情報の取得
	/// </summary>
	public GameProgressData GetData(int dataId)
	{
		GameProgressData data;
		if (this.Data.TryGetValue(dataId, out data))
		{
			return data;
		}
		else return null;
	}

	/// <summary>
	/// 進行情報のセットアップ
	/// </summary>
	public bool RegisterData(GameProgressData[] list)
	{
		foreach (var data in list)
		{
			data.Progress = data.Id2.ToEnum<GameProgress>();
			// Dictionary.Add throws on a duplicate Id, so registering an overlapping array a
			// second time fails at the first repeated entry.
			this.Data.Add(data.Id, data);
		}

		return true;
	}

}
}
