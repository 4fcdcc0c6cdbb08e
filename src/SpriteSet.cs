/*
 * A component that holds an array of sprites for other code to read.
 */
using UnityEngine;


public class SpriteSet : EngineBehaviour {

	public Sprite[] Sprites;
}
