/*
 * Builds one row of the mail and present list. DispData flattens either a PresentViewModel or a
 * MailViewModel into one display record, and the row copies that record into its icon, title,
 * date, new badge and button label. Awake creates a MailPresentIcon from a prefab under
 * PresentIconRoot, so SetDispData depends on Awake having run. Update hides the inner ButtonRoot
 * while the row's y position lies outside half the virtual screen height, and shows it again once
 * it is back inside.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	public class MailListButtonRoot : EngineBehaviour
	{
		/// <summary>
		/// Read-only after construction; the present-only fields keep their default values when the
		/// record comes from mail.
		/// </summary>
		public class DispData
		{
			public enum Kind
			{
				Present,
				Mail
			}
			
			/// <summary>
			/// Present records are never marked new, and the avatar id is mapped through the card
			/// database rather than copied directly.
			/// </summary>
			public DispData( PresentViewModel model )
			{
				Id = model.Id;
				AvatarId = GetAvatarId( model.AvatarId );
				SendAt = MachikoroClient.GetLastUpdateTimeString( model.SendAt );
				
				Title = model.Title;
				Sender = model.Sender;
				
				DataKind = Kind.Present;
				
				PresentType = model.Item.Type;
				PresentCount = model.Item.Num;
				PresentId = model.Item.Id;
				
				New = false;
			}
			
			/// <summary>
			/// Mail records leave PresentType, PresentCount and PresentId at their defaults, and
			/// take New from the model.
			/// </summary>
			public DispData( MailViewModel model )
			{
				Id = model.Id;
				AvatarId = GetAvatarId( model.AvatarId );
				SendAt = MachikoroClient.GetLastUpdateTimeString( model.SendAt );
				
				Title = model.Title;
				Sender = model.Sender;
				
				DataKind = Kind.Mail;
				
				New = model.New;
			}
			
			
			public ulong Id { get; private set; }
			public int AvatarId { get; private set; }
			public string SendAt { get; private set; }
			public string Title { get; private set; }
			public string Sender { get; private set; }
			public Kind DataKind { get; private set; }
			
			public ItemType PresentType { get; private set; }
			public int PresentCount { get; private set; }
			public int PresentId { get; private set; }
			
			public bool New { get; private set; }
			
			
			private int GetAvatarId( int avatarCardId )
			{
				return ResourceManager.CardDatabase.GetAvatarId( avatarCardId );
			}
		}
		
		
		public GameObject ButtonRoot;
		public MailListButton ButtonScript;
		public Image Icon;
		public Text Title;
		public Text Date;
		public Text ButtonText;
		public GameObject NewIcon;
		public GameObject PresentIconRoot;
		public GameObject PresentIconPrefab;
		
		private MailPresentIcon presentIcon = null;
		/// <summary>
		/// SetOpenButtonStatus reads the kind from this field, so it stays null until SetDispData
		/// has run.
		/// </summary>
		private DispData dispData = null;
		private RectTransform trans=null;
		
		///
		/// Monobehavior methods
		///
		private void Awake()
		{
			var obj = InstantiatePrefab( PresentIconPrefab, PresentIconRoot );
			presentIcon = obj.GetComponent<MailPresentIcon>();
			presentIcon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
		
		private void Update()
		{
			if(trans==null){
				trans = GetComponent<RectTransform>();
			}
			// Example: with a virtual height of 1136, the threshold is 568, so a row with y below
			// -568 or above 568 is hidden.
			float threshold=Engine.ScreenManager.VirtualGameHeight*0.5f;
			bool offScreen=(trans.position.y < -threshold || trans.position.y > threshold);
			
			if(offScreen){
				ButtonRoot.SetActive(false);
			}else if(!offScreen){
				ButtonRoot.SetActive(true);
			}
		}
		
		
		
		public void SetDispData( DispData data )
		{
			dispData = data;
			
			ButtonScript.SetDataId( data.Id );
			
			// アイコン画像
			if( Icon != null )
			{
				// A zero or negative avatar id hides the icon instead of loading an image.
				if( data.AvatarId <= 0 )
				{
					Icon.gameObject.SetActive( false );					
				}
				else
				{
					Icon.gameObject.SetActive( true );					
					Icon.overrideSprite = ResourceManager.GetAvatarBustImage( data.AvatarId );					
				}
			}
			
			// タイトル
			if( Title != null )
			{
				Title.text = data.Title;
			}
			
			// 日付・時間
			if( Date != null )
			{
				Date.text = data.SendAt;
			}
			
			// プレゼント情報
			presentIcon.SetDispData( dispData );
			
			
			// New文字
			NewIcon.SetActive( data.New );
			// Unread mail (New true) gets the unread label, and opened mail gets the read label.
			SetOpenButtonStatus(!data.New);
		}
		
		
		/// <summary>
		/// Must be called after SetDispData, because dispData is read without a null check.
		/// </summary>
		public void SetOpenButtonStatus(bool isOpened)
		{
			if(ButtonText==null){
				return;
			}
			
			// ボタン状態
			if( dispData.DataKind != DispData.Kind.Mail )
			{
				ButtonText.text = ResourceManager.CommonTextTable.GetText ("MailGetPresent");
			}
			else
			{
				if( isOpened )
				{
					ButtonText.text = ResourceManager.CommonTextTable.GetText ("MailRead");
				}
				else
				{
					ButtonText.text = ResourceManager.CommonTextTable.GetText ("MailUnread");
				}
			}
		}
	}
}
