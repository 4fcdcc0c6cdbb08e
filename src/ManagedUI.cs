/*
 * Registers itself with the UIManager singleton on Start, and lets callers toggle the
 * interactivity of an optional CanvasGroup.
 */
using UnityEngine;


public class ManagedUI : EngineBehaviour {
	public EUITag Tag;
	
	public CanvasGroup CanvasGroupComponent;

	void Start () {
		EngineSingleton<UIManager>.Instance.AddToMangedList( this );
	}
	
	public void SetButtonsEnable(bool set)
	{
		if( CanvasGroupComponent != null )
		{
			CanvasGroupComponent.interactable = set;
		}
	}
}
