/*
 * Fills one quest card from the quest database for a quest id. It shows the title and group title,
 * the cost with its currency icon, the win condition, new and cleared badges, a map size frame,
 * landmark icons, a time-of-day icon and a background chosen by quest group. Awake gathers the
 * landmark children and the rect transform, which the landmark loop and size getters depend on.
 * SetQuestId stores the id and the QuestData and then rewrites the view, so one instance can be
 * shown for another quest.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// マップボタン
	/// </summary>
	public class BattleMenuQuestButton : EngineBehaviour
	{
		public int QuestId { get; private set; }							// クエストID
		public QuestData QuestData { get; private set; }					// クエストデータ

		public ButtonBase BaseButton;											// ボタン
		public Text BeforeTitleText;												// タイトル（前段）
		public Text TitleText;												// タイトル
		public Text Stamina;												// スタミナ値
		public Text ConditionText;											// 勝利条件		
		public Image NewImage;												// NEWイメージ
		public Image CompleteImage;											// クリアイメージ
		public Image BG;													// 背景イメージ
		public GameObject StaminaHeart;										// ハート表示
		public GameObject StaminaNormal;									// ノーマル表示
		public GameObject StaminaDiamond;									// ダイヤ表示
		public BattleMenuQuestMapTitleBG TitleBG;							// タイトル背景

		public GameObject MapSize6Root;										//マップ詳細縦６の親
		public GameObject MapSize12Root;									//マップ詳細縦１２の親

		public Image TimeZone;												// 時間帯のイメージ
		
		public Sprite[] TimeZoneList;										// 時間帯のイメージリスト

		public GameObject NormalButtonRoot;							// 通常ボタン
		public GameObject HardButtonRoot;							// vsCPU？

		public Sprite	RankingTex;
		public Sprite	QuestTex;
		public Sprite	TutorialTex;
		public Sprite	FriendTex;
		public Sprite	GhostTex;

		private BattleMenuLandmark[] landmarkList;							// 建物リスト
		private RectTransform rectTransform;

		public ButtonBase RewardButton;
		
		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			// Collected once; the number of landmark slots bounds how many quest landmarks can
			// show.
			landmarkList = gameObject.GetComponentsInChildren<BattleMenuLandmark>();
			rectTransform = gameObject.GetComponent<RectTransform> ();
		}

		public float GetWidth()
		{
			// Returns 0 before Awake or when there is no RectTransform.
			if (this.rectTransform == null)
			{
				return 0;
			}
			return rectTransform.rect.width;
		}

		public float GetHeight()
		{
			if (this.rectTransform == null)
			{
				return 0;
			}
			return rectTransform.rect.height;
		}

		public Vector3 GetPosition()
		{
			return gameObject.transform.position;
		}

		/// <summary>
		/// クエストIDを設定
		/// </summary>
		/// <param name="questId">Quest identifier.</param>
		public void SetQuestId(int questId, int listIndex = 0)
		{
			// クエストIDを設定
			QuestId = questId;
			// データから持ってくる
			QuestData questData = ResourceManager.QuestDatabase.GetQuest(QuestId);
			// questData is dereferenced below without a null check, so the id must exist in the
			// database.
			this.QuestData = questData;

			// 背景タイトル
			if (TitleBG != null)
			{
				// 曜日イベントかどうか
				bool isDayOfTheWeekEvent = questData.UnlockCheckScript.IsDayOfTheWeekEvent();
				// レイド
				BattleMode battleMode = questData.BattleMode;
				// The title background index depends on the mode: raid uses listIndex minus one,
				// day-of-week events use listIndex, and other quests use difficulty plus one, so
				// difficulty 2 gives 3.
				if( BattleUtils.IsRaidBattle(battleMode))
				{
					TitleBG.SetInfo(listIndex - 1);
				}
				// 曜日イベント
				else if(isDayOfTheWeekEvent)
				{
					TitleBG.SetInfo(listIndex );
				}
				// 通常ミッション
				else
				{
					TitleBG.SetInfo(questData.Difficulty + 1 );
				}
			}

			// 前段タイトル
			if (BeforeTitleText != null)
			{
				// クエストグループのデータ取得
				QuestGroupData questGroup = ResourceManager.QuestDatabase.GetQuestGroup(questData.QuestGroupId);	
				// A missing group leaves the pre-title empty.
				string beforeTitle = questGroup !=null ? questGroup.Title : string.Empty;
				BeforeTitleText.text = beforeTitle;
			}
			
			// タイトル
			if (TitleText != null)
			{
				TitleText.text = QuestData.Title;
			}
			

			//スタミナ・アイコン・フォントサイズ設定////

			int staminaVal = QuestData.Cost.num;
			// The schedule buff lowers only stamina costs; diamond and heart costs show the raw
			// number.
			if(QuestData.CostType == ItemType.Stamina && MachikoroClient.ViewModel.ScheduleBuffEffect.IsStaminaReduceEffected)
			{
				staminaVal = MachikoroClient.ViewModel.ScheduleBuffEffect.ReducedStamina(staminaVal);
			}
			string costFormat = ResourceManager.CommonTextTable.GetText("MissionCost");
			Stamina.text = string.Format(costFormat, staminaVal);
			if (StaminaDiamond != null)
			{
				StaminaDiamond.SetActive(QuestData.CostType == ItemType.Diamond);
			}
			if (StaminaNormal != null)
			{
				StaminaNormal.SetActive(QuestData.CostType == ItemType.Stamina);
			}
			if (StaminaHeart != null)
			{
				StaminaHeart.SetActive(QuestData.CostType == ItemType.Heart);
			}

			//マップのサイズが通常か？
			int singleMapWidthSize = ResourceManager.GameDatabase.GameConfig.SingleMapWidthSize;
			// Maps no wider than the configured single width use the narrow frame, and wider maps
			// use the double frame; exactly one of the two is active.
			bool singleMap = QuestData.MapWidth <= singleMapWidthSize;

			//通常マップを含む親画像(61x88)
			if( MapSize6Root!=null)
			{
				MapSize6Root.SetActive(singleMap);
			}
			//ダブル以上のマップを含む親画像(113x88)
			if( MapSize12Root!=null)
			{
				MapSize12Root.SetActive(!singleMap);
			}

			if ( RewardButton != null)
			{
				// Tutorial quests hide the reward button.
				RewardButton.gameObject.SetActive( !MachikoroClient.IsTutorialQuest( QuestData ) );
			}



			// 勝利条件
			ConditionText.text = QuestData.Content;

			// 「New!」「クリア」の表示設定
			bool isNew = false;
			bool isCleard = false;
			QuestGroup questGroup2 = QuestData.QuestGroup;
			// クエスト以外は表示しない
			bool isQuestType = QuestTypeUtil.ShowsQuestStatus(questGroup2);
			if(isQuestType)
			{
				QuestStatusViewModel status = MachikoroClient.ViewModel.GetQuestStatus(questId);
				// With no status record, the quest counts as new and not cleared. Groups that
				// don't show status leave both badges off.
				isNew = status == null || status.IsNew;
				isCleard = status != null && status.IsCleared;
			}
			if (NewImage != null)
			{
				NewImage.gameObject.SetActive(isNew);
			}
			if (CompleteImage != null)
			{
				CompleteImage.gameObject.SetActive(isCleard);
			}

			// 建物
			if(landmarkList != null)
			{

				// Landmarks are centred in the slots. With 6 slots and 2 landmarks the offset is
				// 2, so slots 2 and 3 show and the rest hide. Odd differences round toward zero,
				// so 5 slots and 2 landmarks give 1. With 4 slots and 6 landmarks the offset is
				// -1, so landmarks 4 to 1 show and both ends are dropped.
				int headLandmarkIndex = (landmarkList.Length - QuestData.Landmarks.Length ) / 2;
				for(int i =0; i < landmarkList.Length; i ++)
				{
					
					//画像を表示する建物リストのインデックスに到達していない
					if(i < headLandmarkIndex)
					{
						landmarkList[i].gameObject.SetActive(false);
						continue;
					}
					
					//画像を表示する建物の最大数以上の処理
					if( (i - headLandmarkIndex) >= QuestData.Landmarks.Length)
					{
						landmarkList[i].gameObject.SetActive(false);
						continue;
					}
					
					BattleMenuLandmark landmark = landmarkList[i];
					// Landmarks fill the visible slots in reverse order. With 2 landmarks, the
					// slot at the offset takes the last landmark and the next slot takes the
					// first.
					int questLandmarkIndex  = QuestData.Landmarks.Length -1 - (i - headLandmarkIndex);
					QuestLandMarkData questLandmark = QuestData.Landmarks[questLandmarkIndex];

					// 建物ID
					int buildingId = questLandmark.Id;
					// 値段
					int price = questLandmark.OverwrittenPrice;
					// 建設済み？
					bool isConstructed = questLandmark.IsConstructed;

					CardData cardData = ResourceManager.CardDatabase.GetCardData(buildingId);

					landmark.gameObject.SetActive(true);
					landmark.SetBuildingInfo(cardData, price, isConstructed);

				}
			}

			// 時間帯
			if (TimeZoneList != null && TimeZone != null)
			{
				// MapTime is treated as one-based, so value 1 picks the first sprite. Values
				// outside the sprite array leave the current sprite unchanged.
				int timeZoneIndex = (int)(QuestData.MapTime) - 1;
				if (0 <= timeZoneIndex && timeZoneIndex < TimeZoneList.Length)
				{
					TimeZone.overrideSprite = TimeZoneList[timeZoneIndex];
				}
			}

			//背景の変更
			if( BG != null)
			{
				// Groups not listed here keep the current background sprite.
				switch(QuestData.QuestGroup)
				{
					case Machikoro.QuestGroup.Tutorial:
					BG.sprite = TutorialTex;
					break;

					case Machikoro.QuestGroup.Quest:
					case Machikoro.QuestGroup.DowQuest:
					case Machikoro.QuestGroup.EventQuest:
					BG.sprite = QuestTex;
					break;

					case Machikoro.QuestGroup.Friend:
					case Machikoro.QuestGroup.EventFriend:
					BG.sprite = FriendTex;
					break;

					case Machikoro.QuestGroup.Ghost:
					BG.sprite = GhostTex;
					break;

					case Machikoro.QuestGroup.Ranking:
					case Machikoro.QuestGroup.EventRanking:
					BG.sprite = RankingTex;
					break;

					default:
					break;
				}
			}
		}
	}
}
