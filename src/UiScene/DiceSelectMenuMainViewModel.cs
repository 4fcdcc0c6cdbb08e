/*
 * Builds the list of selectable dice for the selection screen and tracks which one is chosen.
 * UpdateDiceList rebuilds the list from the default dice plus the player's dice items, converting
 * each to LocalDiceData. UpdateDiceInfo then sets the chosen ID, and SelectDiceCheck falls back to
 * ID 0 when the chosen dice has no stock and drops zero-stock entries other than ID 0. Setup runs
 * these in that order and picks the first list entry when no ID is given.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Machikoro;

namespace UiScene
{
	/// <summary>
	/// サイコロ表示用のデータクラス(ViewModel)
	/// </summary>
	public class LocalDiceData
	{
		public LocalDiceData() {}
		/// <summary>
		/// Copies fields from a database DiceData; have and stock keep their default values, false
		/// and 0.
		/// </summary>
		public LocalDiceData(DiceData dice) 
		{
			diceId		= dice.Id;
			name		= dice.Name;
			info		= dice.Help;
			infStock	= dice.IsConsumable;
		}
		public int diceId;
		public string name;
		public string info;
		public bool have;
		public int stock;
		public bool infStock;
	}
	
	/// <summary>サイコロ選択 画面 の情報</summary>
	public class DiceSelectMenuMainViewModel : UiSceneViewModel
	{
		private List<LocalDiceData> diceList = new List<LocalDiceData>();
		
		public DiceSelectMenuMainViewModel() {}
		
		/// <summary>戻るボタン有効？</summary>
		public bool EnableBackButton { get; private set; }
		/// <summary>前シーンID</summary>
		public int PrevSceneId { get; private set; }

		public int GetDiceCount()
		{
			return diceList.Count;
		}
		/// <summary>
		/// Returns the live list, not a copy. SelectDiceCheck replaces the field with a new
		/// filtered list, so a reference taken before that call still points to the old list.
		/// </summary>
		public List<LocalDiceData> DiceList
		{
			get { return diceList; }
		}
		
		public LocalDiceData GetDiceData(int index)
		{
			// An out-of-range index returns null instead of throwing.
			if ((index < 0) || (index >= diceList.Count)) return null;
			
			return diceList[index];
		}
		
		// 現在装備しているサイコロを取得
		public LocalDiceData GetCurrentDicedDiceData()
		{
			// Linear search by ID; the first match is returned.
			for (int i = 0; i < diceList.Count; ++i)
			{
				if (diceList[i].diceId == SelectDiceId)
				{
					return diceList[i];
				}
			}
			
			return null;
		}

		private int _SelectDiceId;
		private int _SelectDiceNum;
		/// <summary>選択したサイコロのID</summary>
		public int SelectDiceId { get { return _SelectDiceId; } private set { _SelectDiceId = value; } }
		public int SelectDiceNum { get { return _SelectDiceNum; } private set { _SelectDiceNum = value; } }

		// 初期化
		public void Setup(bool enableBack, int prevSceneId, int selectDiceId = -1)
		{
			EnableBackButton = enableBack;
			PrevSceneId = prevSceneId;
			
			UpdateDiceList();

			// A negative ID means none was given, and the first entry is chosen, which
			// UpdateDiceList fills with the default dice.
			if (selectDiceId < 0)
			{
				if (diceList.Count > 0)
				{
					selectDiceId = diceList[0].diceId;
				}
			}
			
			UpdateDiceInfo(selectDiceId);
		}
		
		// サイコロ一覧の更新
		public void UpdateDiceList()
		{
			// The list is cleared in place, so a list object handed out through DiceList before
			// this call is emptied as well.
			ResetDiceData();
			
			var diceItems = new List<MiscItemViewModel>();
			
			// デフォルトサイコロ
			MiscItemViewModel defaultDiceItem = ResourceManager.MiscItemDatabase.DefaultDice;
			diceItems.Add(defaultDiceItem);
			
			var tmpDiceItems = MachikoroClient.ViewModel.GetMiscItem(MiscItemType.Dice);
			diceItems.AddRange(tmpDiceItems);
			
			for (int i = 0; i < diceItems.Count; ++i)
			{
				AddDiceData(diceItems[i]);
			}
			
			LocalDiceData dice = diceList.Where(x => x.diceId == SelectDiceId).ToList()[0];
			SelectDiceNum = dice.stock;
		}

		// サイコロ情報の更新
		public void UpdateDiceInfo(int diceId)
		{
			SelectDiceId = diceId;

			// Setting the ID first lets SelectDiceCheck override an ID whose stock has run out.
			SelectDiceCheck();
		}
		
		//削除に伴いsrc/num = 0のものかnum>1のやつを選択したら次のやつを取る
		public void SelectDiceCheck()
		{
			if (diceList == null || diceList.Count <= 0)
			{
				return;
			}
			
			LocalDiceData dice = diceList.Where(x => x.diceId == SelectDiceId).ToList()[0];
			// For example, with chosen ID 5 and stock 0, SelectDiceId becomes 0 and SelectDiceNum
			// becomes 0; with stock 3, the ID stays 5 and SelectDiceNum becomes 3.
			if (dice.stock <= 0)
			{
				SelectDiceId = 0;
				SelectDiceNum = 0;
			}
			else
			{
				SelectDiceNum = dice.stock;
			}

			// 数が0はリストから削除するが、デフォルトサイコロは購入直前と0の場合があるため、残す
			diceList = diceList.Where(x => x.stock > 0 || x.diceId == 0).ToList();
		}
		
		private void ResetDiceData()
		{
			diceList.Clear();
		}
		
		private void AddDiceData(MiscItemViewModel itemViewModel)
		{
			LocalDiceData diceData = new LocalDiceData();
			
			diceData.diceId = itemViewModel.MiscItemId;
			diceData.name = itemViewModel.Name;
			diceData.info = itemViewModel.Help;
			diceData.have = true;
			diceData.stock = itemViewModel.Num;
			// infStock is true only for IDs of 0 or below; ID 0 is also the one SelectDiceCheck
			// keeps in the list regardless of stock.
			diceData.infStock = (diceData.diceId <= 0);
			
			diceList.Add(diceData);
		}
	}
}
