/*
 * Plays the "Base Layer.Play" state once from its start and clears isPlaying when that state has
 * run one full pass. Play restarts the state, and Update checks its progress on later frames.
 */
using UnityEngine;

public class OneShotAnimController : AnimControllerBase {

	public const string DefaultState = "Base Layer.Play";
	public static int DefaultStateNameHash = Animator.StringToHash(DefaultState);

	private bool isPrePlaying = false;

	/// <summary>
	/// Nothing happens when there is no Animator, so isPlaying stays false.
	/// </summary>
	public void Play() {
		if (animator != null) {
			int layerIndex = 0;
			animator.Play(DefaultStateNameHash, layerIndex, 0.0f);
			isPrePlaying = true;
			isPlaying = true;
		}
	}

	private void onFinished() {
		isPlaying = false;
	}

	private void Update() {
		// The first Update after Play is skipped, so state info that may still describe the
		// previous state cannot end playback at once.
		if (isPrePlaying) {
			// 再生中で最初の更新
			isPrePlaying = false;
			
		} else if (isPlaying) {
			int layerIndex = 0;
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
            // A normalizedTime of 1 marks the end of one full pass, so a looping state would also
            // stop here after its first pass.
            if (stateInfo.normalizedTime >= 1.0f) {
                // アニメーション終了
                onFinished();
            }
        }
	}	

}
