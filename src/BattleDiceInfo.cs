/*
 * Exposes a dice mesh, its material and five effect objects as public fields, with no behaviour.
 */
using UnityEngine;

public class BattleDiceInfo : EngineBehaviour
{
	public Mesh DiceModel;
	public Material DiceMaterial;
	public GameObject TrailEffect;
	public GameObject BoundEffect;
	public GameObject StopEffect;
	public GameObject MiracleEffect;
	public GameObject MiracleFailEffect;
}
