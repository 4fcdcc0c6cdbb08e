/*
 * Controls the option menu panel. ShowMenu activates it and rebuilds the list from
 * OptionDataAccesser through OptionList.Reset. The open and close animations play on request, and
 * the remaining calls forward to the OptionList.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Machikoro;

namespace UI
{
	/// <summary>
	/// オプションメニューの操作クラス.
	/// </summary>
	public class OptionMenuRoot : EngineBehaviour
	{
		#region Member Variables
		
		public OptionList List;

		public Animator Animator;		//開く・閉じるアニメーション
		
		static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
		
		#endregion
		
		/// <summary>
		/// 表示.
		/// </summary>
		public void ShowMenu()
		{
			this.gameObject.SetActive(true);
			// The list is rebuilt on every show, so the rows reflect whatever
			// OptionDataAccesser.Setup last produced.
			UpdateList();
		} 

		/// <summary>
		/// The callback is stored on the list and runs after each row refresh; it is dropped if set
		/// before the list's Awake.
		/// </summary>
		public void ListUpdateCallBack(OptionList.ListUpdateCallBack callBack)
		{
			if(List != null)
			{
				List.SetListUpdateCallBack(callBack);
            }
		}

		/// <summary>
		/// 非表示状態にする.
		/// </summary>
		public void HideMenu()
		{
			this.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// 開くアニメーションを再生
		/// </summary>
		public void StartOpenAnimation()
		{
			if (Animator == null)
			{
				return;
			}
			
			Animator.Play(AnimationNameHash_In);
		}

		/// <summary>
		/// 閉じるアニメーションを開始.
		/// </summary>
		public void StartClostAnimation()
		{
			if (Animator == null)
			{
				return;
			}

			Animator.Play(AnimationNameHash_Out);
		}

		/// <summary>
		/// アニメーション再生中か取得.
		/// </summary>
		/// <returns><c>true</c>, アニメ中</returns>
		/// <c>false</c>, アニメ中じゃない
		public bool IsPlayingAnim()
		{
			if (Animator == null)
			{
				return false;
			}			

			// Reports playing while the layer-0 current state has not finished its first pass;
			// once normalizedTime reaches 1 it returns false.
			if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// リストの更新.
		/// </summary>
		public void UpdateList()
		{
			// List is used here without a null check, so it must be assigned.
			List.Reset ();
		}

		/// <summary>
		/// オプションボタンのトグル更新
		/// </summary>
		/// <param name="button">Button.</param>
		public void SetSelectButton(OptionListButton button)
		{
			if(List != null)
			{
				List.SetSelectButton(button);
			}
		}
           
          public OptionListButtonRoot GetOptionButtonData(EOptionItem type)
          {
               OptionListButtonRoot retListButton = null;
               if(List != null)
               {
                    // Searches rows, not data, so only items currently bound to a row are found.
                    retListButton=List.GetOptionButtonData(type);
               }
               return retListButton;
          }
          /// <summary>
          /// リスト所持中のすべてのボタンをリストで返す
          /// </summary>
          /// <returns></returns>
        public OptionListButtonRoot[] GetOptionButtonList()
          {
               if (List != null)
               {
                    return List.GetOptionButtonList();
               }
               return null;
          }

		/// <summary>
		/// 生成リストのデータ量を取得
		/// </summary>
		/// <returns></returns>
		public int GetOptionCount()
		{
			// Returns the number of row objects from OptionList.GetOptionDataNum, not the number
			// of option entries.
			return List.GetOptionDataNum();
		}
          
		
		
	}
}
