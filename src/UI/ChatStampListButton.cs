/*
 * Displays one chat stamp. SetDispData keeps the stamp data so GetStampData can return it, and
 * shows the sprite that ResourceManager finds by the stamp's texture name. SetButtonEnabled
 * switches whether the button can be pressed.
 */
using UnityEngine;
using Machikoro;
using UnityEngine.UI;

namespace UI{
public class ChatStampListButton : EngineBehaviour
{
	[SerializeField]
	private Image stamp;	// spriteからセットする
	[SerializeField]
	private ButtonBase button;
	
	private ChatStampData data;

	// 初期化
	public void SetDispData( ChatStampData data )
	{
		this.data = data;

		this.stamp.overrideSprite  = GetSprite( data.TextureName );
	}
	
	// スタンプデータ取得
	public ChatStampData GetStampData() {
		return data;
	}

	/// <summary>
	/// ボタンの有効状態を設定
	/// </summary>
	/// <param name="set">If set to <c>true</c> set.</param>
	public void SetButtonEnabled( bool set ){
		this.button.interactable = set;
	}	

	// スプライトデータからスプライトを取得
	private Sprite GetSprite( string name )
	{
		return ResourceManager.GetChatStamp( name );
	}
}
}
