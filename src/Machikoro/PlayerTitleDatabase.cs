using System.Collections.Generic;
using UnityEngine;

namespace Machikoro
{
    /// <summary>
    /// Builds a map of player titles keyed by Id. It fills each title's Name and Help from the
    /// localized tables as it is added, then returns titles by id, or null. DataMap is null until
    /// Setup runs.
    /// </summary>
    public class PlayerTitleDatabase
    {
		public PlayerTitleDatabase()
		{
		}

        /// <summary>
        /// データメンバ
        /// </summary>
        public Dictionary<int, PlayerTitleData> DataMap { get; private set; }

		/// <summary>
		/// 称号情報の取得
		/// </summary>
		public PlayerTitleData GetPlayerTitleData(int id)
		{
			PlayerTitleData data;
			if (this.DataMap.TryGetValue(id, out data))
			{
				return data;
			}
			else return null;
		}

        /// <summary>
        /// 称号情報のセットアップ
        /// </summary>
        public bool Setup(PlayerTitleData[] list)
        {
            // Every Setup starts a new map, discarding titles from any earlier call.
            this.DataMap = new Dictionary<int, PlayerTitleData>();

			for (var i = 0; i < list.Length; i++)
			{
				var data = list[i];
				// Text is set before storing. The ref makes the change reach the local before it
				// is added, which matters if PlayerTitleData is a value type.
				this.UpdateText(ref data);
				this.DataMap.Add(data.Id, data);
			}

            return true;
        }

        private void UpdateText(ref PlayerTitleData data)
        {
            // Both tables are fetched again for each title, keyed by the id as text.
            TextTable tt_name = ResourceManager.GetTextTable(ResourceManager.ETextTable.PlayerTitleName);
            TextTable tt_help = ResourceManager.GetTextTable(ResourceManager.ETextTable.PlayerTitleHelp);
            string data_id = data.Id.ToString();
            string name = tt_name.GetText(data_id);
            string help = tt_help.GetText(data_id);
            data.Name = name;
            data.Help = help;
        }
    }
}
