/*
 * Sets the sorting layer name of every Renderer under this object, once at Start, from the
 * SortingLayer field's string form.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// バトルアニメーション用のスプライトのソートレイヤー設定を行います.
/// </summary>
public class SortingLayerSetter : EngineBehaviour
{
	public SortingLayer SortingLayer;

	private void Start()
	{
		var renders = GetComponentsInChildren<Renderer>();
		foreach (var item in renders)
		{
			item.sortingLayerName = SortingLayer.ToString();
		}
	}
}
