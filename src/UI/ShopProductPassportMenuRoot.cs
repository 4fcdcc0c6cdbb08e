using UnityEngine;
using UnityEngine.UI;

namespace UI
{
/// <summary>
// 長期間まちパス用ルート
/// </summary>
public class ShopProductPassportMenuRoot : ShopProductMenuRoot
{
	/// <summary>
	/// Every field on this root is optional; each setter below does nothing when its target is left
	/// unassigned.
	/// </summary>
	public Text ExpirationDate;			//有効期限
	public Text RemainingDays;			//残り日数
	public GameObject RainingDaysBase;	//残り日数表示ベース
		
	/// <summary>
	/// 有効期限を設定
	/// </summary>
	public void SetExpirationDate( string expirationDate )
	{
		if( ExpirationDate != null ){
			ExpirationDate.text = expirationDate;
		}
	}

	/// <summary>
	/// 残り日数を設定
	/// </summary>
	public void SetReainingDays( string remainingDays )
	{
		if( RemainingDays != null ){
			RemainingDays.text = remainingDays;
		}
	}

	/// <summary>
	/// 残り日数の表示を有効化
	/// </summary>
	public void SetRamainingDaysActive( bool isActive )
	{
		// Toggles the whole base object rather than the text, so the remaining-days label and its
		// background hide together.
		if( RainingDaysBase != null ){
			RainingDaysBase.SetActive( isActive );
		}
	}	
} // class ShopProductPassportMenuRoot
} // namespace UI
