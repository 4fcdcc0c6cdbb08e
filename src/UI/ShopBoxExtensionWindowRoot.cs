/*
 * Window for extending box size. It shows a description and the box size before and after, shows
 * or hides itself, and plays or checks one of four animator states chosen by AnimHashName.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ShopBoxExtensionWindowRoot : EngineBehaviour
	{
		public Text Title=null;
		public Text DescriptionText;
		public Text BeforBoxSize;
		public Text AfterBoxSize;
		public enum AnimHashName
		{
			Normal,
			Idle,
			In,
			Out,
		}

		/// <summary>
		/// Read as AnimationHash[(int)AnimHashName], so the entries must stay in the enum's order:
		/// Normal, Idle, In, Out.
		/// </summary>
		private static readonly int[] AnimationHash =
		{
			Animator.StringToHash("Base Layer.Normal"),
			Animator.StringToHash("Base Layer.Idle"),
			Animator.StringToHash("Base Layer.In"),
			Animator.StringToHash ("Base Layer.Out"),
		};
		public Animator Anim;
		
		public void PlayAnimation(AnimHashName hashName)
		{
			Anim.Play (AnimationHash [(int)hashName]);
		}
		
		public void SetDescriptionText(string text)
		{
			if (DescriptionText != null)
			{
				DescriptionText.text = text;
			}
		}

		/// <summary>
		/// ボックスサイズを設定する
		/// </summary>
		/// <param name="beforSize">拡張前のボックスサイズ</param>
		/// <param name="afterSize">拡張後のボックスサイズ</param>
		public void SetBoxSize(int beforSize , int afterSize)
		{
			// Requires both size Text references to be assigned.
			BeforBoxSize.text = beforSize.ToString();
			AfterBoxSize.text = afterSize.ToString();
		}

		/// <summary>
		/// ショップ非表示
		/// </summary>
		public void HideMenu()
		{
			this.gameObject.SetActive (false);
		}

		/// <summary>
		/// ショップ表示
		/// </summary>
		public void ShowMenu()
		{
			this.gameObject.SetActive (true);
		}
		
		/// <summary>
		/// True only when the window is active, the animator is in the requested state and that
		/// state has not finished its first pass.
		/// </summary>
		public bool IsPlayAnimSelectAnimType( AnimHashName animType )
		{
			if( Anim == null || false == gameObject.activeSelf )
			{
				return false;
			}
			if( false == IsSameAnimationType( animType ) )
			{
				return false;
			}
			return IsPlayingAnime();
		}
		
		public bool IsSameAnimationType( AnimHashName animType )
		{
			if( Anim == null || false == gameObject.activeSelf )
			{
				return false;
			}
			int animationHash = AnimationHash[ (int)animType ];
			// Compares the full path hash of the current state in layer 0 with the Base Layer hash
			// stored for that enum value.
			return Anim.GetCurrentAnimatorStateInfo(0).fullPathHash == animationHash;
		}
		
		public bool IsPlayingAnime()
		{
			if( Anim == null )
			{
				return false;
			}
			return Anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
		}
	}
}
