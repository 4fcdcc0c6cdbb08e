/*
 * Uses one item through a single request that brings back the player's state and the item's
 * remaining count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// アイテムを使い、その結果 (プレイヤーの状態と残りの数) を取り込む
    /// </summary>
    public class ItemsItemIdUseApiTask : AppWebApiTask
    {
        public ItemsItemIdUseApiTask(int itemId)
        {
            this.ItemId = itemId;
        }

        /// <summary>
        /// The only value the request needs, and it is sent unchanged.
        /// </summary>
        public int ItemId { get; private set; }

        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            return RunSteps(new Func<WebApiBase>[] {
                () => new ItemsItemIdUse(ItemId),
            });
        }
    }
}
