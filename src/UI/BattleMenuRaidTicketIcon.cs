/*
 * Shows one raid ticket: its item id, its name from the misc item database, its icon sprite and
 * its owned count. It also plays a Normal or Select animation to show whether it is highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	//----------------------------------------------------------------------------------------------
	/**
	 *	@brief	救援チケットのアイコン.
	 */
	//----------------------------------------------------------------------------------------------
	public class BattleMenuRaidTicketIcon : EngineBehaviour
	{
		public Text NumText;			/// 数量表示テキスト
		public Animator Animator;		/// アニメーター
		public Image Icon;				/// アイコン
		public int TicketItemId { get; private set; }
		public string TicketItemName { get; private set; }

		/// <summary>
		/// These hashes use the full "Base Layer." path, so Play addresses states on that layer of
		/// the controller.
		/// </summary>
		private static readonly int AnimationNameHash_Normal = Animator.StringToHash("Base Layer.Normal");
		private static readonly int AnimationNameHash_Select = Animator.StringToHash("Base Layer.Select");

		public void SetData( int itemId, int ticketNum )
		{
			// The id is stored before the lookup, so the manager can still find this icon by
			// TicketItemId even when no item data exists and the name falls back to empty.
			TicketItemId = itemId;

			MiscItemData data = ResourceManager.MiscItemDatabase.GetData( itemId );
			if( data == null )
			{
				TicketItemName = string.Empty;
			}
			else
			{
				TicketItemName = data.Name;
			}

			if( Icon != null )
			{
				Icon.overrideSprite = ResourceManager.GetRaidTicketIconForQuest( itemId );
			}

			if( NumText != null )
			{
				NumText.text = ticketNum.ToString();
			}
		}

		/// <summary>
		/// 選択状態アニメーション.
		/// </summary>
		public void SetSelected( bool isSelect )
		{
			if( Animator == null )
			{
				return;
			}

			if( isSelect )
			{
				Animator.Play( AnimationNameHash_Select );
			}
			else
			{
				Animator.Play( AnimationNameHash_Normal );
			}
		}
	}
}
