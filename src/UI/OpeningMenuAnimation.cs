using UnityEngine;
using Machikoro;



namespace UI
{
/// <summary>
/// オープニングメニューのアニメーション再生クラス
/// </summary>
public class OpeningMenuAnimation : EngineBehaviour
{
	public Animator Animator;

	// アニメーションネームハッシュ
	private static readonly int AnimationNameHash_TitleOpTextScroll = Animator.StringToHash( "Base Layer.TitleOpTextScroll" );

	// 非アニメーション再生中であるか
	bool isEndAnimation = true;


	private void Awake()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// アニメーションの状態をリセットする
	/// </summary>
	public void ResetAnimationState()
	{
		// アニメーションを再生していないことにしておく
		isEndAnimation = true;
	}

	/// <summary>
	/// オープニングアニメーションを開始する
	/// </summary>
	public void StartOpenAnimation()
	{
		// アニメーションを再生する
		isEndAnimation = false;

		if (Animator != null)
		{
			Animator.Play( AnimationNameHash_TitleOpTextScroll );
		}
	}

	/// <summary>
	/// オープニングアニメーションを再生中であるか
	/// </summary>
	public bool IsPlayingAnimation()
	{
		return !isEndAnimation;
	}

	/// <summary>
	/// オープニングアニメーションが終了する
	/// </summary>
	public void EndAnimation()
	{
		isEndAnimation = true;
	}
}
} // namespace UI
