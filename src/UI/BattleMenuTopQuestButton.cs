/*
 * Shows one quest entry of the battle top menu from the values passed to SetInfo. The picture type
 * decides which overlays are active: ranking, friend, tutorial, event, chapter or picture. param
 * is drawn as a one- or two-digit number from sprites, and fileName loads the quest icon. Each
 * optional reference is checked for null before use, so a prefab may leave it unassigned. The
 * quest lists call SetInfo again whenever a pooled button is reused for another entry.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
    public class BattleMenuTopQuestButton : EngineBehaviour
    {
		public GameObject[] RankingButton;
		public Image RankingBattleImage;		// ランキングバトル表示イメージ
		public Sprite[] RankingBattleImageList;	// ランキングバトル表示用スプライトリスト
		public Text RankingBeginnerModeText;	// 初心者モード説明文
		public GameObject RankingConditionRoot;	// ランキング条件

		public GameObject[] FriendButton;
		public Image FriendBattleImage;			// フレンドバトル表示イメージ
		public Sprite[] FriendBattleImageList;	// フレンドバトル表示用スプライトリスト

		public GameObject TutorialObject;
		public GameObject EventObject;
		public GameObject EventPictureObject;
		public GameObject ChapterObject;		// 章表記
		public Image[] NumberObject;			// 数字
		public Sprite[] NumberList;				// 数字スプライトリスト
		public GameObject NewObject;
		public GameObject ClearObject;
		public Text Title;
		public Image Image;
		public BattleMenuQuestBalloon	Balloon;
		public GameObject BossRoot;				// ボスマーク
		/// <summary>
		/// Set from id in SetInfo. For Ranking and Friend types, the same id also picks the active
		/// button and the sprite index.
		/// </summary>
		public int QuestId{
			get;
			private set;
		}

		/// <summary>受注中のレイドバトルか</summary>
		public bool IsRaidJoin{
			get;
			private set;
		}
		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake()
		{
		}


		/// <summary>
		/// 情報セット
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="pictureType">Picture type.</param>
		/// <param name="param">Parameter.</param>
		/// <param name="fileName">File name.</param>
		/// <param name="IsNew">NewMark.</param>
		/// <param name="title">Title.</param>
		public void SetInfo(int id, UiScene.QuestPictureType pictureType, int param, string fileName, bool IsNew, bool IsClear, string title, bool isBoss, bool isViewBalloon)
		{
			QuestId = id;
			// True for both raid join types, with or without a picture.
			IsRaidJoin = pictureType == UiScene.QuestPictureType.RaidJoin || pictureType == UiScene.QuestPictureType.RaidJoinPicture;
			

			// ランキングクエストグループだったら表記を差し替え
			if( pictureType == UiScene.QuestPictureType.Ranking )
			{
				if( RankingButton != null )
				{
					// Only the button whose index equals id stays active. For example, id 1 shows
					// RankingButton[1] and hides the rest, and an id past the array hides them
					// all.
					for( int i=0; i<RankingButton.Length; ++i )
					{
						if( RankingButton[i] == null ){
							continue;
						}
						RankingButton[i].SetActive( i == id );
					}
				}

				// ランキングバトルテキスト
				if( RankingBattleImage != null && RankingBattleImageList != null && RankingBattleImageList.Length > id )
				{
					// The length check above keeps id inside the list. A larger id leaves the
					// previously set sprite in place.
					RankingBattleImage.overrideSprite = RankingBattleImageList[ id ];
				}

				// The condition panel and the beginner text apply only to ranking id 0. The text
				// is formatted with the novice level limit from the game config.
				bool isShow = ( id == 0 );
				if( RankingConditionRoot != null )
				{
					RankingConditionRoot.SetActive( isShow );
				}

				if( isShow && RankingBeginnerModeText != null )
				{
					RankingBeginnerModeText.text = ResourceManager.CommonTextTable.GetFormatText("RankingBeginnerMode", MachikoroClient.GameConfig.novice_ranking_battle_limit_level );
				}
			}


			// フレンドクエストグループだったら表記を差し替え
			if( pictureType == UiScene.QuestPictureType.Friend )
			{
				if( FriendButton != null )
				{
					// Same selection as the ranking buttons: only the index equal to id stays
					// active.
					for( int i=0; i<FriendButton.Length; ++i )
					{
						if( FriendButton[i] == null ){
							continue;
						}
						FriendButton[i].SetActive( i == id );
					}
				}

				// フレンドバトルテキスト
				if( FriendBattleImage != null && FriendBattleImageList != null && FriendBattleImageList.Length > id )
				{
					FriendBattleImage.overrideSprite = FriendBattleImageList[ id ];
				}
			}

			// ステージフラグ
			if( TutorialObject != null )
			{
				TutorialObject.SetActive( pictureType == UiScene.QuestPictureType.Tutorial );
			}

			// イベントフラグ
			if (EventObject != null)
			{
				EventObject.SetActive(pictureType == UiScene.QuestPictureType.EventText);
			}

			// 章フラグ
			if (ChapterObject != null)
			{
				ChapterObject.SetActive(pictureType == UiScene.QuestPictureType.Chapter);
			}

			// 数字セット
			if( NumberObject != null && NumberObject.Length > 0 )
			{
				//一旦全OFF
				for (int num = 0; num < NumberObject.Length; num++)
				{
					// All digit slots are hidden first, so a slot left on by a previous entry does
					// not show.
					NumberObject[num].gameObject.SetActive(false);
				}

				//数値を振り分け
				int intt = param / 10;
				// Example: param 57 gives tens 5 and ones 7, while param 7 gives tens 0, so only
				// slot 0 is used. A negative param gives a negative remainder in C#, which is
				// clamped to 0, so -3 shows 0.
				if (intt < 0)
					intt = 0;
				int one = param % 10;
				if (one < 0)
					one = 0;
				if (intt <= 0)
				{
					// The single-digit case uses slot 0 alone.
					NumberObject[0].gameObject.SetActive( true );
					NumberObject[0].overrideSprite = NumberList[one];
				}
				else
				{
					// The two-digit case uses slots 1 and 2 for tens and ones. NumberObject
					// therefore needs at least three entries, and NumberList needs an entry at the
					// tens value.
					NumberObject[1].gameObject.SetActive( true );
					NumberObject[2].gameObject.SetActive( true );

					NumberObject[1].overrideSprite =	NumberList[intt];
					NumberObject[2].overrideSprite =	NumberList[one];
				}
			}

			// クエスト画像使うかどうかセット
			bool isUseQuestImage = ( pictureType == UiScene.QuestPictureType.EventPicture || 
									 pictureType == UiScene.QuestPictureType.RaidJoinPicture );
			if( EventPictureObject != null )
			{
				// Set before the icon is loaded, because a missing icon below turns it off again.
				EventPictureObject.SetActive( isUseQuestImage );
			}

			// 元素画像
			bool isSetImage = false;
			if( Image != null )
			{
				// ファイル名画像切替
				ResourceManager.QuestIconType iconType =
					pictureType == UiScene.QuestPictureType.RaidJoinPicture ?
					ResourceManager.QuestIconType.RaidJoin :
					ResourceManager.QuestIconType.Normal;
				// RaidJoinPicture quests load the raid-join icon variant; every other type loads
				// the normal one.
				Sprite sprite = ResourceManager.GetQuestIcon(fileName, iconType);
				if (sprite == null)
				{
					if (EventPictureObject != null)
					{
						// No sprite was found, so the picture overlay is hidden even when the type
						// asked for it.
						EventPictureObject.SetActive(false);
					}
				}
				else
				{
					isSetImage = true;
					Image.overrideSprite = sprite;
				}
			}

			// タイトル
			if( Title != null )
			{
				// クエスト画像使用の時用テキスト化画像が設定されているならoff
				bool visible = ( isUseQuestImage && !isSetImage ||
								 pictureType == UiScene.QuestPictureType.EventText ||
								 pictureType == UiScene.QuestPictureType.RaidJoin );
				// Because && binds before ||, the first clause needs both conditions. EventPicture
				// or RaidJoinPicture without a loaded icon shows the title as text, and with an
				// icon hides it. EventText and RaidJoin always show it.
				Title.gameObject.SetActive(visible);
				
				// The text is written only while the title is active.
				if (this.Title.gameObject.activeSelf)
				{
					Title.text = title;
				}
			}

			// NewMark
			if (this.NewObject != null)
			{
				this.NewObject.SetActive(IsNew);
			}

			// クリアマーク
			if( ClearObject != null )
			{
				ClearObject.SetActive( IsClear );
			}

			if (this.Balloon != null)
			{
				// The lists pass the entry's HasInfomation flag as isViewBalloon.
				this.Balloon.SetActive(isViewBalloon);
			}

			// ボスマーク
			if( BossRoot != null )
			{
				BossRoot.SetActive( isBoss );
			}
		}
	}
}
