using UnityEngine;
using Machikoro;

namespace UI{
/// <summary>
/// Thin wrapper that forwards to the ChatStampListButton under one pooled list entry.
/// </summary>
public class ChatStampListButtonRoot : EngineBehaviour
{
    // AssetReference
    [SerializeField]
    private GameObject ItemRoot;        

    [SerializeField]
    private ChatStampListButton buttonScript;
    
    // データセット
    public void SetDispData( ChatStampData data ){
        buttonScript.SetDispData( data );
    }
    
	/// <summary>
	/// ボタンの有効状態を設定
	/// </summary>
	/// <param name="set">If set to <c>true</c> set.</param>
	public void SetButtonEnabled( bool set ){
	   buttonScript.SetButtonEnabled( set );
	}
	
	/// <summary>
	/// ボタンを取得
	/// </summary>
	public ChatStampListButton GetButton()
	{
	   return buttonScript;
	}    
}
}
