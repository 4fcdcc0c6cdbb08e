/*
 * Holds a 22 x 25 grid of background cells, each with a file ID and an object. It strips animator
 * components from children on Awake and can destroy every cell's object.
 */
using UnityEngine;

public class TownBG : EngineBehaviour {
	public const int kColNumMax = 25;
	public const int kRowNumMax = 22;

	private struct SBGData
	{
		public int fileID;
		public GameObject GameObject;
	}

	/// <summary>
	/// Indexed [row, column]; a cell with a null GameObject is skipped on deletion.
	/// </summary>
	private SBGData[,] bgData = new SBGData[kRowNumMax, kColNumMax];

	void Awake()
	{
		// Animatorコンポーネント破棄.
		Animator[] animators = this.transform.GetComponentsInChildren<Animator>();
		if( animators != null )
		{
			for( int i=0; i < animators.Length; ++i )
			{
				Destroy( animators[i] );
			}
		}
	}


	// 空地BGの破棄 2014/09/02
	public void DeleteAllBG()
	{
		for( int iRow=0; iRow < kRowNumMax; ++iRow )
		{
			for( int iCol=0; iCol < kColNumMax; ++iCol )
			{
				if( bgData[iRow, iCol].GameObject == null ){ continue; }

				DestroyObject( bgData[iRow, iCol].GameObject );
				bgData[iRow, iCol].GameObject = null;
			}
		}
	}
}
