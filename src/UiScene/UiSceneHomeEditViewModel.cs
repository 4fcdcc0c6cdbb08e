/*
 * Holds the town editor and camera controller passed to SetupTownEdit for other code to read; both
 * stay null until SetupTownEdit runs.
 */
using UnityEngine;

namespace UiScene
{
	public class UiSceneHomeEditViewModel : UiSceneViewModel 
	{
		public TownEditor TownEditor { get; private set; }
		public CreateTownCameraController TownCamera { get; private set; }

		public void SetupTownEdit( TownEditor editor, CreateTownCameraController camera )
		{
			this.TownEditor = editor;
			this.TownCamera = camera;
		}
	}
}
