/*
 * Maps train ids to TrainData and finds trains either by id or by FileName used as a key name. The
 * dictionary is null until Setup runs, so every other member needs Setup to have run first.
 * Calling Setup again replaces all the data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Machikoro
{
	/// <summary>
	/// 列車データベース
	/// </summary>
	public class TrainDatabase {

		private Dictionary<int, TrainData> dictionary;

		public int TrainCount
		{
			get { return dictionary.Count; }
		}

		/// <summary>
		/// 列車データを取得する
		/// </summary>
		/// <param name="id">列車ID</param>
		/// <returns>列車データ</returns>
		public TrainData GetTrainData(int id)
		{
			TrainData value;

			if ( dictionary.TryGetValue( id, out value ) )
			{
				return value;
			}

			return null;
		}

		/// <summary>
		/// 列車データを取得する
		/// </summary>
		/// <param name="keyName">キー名</param>
		/// <returns>列車データ</returns>
		public TrainData GetTrainData( string keyName )
		{
			// Skips null values and returns the first train whose FileName matches; dictionary
			// enumeration order is not defined.
			foreach( TrainData train in dictionary.Values )
			{
				if ( train == null )
				{
					continue;
				}

				if ( train.FileName == keyName )
				{
					return train;
				}
			}

			return null;
		}

		/// <summary>
		/// キー名から列車IDを返す
		/// </summary>
		/// <param name="keyName">キー名</param>
		/// <returns>列車ID。見つからなかった場合は-1が返る</returns>
		public int GetTrainIdFromKeyName( string keyName )
		{
			// Tries only ids 1 to Count, so a train is found only if its id falls in that range.
			// With ids 1, 2 and 5, the train with id 5 is never reached. Returns -1 when nothing
			// matches.
			for (int i = 1; i <= dictionary.Count; i++) {
				TrainData data = GetTrainData (i);
				if (data == null) {
					continue;
				}

				if (data.FileName == keyName) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 列車データベースをセットアップする
		/// </summary>
		/// <param name="list">一覧</param>
		/// <returns>結果(trueで成功)</returns>
		public bool Setup( TrainData[] list )
		{
			dictionary = new Dictionary<int, TrainData>();
			foreach ( TrainData train in list )
			{
				// Throws on a repeated id.
				dictionary.Add( train.Id, train );
			}

			return true;
		}

	}
}
