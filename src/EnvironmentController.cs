/*
 * Switches the scene's lighting environment by mode. It activates only the EnvRoots entry whose
 * index equals the mode's numeric value, and turns the town light and town time manager on just
 * for the Town and Editor modes. A repeated call with the same mode and variation does nothing
 * unless forced, while the first call always applies. Variation is only recorded here; it changes
 * nothing except letting a call through.
 */
using UnityEngine;

/// <summary>
/// 環境（ライト、影、街の時間）の切り替え. モードごとに子の環境オブジェクトを有効にする.
/// </summary>
public class EnvironmentController : EngineBehaviour
{
	/// <summary>EnvMode の順に並べたモードごとのルート（無いモードは null）.</summary>
	public GameObject[] EnvRoots;
	public Light MainLight;
	public Mk.View.TownLight TownLight;
	public TownTimeManager TownTimeManager;

	public EnvMode CurrentMode { get; private set; }
	public int CurrentVariation { get; private set; }

	/// <summary>
	/// False until the first switch, so the first call applies even when the mode equals
	/// CurrentMode's default.
	/// </summary>
	private bool hasMode = false;

	/// <summary>影を落とすライトがあるか.</summary>
	public bool UsesShadow
	{
		get { return MainLight != null && MainLight.shadows != LightShadows.None; }
	}

	public Color AmbientLight
	{
		get { return RenderSettings.ambientLight; }
		set { RenderSettings.ambientLight = value; }
	}

	public void SetEnvMode(EnvMode mode)
	{
		SetEnvMode(mode, false, 0);
	}

	public void SetEnvMode(EnvMode mode, bool force)
	{
		SetEnvMode(mode, force, 0);
	}

	/// <summary>
	/// 同じモードなら force のときだけ切り替え直す. variation はモード内の差分（バトルのステージなど）.
	/// </summary>
	public void SetEnvMode(EnvMode mode, bool force, int variation)
	{
		// The variation counts, so the same mode with a new variation still switches.
		if (hasMode && !force && mode == CurrentMode && variation == CurrentVariation)
		{
			return;
		}
		hasMode = true;
		CurrentMode = mode;
		CurrentVariation = variation;

		if (EnvRoots != null)
		{
			for (int i = 0; i < EnvRoots.Length; i++)
			{
				// Null entries are skipped. A mode whose number is beyond the array leaves every
				// root inactive.
				if (EnvRoots[i] != null)
				{
					EnvRoots[i].SetActive(i == (int)mode);
				}
			}
		}
		if (TownLight != null)
		{
			TownLight.SetEnabled(mode == EnvMode.Town || mode == EnvMode.Editor);
		}
		if (TownTimeManager != null)
		{
			TownTimeManager.gameObject.SetActive(mode == EnvMode.Town || mode == EnvMode.Editor);
		}
	}
}
