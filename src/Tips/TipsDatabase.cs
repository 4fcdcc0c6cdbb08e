/*
 * Holds tips keyed by Id and localizes their title and text right after registration. It also
 * picks which tips id to show during the tutorial. GetTutorialTipsId checks whether Tutorial001 is
 * done, then, based on the mode and whether the quest is cleared, uses the battle-start or
 * battle-result mapping. Both mappings read TutorialManager's current progress and return -1 when
 * no tips apply.
 */
using UnityEngine;
using System.Collections.Generic;
using Tips;
using Machikoro;

namespace Tips
{
	public class TipsDatabase
	{
		public TipsDatabase()
		{
			this.Data = new Dictionary<int, TipsData>();
		}

		/// <summary>
		/// データメンバ
		/// </summary>
		public Dictionary<int, TipsData> Data { get; private set; }

		/// <summary>
		/// TIPS情報の取得
		/// </summary>
		public TipsData GetData(int tipsId)
		{
			TipsData data;
			if (this.Data.TryGetValue(tipsId, out data))
			{
				return data;
			}
			else return null;
		}

		/// <summary>
		/// TIPS情報の登録
		/// </summary>
		public bool RegisterTipses(TipsData[] list)
		{
			foreach (var data in list)
			{
				// A repeated Id throws before UpdateText runs, so earlier tips stay registered
				// without their text.
				this.Data.Add(data.Id, data);
			}

			// 登録したものを多国語に対応する.
			this.UpdateText();

			return true;
		}

		#region 開放条件

		/// <summary>
		/// チュートリアルのTIPSを見るためのチュートリアルの進行ステータス開放チェック
		/// </summary>
		public int GetTutorialTipsId(TutorialTipsMode mode, int questId = -1)
		{
			var tutorial = TutorialManager.Instance;
			// Until Tutorial001 is done, tips 1 is returned for every mode and quest.
			if(tutorial.IsDone(TutorialProgress.Tutorial001) == false)
			{
				return 1;
			}

			// The -1 stays when the mode matches no case, meaning no tips.
			int tipsId = -1;

			switch (mode)
			{
			// 戦闘開始時
			case TutorialTipsMode.StartBattle:
				// At battle start, a quest already cleared shows the result tips instead of the
				// start tips. The default questId of -1 is passed on unchanged.
				if(MachikoroClient.ViewModel.IsQuestCleared(questId) == false)
				{
					// 未クリア
					tipsId = this.GetBattleTipsId();
				}
				else
				{
					// クリア済み
					tipsId = this.GetBattleResultTipsId();
				}
				break;
			// 戦闘終了時
			case TutorialTipsMode.EndBattle:
				tipsId = this.GetBattleResultTipsId();
				break;
			// Both end modes use the same result mapping.
			case TutorialTipsMode.EndBattleNoProcession:
				tipsId = this.GetBattleResultTipsId();
				break;
			}

			return tipsId;
		}

		/// <summary>
		/// 戦闘開始時の演出使用
		/// </summary>
		private int GetBattleTipsId()
		{
			var tutorial = TutorialManager.Instance;
			// The start mapping returns odd ids from 3 to 19 in step with progress, for example 11
			// at Quest1_2.
			switch (tutorial.CurrentProgress)
			{
            case TutorialProgress.Tutorial002:   return 3;
            case TutorialProgress.Tutorial003:   return 5;
            case TutorialProgress.Tutorial004:   return 7;
            
			case TutorialProgress.GachaResultAndQuest1_1:   return 9;
			// クエスト1,2戦目
			case TutorialProgress.Quest1_2:   return 11;
			// クエスト1,3戦目
			case TutorialProgress.Quest1_3:   return 13;
			// クエスト2,1戦目
			case TutorialProgress.Quest2_1:   return 15;
			// クエスト2,2戦目
			case TutorialProgress.Quest2_2:   return 17;
			// クエスト2,3戦目
			case TutorialProgress.Quest2_3:   return 19;
			}
            return -1;
		}
		/// <summary>
		/// 戦闘終了時の演出使用
		/// </summary>
		private int GetBattleResultTipsId()
		{
			var tutorial = TutorialManager.Instance;
			// The result mapping returns mostly even ids, and several steps share one. Gacha1 and
			// GachaResultAndQuest1_1 both give 8. PostCombiner1 falls through to 12, CardPresent1
			// and HomeMenu1Unlock fall through to 14, and CharaGacha1 gives 26.
			switch(tutorial.CurrentProgress)
			{
            case TutorialProgress.Tutorial001:   return 1;
            
			// 試合説明:
			case TutorialProgress.Tutorial002:   return 2;
            // 試合説明2:
			case TutorialProgress.Tutorial003:   return 4;
            // 試合説明3:
			case TutorialProgress.Tutorial004:   return 6;
            // ガチャ説明1:
			case TutorialProgress.Gacha1:   return 8;
            // 試合説明4:
			case TutorialProgress.GachaResultAndQuest1_1:   return 8;
			// クエスト完了1:
			case TutorialProgress.Quest1_2:  return 10;
            // 合成説明1:
			case TutorialProgress.Combiner1:   return 12;
            // クエスト1,3戦目:
            case TutorialProgress.PostCombiner1:
			case TutorialProgress.Quest1_3:   return 12;			
			// プレゼント説明
			case TutorialProgress.DiamondPresent1:  return 14;			
			case TutorialProgress.CardPresent1:
			case TutorialProgress.HomeMenu1Unlock:
			// クエスト完了2:
			case TutorialProgress.Quest2_1:   return 14;
            // クエスト2,2戦目:
			case TutorialProgress.Quest2_2:   return 16;			
			// クエスト2,3戦目:
			case TutorialProgress.Quest2_3:   return 18;
			// チームカードプレゼント説明
			case TutorialProgress.CharaCardPresent1:   return 20;
            // チームカードプレゼント説明
            case TutorialProgress.PostCharaCardPresent1:return 20;
            //チームガチャ
            case TutorialProgress.CharaGacha1: return 26;
			}

			return -1;
		}


		#endregion

		/// <summary>
		/// TIPS情報のテキストを反映させます
		/// </summary>
		public void UpdateText()
		{
			// メッセージテキストの取得
			var message_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.TipsMessage);

			// タイトルテキストの取得
			var title_ttd = ResourceManager.GetTextTable(ResourceManager.ETextTable.TipsTitle);

			// Tips情報
			var values = this.Data.Values;
			foreach (var data in values)
			{
				// Text and title are looked up by the tips id as text and overwritten on each
				// call.
				data.Text = message_ttd.GetText(data.Id.ToString());
				data.Title = title_ttd.GetText(data.Id.ToString());
			}
		}
	}
}
