/*
 * Heart shop view model. Setup forwards the previous scene id and passes the heart shop type as
 * both type arguments of the shared setup.
 */
namespace UiScene
{
	public class ShopMenuHeartViewModel : ShopMenuViewModel
	{
		/************************************************************************//**
		* @brief コンストラクタ
		****************************************************************************/
		public ShopMenuHeartViewModel()
        {
        }

        public override void Setup(int prevSceneId)
        {
            this.Setup(prevSceneId, Machikoro.ShopType.Heart, Machikoro.ShopType.Heart);
        }
    }
}
