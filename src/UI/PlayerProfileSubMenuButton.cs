/*
 * Holds one submenu button's state: the list gives it a data index and a ProfileButtonType, and
 * sets its label when a Title text is wired.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


using UiScene;

namespace UI {
// サブメニュー用ボタン
public class PlayerProfileSubMenuButton : EngineBehaviour{
	// ボタン番号はプロパティで定義

	public Text Title;

	public int Index {
		get;
		private set;
	}

	public ProfileButtonType ButtonType {
		get;
		private set;
	}

	void Awake() {
	}

	// ボタンデータを更新
	public void SetButtonData(int Id, ProfileButtonType type, string title) {
		ButtonType = type;
		Index = Id;
		if(Title != null) {
			Title.text = title;
		}
	}
}

}
