/*
 * Holds the editable team settings, which Setup or ResetSetting copy from the client's MyTeam.
 * UpdateEmblem pulls the emblem chosen in the emblem select scene, and UpdateSettingChanged
 * compares the edits back against MyTeam.
 */
using System;
using UnityEngine;
using UI;
using Machikoro;

namespace UiScene
{
	public class TeamSettingMenuViewModel : UiSceneViewModel
	{
		public TeamSettingMenuViewModel ()
		{
		}
		
		public UInt64 Teamid{ get; set; }

		public string TeamName{get; set; }

		public bool IsMemberRecruit { get; set; }

		public string TeamComment{ get; set; }

		public TeamStyle TeamStyle{ get; set; }

		public TeamMemberStatus MyTeamMemberStatus { get; set; }

		public string InputText{ get; set; }
		
		public bool IsSettingChanged { get; private set; }		// trueなら設定を更新する

		public EButtonID DelayEndButton { get; set; }		// 処理完了後、即座に実行するボタン

		public int EmblemIconId { get; private set; }

		public int EmblemBgId { get; private set; }

		public int EmblemFrameId { get; private set; }

		public bool HasNewEmblem { get; private set; }

		/// <summary>
		/// Copies the decided icon, background and frame ids only when the emblem select view model
		/// exists; otherwise the current ids stay.
		/// </summary>
		public void UpdateEmblem()
		{
			var model = UiSceneView.GetViewModel<TeamEmblemSelectMenuViewModel>((int)UiSceneId.TeamEmblemSelect);
			if(model != null)
			{
				EmblemIconId = model.DecideEmblemIconId;
				EmblemBgId = model.DecideEmblemBgId;
				EmblemFrameId = model.DecideEmblemFrameId;
			}
		}

		public void Setup()
		{
			ResetSetting();
		}


		public void ResetSetting()
		{ 
			// Reads MyTeam again on every call, so any edits made since the last reset are
			// replaced.
			var model = MachikoroClient.ViewModel.MyTeam;
			
			//viewModel
			Teamid = model.TeamId;
			TeamName = model.Name;
			TeamComment = model.Comment;
			IsMemberRecruit = model.IsRecruiting;
			
			MyTeamMemberStatus = model.MyMemberStatus;
			TeamStyle = model.TeamStyle;

			// HasNewEmblem is cleared only here.
			HasNewEmblem = false;

			EmblemIconId = model.Emblem.IconId;
			EmblemBgId = model.Emblem.BgId;
			EmblemFrameId = model.Emblem.FrameId;
			
			//設定変更を解除
			IsSettingChanged = false;
		}

		/// <summary>
		/// 設定の更新　要求
		/// 設定を接続して、変更があるかを判定する
		/// </summary>
		public void UpdateSettingChanged()
		{
			var model = MachikoroClient.ViewModel.MyTeam;
			
			//変更判定
			IsSettingChanged = false;
			// Only the recruiting flag and the team style are compared; a changed name, comment or
			// emblem leaves IsSettingChanged false. For example, IsMemberRecruit true against
			// MyTeam.IsRecruiting false sets it true.
			if(model.IsRecruiting != IsMemberRecruit ||
			   model.TeamStyle != TeamStyle)
			{
				IsSettingChanged = true;
				return;
			}
		}
		
	}
}
