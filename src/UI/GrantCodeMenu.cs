/*
 * Controls a menu panel. It registers the buttons in its own hierarchy on Awake, shows and hides
 * by toggling its GameObject, and plays the In and Out states on an optional Animator.
 */
using UnityEngine;

namespace UI
{
	/// <summary>
	/// 招待コード発行メニュー
	/// </summary>
	public class GrantCodeMenu : EngineBehaviour
	{
		public Animator Animator;

		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

		void Awake()
		{
			RegisterButtons(gameObject);
		}

		void Update() { }

		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		public void StartOpenAnimation()
		{
			if(Animator == null) {
				return;
			}
			Animator.Play( AnimationNameHash_In );
		}

		public void StartClostAnimation()
		{
			if( Animator == null ) {
				return;
			}
			Animator.Play( AnimationNameHash_Out );
		}

		public bool IsPlayingAnim()
		{
			if( Animator == null ) {
				return false;
			}
			// True until the current layer-0 state completes one pass; false when no Animator is
			// set.
			if( Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1f ) {
				return true;
			}
			return false;
		}
	}
}
