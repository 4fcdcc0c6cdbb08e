using Machikoro;

namespace UI
{
	/// <summary>
	/// ショップ全体の品揃えリストのリストクラス
	/// </summary>
	public class ShopEventProductList : ShopProductList
	{
		
	}
}
