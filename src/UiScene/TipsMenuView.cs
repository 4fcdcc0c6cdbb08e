/*
 * Tips screen and tip selection. The view model stores a tip id and whether the OK button shows.
 * Its static GetRandomTipsId picks a tip for a category, filtering by player level and preferring
 * tips tied to the given quest. TipsMenuView shows the tip on fade-in and closes on Back.
 * TipsBattleLoseMenuView first runs a WipeH transition and shows the tip only after it completes.
 */
using System.Collections.Generic;

using UI;
using Tips;

namespace UiScene
{  
	public class TipsMenuViewModel : UiSceneViewModel
	{
		public TipsMenuViewModel()
		{
		}

		public int TipsId { get; private set; }
		public bool IsEnableOKButton { get; private set; }

		public void Setup(int tipsId, bool isEnableButton)
		{
			TipsId = tipsId;
			IsEnableOKButton = isEnableButton;
		}
		public static int GetRandomTipsId(TipsCategory category, int questId = -1)
		{
			var playerLevel = GetCurrentPlayerLevel();
			// 条件をクリアしているTips群
			var dataList = new List<int>();
			// かつ、指定されたクエストIDに合致するTips群
			var targetDataList = new List<int>();
			var tipsDatabase = ResourceManager.TipsDataBase;
			foreach (KeyValuePair<int, TipsData> pair in tipsDatabase.Data)
			{
				var data = pair.Value;
				if (data == null)
				{
					continue;
				}
				// Quest-bound tips are skipped unless their quest equals questId, so with the
				// default of -1 only tips with QuestId 0 or less can be chosen.
				if (data.QuestId > 0)
				{
					if (!IsTargetQuestId(data, questId))
					{
						continue;
					}
				}
				// カテゴリとプレイヤーレベルの条件を満たしていたら、TipsリストにIDを入れる
				if (data.CategoryType == category
					&& CheckPlayerLevel(data, playerLevel))
				{
					// 問題なければTipsリストに登録する
					dataList.Add(pair.Key);
					// クエストに沿ったTipsは優先して表示する
					if (IsTargetQuestId(data, questId))
					{
						targetDataList.Add(pair.Key);
					}
				}
			}
			// Returns 0 when no tip passed the filters.
			if (dataList.Count <= 0)
			{
				// カテゴリに合致するTipsがないときは「0」を返す
				return 0;
			}
			var index = 0;
			// クエストに合致するTipsがあるなら、クエストに沿ったものをランダムで返す
			if (targetDataList.Count > 0)
			{
				// Random.Range with ints excludes the upper bound, so the index runs from 0 to
				// Count-1. Any matching quest tip wins; the fallback list then holds only general
				// tips, because other quest tips were skipped above.
				index = UnityEngine.Random.Range(0, targetDataList.Count);
				return targetDataList[index];
			}
			// クエストに該当するものがない時は、クエストに沿わないものからランダムで返す
			index = UnityEngine.Random.Range(0, dataList.Count);
			return dataList[index];
		}	
		private static int GetCurrentPlayerLevel()
		{
			// 0 means no player info, and CheckPlayerLevel treats that as passing every level
			// check.
			int playerLevel = 0;
			var machikoroViewModel = Machikoro.MachikoroClient.ViewModel;
			var playerViewModel = machikoroViewModel == null ? null : machikoroViewModel.PlayerInfo;
			if (playerViewModel != null)
			{
				playerLevel = playerViewModel.Level;
			}
			return playerLevel;
		}
		/// <summary>
		/// An unknown level passes every tip. When LevelLimitMax is 0 or less, only the minimum
		/// applies; otherwise the loop accepts LevelLimitMin through LevelLimitMax inclusive.
		/// Example: min 5 and max 10 accept levels 5 to 10 and reject 11; if min is above max, no
		/// level passes.
		/// </summary>
		private static bool CheckPlayerLevel(TipsData data, int playerLevel)
		{
			if (playerLevel <= 0)
			{
				return true;
			}
			if (data.LevelLimitMax <= 0)
			{
				return playerLevel >= data.LevelLimitMin;
			}
			for (var level = data.LevelLimitMin; level <= data.LevelLimitMax; level++)
			{
				if (level == playerLevel)
				{
					return true;
				}
			}
			return false;
		}
		private static bool IsTargetQuestId(TipsData data, int currentQuestId)
		{
			// A tip with no quest never counts as a quest match.
			if (data.QuestId <= 0)
			{
				return false;
			}
			return data.QuestId == currentQuestId;
		}
	}
	public class TipsMenuView : AppUiSceneView
	{
		protected TipsMenuViewModel viewModel = null;
		protected SystemUi systemUI = null;
		
		public TipsMenuView()
		{
		}

		protected override bool Init(bool isFirstFrame)
		{
			viewModel = GetViewModel<TipsMenuViewModel>();
			systemUI = EngineSingleton<UIManager>.Instance.GetSystemUi();
			return true;
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			systemUI.TipsMenuRoot.ShowMenu();
			UpdateTipsInfo(viewModel.TipsId);
			return true;
		}

		protected override void OnTopSceneChanged(bool isTopScene)
		{
		}

		protected override void Tick(bool isFirstFrame)
		{
			base.Tick (isFirstFrame);

			if (!IsTopScene)
			{
				return;
			}
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				systemUI.TipsMenuRoot.HideMenu();
			}

			return true;
		}

		public override void Uninit()
		{
			if (systemUI.TipsMenuRoot != null)
			{
				systemUI.TipsMenuRoot.HideMenu();
			}
		}

		//ーーーーーーーーー　ボタンイベント　ーーーーーーーーー

		public override bool OnButtonClicked(ButtonBase buttonPressed)
		{
			// Back hides the panel and calls OnBack before the base handler is consulted.
			switch (buttonPressed.ButtonID)
			{
			case EButtonID.Common_Back:
				systemUI.TipsMenuRoot.HideMenu();
				OnBack();
				return true;
			}
			if (base.OnButtonClicked(buttonPressed))
			{
				return true;
			}
			return false;
		}

		public override bool OnButtonHeld(UI.ButtonBase buttonPressed)
		{
			return false;
		}

		//ーーーーーーーーー　更新メソッド　ーーーーーーーーー
		protected void UpdateTipsInfo(int tipsId)
		{
			systemUI.TipsMenuRoot.SetTips(tipsId);
			systemUI.TipsMenuRoot.SetVisibleOKButton(viewModel.IsEnableOKButton);
		}

	}

	public class TipsBattleLoseMenuView : TipsMenuView
	{
		public TipsBattleLoseMenuView()
		{
		}

		protected override bool FadeIn(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				// The first frame starts the WipeH transition and returns false. Later frames wait
				// for IsCompleted before the panel and tip are shown.
				Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
				Engine.TransitionManager.StartTransition();
				return false;
			}
			if (!Engine.TransitionManager.IsCompleted)
			{
				return false;
			}

			systemUI.TipsMenuRoot.ShowMenu();
			UpdateTipsInfo(viewModel.TipsId);
			return true;
		}

		protected override bool FadeOut(bool isFirstFrame)
		{
			if (isFirstFrame)
			{
				// Hiding on the first frame and returning false makes FadeOut last one extra
				// frame.
				systemUI.TipsMenuRoot.HideMenu();
				return false;
			}
			return true;
		}
	}
}
