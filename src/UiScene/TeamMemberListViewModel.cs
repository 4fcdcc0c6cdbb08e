using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// The member list reads the team from MachikoroClient.ViewModel; this holds no data.
	/// </summary>
	public class TeamMemberListViewModel : UiSceneViewModel
	{
	}
}
