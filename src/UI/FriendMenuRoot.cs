/*
 * Top panel of the friend menu. It shows and hides itself, plays its open and close animations and
 * passes player data to the embedded FriendList. UpdateDisp switches the header between the
 * friend, mute and search layouts, writes the counts and the sort name, toggles the badges and,
 * when asked to initialize, selects the tab button for the state. UpdateDisp stores the list state
 * that ResetList passes to the list, so when the state changes UpdateDisp has to run before
 * ResetList.
 */
using System.Collections.Generic;
using Machikoro;
using UI;
using UiScene;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class FriendMenuRoot : EngineBehaviour
	{
		// 表示するCUIの大項目
		[SerializeField] FriendList friendList;		// リストオブジェクト

        [SerializeField] Text friendNumText;                    // フレンドの数
		[SerializeField] GameObject topFriendObject;            // トップ(フレンド用)
		[SerializeField] SelectButtonGroup friendButtonGroup;   // ボタングループ
		[SerializeField] ButtonBase friendButton;               // ボタン(フレンド)
        [SerializeField] GameObject friendBadge;                // バッジ(フレンド)
        [SerializeField] Text friendBadgeText;                  // バッジの数(フレンド)
		[SerializeField] ButtonBase requestingButton;           // ボタン(申請したフレンド)
		[SerializeField] ButtonBase requestedButton;            // ボタン(申請されたフレンド)
        [SerializeField] GameObject requestedBadge;             // バッジ(申請されたフレンド)
        [SerializeField] Text requestedBadgeText;               // バッジの数(申請されたフレンド)
        [SerializeField] Text sortText;                         // ソート(フレンド)

        [SerializeField] GameObject topMuteObject;	            // トップ(ミュート用)

        [SerializeField] GameObject goodObject;                 // 応援ボタンの上のグッド
        [SerializeField] Text goodNumText;                      // 応援ボタンの上のグッドの数

        [SerializeField] GameObject searchObject;               // トップ(検索用)
        [SerializeField] Animator animator;
        [SerializeField] ManagedUI managedUI;

        // アニメーション
		static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        // 現在表示しているリストの状態
		private FriendMenuView.ListState listState;

		// 表示しているかどうか
		public bool IsDisp()
		{
			return gameObject.activeSelf;
		}

        // すべて表示
        public void ShowMenu()
		{
			gameObject.SetActive(true);
        }

		// すべて非表示
		public void HideMenu()
		{
			gameObject.SetActive(false);
        }

        // 開くアニメーション
        public void StartAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_In);
            }
        }

        // 閉じるアニメーション
        public void CloseAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_Out);
            }
        }

        // オープン中？
        public bool IsPlayingAnimation()
        {
            if (animator != null)
            {
                // Below 1.0 means layer 0's current state has not finished its first pass; without
                // an animator the panel reports that nothing is playing.
                return (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);
            }

            return false;
        }

		// リストリセット
		public void ResetList(List<PlayerListItemViewModel> dataList)
		{
			// Uses the state last given to UpdateDisp; before any call, this is the enum's default
			// value.
			friendList.Reset(dataList, listState);
		}


		// 表示内容を更新する
		public void UpdateDisp(FriendMenuView.ListState listState, ESortSet sortSet, int listNum, int maxListNum, int goodNum, int maxGoodNum, int friendBadgeNum, int requestedBadgeNum, bool initialize)
		{
            this.listState = listState;

			// フレンド・ミュート・検索切り替え
			topFriendObject.SetActive(listState != FriendMenuView.ListState.Mute && listState != FriendMenuView.ListState.SearchResult);
			// The friend header shows for every state except Mute and SearchResult, which each
			// have their own header; the good counter is hidden only in Mute.
			topMuteObject.SetActive(listState == FriendMenuView.ListState.Mute);
			goodObject.SetActive(listState != FriendMenuView.ListState.Mute);
			searchObject.SetActive(listState == FriendMenuView.ListState.SearchResult);

			var textTable = ResourceManager.CommonTextTable;

			// フレンド人数
			if (listState == FriendMenuView.ListState.Mute)
			{
				friendNumText.text = textTable.GetFormatText("FriendNumMute", listNum, maxListNum);
				// Mute stops here, so its badges, good text, sort text and tab selection keep what
				// they showed before, even when initialize is true.
				return;
			}
			else
			{
				friendNumText.text = textTable.GetFormatText("FriendNum", listNum, maxListNum);
				goodNumText.text = textTable.GetFormatText("FriendNumGood", goodNum, maxGoodNum);
				// ソート
				if (listState != FriendMenuView.ListState.SearchResult)
				{
					// Search results leave the sort label untouched.
					sortText.text = CardStatsSorter.GetSortName(sortSet);
				}
			}

			// フレンドバッジ
			if (friendBadgeNum > 0)
			{
				// A badge appears only for a count above zero; zero or a negative count hides it.
				friendBadge.SetActive(true);
				friendBadgeText.text = friendBadgeNum.ToString();
			}
			else
			{
				friendBadge.SetActive(false);
			}

			// 申請されたフレンドバッジ
			if (requestedBadgeNum > 0)
			{
				requestedBadge.SetActive(true);
				requestedBadgeText.text = requestedBadgeNum.ToString();
			}
			else
			{
				requestedBadge.SetActive(false);
			}

			// 初期化が必要ない場合はここで終了
			if (initialize == false)
			{
				// Without initialize, the tab buttons keep their current selection.
				return;
			}

			// 初期化
			switch (listState)
			{
				case FriendMenuView.ListState.Friend:
					friendButtonGroup.UpdateSelected(friendButton, false);
					friendButton.SetSelected(true);
					break;

				case FriendMenuView.ListState.Requesting:
					friendButtonGroup.UpdateSelected(requestingButton, false);
					requestingButton.SetSelected(true);
					break;

				case FriendMenuView.ListState.Requested:
					friendButtonGroup.UpdateSelected(requestedButton, false);
					requestedButton.SetSelected(true);
					break;

				default:
					// Any other state that gets here, such as SearchResult, clears the group
					// selection instead of picking a tab.
					friendButtonGroup.UpdateSelected(null, false);
					break;
			}
		}

		// スクロール出来るかどうか
		public void SetListScrollable(bool flg)
		{
			// Scrolling and buttons are toggled separately: this sets the list's AllowInput, and
			// the method below goes through managedUI.
			friendList.AllowInput = flg;
		}

		/// ボタン操作出来るかどうか
		public void SetAllButtonInterracterble(bool flg)
		{
			managedUI.SetButtonsEnable(flg);
		}
	}
}
