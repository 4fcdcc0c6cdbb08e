/*
 * Holds the name and comment for a new team board; Setup clears both to empty strings, and the
 * create view fills them from its input before sending.
 */
using UI;
using UiScene;
using UnityEngine;

namespace UiScene
{
	// =============================================================
	// クラス：チーム掲示板作成画面モデル
	// =============================================================
	public class TeamBoardCreateMenuViewModel : UiSceneViewModel {
		public string boardName { get; set; }
		public string boardComment { get; set; }

		public void Setup() {
			this.boardName = string.Empty;
			this.boardComment = string.Empty;
		}
	}
}
