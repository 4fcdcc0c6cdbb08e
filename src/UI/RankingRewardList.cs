/*
 * Shows the ranking reward tiers from a view model as a scrolling list of pooled rows. The menu
 * first hands over the view model with SetViewModel. Refresh then resets the mode, sizes the list
 * to the number of rank entries and fills the rows from the top. Each visible row gets its rank
 * entry plus the following entry, which lets the row print a range of placements. A click is
 * stored as the selected button only while the list is in Wait mode.
 */
using UnityEngine;
using UiScene;
using Machikoro;

namespace UI
{
    public class RankingRewardList : BasicList
    {
        /// <summary>
        /// 動作モード
        /// </summary>
        private enum EMode
        {
            Wait,       //待機
            Selected,   //ボタン選択
            End,
        };


        /// <summary> 現在の動作モード </summary>
        private EMode selectMode = EMode.Wait;
        /// <summary> 選択されたボタン </summary>
        private RankingRewardListButton selectedButton = null;

        /// <summary>
        /// One row script per pooled object, in objectList order, filled in Awake; UpdateObjects
        /// indexes it alongside objectList.
        /// </summary>
        private RankingRewardListButtonRoot[] buttonScriptList;
		private UiSceneRankingRewardViewModel viewModel;
		
		/// <summary> リストが終了したか </summary>
		public bool IsEnd()
		{
			return (selectMode == EMode.End);
		}
		
		/// <summary> 情報から選択されたか </summary>
		public bool IsDecided()
		{
			return (selectMode == EMode.Selected);
		}
		
		public void SetScrolPoint( int buttonIndex )
		{
			// 先頭はスクロール処理しない
			if ( 0 != buttonIndex )
			{
				float scrollRate = base.GetScrollRateFromIndex( buttonIndex, BasicListBase.SCROLL_TARGET_POSITION.BUTTOM );
				base.SetScrollRate(scrollRate);
			}
		}
        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
		
		public void SetViewModel(UiSceneRankingRewardViewModel vm)
		{
			viewModel = vm;
		}
		
		/// <summary>
		/// リストの更新
		/// </summary>
		public void Refresh()
		{
			// Without a view model nothing is reset, so the earlier rows and mode stay.
			if (viewModel == null) 
			{
				return;
			}
			
			selectMode = EMode.Wait;
			
			int count = viewModel.RankingLeagueData.ranks.SafeLength();
			base.ResetList(count);
			UpdateObjects(0);
		}
		
        public override void UpdateMaxScroll()
        {
            if (objectRect == null)
            {
                return;
            }
            float parentSize = IsModeSide ? transRect.rect.width : transRect.rect.height;
            float objectSize = IsModeSide ? objectRect.rect.width + HorizontalMargin : objectRect.rect.height + VerticalMargin;
            int objectAlignNum = IsModeSide ? RowNum : ColumNum;

            // Counts lines of objects, rounding up: 11 objects at 2 per line give 5 plus 1, so 6
            // lines.
            int objNum = ObjectListNum / objectAlignNum;

            if (ObjectListNum % objectAlignNum > 0)
            {
                objNum++;
            }

            // Whole lines that fit, with the fraction truncated: a 600 high viewport with 100 high
            // rows and a 20 margin fits 600 / 120 = 5.
            int showNum = (int)(parentSize / objectSize);

            // When all lines fit, the scroll range is zero, so a short list does not scroll.
            float maxRect = objectSize * (objNum > showNum ? (objNum - showNum): 0);

            // With the 6 lines and 5 visible from above, the range is 120 × (6 − 5) = 120.
            maxScroll = maxRect;

            if (maxScroll <= 0f)
            {
                maxScroll = 0f;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Built from objectList after base.Awake. Each row's Init creates its reward icons, so
            // the rows can be filled by the first Refresh.
            buttonScriptList = new RankingRewardListButtonRoot[objectList.Length];
            for (int i = 0; i < buttonScriptList.Length; i++)
            {
                // Passing true also finds the row script when it sits under an inactive object.
                buttonScriptList[i] = objectList[i].GetComponentInChildren<RankingRewardListButtonRoot>(true);
                buttonScriptList[i].Init();
            }
            RegisterButtons(gameObject);
        }

        /// <summary>
        /// 更新
        /// </summary>
        protected override void Update()
        {
            base.Update();

            switch (selectMode)
            {

                case EMode.Wait:
                    {
                        // ウェイト中はボタン入力待ち
                        break;
                    }
                case EMode.Selected:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();


        }
        
        /// <summary>
        /// ボタン押下処理
        /// </summary>
        public override bool ButtonClicked( ButtonBase buttonPressed )
        {
            // Once the mode leaves Wait, clicks are swallowed without being recorded.
            if( selectMode != EMode.Wait )
			{
				return true;
			}

            // When the base list handles the click itself, the selection is left unchanged.
            if (base.ButtonClicked(buttonPressed))
            {
                return true;
            }
			
			RankingRewardListButton pushedButton =  buttonPressed.GetComponent<RankingRewardListButton>();
			// GetComponent gives null when the pressed object has no RankingRewardListButton, so
			// selectedButton can be null.
			selectedButton = pushedButton;
			
            return true;
        }
		
        protected override void UpdateObjects(int topIndex)
        {
			if (viewModel == null) 
			{
				return;
			}
			
			Machikoro.RankingRankData[] list = viewModel.RankingLeagueData.ranks;
			int listCount = list.SafeLength();
            for (int i = 0; i < objectList.Length; ++i)
            {
                int index = topIndex + i;
                // Pooled rows beyond ObjectListNum are hidden rather than filled.
                bool visible = index < ObjectListNum;
                objectList[i].SetActive(visible);

                if (visible)
                {
					var data = list[index];
					// The last entry has no next entry, so its row gets null and prints an
					// open-ended range.
					Machikoro.RankingRankData next = (index + 1 < listCount) ? list[index + 1] : null;
                    buttonScriptList[i].SetRankingRewardInfo(index, data, next );
                }
            }
        }
    }
}
