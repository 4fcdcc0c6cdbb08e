/*
 * Holds a resource type, two functions turning int or string keys into asset names, and
 * string-keyed caches for each asset kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceInfo {

	public ResourceType ResourceType;
	public Func<int, string> IntToAssetName;
	public Func<string, string> StringToAssetName;
	public Dictionary<string, GameObject> PrefabCache;
	public Dictionary<string, Texture> TextureCache;
	public Dictionary<string, Sprite> SpriteCache;
	public Dictionary<string, Sprite[]> SpritesCache;
}
