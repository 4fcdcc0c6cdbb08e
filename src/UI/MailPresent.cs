/*
 * Shows the detail of one present. Awake instantiates a MailPresentIcon prefab under
 * PresentIconRoot and zeroes its anchored position, and SetData forwards a DispData to that icon,
 * so SetData must come after Awake.
 */
using UnityEngine;
using DG.Tweening;

using UiScene;
using Machikoro;


namespace UI
{
	public class MailPresent : EngineBehaviour
	{
		public GameObject PresentIconRoot;
		public GameObject PresentIconPrefab;
		private MailPresentIcon presentIcon = null;
		
		// ManagedUI
		[SerializeField]
		private ManagedUI managedUI;
		
		public void ShowMenu()
		{
			this.gameObject.SetActive(true);
		}
		
		public void HideMenu()
		{
			this.gameObject.SetActive(false);
		}
		
		public void SetData( MailListButtonRoot.DispData dispData )
		{
			presentIcon.SetDispData( dispData );
		}
		
		private void Awake()
		{
			GameObject obj = InstantiatePrefab( PresentIconPrefab, PresentIconRoot );
			
			// Searches children, inactive ones included, so the icon component does not have to
			// sit on the prefab root.
			presentIcon = obj.GetComponentInChildren<MailPresentIcon>( true );
			presentIcon.GetComponentInChildren<RectTransform>( true ).anchoredPosition = Vector2.zero;
		}
		
		public void SetAllButtonInterracterble( bool flg )
		{
			managedUI.SetButtonsEnable( flg );
		}
	}
}
