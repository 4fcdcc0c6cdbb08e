using UnityEngine;

namespace UI
{
/// <summary>
// 街デッキショップ用ルート
/// </summary>
public class ShopTownMenuRoot : ShopProductMenuRoot
{
		
} // class ShopTownMenuRoot
} // namespace UI
