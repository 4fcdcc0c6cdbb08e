/*
 * Plays the menu title's in and out animator states by precomputed hashes, and sets its caption.
 */
using UnityEngine;

namespace UI
{

public class MenuTitle : EngineInitializeBehaviour
{
	public UnityEngine.UI.Text TextField;

	private Animator animator;
	/// <summary>
	/// The hashes are computed once per class from full state paths in Base Layer, which
	/// Animator.Play accepts in place of a state name.
	/// </summary>
	static readonly int AnimationNameHash_MenuTitleIn	= Animator.StringToHash("Base Layer.MenuTitleIn");
	static readonly int AnimationNameHash_MenuTitleOut	= Animator.StringToHash("Base Layer.MenuTitleOut");
	
	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update(){
		base.Update();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize(){
		base.Initialize();
		animator = GetComponent <Animator>();
	}

	/// <summary>
	/// メニュータイトルの文章をセット。
	/// </summary>
	public void SetTextField( string text ){
		TextField.text = text;
	}

	/// <summary>
	/// メニューを表示。
	/// </summary>
	public void ShowMenu(){
		// The animator is fetched here when missing, so showing or hiding works even if called
		// before Initialize has cached it.
		if ( animator == null ){
			animator = GetComponent<Animator>();
		}
		animator.Play( AnimationNameHash_MenuTitleIn );
	}

	/// <summary>
	/// メニューを非表示
	/// </summary>
	public void HideMenu(){
		if ( animator == null ){
			animator = GetComponent<Animator>();
		}
		animator.Play ( AnimationNameHash_MenuTitleOut );
	}
}

}
