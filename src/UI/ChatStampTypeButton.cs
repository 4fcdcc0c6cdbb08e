/*
 * A tab button that carries the stamp type it stands for. Selected selects it without effects and
 * does nothing if it is already selected.
 */
using UnityEngine;
using Machikoro;

namespace UI{
public class ChatStampTypeButton : ButtonBase
{
	[SerializeField]
	private ChatStampType Type;	// 種類を取り出せる
	
	// 自分の管理しているスタンプ種類をかえす
	public ChatStampType GetMyType(){	
		return Type;
	}
	
	// 外部から選択　特殊演出とかがなければ触らない
	public void Selected()
	{
	    if( IsSelected ){
	        return;
	    }
	    SetSelected( true, false, false );
	}
}
}
