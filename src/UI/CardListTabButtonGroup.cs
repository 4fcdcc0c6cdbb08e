/*
 * Shows a row of category tabs whose count, ids and labels depend on the current screen.
 * SetViewType looks up the screen's row in ViewTypeButtons and turns each listed tab type into a
 * button id and text key through TabDataList. It then shows that many buttons, writes the ids and
 * localized labels onto them and selects the first one. Both tables are indexed by casting enum
 * values to int, so their entry order must follow the declaration order of EViewType and ETabType.
 * Selecting a tab by type depends on the ids that SetViewType last wrote.
 */
namespace UI
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// タブボタングループ.
	/// </summary>
	public class CardListTabButtonGroup : EngineBehaviour
	{
		/// <summary>選択ボタン処理.</summary>
		public SelectButtonGroup TabBtnGroup;
		/// <summary>タブボタン配列.</summary>
		public ButtonBase[] ButtonList;
		/// <summary>タブボタンのテキスト配列.</summary>
		public Text[] ButtonTextList;
		/// <summary>切り替えタブのタイプ.</summary>
		public enum ETabType
		{
			/// <summary>バトルカード.</summary>
			Battle,
			/// <summary>キャラ支援.</summary>
			Support,
			/// <summary>カードの素材.</summary>
			Material,
			/// <summary>キャラクター.</summary>
			Chara,
			/// <summary>バトル可能なキャラクター.</summary>
			BattleChara,
			/// <summary>カードの素材として使えるキャラクター.</summary>
			MaterialChara,
			/// <summary>街設備.</summary>
			Facility,
			/// <summary>街装飾.</summary>
			Decoration,
			/// <summary>全て.</summary>
			All
		}

		/// <summary>切り替えタブのView状態.</summary>
		public enum EViewType
		{
			/// <summary>街づくり.</summary>
			CreateTown,
			/// <summary>山札編集.</summary>
			Deck,
			/// <summary>売却.</summary>
			Sell,
			/// <summary>合成.</summary>
			Combiner,
			/// <summary>進化.</summary>
			Evolve,
			/// <summary>覚醒.</summary>
			Awaken,
			/// <summary>ヘルプカード選択.</summary>
			HelpCardSelect,
			/// <summary>キャラアイコン選択.</summary>
			AvatarSelect,
		}

		/// <summary>タブ情報.</summary>
		public struct TabData
		{
			/// <summary>ボタンID.</summary>
			public EButtonID ButtonId;
			/// <summary>ボタンテキスト.</summary>
			public string   ButtonText;
		}

		/// <summary>制作したデータ.</summary>
		private struct ButtonData
		{
			/// <summary>ボタンID.</summary>
			public EButtonID buttonId;
			/// <summary>ボタンテキスト.</summary>
			public string    buttonText;
		}

		/// <summary>現在のView状態.</summary>
		private EViewType viewType;

		/// <summary>タブデータ.</summary>
		public TabData[] TabDataList = new TabData[]
		{
			new TabData() { ButtonId = EButtonID.CardListTab_Battle,      ButtonText = "CardListTabBattle" },
			new TabData() { ButtonId = EButtonID.CardListTab_Support,     ButtonText = "CardListTabSupport" },
			new TabData() { ButtonId = EButtonID.CardListTab_Material,    ButtonText = "CardListTabMaterial" },
			new TabData() { ButtonId = EButtonID.CardListTab_Chara,       ButtonText = "CardListTabChara" },
			new TabData() { ButtonId = EButtonID.CardListTab_BattleChara, ButtonText = "CardListTabBattleChara" },
			new TabData() { ButtonId = EButtonID.CardListTab_MatChara,    ButtonText = "CardListTabMaterialChara" },
			new TabData() { ButtonId = EButtonID.CardListTab_Facility,    ButtonText = "CardListTabBuilding" },
			new TabData() { ButtonId = EButtonID.CardListTab_Decoration,  ButtonText = "CardListTabDecoration" },
			new TabData() { ButtonId = EButtonID.CardListTab_All,         ButtonText = "CardListTabAll" },
		};

		/// <summary>表示中のボタンデータ.</summary>
		private List<ButtonData> buttonDataList = new List<ButtonData>();

		/// <summary>View状態によって表示するタブボタンを決めるためのテーブルデータ .</summary>
		public static ETabType[][] ViewTypeButtons = new ETabType[][]
		{
			new ETabType[] { ETabType.Battle, ETabType.Support, ETabType.Material },										//CreateTown
			new ETabType[] { ETabType.Battle, ETabType.Support, ETabType.BattleChara },										//Deck
			new ETabType[] { ETabType.Battle, ETabType.Support, ETabType.Material, ETabType.Chara },						//Sell
			new ETabType[] { ETabType.Battle, ETabType.Support, ETabType.Material },										//Combiner
			new ETabType[] { ETabType.Battle, ETabType.Support, ETabType.Material },										//Evolve
			new ETabType[] { ETabType.BattleChara, ETabType.MaterialChara },												//Awaken
			new ETabType[] { ETabType.Battle },																				//HelpCard
			new ETabType[] { ETabType.Chara },																				//AvatarSelect
		};

		/// <summary>指定されたView状態で表示するタブ数を取得.</summary>
		/// <param name="type">View状態.</param>
		/// <returns>タブ数.</returns>
		public static int GetViewCount(EViewType type)
		{
			// Reads the same table as SetViewType, so Deck gives 3 and HelpCardSelect gives 1; an
			// integer outside the table's range throws.
			return ViewTypeButtons[(int)type].Length;
		}

		/// <summary>開始処理.</summary>
		private void Awake()
		{
			// Gives the selection group a null selection before any view has been set up.
			this.TabBtnGroup.UpdateSelected(null, false);
		}

		/// <summary>指定されたIndexのボタンを強制選択.</summary>
		/// <param name="index">ボタンIndex.</param>
		public void SetSelectButton(int index)
		{
			//強制選択
			this.ButtonList[index].SetSelected(true);
		}

		/// <summary>色々あれだけどindexじゃなくてボタンのタイプで指定するようにしておく.</summary>
		/// <param name="type">設定するボタンタイプ.</param>
		/// <returns>設定したボタンIndex.</returns>
		public int SetSelectButton(ETabType type)
		{
			// Searches for the id that TabDataList maps this type to. SetViewType rewrites the
			// ids, so only types listed for the current view can match; in the Deck view, Support
			// is found at index 1 and selected.
			for (int i = 0; i < this.ButtonList.Length; i++)
			{
				if (this.ButtonList[i].ButtonID == this.TabDataList[(int)type].ButtonId)
				{
					this.SetSelectButton(i);
					return i;
				}
			}
			// When no button carries that id, nothing is selected and 0 is returned.
			return 0;
		}

		/// <summary>
		/// ViewTypeを変更する.
		/// 現状はタブのボタンテキストを変更するだけだけど、
		/// もしかすると必要Dataが変わるかもしれないので、ボタンはボタンタイプ的な感じでやっていく
		/// </summary>
		/// <param name="type">変更するViewType.</param>
		public void SetViewType(EViewType type)
		{
			this.viewType = type;

			// The view's integer value is its row in ViewTypeButtons.
			int viewNum = (int)type;
			//表示するボタンの数
			int buttonCnt = ViewTypeButtons[viewNum].Length;

			// Rebuilt on each call, so it holds only the current view's tabs, in table order.
			this.buttonDataList.Clear();

			for (int i = 0; i < buttonCnt; i++)
			{
				ButtonData data = new ButtonData();
				ETabType tabType = ViewTypeButtons[viewNum][i];
				// TabDataList is indexed by the tab type's integer value; BattleChara (4) gives
				// CardListTab_BattleChara and its text key.
				data.buttonId = this.TabDataList[(int)tabType].ButtonId;
				data.buttonText = this.TabDataList[(int)tabType].ButtonText;
				this.buttonDataList.Add(data);
			}

			//ボタンの非表示制御
			for (int i = 0; i < this.ButtonList.Length; i++)
			{
				if (this.ButtonList[i] == null) { continue; }
				// Buttons at positions below the tab count are shown and the rest hidden; for
				// Sell, with 4 tabs, buttons 0 to 3 show.
				this.ButtonList[i].gameObject.SetActive(i < buttonCnt);

				// Hidden buttons keep whatever id and label they had before.
				if (i >= this.buttonDataList.Count) { continue; }
				this.ButtonList[i].ButtonID = this.buttonDataList[i].buttonId;
				// The stored string is a key into the common text table, not the label itself, and
				// ButtonTextList needs an entry for every shown position.
				this.ButtonTextList[i].text = ResourceManager.CommonTextTable.GetText(this.buttonDataList[i].buttonText);
			}

			//先頭カテゴリをデフォルトに
			if (buttonCnt > 0)
			{
				// The first tab of the new view becomes the selected one.
				this.ButtonList[0].SetSelected(true);
			}
		}
	}
}
