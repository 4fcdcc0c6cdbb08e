/*
 * Horizontal list: turns on side mode before the base Awake builds and lays out the pool.
 */
using UnityEngine;

namespace UI
{
    public class BasicListSide : BasicListBase
    {
        public CanvasGroup ParentCanvasGroupComponent;

        protected override void Awake()
        {
            IsModeSide = true;
            base.Awake();
        }
    }
}
