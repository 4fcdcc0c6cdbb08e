/*
 * Base class for battle sprite animations, holding only a public Canvas reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleSpriteAnimBase : EngineBehaviour
{
	public UnityEngine.Canvas Canvas;
}
