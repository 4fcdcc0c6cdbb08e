/*
 * Manages the menu shown while data downloads. CreateObject creates it with
 * InstantiateSystemUiPrefab, keeps its LoadingDataMenu and hides it at once. After a scene load,
 * OnLevelWasLoaded runs Reset, which hides the menu and drops the reference. CreateObject must
 * therefore run again before LoadingDataMenuRoot can be used.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class DownloadMenu : EngineBehaviour
  {
    /// <summary>
    /// ロード待機時のデータダウンロードメニュー.
    /// </summary>
    public GameObject LoadingDataPrefab;

    public LoadingDataMenu LoadingDataMenuRoot { get; private set; }


		void Awake()
    {

		}

    void OnLevelWasLoaded(int level)
    {
      this.Reset();
    }

    public void CreateObject()
    {
      var loadingDataMenu = InstantiateSystemUiPrefab(LoadingDataPrefab);
      if (loadingDataMenu != null) {
        LoadingDataMenuRoot = loadingDataMenu.GetComponentInChildren<LoadingDataMenu>();
      }

      this.Hide();
    }

    /// <summary>
    /// リセット.
    /// </summary>
    public void Reset()
    {
      // Hide runs first, while the reference still points at the menu.
      this.Hide();
      this.LoadingDataMenuRoot = null;
    }

    /// <summary>
    /// 非表示にする.
    /// </summary>
    public void Hide()
    {
      // Does nothing when CreateObject has not run or found no LoadingDataMenu.
      if (this.LoadingDataMenuRoot != null) {
        this.LoadingDataMenuRoot.HideMenu();
      }
    }
	}
}
