/*
 * Holds NPC records keyed by Id, returns them by id or null, and replaces each record's Name with
 * its localized text.
 */
using System.Collections.Generic;

namespace Machikoro
{
public class NpcDatabase
{
    public NpcDatabase()
    {
        this.Data = new Dictionary<int, NpcData>();
    }

    /// <summary>
    /// データメンバ
    /// </summary>
    public Dictionary<int, NpcData> Data { get; private set; }

    /// <summary>
    /// NPC情報の取得
    /// </summary>
    public NpcData GetData(int dataId)
    {
        NpcData data;
        if (this.Data.TryGetValue(dataId, out data))
        {
            return data;
        }
        else return null;
    }

    /// <summary>
    /// NPC情報のセットアップ
    /// </summary>
    public bool RegisterData(NpcData[] list)
    {
        foreach (var data in list)
        {
            // A repeated Id makes Add throw, leaving only the earlier rows registered.
            this.Data.Add(data.Id, data);
        }

        return true;
    }

		/// <summary>
		/// ローカライズテキストを反映させます
		/// </summary>
		public void UpdateText()
	{
		var table = ResourceManager.GetTextTable(ResourceManager.ETextTable.NpcName);
		// When the name table is missing, names are left as loaded. QuestDatabase.RegisterNpcs
		// copies Name from here when it runs, so a name localized here reaches quest NPCs only if
		// this runs first.
		if (table != null)
		{
			foreach (var data in this.Data.Values)
			{
				var name = table.GetText(data.Id.ToString());
					data.Name =name;
			}
		}
	}

}
}
