using UnityEngine;

namespace UiScene
{
	/// <summary>
	/// Answer of the multi battle resume screen: Resumes is set when the player chooses to go back
	/// into the interrupted battle. Setup clears it before the screen opens.
	/// </summary>
	public class MultiBattleResumeViewModel : UiSceneViewModel
	{
		public bool Resumes { get; set; }

		public void Setup()
		{
			Resumes = false;
		}
	}
}
