/*
 * Event-shop cell wrapper that adds nothing to ShopProductListButtonRootBase.
 */
using UnityEngine;

namespace UI
{
    public class ShopEventProductListButtonRoot : ShopProductListButtonRootBase
    {

    }
}
