/*
 * Fills a battle-opponent panel from a quest ID and an AI ID. The quest text and challenge topics
 * come from the quest database, the availability of both buttons from one flag, and the AI-type
 * icon from a fixed sprite list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UI
{
	public class PlayerProfileBattleMenu : EngineBehaviour
	{
		public Text BattleResultText;
		public BattleMenuChallengeTopicManager ChallengeMenu;
		public Image AiTypeImage;
		public Sprite[] AiSpriteList;
		public ButtonBase AutoPlayButton;
		public ButtonBase AiButton;

		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// An unknown quest ID returns before anything changes, including the two buttons.
		/// </summary>
		public void SetBattleData(int questId, bool allowAutoPlay, Dictionary<int, float> achievementRateDictionary = null)
		{
			//对战クエストデータの取得
			var quest = ResourceManager.QuestDatabase.TryGetQuest(questId);
			if (quest == null)
				return;

			if (BattleResultText != null)
			{
				BattleResultText.text = quest.Content;
			}

			if (ChallengeMenu != null)
			{
				ChallengeMenu.SetData(questId, achievementRateDictionary);
			}

			AutoPlayButton.interactable = allowAutoPlay;
			AiButton.interactable = allowAutoPlay;
		}

		/// <summary>
		/// AiSpriteList must hold at least four sprites, in the order EarnMoney, BuyLand, Conserve,
		/// Hinder. Any other AI type leaves setSprite null, which clears the override so the
		/// Image's own sprite shows.
		/// </summary>
		public void SetAiId(int aiId)
		{
			if (AiTypeImage == null || AiSpriteList == null)
			{
				return;
			}

			Sprite setSprite = null;

			var aiData = ResourceManager.AIDatabase.GetAIData(aiId);

			switch (aiData.AIType)
			{
				case Machikoro.PlayerAiType.EarnMoney:
					setSprite = AiSpriteList[0];
					break;
				case Machikoro.PlayerAiType.BuyLand:
					setSprite = AiSpriteList[1];
					break;
				case Machikoro.PlayerAiType.Conserve:
					setSprite = AiSpriteList[2];
					break;
				case Machikoro.PlayerAiType.Hinder:
					setSprite = AiSpriteList[3];
					break;
			}

			AiTypeImage.overrideSprite = setSprite;
		}
	}
}
