/*
 * Each frame copies the orthographic size and viewport rect computed by the engine's screen
 * manager onto the attached camera, cached once in Awake.
 */
using UnityEngine;

/// <summary>
/// カメラの縦横解像度を一定の解像度になるように,
/// もしくは横解像度から縦解像度を特定比率になるようにカメラの視野角を変更する.
/// </summary>
public class ViewportAdjuster : EngineBehaviour
{
	private Camera cachedCamera;

	public float MaxFieldOfView = 60.0f;

	private void Awake()
	{
		this.cachedCamera = GetComponent<Camera>();
	}

	private void Update()
	{
		this.cachedCamera.orthographicSize = Engine.ScreenManager.OrthographicSize;

		this.cachedCamera.rect = Engine.ScreenManager.ViewportRect;
	}
}
