using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cache of shop icon sprites looked up by sprite name; cleared on Awake and by DeleteAllSprite.
/// </summary>
public class ShopResourceManager : EngineSingleton<ShopResourceManager> {
	private List<Sprite> spriteList = new List<Sprite> ();

	/// <summary>
	/// Loads the sprite data.
	/// NullCheckあり
	/// </summary>
	/// <param name="assetName">Asset name.</param>
	public void LoadSpriteData( string assetName )
	{
		Sprite sprite = ResourceManager.GetShopListIcontSprite( assetName );
		if ( null == sprite )
		{
			return;
		}

		// Duplicates are not checked, so loading the same asset twice stores it twice; GetSprite
		// returns the first match.
		spriteList.Add ( sprite );
	}

	/// <summary>
	/// 削除全スプライト.
	/// </summary>
	public void DeleteAllSprite()
	{
		for ( int i = 0; i < spriteList.Count; i ++ )
		{
			spriteList[i] = null;
		}
		spriteList.Clear ();
	}

	/// <summary>
	/// Gets the sprite.
	/// パフォーマンス最適化のため配列で持っている
	/// </summary>
	/// <returns>The sprite.</returns>
	/// <param name="assetName">Asset name.</param>
	public Sprite GetSprite( string assetName )
	{
		for ( int i = 0; i < spriteList.Count; i ++ )
		{
			if ( null == spriteList[i] )
			{
				continue;
			}

			// Matching is on the Sprite's own name, so it only finds an asset whose sprite name
			// equals the asset name passed to LoadSpriteData.
			if ( spriteList[i].name == assetName )
			{
				return spriteList[i];
			}
		}
		// Null means the sprite was never loaded, failed to load, or has been cleared.
		return null;
	}

	private void Awake()
	{
		DeleteAllSprite();
	}
}
