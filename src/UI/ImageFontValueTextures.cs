/*
 * Singleton holding groups of sprites, each group a serializable array set in the inspector.
 */
namespace UI
{
	using System;
	using UnityEngine;

	public class ImageFontValueTextures : EngineSingleton<ImageFontValueTextures> {

		[Serializable]
		public class SpriteList{
			public Sprite[] Sprites;
		}
		public SpriteList[] SpriteLists;
	}
}
