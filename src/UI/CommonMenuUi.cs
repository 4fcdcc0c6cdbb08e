using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// Menus shared by the menu scenes: the title banner, card list, dice select, sort window,
	/// shop windows and team windows. UIManager keeps one across scene loads until
	/// ClearCommonMenuUi; SceneBase builds its windows with CreateObjectRoutine, one per frame.
	/// </summary>
	public class CommonMenuUi : EngineBehaviour
	{
		public GameObject TitleMenuPrefab;
		public GameObject CardListWindowPrefab;
		public GameObject DiceSelectMenuPrefab;
		public GameObject SortWindowPrefab;
		public GameObject TeamCardWindowPrefab;
		public GameObject TeamBuildingListWindowPrefab;
		public GameObject HeartMenuPrefab;
		public GameObject DiamondMenuPrefab;
		public GameObject GoldMenuPrefab;
		public GameObject TutorialPresentCardUIPrefab;
		public GameObject BGToWindowPrefab;
		public GameObject HomeUiBGPrefab;

		public TitleMenuRoot TitleMenuRoot { get; private set; }
		public CardListRoot CardListWindow { get; private set; }
		public DiceSelectMenuRoot DiceSelectMenuRoot { get; private set; }
		public SortWindow SortWindow { get; private set; }
		public TeamBuildingWindow TeamCardWindow { get; private set; }
		public TeamBuildingListWindow TeamBuildingListWindow { get; private set; }
		public ShopProductMenuRoot HeartMenuRoot { get; private set; }
		public ShopProductMenuRoot DiamondMenuRoot { get; private set; }
		public GoldMenuRoot GoldMenuRoot { get; private set; }
		public TutorialPresentCardUI TutorialPresentCardUIRoot { get; private set; }
		public GameObject BGToWindowRoot { get; private set; }
		public GameObject HomeUiBGRoot { get; private set; }

		/// <summary>
		/// True once every window has been built.
		/// </summary>
		public bool Loaded { get; private set; }

		/// <summary>
		/// Objects built here, destroyed by KillObjects.
		/// </summary>
		private readonly List<GameObject> objects = new List<GameObject>();

		/// <summary>
		/// Returns the Coroutine so a caller can yield on it and go on only after every window has
		/// been built.
		/// </summary>
		public Coroutine CreateObjectRoutine()
		{
			return StartCoroutine(CreateObject());
		}

		IEnumerator CreateObject()
		{
			if (Loaded)
			{
				yield break;
			}
			// タイトル
			TitleMenuRoot = Create<TitleMenuRoot>(TitleMenuPrefab);
			TitleMenuRoot.HideMenu(true);
			yield return null;

			// カードリスト
			CardListWindow = Create<CardListRoot>(CardListWindowPrefab);
			CardListWindow.HideList(false);
			yield return null;

			// ダイス選択
			DiceSelectMenuRoot = Create<DiceSelectMenuRoot>(DiceSelectMenuPrefab);
			DiceSelectMenuRoot.HideMenu();
			yield return null;

			// ソート
			SortWindow = Create<SortWindow>(SortWindowPrefab);
			SortWindow.HideMenu();
			yield return null;

			// チーム
			TeamCardWindow = Create<TeamBuildingWindow>(TeamCardWindowPrefab);
			TeamCardWindow.HideMenu();
			TeamBuildingListWindow = Create<TeamBuildingListWindow>(TeamBuildingListWindowPrefab);
			TeamBuildingListWindow.HideMenu();
			yield return null;

			// ショップ
			HeartMenuRoot = Create<ShopProductMenuRoot>(HeartMenuPrefab);
			HeartMenuRoot.HideMenu();
			DiamondMenuRoot = Create<ShopProductMenuRoot>(DiamondMenuPrefab);
			DiamondMenuRoot.HideMenu();
			GoldMenuRoot = Create<GoldMenuRoot>(GoldMenuPrefab);
			GoldMenuRoot.HideMenu();
			yield return null;

			// チュートリアル
			TutorialPresentCardUIRoot = Create<TutorialPresentCardUI>(TutorialPresentCardUIPrefab);
			TutorialPresentCardUIRoot.HideMenu();

			// 背景
			BGToWindowRoot = Create<Transform>(BGToWindowPrefab).gameObject;
			BGToWindowRoot.SetActive(false);
			HomeUiBGRoot = Create<Transform>(HomeUiBGPrefab).gameObject;
			HomeUiBGRoot.SetActive(false);

			Loaded = true;
		}

		T Create<T>(GameObject prefab) where T : Component
		{
			T root = CreateRoot<T>(this, prefab);
			objects.Add(root.gameObject);
			return root;
		}

		/// <summary>
		/// Instantiates a menu prefab under its owner, registers its buttons and returns its root
		/// component. A missing prefab gives an empty object holding the component, so callers
		/// never get null.
		/// </summary>
		public static T CreateRoot<T>(EngineBehaviour owner, GameObject prefab) where T : Component
		{
			GameObject obj = prefab != null ? Instantiate(prefab) : new GameObject(typeof(T).Name);
			obj.transform.SetParent(owner.transform, false);
			owner.RegisterButtons(obj);
			T root = obj.GetComponentInChildren<T>(true);
			if (root == null)
			{
				root = obj.AddComponent<T>();
			}
			return root;
		}

		/// <summary>
		/// Hides every window. hidesBG also turns the backgrounds off.
		/// </summary>
		public void Hide(bool hidesBG = false)
		{
			if (TitleMenuRoot != null)
			{
				TitleMenuRoot.HideMenu(true);
			}
			if (CardListWindow != null)
			{
				CardListWindow.HideList(false);
			}
			if (DiceSelectMenuRoot != null)
			{
				DiceSelectMenuRoot.HideMenu();
			}
			if (SortWindow != null)
			{
				SortWindow.HideMenu();
			}
			if (TeamCardWindow != null)
			{
				TeamCardWindow.HideMenu();
			}
			if (TeamBuildingListWindow != null)
			{
				TeamBuildingListWindow.HideMenu();
			}
			if (TutorialPresentCardUIRoot != null)
			{
				TutorialPresentCardUIRoot.HideMenu();
			}
			if (hidesBG)
			{
				if (BGToWindowRoot != null)
				{
					BGToWindowRoot.SetActive(false);
				}
				if (HomeUiBGRoot != null)
				{
					HomeUiBGRoot.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Destroys every window built here; the menu must be built again before use.
		/// </summary>
		public void KillObjects()
		{
			StopAllCoroutines();
			for (int i = 0; i < objects.Count; ++i)
			{
				if (objects[i] != null)
				{
					Destroy(objects[i]);
				}
			}
			objects.Clear();
			TitleMenuRoot = null;
			CardListWindow = null;
			DiceSelectMenuRoot = null;
			SortWindow = null;
			TeamCardWindow = null;
			TeamBuildingListWindow = null;
			HeartMenuRoot = null;
			DiamondMenuRoot = null;
			GoldMenuRoot = null;
			TutorialPresentCardUIRoot = null;
			BGToWindowRoot = null;
			HomeUiBGRoot = null;
			Loaded = false;
		}
	}
}
