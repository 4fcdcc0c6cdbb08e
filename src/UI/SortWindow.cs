/*
 * A popup that lets the player pick a sort order for one screen. SetSortSetList picks that
 * screen's row of sortGroups, fills the sort buttons from it, and restores the option last saved
 * for the group in GameOption.SortGroupMem. ShowMenu plays the open animation, disables the common
 * UI and highlights the current option. A sort button or Back then calls HideMenu, which plays the
 * close animation and starts HideRoutine. Callers poll IsMenuComplete until the close animation
 * ends, then read IsCancel and GetSortSet.
 */
using UnityEngine;
using System.Collections;

using Machikoro;

namespace UI
{
	/// <summary>
	/// ソートウィンドウ
	/// </summary>
	public class SortWindow : EngineInitializeBehaviour
	{
		/// <summary>
		/// アニメーター
		/// </summary>
		public Animator Animator;
		
		/// <summary>
		/// ソートボタンのリスト
		/// </summary>
		public SortButton[] SortButtonList;

		/// <summary>
		/// 表示完了しているか？
		/// </summary>
		private bool isComplete = true;
		
		/// <summary>
		/// ソート項目
		/// </summary>
		private ESortSet sortSet = ESortSet.Dice;

		/// <summary>
		/// ソートがキャンセルされたか？
		/// </summary>
		private bool isCancel = false;

		// ソートグループ
		private ESortGroups sortGroup;

		// 非表示アニメーション待ちのコルーチン
		private Coroutine hideCoroutine;
		
		/// <summary>
		/// ソートグループ
		/// </summary>
		public enum ESortGroups
		{

			/// <summary>
			/// Each value's number is the index of its row in sortGroups and of its slot in
			/// SortGroupMem, so members must stay in the same order as the rows.
			/// </summary>
			Battle ,	// ジョブ　バトルデッキ編集

			// コンバインマテリアル選択
			Combine_Battle ,
			Combine_Support ,
			Combine_Material ,

			// 進化母体選択
			Evolve_Battle ,
			Evolve_Support ,
			Evolve_Material ,

			// レアリティ解放母体選択
			Awaken_Battle_Chara ,
			Awaken_Material_Chara ,

			// 売却カード選択
			Sell_Battle ,
			Sell_Support ,
			Sell_Material ,
			Sell_Chara ,

			//	カードボックス
			CardBox ,

			// 街編集
			TownEdit_Battle,
			TownEdit_Support,
			TownEdit_Material,
			TownEdit_Decoration,

			// デッキ編集
			DeckEdit_Battle,
			DeckEdit_Support,
			DeckEdit_Chara,

			// フレンド一覧
			Friend,

			// 助っ人一覧のソート
			Helper ,

			// チーム運営方針選択
			TeamStyle ,

			// チームメンバー一覧
			TeamMember ,
			
			// 建物図鑑
			PictureBookBuilding ,

			// アバター図鑑
			PictureBookChara ,

			// デッキ設定図録
			PictureBookLandmark ,

			// 助っ人選択
			SelectHelper ,

			// 称号選択
			SelectPlayerTitle ,

			/// <summary>
			/// Num is 30, the number of rows in sortGroups. It is a count, not a usable group.
			/// </summary>
			Num
		} ;

		/// <summary>
		/// Rows are indexed by ESortGroups. Position i in a row is shown on SortButtonList[i], and
		/// that position is what gets saved to SortGroupMem. A row with more options than there are
		/// sort buttons cannot show its later options.
		/// </summary>
		public static readonly ESortSet[][] sortGroups = new ESortSet[][] {
			// ジョブ　バトルデッキ編集
			new ESortSet[] {
				ESortSet.Battle_Dice, 
				ESortSet.Battle_Type, 
				ESortSet.Battle_Category, 
				ESortSet.Battle_Rarity, 
				ESortSet.Battle_Price,
			},
			// コンバインマテリアル選択
			new ESortSet[] {
				ESortSet.Dice ,
				ESortSet.Type,
				ESortSet.Category ,
				ESortSet.Rarity_Level,
				ESortSet.InUse_Level,
				ESortSet.ExpGain,
				ESortSet.New_Level ,
				ESortSet.Favorite_Level,
				ESortSet.Level,
			},
			new ESortSet[] {
				ESortSet.CardID ,
				ESortSet.Rarity_Rarity,
				ESortSet.New_Rarity,
                ESortSet.Favorite_Rarity,
				ESortSet.ExpGain,
			},
			new ESortSet[] {
				ESortSet.CardID ,
				ESortSet.Rarity_Rarity,
				ESortSet.New_Rarity ,
				ESortSet.Favorite_Rarity,
				ESortSet.ExpGain,
			},
			// 進化母体選択
			new ESortSet[] {
				ESortSet.Evolve_Dice,
				ESortSet.Evolve_Type,
				ESortSet.Evolve_Category,
				ESortSet.Evolve_Rarity_Level,
				ESortSet.New_Level ,
			},
			new ESortSet[] {
				ESortSet.Evolve_CardID ,
				ESortSet.Evolve_Rarity_Rarity ,
				ESortSet.New_Rarity ,
			},
			new ESortSet[] {
				ESortSet.Evolve_CardID ,
				ESortSet.Evolve_Rarity_Rarity ,
				ESortSet.New_Rarity ,
			},
			// レアリティ解放母体選択
			new ESortSet[] {
				ESortSet.CardID_Chara ,
				ESortSet.Awaken_Rarity ,
				ESortSet.Awaken_Rate ,
				ESortSet.InUse_Rarity ,
				ESortSet.New_Rarity ,
				ESortSet.Favorite_Rarity ,
			},
			new ESortSet[] {
				ESortSet.CardID_Chara ,
				ESortSet.Awaken_Rarity ,
				ESortSet.New_Rarity ,
			},
			// 売却カード選択
			new ESortSet[] {
				ESortSet.Sell_Price,
				ESortSet.Dice ,
				ESortSet.Type,
				ESortSet.Category ,
				ESortSet.Rarity_Level,
				ESortSet.Price_For_Sell ,
			},
			new ESortSet[] {
				ESortSet.Sell_Price,
				ESortSet.CardID ,
				ESortSet.Rarity_Rarity,
				ESortSet.New_Rarity,
			},
			new ESortSet[] {
				ESortSet.Sell_Price,
				ESortSet.CardID ,
				ESortSet.Rarity_Rarity,
				ESortSet.New_Rarity ,
			},
			new ESortSet[] {
				ESortSet.Sell_Price,
				ESortSet.CardID ,
				ESortSet.Rarity_Rarity,
				ESortSet.New_Rarity ,
			},

			// カードボックス
			new ESortSet[] {
                ESortSet.Dice ,
                ESortSet.Type,
                ESortSet.Category ,
                ESortSet.Rarity_Level ,
				ESortSet.Price,
				ESortSet.Favorite_Level,
				ESortSet.New_Level ,
            },

			// 街編集
			new ESortSet[] {
                ESortSet.Size ,
                ESortSet.Dice,
				ESortSet.Type,
				ESortSet.Category ,
				ESortSet.Rarity_Level,
				ESortSet.Price,
                ESortSet.New_Level ,
            },
			new ESortSet[] {
				ESortSet.Size ,
				ESortSet.CardID ,
				ESortSet.Rarity_Rarity ,
				ESortSet.New_Rarity ,
				ESortSet.Favorite_Rarity,
			},
			new ESortSet[] {
				ESortSet.Size ,
				ESortSet.CardID ,
				ESortSet.Rarity_Rarity ,
				ESortSet.New_Rarity ,
                ESortSet.Favorite_Rarity,
            },
			new ESortSet[] {
				ESortSet.CardID ,
				ESortSet.Rarity_Rarity ,
				ESortSet.New_Rarity ,
				ESortSet.Favorite_Rarity,
			},

			// デッキ編集
			new ESortSet[] {
                ESortSet.Dice ,
                ESortSet.Type,
                ESortSet.Category ,
                ESortSet.Rarity_Level,
				ESortSet.Price,
                ESortSet.New_Level ,
                ESortSet.Favorite_Level,
                ESortSet.Level,
            },
			// デッキ編集
			new ESortSet[] {
				ESortSet.CardID ,
                ESortSet.Rarity_Rarity ,
                ESortSet.InUse_Rarity,
                ESortSet.New_Rarity ,
				ESortSet.Favorite_Rarity,
			},
			new ESortSet[] {
				ESortSet.CardID ,
				ESortSet.Rarity_Rarity ,
				ESortSet.InUse_Rarity ,
				ESortSet.New_Rarity ,
                ESortSet.Favorite_Rarity,
                ESortSet.Awaken_Rate_General,
			},

			// フレンド一覧
			new ESortSet[] {
				ESortSet.Friend_FriendPoint,
				ESortSet.Friend_PlayerRank ,
				ESortSet.Friend_PlayerLevel,
				ESortSet.Friend_TeamMember,
				ESortSet.Friend_LastLogin,
			},

			// 助っ人一覧のソート
			new ESortSet[] {
				ESortSet.Helper_CardDiceValue ,
				ESortSet.Helper_CardType ,
				ESortSet.Helper_CardRarity,
				ESortSet.Helper_CardLevel ,
				ESortSet.Helper_FriendPoint ,
				ESortSet.Helper_PlayerRank ,
				ESortSet.Helper_PlayerLevel ,
				ESortSet.Helper_TeamMember ,
			},

			// チーム運営方針
			new ESortSet[] {
				ESortSet.TeamStyle_All ,
				ESortSet.TeamStyle_NotSerious ,
				ESortSet.TeamStyle_LittleSerious ,
				ESortSet.TeamStyle_Serious ,
				ESortSet.TeamStyle_UltraSerious ,
			},
			
			// チームメンバー一覧
			new ESortSet[] {
				ESortSet.TeamMember_League ,
				ESortSet.TeamMember_Level ,
				ESortSet.TeamMember_Point ,
				ESortSet.TeamMember_Gold ,
			},
							
			// 図鑑 建物
			new ESortSet[] {
				ESortSet.Book_Dice ,
				ESortSet.Book_Type ,
				ESortSet.Book_Category ,
				ESortSet.Book_Rarity ,
				ESortSet.Book_Price ,
			},
			// 図鑑 人物
			new ESortSet[] {
				ESortSet.CardID ,
				ESortSet.Book_Rarity ,
			},
			// 図鑑 特殊
			new ESortSet[] {
				ESortSet.Type ,
			},
			// 助っ人選択
			new ESortSet[] {
				ESortSet.Dice ,
				ESortSet.Type,
				ESortSet.Category ,
				ESortSet.Rarity_Level,
				ESortSet.Price,
				ESortSet.New_Level ,
				ESortSet.Favorite_Level,
				ESortSet.Level,
			},
			// 図鑑みんな称号
			new ESortSet[] {
				ESortSet.PlayerTitle_Default,
				ESortSet.PlayerTitle_RearityUp,
				ESortSet.PlayerTitle_RearityDown,
			},
		} ;

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			
			this.RegisterButtons(this.gameObject);
		}

		/// <summary>
		/// ソートウィンドウ表示セット
		/// </summary>
		public void SetSortSetList( ESortGroups group )
		{
			//	選択中の項目を取得
			this.sortGroup = group;

			// Buttons beyond the row's length are hidden. For example, a five-option row on eight
			// buttons shows buttons 0 to 4 and hides buttons 5 to 7.
			ESortSet[] sortSetList = sortGroups[(int)this.sortGroup];
			for (int i = 0; i < this.SortButtonList.Length; i++)
			{
				if (i >= sortSetList.Length)
				{
					this.SortButtonList[i].gameObject.SetActive(false);
				}
				else
				{
					this.SortButtonList[i].gameObject.SetActive(true);
					this.SortButtonList[i].SetSortSet(sortSetList[i]);
				}
			}

			int nGuideGroup = (int)this.sortGroup;
			int nSortMem = 0;
			// The saved index is used only if SortGroupMem has a slot for this group. It falls
			// back to 0 when it lies past the end of this row, so a saved 6 on a five-option row
			// selects the first option.
			if( nGuideGroup < MachikoroClient.GameOption.SortGroupMem.Length ) {
				nSortMem = MachikoroClient.GameOption.SortGroupMem[nGuideGroup];
			}
			if( nSortMem >= sortSetList.Length )
			{
				nSortMem = 0;
			}
			this.sortSet = sortSetList[nSortMem];
		}

		/// <summary>
		/// ソートウィンドウ表示
		/// </summary>
		public void ShowMenu()
		{	
			AudioManager.PlaySystemSound( (int)Sound.SeId.SE_100 );
			this.gameObject.SetActive(true);
			// isComplete stays false from here until HideRoutine sees the close animation finish.
			// isCancel is cleared so an earlier Back does not carry over.
			this.isComplete = false;
			this.isCancel = false;

			// A close still pending from an earlier HideMenu is stopped. Otherwise it would set
			// isComplete and re-enable the common UI while the window is open again.
			if( this.hideCoroutine != null ) {
				this.StopCoroutine(this.hideCoroutine);
				this.hideCoroutine = null;
			}
			this.Animator.Play("SortWiindowOpen");

			// HideRoutine switches the common UI back on once the window has closed.
			this.SetOtherButtonsActive(false);

			// 選択状態にする
			for (int i = 0; i < this.SortButtonList.Length; i++)
			{
				// Hidden buttons may still hold options from an earlier group, so they are skipped
				// to avoid highlighting a stale match.
				if (!this.SortButtonList[i].gameObject.activeSelf)
				{
					continue;
				}

				if (this.SortButtonList[i].SortSet == this.sortSet)
				{
					ButtonBase button = this.SortButtonList[i].GetComponent<ButtonBase>();
					button.SetSelected( true, false, false );
					break;
				}
			}
		}

		/// <summary>
		/// ソートウィンドウ表示
		/// </summary>
		public void ShowMenu( ESortSet set )
		{
			// The caller's option replaces the one restored by SetSortSetList before the window
			// highlights it.
			this.sortSet = set;
			this.ShowMenu();
		}

		/// <summary>
		/// ソートウィンドウ非表示
		/// </summary>
		public void HideMenu()
		{
			// 非選択状態にする
			for (int i = 0; i < this.SortButtonList.Length; i++)
			{
				if (!this.SortButtonList[i].gameObject.activeSelf)
				{
					continue;
				}

				// After a sort click, ButtonClicked has already set sortSet to the pressed option,
				// so the button deselected here is the one just pressed.
				if ( this.SortButtonList[i].SortSet == this.sortSet)
				{
					ButtonBase button = this.SortButtonList[i].GetComponent<ButtonBase>();
					button.SetSelected( false, false, false );
					break;
				}
			}

			// Coroutines cannot start on an inactive object, so the close animation and
			// HideRoutine run only while the window is active.
			if( this.gameObject.activeSelf ) {
				this.Animator.Play("SortWiindowClose");
				this.hideCoroutine = this.StartCoroutine(HideRoutine());
			}
		}

		/// <summary>
		/// ソートウィンドウが表示完了しているか
		/// </summary>
		/// <returns></returns>
		public bool IsMenuComplete()
		{
			return this.isComplete;
		}

		/// <summary>
		/// ソートがキャンセルされたか
		/// </summary>
		/// <returns></returns>
		public bool IsCancel()
		{
			return this.isCancel;
		}

		/// <summary>
		/// 選択中のソート項目を取得
		/// </summary>
		/// <returns></returns>
		public ESortSet GetSortSet()
		{
			return this.sortSet;
		}

		/// <summary>
		/// ボタンが押された処理
		/// </summary>
		/// <param name="buttonPressed">Button pressed.</param>
		public override bool ButtonClicked(ButtonBase buttonPressed)
		{
			// Clicks the base class handles return at once and leave the sort state untouched.
			if( base.ButtonClicked(buttonPressed) ) {
				return true;
			}

			switch(buttonPressed.ButtonID)
			{
			// ソートボタンが押された
			case EButtonID.Sort_Select:
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_100 );
				SortButton sortButton = buttonPressed.GetComponent<SortButton>();
				this.sortSet = sortButton.SortSet;
				int groupNum = (int)this.sortGroup;
				ESortSet[] sortSetList = sortGroups[groupNum];
				int sortMem = 0;
				// Finds the position of the picked option in the group's row. That position, not
				// the enum value, is what gets saved and later restored by SetSortSetList.
				for( int i = 0; i < sortSetList.Length ; i++ )
				{
					if( this.sortSet == sortSetList[i] )
					{
						sortMem = i;
					}
				}
				// The choice is stored only if SortGroupMem has a slot for this group, and then
				// the save model is written straight away.
				if( groupNum < MachikoroClient.GameOption.SortGroupMem.Length ) {
					MachikoroClient.GameOption.SortGroupMem[groupNum] = sortMem;
					EngineSingleton<MachikoroClient>.Instance.SaveSaveModel();
				}
				// ウィンドウを閉じる
				this.HideMenu();
				break;
			// 戻るボタンが押された
			case EButtonID.Common_Back:
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_03 );
				// isCancel lets the caller tell Back apart from a sort pick once IsMenuComplete
				// turns true. sortSet is left unchanged.
				this.isCancel = true;
				// ウィンドウを閉じる
				this.HideMenu();
				break;
			}

			// Every click that reaches this point is reported as handled, including IDs not listed
			// above.
			return true;
		}

		/// <summary>
		/// アニメーションの終了待ち
		/// </summary>
		public IEnumerator HideRoutine()
		{
			// One frame is skipped so the Animator has switched to the close state before its time
			// is read. Otherwise the finished open state could end the wait at once.
			yield return null;

			// normalizedTime reaches 1.0 when the current state on layer 0 has played through
			// once.
			while (this.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}

			this.isComplete = true;
			this.SetOtherButtonsActive(true);
		}

		// フィルターで他の場所が反応しないように
		private void SetOtherButtonsActive( bool set ){
			EngineSingleton<UIManager>.Instance.SetUIEnableState( EUITag.Common_UI, set );
		}
	}
}
