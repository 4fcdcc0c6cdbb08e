/*
 * Builds the team settings menu, a scroll list whose rows depend on the viewer's team role.
 * ShowMenu activates the menu and calls ResetList, which hides every row and picks the rows for
 * the role. UpdateList then writes the view model into the buttons, activates the chosen rows and
 * rebuilds the scroll list, optionally keeping the scroll position. The comment row grows with its
 * text, measured against a size and text height captured in Awake. The In and Out animations are
 * played on request, and IsPlayingAnimation polls animator layer 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

namespace UI
{
	public class TeamSettingMenuRoot : EngineBehaviour
	{
		static readonly int AnimationNameHash_In = Animator.StringToHash ("Base Layer.In");
		static readonly int AnimationNameHash_Out = Animator.StringToHash ("Base Layer.Out");

		/// <summary>
		/// The enum values double as indexes into settingItemArray, so the serialized array must
		/// follow this order.
		/// </summary>
		public enum SettingItem
		{
			TeamNameEdit = 0,			//!< チーム名入力
			TeamEmblem,					//!< チームエンブレム編集
			TeamRecruting,				//!< チームメンバー募集するか
			TeamStyle,					//!< チーム方針
			TeamComment,				//!< 挨拶文
			TeamLeave,					//!< 脱退する
		}

		[SerializeField]
		BasicScrollView	List;
		[SerializeField]
		GameObject[]	settingItemArray;
		[SerializeField]
		Animator animator;

		float defaultCommentHeight;
		Vector2 defaultCommentItemSize ;

		GameObject[] currentItemArray;
		TeamSettingButtonToEmblem teamEmblemButton;

		void Awake()
		{
			// Index 4 is TeamComment. Its size and text height are captured once here, and the
			// comment row is later resized relative to them.
			defaultCommentItemSize = settingItemArray[4].GetComponentInChildren<RectTransform>(true).rect.size;
			defaultCommentHeight = settingItemArray[4].GetComponentInChildren<TeamSettingButton>(true).GetTextHeight();

			if(currentItemArray !=null) {
				for(int i=0; i<currentItemArray.Length; i++) {
					currentItemArray[i].SetActive(false);
				}
			}

			// The scroll list starts with every row; ResetList replaces this with the rows for the
			// member's role.
			List.SetObjectList(settingItemArray);
			teamEmblemButton = null;
		}

		public void ShowMenu(Machikoro.TeamMemberStatus status)
		{
			gameObject.SetActive(true);
			ResetList(status);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
			// Clearing the cached emblem button makes the next ChangeTeamEmblem look it up again.
			teamEmblemButton = null;
		}
		public void StartAnimation()
		{
			if(animator != null) {
				animator.Play(AnimationNameHash_In);
			}
		}

		public void CloseAnimation()
		{
			if(animator != null) {
				animator.Play(AnimationNameHash_Out);
			}
		}

		public bool IsPlayingAnimation()
		{
			if (animator != null) {
				// A normalizedTime below 1 means the current state is still in its first pass. For
				// example, 0.5 returns true and 1.2 returns false.
				return (animator.GetCurrentAnimatorStateInfo (0).normalizedTime < 1.0f);
			}		
			return false;
		}

		void ResetList(Machikoro.TeamMemberStatus status)
		{
			// Every row is hidden here, so nothing shows until UpdateList reactivates the chosen
			// rows.
			for(int i = 0; i < settingItemArray.Length; i++) {
				settingItemArray[i].SetActive(false);
			}


			// A leader gets all six rows, a sub-leader gets four (no name or comment), and a
			// member gets only leave. Any other status gets an empty list.
			switch(status) {
			case Machikoro.TeamMemberStatus.Leader:		// リーダー
				currentItemArray = new GameObject[] {
					settingItemArray[(int)SettingItem.TeamNameEdit], settingItemArray[(int)SettingItem.TeamEmblem],
					settingItemArray[(int)SettingItem.TeamRecruting], settingItemArray[(int)SettingItem.TeamStyle], settingItemArray[(int)SettingItem.TeamComment],
					settingItemArray[(int)SettingItem.TeamLeave] };
				break;
			case Machikoro.TeamMemberStatus.SubLeader:		// サブリーダー
				currentItemArray = new GameObject[] {
					settingItemArray[(int)SettingItem.TeamEmblem], settingItemArray[(int)SettingItem.TeamRecruting], settingItemArray[(int)SettingItem.TeamStyle],
					settingItemArray[(int)SettingItem.TeamLeave] };
				break;
			case Machikoro.TeamMemberStatus.Member:		// 部員
				currentItemArray = new GameObject[] {
					settingItemArray[(int)SettingItem.TeamLeave] };
				break;
			default:
				// エラー
				currentItemArray = new GameObject[] {};
				break;
			}
			List.SetObjectList(currentItemArray);
		}

		/// <summary>
		/// 表示のアップデート
		/// </summary>
		/// <param name="viewModel">View model.</param>
		public void UpdateList( UiScene.TeamSettingMenuViewModel viewModel, bool resetScrollRate = true)
		{
			// These writes go to rows in settingItemArray, including rows not shown for the
			// current role.
			ChangeTeamName(viewModel.TeamName);
			ChanteTeamComment(viewModel.TeamComment);
			ChangeRecruitBtn(viewModel.IsMemberRecruit);
			ChangeTeamStyle(viewModel.TeamStyle);
			ChangeTeamEmblem(viewModel.EmblemIconId, viewModel.EmblemBgId, viewModel.EmblemFrameId, viewModel.HasNewEmblem);

			if(currentItemArray !=null) {
				for(int i=0; i<currentItemArray.Length; i++) {
					currentItemArray[i].SetActive(true);
				}
			}

			// The rate is read before ResetList so it can be put back when resetScrollRate is
			// false.
			float scroll = List.GetScrollRate();

			List.ResetList();

			if(resetScrollRate == false) {
				List.SetScrollRate(scroll);
			}
		}

		/// <summary>
		/// チーム名
		/// </summary>
		/// <param name="name">Name.</param>
		private void ChangeTeamName(string name)
		{
			TeamSettingButton button = GetSettingItem(SettingItem.TeamNameEdit);
			button.SetText(name);
		}

		/// <summary>
		/// コメント変更
		/// </summary>
		/// <param name="comment">Comment.</param>
		private void ChanteTeamComment(string comment)
		{
			TeamSettingButton button = GetSettingItem(SettingItem.TeamComment);

			if(button == null) {
				return;
			}
			button.SetText(comment);

			// The row grows only by the amount the text exceeds the captured height, plus 20. For
			// example, a default height of 40 and a preferred height of 100 give move = 60 and y =
			// default y + 80, while a preferred height of 30 gives y = default y + 20.
			float prefferedHeight = button.GetTextPreferredHeight();
			float move = 0.0f;
			if(prefferedHeight > defaultCommentHeight) {
				move = prefferedHeight - defaultCommentHeight;
			}
			Vector2 newSize = defaultCommentItemSize;
			newSize.y += move + 20.0f;
			button.GetComponent<RectTransform>().sizeDelta = newSize;
		}

		/// <summary>
		/// エンブレム変更
		/// </summary>
		/// <param name="iconId">Icon identifier.</param>
		/// <param name="bgId">Background identifier.</param>
		/// <param name="frameId">Frame identifier.</param>
		/// <param name="hasNew">true の場合新規アイコンを表示</param>
		private void ChangeTeamEmblem(int iconId, int bgId, int frameId, bool hasNew)
		{
			// The emblem button is looked up lazily. If the row's button is not a
			// TeamSettingButtonToEmblem, the cast gives null, nothing is updated, and the lookup
			// is retried on the next call.
			if(teamEmblemButton == null) {
				TeamSettingButton button = GetSettingItem(SettingItem.TeamEmblem);
				teamEmblemButton = button as TeamSettingButtonToEmblem ;
			}

			if(teamEmblemButton != null) {
				teamEmblemButton.UpdateBadgeIcon(hasNew);
				teamEmblemButton.SetEmblemInfo(iconId, bgId, frameId);
			}
		}

		/// <summary>
		/// 募集中ボタン
		/// </summary>
		/// <param name="isOn">is on.</param>
		public void ChangeRecruitBtn(bool isOn)
		{
			ChangeSettingBtn(SettingItem.TeamRecruting, isOn);
		}

		/// <summary>
		/// チーム方針
		/// </summary>
		/// <param name="style">Style.</param>
		public void ChangeTeamStyle(Machikoro.TeamStyle style)
		{
			TeamSettingButton button = GetSettingItem(SettingItem.TeamStyle);
			button.SetText(Machikoro.TeamStyleExtention.GetText(style));
		}

		/// <summary>
		/// いろいろなオプションボタンの変更
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="isOn">is on.</param>
		private void ChangeSettingBtn(SettingItem type, bool isOn)
		{
			TeamSettingButton button = GetSettingItem(type);
			if(button == null) {
				return;
			}
			button.SetSelected(isOn);
		}


		/// <summary>
		/// The enum value is used as the array index, and any value outside the array returns null.
		/// The result can also be null when the row has no TeamSettingButton.
		/// </summary>
		private TeamSettingButton GetSettingItem(SettingItem type)
		{
			int num = (int)type;
			if(num >= 0 && num < settingItemArray.Length) {
				return settingItemArray[num].GetComponent<TeamSettingButton>();
			}
			return null;
		}
	}
}
