/*
 * Renders the main profile tab from a profile view model: name, ID, comment, title, individual and
 * team ranks, ranking points, win rate, familiarity, avatar and a single help card. ShowMenu
 * decides which parts are interactive or visible from flags about whose profile it is, and
 * SetProfile fills in the content. The help card button is created once in Awake from CardPrefab
 * under CardRoot and is reused afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

using Machikoro;

namespace UI
{
	public class PlayerProfileMenu : EngineBehaviour
	{
		public Text PlayerName;
		public Text PlayerIdText;
		public Text Comment;
		public PlayerTitleIconBase PlayerTitle;

		public PlayerStatusRank IndividualRank;
		public PlayerStatusRank BestIndividualRank;
		public Text RankingGroupName;

		public GameObject[] TeamObjects;
		public GameObject TeamInfoButtonRoot;
		public PlayerStatusRank TeamRank;
		public Text TeamName;
		public Text CurrentRankingPoint;
		public Text BestRankingPoint;

		public Text WinningPercentage;
		public Image Avatar;
		public ButtonBase AvatarButton;
		public GameObject[] ChangeButton = new GameObject[4];
		public GameObject FamiliarityRoot;
		public Text FamiliarityText;
		public GameObject CardRoot;
		public GameObject CardPrefab;
		BuildingListButtonRoot CardButtonRoot;

		private bool isMyProfile = true;//自分のプロフィールかどうか
		private bool isEditable = true;   //編集可能かどうか

		private bool isPlayerTitleChanged = false;

		/// <summary>
		/// Change buttons and the avatar button are active only for the player's own editable
		/// profile. The familiarity block shows only for friends, and the ID text only when
		/// isViewPlayerIndex is set.
		/// </summary>
		public void ShowMenu(bool isMyProfile, bool isEditable, bool canGoTown, bool isFriend, bool isViewPlayerIndex)
		{
			this.isMyProfile = isMyProfile;
			this.isEditable = isEditable;

			gameObject.SetActive(true);
			for (int i = 0; i < ChangeButton.Length; i++)
			{
				if (ChangeButton[i] != null)
				{
					ChangeButton[i].SetActive(isMyProfile && isEditable);
				}
			}
			if (AvatarButton != null)
			{
				AvatarButton.interactable = (isMyProfile && isEditable);
			}

			if (FamiliarityRoot != null)
			{
				FamiliarityRoot.SetActive(isFriend);
			}

			if (this.PlayerIdText != null)
			{
				this.PlayerIdText.gameObject.SetActive(isViewPlayerIndex);
			}
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// viewModel must not be null. Team rank and team name are written only when the player has
		/// a team; otherwise they keep earlier values under the hidden team objects.
		/// </summary>
		public void SetProfile(UiScene.PlayerProfileViewModel viewModel)
		{
			if (IndividualRank != null)
			{
				IndividualRank.SetRank(viewModel.RankingLeague, viewModel.RankingPlacement);
			}

			if (BestIndividualRank != null)
			{
				BestIndividualRank.SetRank(viewModel.RankingRankBest, viewModel.RankingPlacementBest);
			}

			if (RankingGroupName != null)
			{
				RankingGroupName.text = viewModel.RankingGroup.ToString();
			}

			var hasTeam = viewModel.HasTeam;

			if (TeamObjects != null)
			{
				for (int i = 0; i < TeamObjects.Length; i++)
				{
					// Entries of TeamObjects are not null-checked one by one, so every slot needs
					// an object.
					TeamObjects[i].SetActive(hasTeam);
				}
			}

			if (TeamInfoButtonRoot != null)
			{
				TeamInfoButtonRoot.SetActive(hasTeam && viewModel.IsEnableOpenTeamInfo);
			}

			if (hasTeam)
			{
				if (TeamRank != null)
				{
					TeamRank.SetRank(viewModel.TeamRankingRank, viewModel.TeamRankingPlacement);
				}

				if (TeamName != null)
				{
					TeamName.text = viewModel.TeamName;
				}
			}

			if (CurrentRankingPoint != null)
			{
				// Clamped to 0..99999999 so the text never exceeds eight digits; for example,
				// 123456789 shows as 99999999 and -5 shows as 0.
				CurrentRankingPoint.text = ResourceManager.CommonTextTable.GetFormatText("ProfileRankingPoint", Mathf.Clamp(viewModel.RankingPoint, 0, 99999999));
			}

			if (BestRankingPoint != null)
			{
				BestRankingPoint.text = ResourceManager.CommonTextTable.GetFormatText("ProfileRankingPoint", Mathf.Clamp(viewModel.RankingPointBest, 0, 99999999));
			}

			if (WinningPercentage != null)
			{
				WinningPercentage.text = ResourceManager.CommonTextTable.GetFormatText("ProfileWinningPercentage", viewModel.WinParcentage);
			}

			if (FamiliarityText != null)
			{
				FamiliarityText.text = ResourceManager.CommonTextTable.GetFormatText("ProfileFamiliarity", viewModel.FriendPoint, viewModel.MaxFriendPointNum);
			}

			// Without a help card, the card button is hidden and its previous card data is left as
			// it was.
			var hasCard = (viewModel.HelpCard != null);
			SetCardActive(hasCard);
			if (hasCard)
			{
				SetCardId(viewModel.HelpCard.Id);
			}

			if (Comment != null)
			{
				Comment.text = viewModel.PlayerComment;
			}

			if (PlayerName != null)
			{
				PlayerName.text = viewModel.PlayerName;
			}

			// When the ID may not be shown, the text is not rewritten here; ShowMenu hides the ID
			// text instead.
			if (viewModel.CanViewPlayerIndex && this.PlayerIdText != null)
			{
				this.PlayerIdText.text = "ID: " + MachikoroClient.ToFormattedPlayerSerachId(viewModel.PlayerSearchId);
			}

			if (Avatar != null)
			{
				Avatar.overrideSprite = ResourceManager.GetAvatarBustImage(viewModel.AvatarId);
			}

			SetPlayerTitle(viewModel.PlayerTitleId);
		}

		/// <summary>
		/// An ID missing from the title database shows an empty name with rarity None rather than
		/// keeping the old title.
		/// </summary>
		public void SetPlayerTitle(int titleID)
		{
			if (PlayerTitle != null)
			{
				var data = ResourceManager.PlayerTitleDatabase.GetPlayerTitleData(titleID);
				if (data == null)
				{
					PlayerTitle.SetInfo(string.Empty, PlayerTitleRarityType.None);
				}
				else
				{
					PlayerTitle.SetInfo(data.Name, data.RarityType);
				}
			}
		}

		void Awake()
		{
			// Instantiated once per component. The first ButtonBase found, including inactive
			// ones, is forced to the normal button type.
			var cardObject = InstantiatePrefab(CardPrefab, CardRoot, false);
			CardButtonRoot = cardObject.GetComponentInChildren<BuildingListButtonRoot>(true);
			var buttonBase = cardObject.GetComponentsInChildren<ButtonBase>(true)[0];
			buttonBase.ButtonType = EButtonType.Button_Type_Normal;
		}

		private void SetCardActive(bool isActive)
		{
			if (CardButtonRoot != null)
			{
				CardButtonRoot.gameObject.SetActive(isActive);
			}
		}

		private void SetCardId(int cardId)
		{
			if (CardButtonRoot != null)
			{
				// A fresh list item is built on each call so the button shows only this card, with
				// rarity as its visible information.
				var card = new CardListItem(0, cardId, 1);
				CardButtonRoot.SetButtonActive(true);
				CardButtonRoot.SetCardListItem(card);
				CardButtonRoot.SetVisibleInfomation(ECardViewInfo.Rarity);
			}
		}
	}
}
