/*
 * Panel for the box gacha table. SetUp hands an array of card id, count and capacity records to
 * the embedded list, and ShowMenu activates the panel and resets that list. The animation methods
 * play and query the four states in AnimType by indexing a hash array with the enum value. The
 * query methods return false when the animator is missing or the object is inactive.
 */
using Machikoro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class BoxGachaListRoot : EngineBehaviour
	{
		public Image[] BGImage;
		public Animator Anim;
		public GachaShopBoxGachaList BoxGachaList;

		/// <summary>
		/// Holds the array last passed to SetUp; the embedded list is set up from the same
		/// reference.
		/// </summary>
		private BoxGachaItemList[] BoxGachaListContent;

		#region ボックスガチャ表のアニメ種類

		public enum AnimType
		{
			/// <summary>
			/// The enum values index AnimationType, so Normal = 0 picks the first hash; a new state
			/// needs a hash at the same position.
			/// </summary>
			Normal = 0,
			Idle,
			In,
			Out,
		}

		/// <summary>アニメーションの名前</summary>
		static readonly int[] AnimationType =
		{
			Animator.StringToHash("Base Layer.Normal"),
			Animator.StringToHash("Base Layer.Idle"),
			Animator.StringToHash("Base Layer.In"),
			Animator.StringToHash("Base Layer.Out"),
		};

		#endregion

		#region ボックスガチャリストに渡すデータ

		public class BoxGachaItemList
		{
			public int CardId;
			public int CardNum;
			public int CapacityNum;

			public BoxGachaItemList(int cardId, int cardNum, int capaNum)
			{
				CardId = cardId;
				CardNum = cardNum;
				CapacityNum = capaNum;
			}
		}

		#endregion

		#region ボックスガチャ表示

		/// <summary>リストを表示</summary>
		public void ShowMenu()
		{
			SetActive(true);
			BoxGachaList.Reset();
		}

		#endregion

		#region アクティブ関連

		/// <summary>アクティブを設定する</summary>
		/// <param name="isActive">アクティブ化するか</param>
		public void SetActive(bool isActive)
		{
			gameObject.SetActive(isActive);
		}

		#endregion

		#region データをセットしてアイテム表示

		/// <summary>アイテムリストを渡してセットアップ</summary>
		/// <param name="itemList">アイテムリスト</param>
		public void SetUp(BoxGachaItemList[] itemList)
		{
			BoxGachaListContent = itemList;
			BoxGachaList.Setup(BoxGachaListContent);
		}

		#endregion

		#region ListをReset

		public void ScrollReset()
		{
			BoxGachaList.Reset();
		}

		#endregion

		#region アニメーション

		/// <summary>アニメーションを再生</summary>
		/// <param name="animType">再生するアニメーション種類</param>
		public void PlayAnim(AnimType animType)
		{
			// An AnimType value outside the four members would index past the end of the hash
			// array.
			Anim.Play(AnimationType[(int)animType]);
		}

		/// <summary>アニメーションを再生中か</summary>
		/// <returns>true:再生中</returns>
		public bool IsPlayAnim()
		{
			if (Anim == null)
			{
				return false;
			}
			if ((gameObject.activeSelf == false))
			{
				return false;
			}

			// normalizedTime counts loops plus progress of layer 0's current state, so it stays
			// below 1.0 only during the first pass.
			return (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
		}

		/// <summary>アニメーションタイプが一緒か</summary>
		/// <param name="animType">現在と同じ種類かチェック</param>
		/// <returns>true:一致、false:不一致</returns>
		public bool IsPlayAnimSelectAnimType(AnimType animType)
		{
			if (Anim == null)
			{
				return false;
			}
			if ((gameObject.activeSelf == false))
			{
				return false;
			}

			// Only the requested state counts: asking for In while Idle is mid-playback returns
			// false.
			if (IsSameAnimationType(AnimationType[(int)animType]) == false)
			{
				return false;
			}

			return IsPlayAnim();
		}

		/// <summary>アニメーションの種類が同じかチェック</summary>
		/// <param name="animationName">チェックするアニメーションの名前</param>
		/// <returns>true:同じ、false:違う</returns>
		public bool IsSameAnimationType(int animationName)
		{
			if (Anim == null)
			{
				return false;
			}
			if ((gameObject.activeSelf == false))
			{
				return false;
			}

			// Compares layer 0's full path hash, so the hashed names need the "Base Layer." prefix
			// to match.
			return (Anim.GetCurrentAnimatorStateInfo(0).fullPathHash == animationName);
		}

		#endregion
	}
}
