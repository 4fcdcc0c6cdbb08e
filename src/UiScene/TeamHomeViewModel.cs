/*
 * Holds no team-home data; Setup is called before switching to the team home and does nothing.
 */
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
public class TeamHomeViewModel : UiSceneViewModel
	{
		public void Setup()
		{
		}
	}
}
