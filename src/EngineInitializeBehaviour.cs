/*
 * Runs the overridable Initialize once, on the first Update; the flag is set first, so
 * IsInitialized already reads true inside Initialize.
 */
using UnityEngine;

/// <summary>
/// <para>初期化完了判定のインターフェイスを持つ</para>
/// </summary>
public class EngineInitializeBehaviour : EngineBehaviour {
	protected bool isInitialized = false;
	public bool IsInitialized () {
		return this.isInitialized;
	}


	protected virtual void Update()
	{
		if (!this.isInitialized)
		{
			this.isInitialized = true;
			this.Initialize();
		}
	}

	protected virtual void Initialize()
	{

	}
}
