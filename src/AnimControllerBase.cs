/*
 * Base for animation controllers: it caches the sibling Animator in Awake and exposes the playing
 * flag that subclasses maintain.
 */
using UnityEngine;

public class AnimControllerBase : EngineBehaviour {

	protected Animator animator;
	protected bool isPlaying;

	public bool IsPlaying {
		get { return isPlaying; }
	}

	public Animator Animator {
		get { return animator; }
	}

	/// <summary>
	/// Virtual so that subclasses can add setup, but an override must call base.Awake or animator
	/// stays null.
	/// </summary>
	protected virtual void Awake() {
		animator = GetComponent<Animator>();
	}

}
