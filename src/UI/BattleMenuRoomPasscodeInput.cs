/*
 * Shows the room passcode panel in one of three layouts (search, create, or entry-and-create) and
 * sets a help text formatted with passCount. Show activates the panel, leaves both room buttons
 * non-interactable and plays the In animation; Hide only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	//----------------------------------------------------------------------------------------------
	/**
	 *	@brief	部屋パスコード入力.
	 */
	//----------------------------------------------------------------------------------------------
	public class BattleMenuRoomPasscodeInput : EngineBehaviour
	{
		//---------------------------------------------
		// enum
		//---------------------------------------------
		public enum ViewMode
		{
			SearchRoom        = 0,
			CreateRoom        = 1,
			EntryAndCreateRoom = 2
		}

		//---------------------------------------------
		// パブリックメンバ変数
		//---------------------------------------------
		public Text RoomPasscodePlaceholder;
		public Text RoomPasscodeText;
		public ButtonBase SearchRoomButton;
		public ButtonBase CreateRoomButton;
		public Animator animator;
		public Text HelpText;
		public GameObject SearchRoomObject;
		public GameObject CreateRoomObject;
		public GameObject EntryAndCreateRoomObject;
		
		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		
		//---------------------------------------------
		// Awake
		//---------------------------------------------
		private void Awake()
		{
		}

		/// <summary>
		/// Exactly one of the three layout objects is active for a given mode; missing objects are
		/// skipped.
		/// </summary>
		public void SetViewMode( ViewMode mode, int passCount )
		{
			if( SearchRoomObject != null )
			{
				SearchRoomObject.SetActive( mode == ViewMode.SearchRoom );
			}

			if( CreateRoomObject != null )
			{
				CreateRoomObject.SetActive( mode == ViewMode.CreateRoom );
			}

			if( EntryAndCreateRoomObject != null )
			{
				EntryAndCreateRoomObject.SetActive( mode == ViewMode.EntryAndCreateRoom );
			}

			// Search mode uses the EnterRoomID text, while both create modes share
			// SettingPasswordInfo. Each is formatted with passCount.
			if( mode == ViewMode.SearchRoom )
			{
				if( HelpText != null )
				{
					HelpText.text = ResourceManager.CommonTextTable.GetFormatText( "EnterRoomID", passCount );
				}
			}
			else
			{
				if( HelpText != null )
				{
					HelpText.text = ResourceManager.CommonTextTable.GetFormatText( "SettingPasswordInfo", passCount );
				}
			}
		}

		//---------------------------------------------
		// 表示
		//---------------------------------------------
		public void Show()
		{
			gameObject.SetActive( true );
			// Both buttons end this block non-interactable. Neither is null-checked, so both must
			// be assigned.
			SearchRoomButton.interactable = true;
			SearchRoomButton.interactable = false;

			CreateRoomButton.interactable = true;
			CreateRoomButton.interactable = false;

			// The animator is optional; without it the panel simply appears.
			if( animator != null )
			{
				animator.Play( AnimationNameHash_In );
			}
		}
		
		//---------------------------------------------
		// 非表示
		//---------------------------------------------
		public void Hide()
		{
			gameObject.SetActive( false );
		}
	}
}
