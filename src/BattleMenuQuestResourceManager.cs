/*
 * Caches avatar bust sprites by avatar id so each image is loaded only once. LoadSprite asks
 * ResourceManager only when GetSprite finds no entry, and it stores nothing when the load returns
 * null. GetSprite searches the list linearly and returns null for unknown ids, and DeleteAllData
 * drops every cached reference.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UiScene;
using UI;
using Machikoro;

public class BattleMenuQuestResourceManager
{
	public class AvatarSpriteData
	{
		public int AvatarId;
		public Sprite Sprite;
	}

	private List<AvatarSpriteData> spriteList = new List<AvatarSpriteData>();

	/// <summary>
	/// アバター画像をロード.
	/// </summary>
	/// <param name="avatarId"></param>
	public void LoadSprite( int avatarId )
	{
		if( GetSprite( avatarId ) != null )
		{
			return;
		}

		Sprite avatarSprite = ResourceManager.GetAvatarBustImage( avatarId );
		if( avatarSprite == null )
		{
			return;
		}

		var spriteData = new AvatarSpriteData();
		spriteData.AvatarId = avatarId;
		spriteData.Sprite = avatarSprite;

		spriteList.Add( spriteData );
	}

	/// <summary>
	/// 保持していたデータを削除（アバター画像等のキャッシュデータの削除）
	/// </summary>
	public void DeleteAllData()
	{
		// UnloadUnusedAssetsではクリアできないデータのクリア
		for( int i=0; i<spriteList.Count; ++i )
		{
			// Each slot is set to null before Clear, which drops the list's references to the
			// cached sprites.
			spriteList[ i ] = null;
		}

		spriteList.Clear();
	}

	/// <summary>
	/// スプライト取得
	/// </summary>
	/// <param name="avatarId"></param>
	/// <returns></returns>
	public Sprite GetSprite( int avatarId )
	{
		int index = this.spriteList.FindIndex( a => a.AvatarId == avatarId );
		if (index >= 0 && this.spriteList[index] != null)
		{
			return this.spriteList[index].Sprite;
		}

		return null;
	}
}
