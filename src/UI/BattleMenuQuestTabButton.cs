/*
 * Switches the battle menu tab button between its on and off sprites. When the button becomes
 * selected, it also slides a shared cursor object sideways onto this button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	//----------------------------------------------------------------------------------------------
	/**
	*	@brief	バトルメニュー 受注クエスト / クエストリスト 切替.
	*/
	//----------------------------------------------------------------------------------------------
	public class BattleMenuQuestTabButton : ButtonBase
	{
		public Image ImageRoot;
		public Sprite OnImage;
		public Sprite OffImage;

		/// <summary> 選択中のカーソル移動オブジェクト </summary>
		public GameObject SelectButtonRoot;

		public override void SetSelected( bool set, bool soundOn = false, bool isRefresh = false )
		{
			base.SetSelected( set, soundOn, isRefresh );

			if( ImageRoot == null )
			{
				return;
			}

			// The on sprite is used when the base class reports the button selected or when
			// selection is being requested. The cursor keeps its own y and z and only takes this
			// button's world x.
			if( IsSelected || set )
			{
				ImageRoot.overrideSprite = OnImage;

				if( SelectButtonRoot != null )
				{
					Vector3 position = SelectButtonRoot.transform.position;
					position.x = gameObject.transform.position.x;
					SelectButtonRoot.transform.position = position;
				}
			}
			else
			{
				ImageRoot.overrideSprite = OffImage;
			}
		}
	}
}
