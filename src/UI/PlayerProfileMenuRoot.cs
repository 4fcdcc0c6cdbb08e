/*
 * Coordinates the whole profile screen. ShowMenu stores who is being viewed and what is allowed,
 * picks the sub menu or the battle menu, and opens a start tab. ChangeTab then shows the chosen
 * panel among profile, battle score and replay, and hands it to the scrolling ProfileList. The
 * Set, Update and Setup methods forward data to those panels, skipping any that are unassigned.
 * The animation methods choose between a normal and a battle-opponent state pair according to
 * hasSubMenu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	using Machikoro;

	public class PlayerProfileMenuRoot : EngineBehaviour
	{
		public enum TabType
		{
			Profile,
			BattleScore,
			Replay
		}

		public PlayerProfileList ProfileList;
		public PlayerProfileSubMenuList SubMenuList;
		public GameObject SubMenuRoot;
		public PlayerProfileBattleMenu BattleMenu;
		public GameObject BattleMenuRoot;
		public PlayerProfileMenu Profile;
		public PlayerProfileMenuBattleScore BattleScore;
		public PlayerProfileMenuReplay Replay;
		public ButtonTagControl TagControl;
		public Animator Animator;

		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		private static readonly int AnimationNameHash_BattleOpponentIn = Animator.StringToHash("Base Layer.BattleOpponentIn");
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");
		private static readonly int AnimationNameHash_BattleOpponentOut = Animator.StringToHash("Base Layer.BattleOpponentOut");

		public GameObject[] ReplayButtonGroup;	//リプレイボタンのオブジェクト

		/// <summary>
		/// Index of the tab last opened by ChangeTab, which BackActiveTag uses to restore the
		/// button selection.
		/// </summary>
		public int BeforeActivetag;

		public UiScene.PlayerProfileViewModel ScenePlayerProfile { get; private set; }

		public PlayerProfileViewModel PlayerProfile { get; private set; }

		/// <summary>
		/// Falls back to HomeProfile until SetProfile has stored a view model. This is separate
		/// from the private profileType passed to ShowMenu.
		/// </summary>
		public UiScene.ProfileType ProfileType
		{
			get
			{
				if (ScenePlayerProfile != null)
				{
					return ScenePlayerProfile.ProfileType;
				}
				else
				{
					return UiScene.ProfileType.HomeProfile;
				}
			}
		}

		private bool isMyProfile;
		private bool isFriend = false;
		private bool isEditable;
		private bool canGoTown = false;
		private bool isViewPlayerIndex = false;
		private bool hasSubMenu = true;
		private UiScene.ProfileType profileType;

		public bool IsMyProfile { get { return this.isMyProfile; } }

		public bool IsFriend { get { return this.isFriend; } }

		public bool IsVisible { get { return this.gameObject.activeSelf; } }

		//--------------------------------------
		/// <summary>
		/// リプレイ機能有効設定メソッド
		/// </summary>
		//--------------------------------------
		public void SetEnableInput(bool enable)
		{
			if (this.Replay != null)
			{
				this.Replay.SetEnableInput(enable);
			}
		}

		/// <summary>
		/// The flags are stored before ChangeTab runs, because the tab panels read them. isSolo is
		/// true when viewing another player or a home profile. For example, the player's own
		/// profile with a non-home type gives false, so with hasSubMenu the battle menu root shows
		/// and the sub menu root stays hidden. Without a sub menu, both roots stay hidden.
		/// </summary>
		public void ShowMenu(bool isMyProfile, bool isEditable, bool canGoTown, bool canPlayReplay, bool isFriend, bool isViewPlayerIndex, bool hasSubMenu, UiScene.ProfileType type, bool isStartTabReplay)
		{
			this.isMyProfile = isMyProfile;
			this.isFriend = isFriend;
			this.isEditable = isEditable;
			this.canGoTown = canGoTown;
			this.isViewPlayerIndex = isViewPlayerIndex;
			this.profileType = type;

			gameObject.SetActive(true);

			// リプレイボタンの表示か更新
			if (ReplayButtonGroup != null)
			{
				for (int i = 0; i < ReplayButtonGroup.Length; i++)
				{
					if (ReplayButtonGroup[i] != null)
					{
						ReplayButtonGroup[i].SetActive(canPlayReplay);
					}
				}
			}

			this.hasSubMenu = hasSubMenu;
			var isSolo = !isMyProfile || profileType == UiScene.ProfileType.HomeProfile;
			if (this.SubMenuRoot != null)
			{
				this.SubMenuRoot.SetActive(hasSubMenu && isSolo);
			}
			if (this.BattleMenuRoot != null)
			{
				this.BattleMenuRoot.SetActive(hasSubMenu && !isSolo);
			}

			//最初に表示するタブ
			if (isStartTabReplay)
			{
				ChangeTab(TabType.Replay);
			}
			else
			{
				ChangeTab(TabType.Profile);
			}
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		public void ChangeTab(TabType type)
		{
			// タブの切り替え
			if (TagControl != null)
			{
				TagControl.SetCurrentTag((int)type);
			}

			// 現在のタブを保持する
			BeforeActivetag = (int)type;

			// On the replay tab, the outer list's scrollbar is hidden and its input blocked; every
			// other tab turns both back on.
			ProfileList.SetScrollVisible(type != TabType.Replay);
			ProfileList.AllowInput = type != TabType.Replay;

			// 各メニューの表示状態を更新
			if (Profile != null)
			{
				// Each assigned panel is shown and made the list's content only when it matches
				// the tab; otherwise it is hidden.
				if (type == TabType.Profile)
				{
					Profile.ShowMenu(isMyProfile, isEditable, canGoTown, IsFriend, isViewPlayerIndex);
					ProfileList.UpdateList(Profile.gameObject);
				}
				else
				{
					Profile.HideMenu();
				}
			}
			if (BattleScore != null)
			{
				if (type == TabType.BattleScore)
				{
					BattleScore.ShowMenu(isMyProfile);
					ProfileList.UpdateList(BattleScore.gameObject);
				}
				else
				{
					BattleScore.HideMenu();
				}
			}
			if (Replay != null)
			{
				if (type == TabType.Replay)
				{
					Replay.ShowMenu(isMyProfile);
					ProfileList.UpdateList(Replay.gameObject);
				}
				else
				{
					Replay.HideMenu();
				}
			}
		}

		/// <summary>
		/// When the clicked tag is not the open tab, the selection group and the button are reset
		/// to BeforeActivetag so the highlight matches the panel still shown. TagControl must be
		/// assigned and must carry a SelectButtonGroup.
		/// </summary>
		public void BackActiveTag(int currentTag)
		{
			// クリックしたボタンが現在の表示タブとは違う場合はボタンの状態を戻す
			if (currentTag != BeforeActivetag)
			{
				this.TagControl.GetComponent<SelectButtonGroup>().UpdateSelected(this.TagControl.TagList[BeforeActivetag], false);
				this.TagControl.TagList[BeforeActivetag].SetSelected(true, false, false);
			}
		}

		public void StartOpenAnimation()
		{
			if (Animator == null)
			{
				return;
			}
			// hasSubMenu from the latest ShowMenu picks the state pair, so open and close follow
			// the same ShowMenu call.
			if (hasSubMenu)
			{
				Animator.Play(AnimationNameHash_In);
			}
			else
			{
				Animator.Play(AnimationNameHash_BattleOpponentIn);
			}
			AudioManager.PlaySystemSound(1, 1f, false);
		}

		public void StartCloseAnimation()
		{
			if (Animator == null)
			{
				return;
			}
			if (hasSubMenu)
			{
				Animator.Play(AnimationNameHash_Out);
			}
			else
			{
				Animator.Play(AnimationNameHash_BattleOpponentOut);
			}
			AudioManager.PlaySystemSound(2, 1f, false);
		}

		/// <summary>
		/// Checks only layer 0's normalized time, so any state counts, not just the open or close
		/// ones.
		/// </summary>
		public bool IsPlayingAnimation()
		{
			if (Animator == null)
			{
				return false;
			}
			var stateInfo = Animator.GetCurrentAnimatorStateInfo(0);
			if (stateInfo.normalizedTime < 1f) return true;
			return false;
		}

		/// <summary>
		/// Compares only the state, not its progress, so it stays true after the opening state has
		/// finished if the Animator remains in that state.
		/// </summary>
		public bool IsPlayingOpeningAnimation()
		{
			if (Animator == null)
			{
				return false;
			}
			var stateInfo = Animator.GetCurrentAnimatorStateInfo(0);
			if (hasSubMenu)
			{
				return (stateInfo.fullPathHash == PlayerProfileMenuRoot.AnimationNameHash_In);
			}
			else
			{
				return (stateInfo.fullPathHash == PlayerProfileMenuRoot.AnimationNameHash_BattleOpponentIn);
			}
		}

		public void SetSubMenu(List<UiScene.ProfileButtonData> dataList)
		{
			if (SubMenuList == null)
			{
				return;
			}
			SubMenuList.Reset(dataList);
		}

		public void SetupBattleMenu(int questId, bool allowAutoPlay, Dictionary<int, float> achievementRateDictionary = null)
		{
			if (this.BattleMenu != null)
			{
				this.BattleMenu.SetBattleData(questId, allowAutoPlay, achievementRateDictionary);
			}
		}

		public void UpdateAiId(int aiId)
		{
			if (this.BattleMenu != null)
			{
				this.BattleMenu.SetAiId(aiId);
			}
		}

		/// <summary>
		/// With no Profile panel, the models are not stored and PlayerProfile is cleared, while
		/// ScenePlayerProfile keeps any earlier value.
		/// </summary>
		public void SetProfile(UiScene.PlayerProfileViewModel viewModel)
		{
			if (Profile == null)
			{
				this.PlayerProfile = null;
				return;
			}

			this.ScenePlayerProfile = viewModel;
			this.PlayerProfile = viewModel.ProfileModel;
			Profile.SetProfile(viewModel);
		}

		public void SetPlayerTitle(int titleID)
		{
			// Requires Profile to be assigned.
			Profile.SetPlayerTitle(titleID);
		}

		public void SetCurrentBattleScore(UiScene.BattleRecord scoreData)
		{
			if (BattleScore != null)
			{
				BattleScore.SetCurrentBattleScore(scoreData);
			}
		}

		public void SetBestBattleScore(UiScene.BattleRecord scoreData)
		{
			if (BattleScore != null)
			{
				BattleScore.SetBestBattleScore(scoreData);
			}
		}

		public void UpdateReplayList(UiScene.PlayerProfileViewModel viewModel)
		{
			if (Replay == null)
			{
				return;
			}

			// The count comes from the view model and the limit from the game config. The limit
			// fills both the title template and the count line, for example 5 of 30.
			var replayCount = viewModel.GetReplayCount();
			var replayMaxCount = MachikoroClient.GameConfig.battle_replay_total_limit;

			Replay.UpdateReplayList(viewModel);
			Replay.SetTitle(ResourceManager.CommonTextTable.GetFormatText("ProfileReplayAttention", replayMaxCount));
			Replay.SetReplayCount(replayCount, replayMaxCount);
		}

		public void UpdateReplayTitle(int replayMaxCount)
		{
			if (Replay == null)
			{
				return;
			}

			Replay.SetTitle(ResourceManager.CommonTextTable.GetFormatText("ProfileReplayAttention", replayMaxCount));
		}

		public void SetReplayCount(int replayCount, int replayMaxCount)
		{
			if (Replay == null)
			{
				return;
			}

			Replay.SetReplayCount(replayCount, replayMaxCount);
		}

		void Awake()
		{
		}

		void Update()
		{
		}
	}
}
