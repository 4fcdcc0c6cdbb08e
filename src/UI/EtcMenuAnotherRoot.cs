/*
 * Wraps a menu panel. ShowMenu and HideMenu toggle its GameObject, and the open and close methods
 * play the In and Out states of an optional Animator. List contents and input enabling are handed
 * straight to the EtcAnotherList in List.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;

namespace UI
{
	public class EtcMenuAnotherRoot : EngineBehaviour
	{
		public EtcAnotherList List;

		public Animator Animator;

		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

		/// <summary>
		/// メニューを表示する
		/// </summary>
		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		/// <summary>
		/// メニューを非表示にする
		/// </summary>
		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 開くアニメーションを開始する
		/// </summary>
		public void StartOpenAnimation() {
			if( Animator == null ) {
				return;
			}

			Animator.Play( AnimationNameHash_In );
		}

		/// <summary>
		/// 閉じるアニメーションを開始する
		/// </summary>
		public void StartCloseAnimation() {
			if( Animator == null ) {
				return;
			}
			
			Animator.Play( AnimationNameHash_Out );
		}

		/// <summary>
		/// アニメーションが終了しているか判定する
		/// </summary>
		/// <returns></returns>
		public bool IsPlayingAnim() {
			if( Animator == null ) {
				return false;
			}
			// normalizedTime reaches 1 when the current layer-0 state finishes one pass, so this
			// returns true until then; with no Animator it returns false at once.
			if( Animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1f ) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 表示内容の更新
		/// </summary>
		public void UpdateList(List<EtcAnotherData> dataList)
		{
			// List must be assigned, since both list calls use it without a null check.
			List.Reset(dataList);
		}

		/// <summary>
		/// 入力を受け付けるか
		/// </summary>
		/// <param name="enable"></param>
		public void SetEnableInput(bool enable)
		{
			List.SetEnableInput(enable);
		}
	}
}
