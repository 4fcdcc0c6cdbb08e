/*
 * Builds and owns a set of menus. CreateObjectRoutine starts a coroutine that instantiates each
 * assigned prefab in turn, finds its menu component even when inactive, passes the object to
 * RegisterButtons, hides the menu and publishes the component through a read-only property. Hide
 * closes every menu that exists. Reset hides the menus and drops the references, and it also runs
 * on each scene load.
 */
using UnityEngine;
using System.Collections;

namespace UI
{
	public class EtcMenuUi : EngineInitializeBehaviour
	{
		public GameObject OptionMenuPrefab;
		public GameObject InputCodePrefab;
		public GameObject AnotherMenuPrefab;
		public GameObject GrantCodeMenuPrefab;
		public GameObject PictureBookMenuPrefab;
		public GameObject PictureBookDetaileWindowPrefab;
		public GameObject InputNamePrefab;
		public GameObject DiamondBalancePrefab;


		public OptionMenuRoot OptionMenuRoot { get; private set; }
		public InputCodeMenu InputCodeRoot { get; private set; }
		public EtcMenuAnotherRoot AnotherMenuRoot { get; private set; }
		public GrantCodeMenu GrantCodeMenuRoot { get; private set; }
		public PictureBookMainMenu PictureBookMenuRoot { get; private set; }
		public PictureBookDetailWindowMenu PictureBookDetaileWindowRoot { get; private set; }
		public InputNameMenu InputNameRoot { get; private set; }
		public DiamondBalance DiamondBalanceRoot { get; private set; }

		void Awake() { }

		/// <summary>
		/// Unity sends OnLevelWasLoaded after a scene loads; Reset then clears every property, so
		/// CreateObjectRoutine has to run again before the menus can be reached through this class.
		/// </summary>
		void OnLevelWasLoaded(int level) {
			Reset();
		}

		public Coroutine CreateObjectRoutine()
		{
			// Returns the started Coroutine so a caller can yield on it and wait until every menu
			// has been built.
			return StartCoroutine(CreateObject());
		}

		IEnumerator CreateObject() {
			Machikoro.MachikoroClient.DispCurrentTimeLog("EtcMenuUI Instantiate Start");

			// オプション
			GameObject obj = InstantiateUiPrefab(OptionMenuPrefab);
			// A null object leaves the property at its previous value, which is null after Reset,
			// and Hide then skips it.
			if (obj != null)
			{
				// Passing true also searches inactive children, so the component is found in a
				// disabled prefab; the HideMenu call below needs the component to exist.
				OptionMenuRoot = obj.GetComponentInChildren<OptionMenuRoot>(true);
				RegisterButtons(obj);
				OptionMenuRoot.HideMenu();
			}
			Machikoro.MachikoroClient.DispCurrentTimeLog("OptionMenuRoot End");

			// 招待コード入力
			obj = InstantiateUiPrefab(InputCodePrefab);
			if (obj != null)
			{
				InputCodeRoot = obj.GetComponentInChildren<InputCodeMenu>(true);
				RegisterButtons(obj);
				InputCodeRoot.HideMenu();
			}
			Machikoro.MachikoroClient.DispCurrentTimeLog("InputCodeRoot End");

			// Yielding null resumes on the next frame, so the eight instantiations spread over
			// four frames in groups of two, three, one and two.
			yield return null;

			// 追加メニュー
			obj = InstantiateUiPrefab(AnotherMenuPrefab);
			if (obj != null)
			{
				AnotherMenuRoot = obj.GetComponentInChildren<EtcMenuAnotherRoot>(true);
				RegisterButtons(obj);
				AnotherMenuRoot.HideMenu();
			}
			Machikoro.MachikoroClient.DispCurrentTimeLog("AnotherMenuRoot End");

			// 招待コード発行
			obj = InstantiateUiPrefab(GrantCodeMenuPrefab);
			if (obj != null)
			{
				GrantCodeMenuRoot = obj.GetComponentInChildren<GrantCodeMenu>(true);
				RegisterButtons(obj);
				GrantCodeMenuRoot.HideMenu();
			}
			Machikoro.MachikoroClient.DispCurrentTimeLog("GrantCodeMenuRoot End");

			// 図鑑メニュー
			obj = InstantiateUiPrefab(PictureBookMenuPrefab);
			if (obj != null)
			{
				PictureBookMenuRoot = obj.GetComponentInChildren<PictureBookMainMenu>(true);
				RegisterButtons(obj);
				PictureBookMenuRoot.HideMenu();
			}
			Machikoro.MachikoroClient.DispCurrentTimeLog("PictureBookMenuRoot End");

			yield return null;

			// 図鑑詳細
			obj = InstantiateUiPrefab(PictureBookDetaileWindowPrefab);
			if (obj != null)
			{
				PictureBookDetaileWindowRoot = obj.GetComponentInChildren<PictureBookDetailWindowMenu>(true);
				RegisterButtons(obj);
				// Unlike the other menus, the detail window's HideMenu takes a flag; true is
				// passed here and in Hide.
				PictureBookDetaileWindowRoot.HideMenu(true);
			}
			Machikoro.MachikoroClient.DispCurrentTimeLog("PictureBookDetaileWindowRoot End");

			yield return null;

			// 名前登録リスト
			obj = InstantiateUiPrefab(InputNamePrefab);
			if (obj != null)
			{
				InputNameRoot = obj.GetComponentInChildren<InputNameMenu>(true);
				RegisterButtons(obj);
				InputNameRoot.HideMenu();
			}
			Machikoro.MachikoroClient.DispCurrentTimeLog("InputNameRoot End");

			// ダイアモンド残高
			obj = InstantiateUiPrefab(DiamondBalancePrefab);
			if (obj != null)
			{
				DiamondBalanceRoot = obj.GetComponentInChildren<DiamondBalance>(true);
				RegisterButtons(obj);
				DiamondBalanceRoot.HideMenu();
			}
			Machikoro.MachikoroClient.DispCurrentTimeLog("DiamondBalanceRoot End");
		}

		/// <summary>
		/// リセット処理
		/// </summary>
		public void Reset()
		{
			// 各メニューを開じる
			Hide();

			// 生成したオブジェクトを破棄する
			OptionMenuRoot = null;
			// Only the references are cleared; the objects already created are not destroyed here
			// and stay hidden by the Hide call above.
			InputCodeRoot = null;
			AnotherMenuRoot = null;
			GrantCodeMenuRoot = null;
			PictureBookMenuRoot = null;
			InputNameRoot = null;
			DiamondBalanceRoot = null;
			PictureBookDetaileWindowRoot = null;
		}

		protected override void Initialize() {
			base.Initialize();
		}

		/// <summary>
		/// 各メニューを閉じる
		/// </summary>
		public void Hide()
		{
			// Each menu is null-checked because it may not have been created yet, or its prefab
			// may have produced no object.
			if (OptionMenuRoot != null)
			{
				OptionMenuRoot.HideMenu();
			}
			if (InputCodeRoot != null)
			{
				InputCodeRoot.HideMenu();
			}
			if (AnotherMenuRoot != null)
			{
				AnotherMenuRoot.HideMenu();
			}
			if (GrantCodeMenuRoot != null)
			{
				GrantCodeMenuRoot.HideMenu();
			}
			if (PictureBookMenuRoot != null)
			{
				PictureBookMenuRoot.HideMenu();
			}
			if (PictureBookDetaileWindowRoot != null)
			{
				PictureBookDetaileWindowRoot.HideMenu(true);
			}
			if (InputNameRoot != null)
			{
				InputNameRoot.HideMenu();
			}
			if (DiamondBalanceRoot != null)
			{
				DiamondBalanceRoot.HideMenu();
			}
		}
	}
}
