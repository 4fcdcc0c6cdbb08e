/*
 * Carries the item id and stock count that the item detail window reads in its FadeIn, set
 * together by Setup.
 */
using UI;

namespace UiScene
{
    /// <summary>
    /// アイテム詳細情報ウィンドウ.
    /// </summary>
    public class UiSceneItemDetaileWindowViewModel : UiSceneViewModel
    {
        public int ItemId { get; private set; }

        public int Stock { get; private set; }

        public void Setup(int itemId, int stock)
        {
            ItemId = itemId;

            Stock = stock;
        }
    }
}
