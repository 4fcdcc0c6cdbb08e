/*
 * Panel that shows a titled gacha lineup list with In, Normal and Out animations. SetUp fills the
 * title and the list, and SetActive(true) resets the list each time the panel is shown. The query
 * methods report whether a given animation state is the current one and is still on its first
 * pass.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UI
{
	public class GachaListRoot : EngineBehaviour
	{
		public enum AnimType
		{
			/// <summary>
			/// The enum values index AnimationNameHash, so this order has to match that array.
			/// </summary>
			In = 0,
			Normal,
			Out,
		}

		public GachaMenuLinenupList LinenupList;
		public Text Title;
		public Animator anim;

		/// <summary>アニメーションの名前</summary>
		static readonly int[] AnimationNameHash =
		{
			Animator.StringToHash("Base Layer.In"),
			Animator.StringToHash("Base Layer.Normal"),
			Animator.StringToHash("Base Layer.Out"),
		};

		#region セットアップ

		/// <summary>リストのセットアップ</summary>
		/// <param name="title">リストの名前</param>
		/// <param name="dataList">リストに表示するカードのデータリスト</param>
		public void SetUp(string title, List<GachaMenuLinenupList.ViewModel> dataList)
		{
			if (Title != null)
			{
				Title.text = title;
			}
			if (LinenupList != null)
			{
				LinenupList.Setup(dataList);
			}
		}

		#endregion

		#region アクティブ

		/// <summary>アクティブを設定する</summary>
		/// <param name="isActive">trueの時アクティブ</param>
		public void SetActive(bool isActive)
		{
			gameObject.SetActive(isActive);

			// Hiding returns before the reset, so the list is reset only when the panel is shown.
			if (isActive == false)
			{
				return;
			}
			if (LinenupList != null)
			{
				LinenupList.Reset();
			}
		}

		#endregion

		#region Animation

		/// <summary>アニメーションを再生</summary>
		/// <param name="nameType">再生するアニメーションタイプ</param>
		public void PlayAnim(AnimType nameType)
		{
			anim.Play(AnimationNameHash[(int)nameType]);
		}

		/// <summary>アニメーションが再生中か</summary>
		/// <returns>true:再生中</returns>
		public bool IsPlayingAnime()
		{
			if (anim == null)
			{
				return false;
			}
			// Unlike the two methods below, this does not check whether the object is active.
			return (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		}

		/// <summary>アニメーションタイプが一緒か</summary>
		/// <param name="animType">現在と同じ種類かチェック</param>
		/// <returns>true:一致、false:不一致</returns>
		public bool IsPlayAnimSelectAnimType(AnimType animType)
		{
			if (anim == null)
			{
				return false;
			}
			if ((gameObject.activeSelf == false))
			{
				return false;
			}

			if (IsSameAnimationType(animType) == false)
			{
				return false;
			}

			return IsPlayingAnime();
		}

		/// <summary>アニメーションの種類が同じかチェック</summary>
		/// <param name="animType">チェックするアニメーションタイプ</param>
		/// <returns>true:同じ、false:違う</returns>
		public bool IsSameAnimationType(AnimType animType)
		{
			if (anim == null)
			{
				return false;
			}
			if ((gameObject.activeSelf == false))
			{
				return false;
			}

			var nameHash = AnimationNameHash[(int)animType];
			// Compares layer 0's full path hash, so Out matches only while "Base Layer.Out" is the
			// current state.
			return (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == nameHash);
		}

		#endregion
	}
}
