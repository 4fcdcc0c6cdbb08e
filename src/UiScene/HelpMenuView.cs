/*
 * A help scene view with no members of its own; everything comes from UiSceneViewWebViewBase.
 */
using UnityEngine;

namespace UiScene
{
	public class HelpMenuView : UiSceneViewWebViewBase 
	{
	}
}
