/*
 * Supplies the edit field's initial text by reading the player's current comment from client data
 * on every access.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UiScene
{
	/// <summary>コメント編集 画面 の情報</summary>
	public class EditCommentMenuViewModel : UiSceneViewModel
	{
		
		public EditCommentMenuViewModel() {}
		
		public string DefaultComment { get { return MachikoroClient.ViewModel.PlayerInfo.Comment; } }
		
		public void Setup() {}
		
	}
}
