/*
 * Shows or hides a detail window, refreshing its list from PassportDetail each time it is shown.
 * Its Animator is played and polled by precomputed state hashes chosen through the enum.
 */
using UnityEngine;

namespace UI
{
	public class PassportDetailWindowRoot : EngineBehaviour
	{
		public enum AnimationNameNum
		{
			Normal = 0,
			Idle = 1,
			In = 2,
			Out = 3
		}

		public GameObject PassportDetail;
		public PassportDetailList DetailList;
		public Animator WindowAnim;

		/// <summary>
		/// Indexed by the enum's int value, so the entries must stay in the order Normal, Idle, In,
		/// Out to match 0 to 3; for example, In (2) plays "Base Layer.In".
		/// </summary>
		private static readonly int[] AnimationNameHash =
		{
			Animator.StringToHash("Base Layer.Normal"),
			Animator.StringToHash("Base Layer.Idle"),
			Animator.StringToHash("Base Layer.In"),
			Animator.StringToHash("Base Layer.Out")
		};

		public void ShowMenu()
		{
			gameObject.SetActive(true);
			DetailList.UpdateList(PassportDetail);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		public void PlayAnimation(AnimationNameNum animationNum)
		{
			if (WindowAnim != null)
			{
				WindowAnim.Play(AnimationNameHash[(int) animationNum]);
			}
		}

		/// <summary>
		/// True only while layer 0 is in the given state and has not reached its end (normalized
		/// time below 1). Returns false when no Animator is assigned.
		/// </summary>
		public bool IsPlayAnim(AnimationNameNum animationNum)
		{
			var result = false;
			if (WindowAnim != null)
			{
				var stateInfo = WindowAnim.GetCurrentAnimatorStateInfo(0);
				if (stateInfo.fullPathHash == AnimationNameHash[(int) animationNum] &&
				    stateInfo.normalizedTime < 1f)
				{
					return true;
				}
			}

			return result;
		}
	}
}
