/*
 * Calls Rebind on the Animator each time the object is enabled, so it restarts from its default
 * state and parameters.
 */
using UnityEngine;


public class AnimationResetter : EngineBehaviour {

	private Animator animator;

	private void Awake() {
		animator = GetComponent<Animator>();
	}

	private void OnEnable() {
		if (animator == null) {
			// Awake 順序保障のため
			animator = GetComponent<Animator>();
		}

		if (animator != null) {
			animator.Rebind();
		}
	}

}
