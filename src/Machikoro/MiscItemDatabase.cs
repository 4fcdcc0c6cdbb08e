/*
 * Loads item rows into a map keyed by ItemId and resolves each row's type string into a
 * MiscItemType. While loading, it also records the plain dice that stands in when the player owns
 * none. UpdateText then overwrites each item's Name and Help from the localized tables. Setup must
 * run before GetData or UpdateText, since DataMap stays null until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Machikoro.Model;

namespace Machikoro
{
    /// <summary>
    /// アイテムのデータ.
    /// </summary>
    [Serializable]
    public class MiscItemData
    {
        public int ItemId;              // ID.
		public string ItemId2;			// ID.
        public int SortKey;             // ソートキー.
        public string FileName;         // 画像ファイル名.
        public string Name;				// アイテムの名前.
		public string SubItemType;	// アイテムの種類 (文字列).
		public int SubItemOption;		// アイテムオプション。
		public bool CanUse;				// プレイヤが使用可能かどうか.
		public bool Hides;				// 「所有している数」として見えるか(false:見えない true:見える).
		public MiscItemType MiscItemType;	// 変換されたアイテムの種類.
		public string Help;				// アイテムのヘルプ情報(抜粋).
    }

    /// <summary>
    /// アイテムのデータベース.
    /// </summary>
    public class MiscItemDatabase
    {
		public MiscItemDatabase()
		{
		}

		/// <summary>
		/// デフォルトのダイス (所有していない場合).
		/// </summary>
		public MiscItemViewModel DefaultDice { get; private set; }

        /// <summary>
        /// データメンバ
        /// </summary>
		public Dictionary<int, MiscItemData> DataMap { get; private set; }

		/// <summary>
		/// アイテム情報の取得
		/// </summary>
		public MiscItemData GetData(int id)
		{
			MiscItemData data;
			if (this.DataMap.TryGetValue(id, out data))
			{
				return data;
			}
			else return null;
		}

        /// <summary>
        /// アイテム情報のセットアップ
        /// </summary>
        public bool Setup(MiscItemData[] list)
        {
			// Each Setup builds a fresh map, so a second call drops earlier items, but DefaultDice
			// keeps its old value unless the new list has its own plain dice.
			this.DataMap = new Dictionary<int, MiscItemData>();

			for (var i = 0; i < list.Length; i++)
			{
				var data = list[i];
                data.MiscItemType = data.SubItemType.ToEnum<MiscItemType>();
                // A repeated ItemId makes Add throw, leaving the map holding only the rows before
                // it.
                this.DataMap.Add(data.ItemId, data);

                // The dice check compares the raw string with the enum name, not the converted
                // MiscItemType. Option 0 marks the plain dice, and if several rows match, the last
                // one wins.
                if (data.SubItemType == MiscItemType.Dice.ToString())
                {
					// 通常のダイス.
					if (data.SubItemOption == 0)
					{
						// The view model holds only the id, so the dice's other fields come from
						// elsewhere.
						this.DefaultDice = new MiscItemViewModel(new MiscItemModel { id = data.ItemId });
					}
				}
			}

            return true;
        }
        /// <summary>
        /// ローカライズテキストを反映させます
        /// </summary>
        public void UpdateText()
        {
            TextTable arm_name = ResourceManager.GetTextTable(ResourceManager.ETextTable.ItemName);
            TextTable arm_help = ResourceManager.GetTextTable(ResourceManager.ETextTable.ItemHelp);

            Dictionary<int, MiscItemData>.ValueCollection values = this.DataMap.Values;
            foreach (MiscItemData data in values)
            {
                // Both tables are keyed by the item id as text, for example "105" for ItemId 105.
                // Every stored item gets Name and Help replaced.
                string data_id = data.ItemId.ToString();
                string name = arm_name.GetText(data_id);
                string help = arm_help.GetText(data_id);
                data.Name = name;
                data.Help = help;
            }
        }
    }
}
