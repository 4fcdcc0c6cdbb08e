/*
 * List cell wrapper that adds nothing to ShopProductListButtonRootBase.
 */
using UnityEngine;

namespace UI
{
    public class ShopProductListButtonRoot : ShopProductListButtonRootBase
    {

    }

}
