/*
 * Drives the scene-transition overlay through its Animator. Callers set IsActive, or call
 * ChangeReadyForce and SetCompletedForce, which set flags that Update turns into animator
 * parameters and triggers on its next run. IsReady and IsCompleted report whether layer 0 is in
 * the "zero" or "one" state, and the object persists across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シーン間に配置される遷移用のオブジェクトに関する処理が記述されているクラス.
/// </summary>
public class Transition : EngineBehaviour
{
	public enum State
	{
		Zero,
		In,
		One,
		Out
	}

	public CanvasGroup LoadingCanvasGroup;
	/// <summary>
	/// アバター用のUI.
	/// </summary>
	public Image AvatarImage;

	// その他。

	private static readonly int AnimatorVariableName = Animator.StringToHash("IsActive");

	/// <summary>
	/// アニメーターステート「Zero」にいるかどうか.
	/// </summary>
	public static int ReadyStateNameHash = Animator.StringToHash("Base Layer.zero");

	/// <summary>
	/// アニメーターステート「one」にいるかどうか.
	/// </summary>
	public static int CompletedStateNameHash = Animator.StringToHash("Base Layer.one");

	/// <summary>
	/// Trigger parameter hashes that jump the animator straight to the completed or ready state.
	/// </summary>
	private static readonly int AnimationStateNameHash_ForceOne = Animator.StringToHash("ForceOne");
	private static readonly int AnimationStateNameHash_ForceZero = Animator.StringToHash("ForceZero");

	private Animator animator;

	private bool isEnabled = false;

	public bool IsEnabled { get { return this.isEnabled; } set { this.isEnabled = value; } }

	private bool isActive = false;

	public bool IsActive { get { return this.isActive; } set { this.isActive = value; } }

	public void UpdateAvatar()
	{
		if (this.AvatarImage != null)
		{ }
	}

	/// <summary>
	/// セットアップ状態に強制シーケンスを変更する.
	/// </summary>
	public void ChangeReadyForce()
	{
		ChangeForce(false);
	}

	/// <summary>
	/// セットアップ完了状態に強制シーケンスを変更する.
	/// </summary>
	public void SetCompletedForce()
	{
		ChangeForce(true);
	}

	/// <summary>
	/// シーケンスを変更する.
	/// </summary>
	/// <param name="is_complated">セットアップ完了かどうか</param>
	private void ChangeForce(bool is_complated)
	{
		TraceLog();
		// Exactly one of the two force flags is set per call; Update consumes it on its next run
		// and clears it.
		IsEnabled = is_complated;
		IsActive = is_complated;
		this.changesReadyForce = !is_complated;
		this.changesCompletedForce = is_complated;
	}

	// ステートが Zero かどうか.
	public bool IsReady
	{
		// Compares the full path hash of layer 0, so the state must be named "zero" directly under
		// "Base Layer"; this relies on the animator fetched in Start.
		get { return this.animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Transition.ReadyStateNameHash; }
	}

	// ステートが one かどうか.
	public bool IsCompleted
	{
		get { return this.animator.GetCurrentAnimatorStateInfo(0).fullPathHash == Transition.CompletedStateNameHash; }
	}

	public void SetLoadingVisible(bool visible)
	{
		if (LoadingCanvasGroup != null)
		{
			// Shows or hides the loading group only through its alpha.
			LoadingCanvasGroup.alpha = visible ? 1.0f : 0.0f;
		}
	}

	void Start()
	{
		TraceLog();
		EngineBehaviour.SetDontDestroyOnLoad(this.gameObject);
		// アニメーターコンポーネントを取得します.
		this.animator = GetComponent<Animator>();

		RectTransform rectTransform = GetComponent<RectTransform>();
		// A zero sizeDelta makes the rect exactly match its anchors.
		rectTransform.sizeDelta = new Vector2(0, 0);

	}

	private bool changesReadyForce = false;
	private bool changesCompletedForce = false;

	void Update()
	{
		if (this.animator != null)
		{
			// The bool parameter is written only when it differs from IsActive, so it follows that
			// property each frame.
			if (animator.GetBool(AnimatorVariableName) != isActive)
			{
				animator.SetBool(AnimatorVariableName, isActive);
			}

			// Triggers are set once per request because each flag is cleared before its trigger
			// fires.
			if (this.changesCompletedForce)
			{
				this.changesCompletedForce = false;
				animator.SetTrigger(AnimationStateNameHash_ForceOne);
			}
			if (this.changesReadyForce)
			{
				this.changesReadyForce = false;
				animator.SetTrigger(AnimationStateNameHash_ForceZero);
			}
		}
	}
}
