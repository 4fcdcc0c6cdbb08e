/*
 * Keeps gacha win-effect objects loaded for display. LoadMaterialData instantiates a gacha's
 * prefab as UI and records it with its GachaMenuMaterialData component under the gacha id.
 * GetMaterialData looks entries up by that id, and DeleteAllData destroys every spawned object and
 * empties the list. A loaded object stays alive until DeleteAllData runs.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

/// <summary>
/// ガチャでの当たり演出
/// </summary>
public class GachaResourceManager {

	/// <summary>
	/// マテリアルデータクラス
	/// </summary>
	public class GachaResourceData
		{
			public int GachaId;
			public GachaMenuMaterialData MaterialData;
			public GameObject GameObject;
		}

	/// <summary>
	/// 演出データリスト
	/// </summary>
	private List<GachaResourceData> materialDataList = new List<GachaResourceData>();
	
	/// <summary>
	/// 演出データ読み込み
	/// </summary>
	/// <param name="gachaId">ガチャID</param>
	/// <returns>成功ならtrue、失敗ならfalse</returns>
	public bool LoadMaterialData(int gachaId)
	{
        GameObject prefab = ResourceManager.GetGachaPrefab(gachaId);
        if (prefab == null) {
            return false;
        }
		
		GameObject data = EngineBehaviour.InstantiateUiPrefab(prefab, true);
		if (data == null) {
			return false;
		}
		
		GachaResourceData resourceData = new GachaResourceData();
		resourceData.GachaId = gachaId;
		resourceData.GameObject = data;
		// MaterialData is null when the prefab has no GachaMenuMaterialData component, and the
		// entry is still added.
		resourceData.MaterialData = data.GetComponent<GachaMenuMaterialData>();
		// Loading the same id twice adds a second entry; GetMaterialData returns the first match.
		materialDataList.Add(resourceData);

		return true;
	}
		
	/// <summary>
	/// 演出データ全削除
	/// </summary>
	public void DeleteAllData()
	{
		for (int i = 0; i < materialDataList.Count; i++)
		{
			materialDataList[i].MaterialData = null;
			if (materialDataList[i].GameObject != null)
			{
				// The null check skips objects that Unity has already destroyed elsewhere.
				Object.DestroyObject(materialDataList[i].GameObject);
				materialDataList[i].GameObject = null;
			}
			materialDataList[i] = null;
		}
		materialDataList.Clear();
	}
	
	/// <summary>
	/// 演出データ数取得
	/// </summary> 
	/// <returns>演出データ数</returns>
	public int GetMaterialDataCount()
	{
		return materialDataList.Count;
	}
	
	/// <summary>
	/// 指定ガチャIDの演出データを返す
	/// </summary>
	/// <param name="gachaId">ガチャID</param> 
	/// <returns>指定ガチャIDの演出データ（存在しなければnull）</returns>
	public GachaMenuMaterialData GetMaterialData(int gachaId)
	{	
		int index = materialDataList.FindIndex(a => a.GachaId == gachaId);
		if(index >= 0 && materialDataList[index] != null)
		{
			return materialDataList[index].MaterialData;
		}
		return null;
	}
	
}
