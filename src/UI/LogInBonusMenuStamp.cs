/*
 * Plays the login-bonus stamp animations. StampAnime activates the object and plays the state
 * chosen by the enum, and IsPlayngStampAnim reports whether layer 0 is currently in the Stamp
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class LogInBonusMenuStamp : EngineBehaviour
	{
		public Animator StampAnim;

		/// <summary>
		/// The order must match StampAnimNameNum, whose values index this array; MAX has no entry
		/// and would throw IndexOutOfRangeException.
		/// </summary>
		int[] StampAnimeNameHash = new int[]
		{
			Animator.StringToHash("Base Layer.Stamp"),
			Animator.StringToHash("Base Layer.Normal1"),
			Animator.StringToHash("Base Layer.Normal2")
		};

		/// <summary>
		/// Stampアニメーション種類
		/// </summary>
		public enum StampAnimNameNum
		{
			Stamp = 0,	// スタンプアニメ
			NextDayBounus,	// 次の日にログインボーナスが出来る演出
			IdleStamp,	// ログインボーナスがアイテムをもらっている状態
			MAX,
		}

		/// <summary>
		/// 再生したいアニメーションを指定して再生
		/// </summary>
		/// <param name="animename">Animename.</param>
		public void StampAnime(StampAnimNameNum animename)
		{
			gameObject.SetActive(true);
			StampAnim.Play(StampAnimeNameHash[(int)animename]);
		}

		/// <summary>
		/// スタンプアニメを非表示にする
		/// </summary>
		public void HideStamp()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// スタンプが再生中かどうか
		/// </summary>
		/// <returns></returns>
		public bool IsPlayngStampAnim()
		{
			return (StampAnim.GetCurrentAnimatorStateInfo(0).fullPathHash == StampAnimeNameHash[(int)StampAnimNameNum.Stamp]);
		}
	}
}
