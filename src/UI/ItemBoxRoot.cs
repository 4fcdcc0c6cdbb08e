/*
 * Controls the item box window. Showing it resets the list scroll to the start, and closing plays
 * the "Out" state by hash. IsPlayingAnimation reports whether layer 0's current state is still in
 * its first pass. SetItemList refreshes the list and shows NoItemText when the list is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UI
{

	public class ItemBoxRoot : EngineBehaviour
	{

		// ウィンドウアニメーター
		public Animator animator;
		// タイトルテキスト
		public Text Title;
		// アイテムリスト
		public ItemBoxList itemList;

		public GameObject NoItemText;


		// アニメーション名前ハッシュ
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");


		//--------------------------------
		// パブリック 
		//--------------------------------
		// メニューを表示
		public void ShowMenu()
		{
			gameObject.SetActive(true);

			// リストのスクロール位置を初期化する
			if (itemList != null)
			{
				itemList.SetScrollRate(0.0f);
			}
		}

		// メニューを非表示
		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		// [閉じるアニメーションスタート]
		public void PlayCloseAnimation()
		{
			animator.Play(AnimationNameHash_Out);
		}

		// [再生中判定]
		// @return		アニメーションの再生中判定
		public bool IsPlayingAnimation
		{
			get
			{
				if (animator != null)
				{
					return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
				}
				return false;
			}
		}

		public void SetItemList(List<ItemBoxItemViewModel> list)
		{
			bool noitem = false;
			if (itemList != null)
			{
				itemList.UpdateList(list);
				// When itemList is unassigned, noitem stays false and NoItemText is hidden
				// whatever the list holds.
				noitem = (list.Count <= 0);
			}

			NoItemText.SetActive(noitem);
		}
	}

}
