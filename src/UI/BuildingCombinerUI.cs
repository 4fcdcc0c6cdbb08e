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

		/// <summary>
		/// A missing prefab gives an empty object holding the component.
		/// </summary>
		T Create<T>(GameObject prefab) where T : Component
		{
			GameObject obj = prefab != null ? Instantiate(prefab) : new GameObject(typeof(T).Name);
			obj.transform.SetParent(transform, false);
			RegisterButtons(obj);
			T root = obj.GetComponentInChildren<T>(true);
			if (root == null)
			{
				root = obj.AddComponent<T>();
			}
			return root;
		}
	}
}
