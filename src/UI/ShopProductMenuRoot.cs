/*
 * Shop menu page that uses ShopMenuRootBase behaviour unchanged.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    public class ShopProductMenuRoot : ShopMenuRootBase
    {

    }
}
