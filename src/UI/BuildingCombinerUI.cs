using System.Collections;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Card combiner menus: the background and the list with its four mode panels. HomeScene
	/// builds them once while loading, one per frame, and hides them until a combiner screen opens.
	/// </summary>
	public class BuildingCombinerUI : EngineBehaviour
	{
		public GameObject CombinerBGPrefab;
		public GameObject CombinerListPrefab;

		public BuildingCombinerBG CombinerBG { get; private set; }
		public BuildingCombinerList CombinerList { get; private set; }

		public Coroutine CreateObjectRoutine()
		{
			return StartCoroutine(CreateObject());
		}

		IEnumerator CreateObject()
		{
			if (CombinerList != null)
			{
				yield break;
			}
			// 背景
			CombinerBG = Create<BuildingCombinerBG>(CombinerBGPrefab);
			CombinerBG.gameObject.SetActive(false);
			yield return null;

			// リスト
			CombinerList = Create<BuildingCombinerList>(CombinerListPrefab);
			CombinerList.gameObject.SetActive(false);
		}

		T Create<T>(GameObject prefab) where T : Component
		{
			return CommonMenuUi.CreateRoot<T>(this, prefab);
		}
	}
}
