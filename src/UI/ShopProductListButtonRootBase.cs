/*
 * Wraps a list cell: SetEnable sets the button's interactable state, and Update runs each frame to
 * hide ButtonRoot while the object's world y is outside plus or minus half the virtual screen
 * height.
 */
using UnityEngine;

namespace UI
{
    public class ShopProductListButtonRootBase : EngineBehaviour
    {
        public GameObject ButtonRoot;
        public ShopProductListButtonBase ButtonScript;
        public ButtonBase Button;
        private RectTransform trans;

        public virtual void SetEnable(bool isEnabled)
        {
            if (Button != null)
            {
                Button.interactable = isEnabled;
            }
        }

        public virtual void Update()
        {
            if (trans == null)
            {
                // Cached on the first Update, so the RectTransform is fetched only once.
                trans = base.GetComponent<RectTransform>();
            }

            float  halfHeight = Engine.ScreenManager.VirtualGameHeight * 0.5f;

            // Example: with a virtual height of 1136, a y below -568 or above 568 hides the cell.
            bool flag = trans.position.y < -halfHeight || (trans.position.y > halfHeight);

            // 選択画面から出る際に wrap-around が発生するため
            // 表示オブジェクトは、ボトム外(マイナス)に行った場合 非表示とする
            if (flag)
            {
                ButtonRoot.SetActive(false);
            }
            else if (!flag)
            {
                ButtonRoot.SetActive(true);
            }
        }

    }

}
