/*
 * Drives an Animator that loops while a "Play" bool parameter is set. The state it reads is
 * expected to be "Base Layer.None" when idle and "Base Layer.Loop" while looping. Play and Stop
 * only set the parameter and flags. BatchUpdate, registered in Awake, watches the current state:
 * isPlaying is cleared once the animator has returned to the None state after Stop. For example,
 * Play sets the flag while still in None, a later update sees Loop and clears isPrePlaying, then
 * Stop leads back to None and isPlaying becomes false.
 */
using UnityEngine;

public class LoopAnimController : AnimControllerBase {

	public const string DefaultNotPlayingState = "Base Layer.None";
	public const string DefaultLoopState = "Base Layer.Loop";

	public static int DefaultNotPlayingNameHash = Animator.StringToHash(DefaultNotPlayingState);
	public static int DefaultLoopNameHash = Animator.StringToHash(DefaultLoopState);

	private static readonly int AnimationStateNameHash_Play = Animator.StringToHash("Play");

	/// <summary>
	/// This is true from Play until the animator first leaves the None state, so the None state at
	/// the start is not mistaken for the end of playback.
	/// </summary>
	protected bool isPrePlaying = false;

	private bool isLoopState = false;
	public bool IsLoopState { get { return isLoopState; } }

	private int notPlayingNameHash = DefaultNotPlayingNameHash;
	private int loopNameHash = DefaultLoopNameHash;

	public void Play() {
		if (animator != null) {
			animator.SetBool(AnimationStateNameHash_Play, true);
		}
		isPrePlaying = true;
		// isPlaying is cleared only by BatchUpdate, never by Stop, so it stays true until the exit
		// animation reaches None.
		isPlaying = true;
	}

	public void Stop() {
		if (animator != null) {
			animator.SetBool(AnimationStateNameHash_Play, false);
		}
		// If Stop comes before the state has left None, the next BatchUpdate sees no change and
		// clears isPlaying at once.
		isPrePlaying = false;
	}

	protected override void Awake() {
		base.Awake();
		// Registering here is what makes BatchUpdate run. It reads animator without a null check,
		// so it expects Awake to have found an Animator.
		BatchUpdateManager.Register(this);
	}

	public override void BatchUpdate() {
		// Only the first layer is checked.
		int layerIndex = 0;
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
		if (isPlaying) {
			// 再生中
			// State 移行しているかどうか
			bool changedState = (stateInfo.fullPathHash != notPlayingNameHash);
			if (isPrePlaying) {
				// 再生処理中
				if (changedState) {
					// 再生中に移行
					isPrePlaying = false;
				}
			} else {
				if (!changedState) {
					// 非再生中に移行
					isPlaying = false;
				}
			}
		}

		// State 更新
		this.isLoopState = (stateInfo.fullPathHash == loopNameHash);
	}

}
