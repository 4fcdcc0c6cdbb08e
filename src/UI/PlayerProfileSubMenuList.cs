/*
 * Shows profile submenu entries in a scrolling list built from a fixed pool of row objects. Reset
 * stores the data list, sizes the list to its count and fills rows from entry 0. UpdateObjects
 * refills the same rows for a new top index. Awake caches one button per pooled row, so a row and
 * its button share a slot index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI {
// サブメニューリスト
public class PlayerProfileSubMenuList : BasicList {
	private PlayerProfileSubMenuButton[] buttonScriptList;
	private List<UiScene.ProfileButtonData> buttonList;

	// リストのアイテム数を指定して、サイズを動的に変えるリストを再生成
	public void Reset(List<UiScene.ProfileButtonData> dataList) {
		buttonList = dataList;
		int size = buttonList.Count;

		ResetList(size);
		UpdateObjects(0);
	}

	public void SetVisible(bool visible) {
		gameObject.SetActive(visible);
	}

	protected override void Awake() {
		base.Awake();

		// 初期化しておかないとNull参照エラーが出るので
		buttonScriptList = new PlayerProfileSubMenuButton[objectList.Length];

		for(int i = 0; i < buttonScriptList.Length; i++) {
			// Passing true also finds buttons under inactive objects, so rows hidden earlier still
			// get a button.
			buttonScriptList[i] = objectList[i].GetComponentInChildren<PlayerProfileSubMenuButton>(true);
		}
		RegisterButtons(this.gameObject);
	}

	protected override void Update() {
		base.Update();
	}

	protected override void Initialize() {
		base.Initialize();
		RegisterButtons(this.gameObject);
	}

	// ボタン番号が一番上に来るように、ボタンの情報を更新する
	protected override void UpdateObjects(int topIndex) {
		if(buttonList == null || objectList == null) {
			return;
		}
		// objectListのサイズで処理する(一画面に表示可能な個数で処理)
		int objIndex = 0;
		// With 4 rows, 6 entries and topIndex 3, entries 3 to 5 fill rows 0 to 2 and row 3 is
		// hidden.
		for(int i = topIndex, end = topIndex + objectList.Length; i < end; ++i) {
			// リストが有効かを判定
			if(i >= this.ObjectListNum) {
				objectList[objIndex].SetActive(false);
				objIndex++;
			}
			else {
				objectList[objIndex].SetActive(true);
				var btn = buttonScriptList[objIndex];
				// 該当するボタンを取得して、そのボタンをセットしたボタンが押されたらコマンドを実行するように登録する
				var data = buttonList[i];
				btn.SetButtonData(i, data.buttonType, data.title);

				objIndex++;
			}
		}
	}
}

}
