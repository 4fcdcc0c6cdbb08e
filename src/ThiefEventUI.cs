/*
 * Shows an event banner whose panel is this component's own game object, and moves it through a
 * small state machine. Open shows the panel, plays the open animation and sets the event name.
 * OpenAnimationEnd moves it to Stay, which is when IsOpened reports true. Close plays the end
 * animation, and EndAnimationEnd moves it to End. The next Update then hides the panel and returns
 * to None.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Machikoro;
using Mk.View;

public class ThiefEventUI : EngineBehaviour
{
	private enum EState
	{
		None,
		Open,
		Stay,
		Close,
		End,
	}
	private GameObject menuRoot;
	private EState state = EState.None;

	private static readonly int AnimationNameHash_open = Animator.StringToHash ("Base Layer.open");
	private static readonly int AnimationNameHash_end  = Animator.StringToHash ("Base Layer.end");

	public bool IsOpened()
	{
		return (state == EState.Stay);
	}
	public void SetText( string text )
	{
		if( menuRoot == null )	return;

		Text data = GetTextData( "EventName" );
		if( data == null )	return;
		data.text = text;
	}

	public void Open( string text )
	{
		if (menuRoot == null) return;
		SetVisible (true);
		state = EState.Open;
		Animator anim = menuRoot.GetComponent<Animator> ();
		if (anim != null) {	anim.Play (AnimationNameHash_open); }
		// The text is set after SetVisible(true) because GetComponentsInChildren, without
		// includeInactive, finds nothing under an inactive object.
		SetText (text);
	}
	public void Close()
	{
		if (menuRoot == null) return;

		// Only a panel in Open or Stay can start closing, so repeated calls during Close or End
		// are ignored.
		if (state != EState.Open && state != EState.Stay) {	return;	}

		state = EState.Close;
		Animator anim = menuRoot.GetComponent<Animator> ();
		if (anim != null) {	anim.Play (AnimationNameHash_end); }
	}

	void Awake()
	{
		menuRoot = gameObject.transform.gameObject;
		SetVisible( false );
	}

	void Update()
	{
		switch( state )
		{
		case EState.Open:
			ExecOpen();
			break;
		case EState.Stay:
			ExecStay();
			break;
		case EState.Close:
			ExecClose();
			break;
		// Hiding deactivates this object, so Update stops running until Open activates it again.
		case EState.End:
			SetVisible( false );
			state = EState.None;
			break;
		default:
			break;
		}
	}

	public void SetVisible( bool visible )
	{
		if( menuRoot == null )	return;

		menuRoot.SetActive( visible );
	}
	private void ExecOpen()
	{
		if( menuRoot == null )	return;
	}

	private void ExecStay()
	{
		if( menuRoot == null )	return;
	}

	private void ExecClose()
	{
		if( menuRoot == null )	return;
	}

	private void OpenAnimationEnd()
	{
		state = EState.Stay;
	}

	private void EndAnimationEnd()
	{
		state = EState.End;
	}

	private Text GetTextData(string objName)
	{
		if( menuRoot == null )return null;
		Text[] textList = menuRoot.GetComponentsInChildren<Text>();
		if( textList == null )	return null;

		for( int i=0; i<textList.Length; ++i )
		{
			// The first Text whose object name contains objName wins, so "EventName" also matches
			// a longer name such as "EventName2".
			if( textList[i].gameObject.name.Contains( objName ) )	return textList[i];
		}
		return null;
	}
}
