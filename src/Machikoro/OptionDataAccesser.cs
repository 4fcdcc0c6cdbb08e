/*
 * Builds and serves the list of option rows shown in the option menu. Setup rebuilds the list from
 * the current game options through the per-item factory methods. Each entry's list position is the
 * display index that OptionList.UpdateObjects passes to GetData(int). DataCount and both lookups
 * read the list Setup produced, so Setup has to run first, because dataList is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Machikoro
{
	public class OptionDataAccesser : EngineSingleton<OptionDataAccesser>
	{
		#region Member Variables

		private List<OptionData> dataList;
		
		#endregion

		/// <summary>
		/// データの登録.
		/// ゲームオプションデータの設定状態をもとに設定データを作成
		/// </summary>
		/// <returns><c>true</c>, if setup was successed, <c>false</c> otherwise.</returns>
		public bool Setup()
		{
			if(dataList == null)
			{
				dataList = new List<OptionData>();
              }
			// Clearing before adding makes a repeated Setup rebuild the rows instead of appending
			// duplicates. The add order below (BGM, Voice, SE, push notice, then quality) is the
			// on-screen order.
			dataList.Clear();
			dataList.Add(GetOptionBGM());
			dataList.Add(GetOptionVoice());
			dataList.Add(GetOptionSE());
			dataList.Add(GetOptionPuthNotice());
			int iPhoneQuality = 2;
			// The quality row is appended only when QualityManager accepts quality id 2; otherwise
			// the list holds four entries.
			if(QualityManager.CanAssignQualityFromQualityId(iPhoneQuality))
			{
				dataList.Add(GetOptionQuality());
			}
			return true;
		}

		public int DataCount
		{
			get{ return dataList.Count; }
		}

		/// <summary>
		/// オプションデータ呼び出し.
		/// 表示番号をいれたら、帰ってくるデータ
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="id">Identifier.</param>
		public OptionData GetData(int id)
		{
			if (dataList != null)
			{
				// The index is not range-checked, so a value outside 0 to DataCount-1 throws
				// ArgumentOutOfRangeException.
				return dataList[id];
			}
			return null;
		}

		/// <summary>
		/// オプションデータ呼び出し.
		/// 取得したいデータの種類が固まっている場合.
		/// </summary>
		/// <returns>The data.</returns>
		/// <param name="type">オプションの種類.</param>
		public OptionData GetData(EOptionItem type)
		{
			// Linear scan that returns the first entry with the given id, or null when that item
			// is not in the current list, such as Quality when it was not added.
			for (int i = 0; i < dataList.Count; i++)
			{
				if (dataList[i].UniqueId == type)
				{
					return dataList[i];
				}
			}
			return null;
		}

		#region of Each Items

		public OptionData GetOptionBGM()
		{
			OptionData newData = new OptionData();
                newData.Setup(EOptionItem.BGM,"OptionTitleBGM", null,OptionData.OptionStateType.Bar);
			return newData;
		}

		public OptionData GetOptionVoice()
		{
			OptionData newData = new OptionData();
			newData.Setup(EOptionItem.Voice,"OptionTitleVoice", null,OptionData.OptionStateType.Bar);
			return newData;
		}

		public OptionData GetOptionSE()
		{
			OptionData newData = new OptionData();
                newData.Setup(EOptionItem.SE,"OptionTitleSE", null,OptionData.OptionStateType.Bar);
			return newData;
		}

		public OptionData GetOptionCamera()
		{
			OptionData newData = new OptionData();
                newData.Setup(EOptionItem.Camera,"OptionTitleCamera", "OptionTitleCameraInfo",OptionData.OptionStateType.YesNoSwitch);
			return newData;
		}

		public OptionData GetOptionChatDenial()
		{
			OptionData newData = new OptionData();
                newData.Setup(EOptionItem.ChatDenial,"OptionTitleChatDenial","OptionTitleChatDenialInfo", OptionData.OptionStateType.YesNoSwitch);
			return newData;
		}
		
		public OptionData GetOptionPuthNotice()
		{
			OptionData newData = new OptionData();
			newData.Setup(EOptionItem.PushNotification,"OptionPuthNotice",null,OptionData.OptionStateType.YesNoSwitch);
			return newData;
		}

		public OptionData GetOptionQuality()
		{
            OptionData newData = new OptionData();
            newData.Setup(EOptionItem.Quality, "OptionTitleQuality", "OptionQualityInfo", OptionData.OptionStateType.Switch_3);
            newData.SelectableButtonId.Clear();
            // Each non-null server quality entry adds its index; entries with indexes 0 and 2 plus
            // a null entry give [0, 2]. A null array leaves the list empty, and
            // OptionListButtonRoot.SetInfo then makes every change button on the row
            // non-interactable.
            QualityInfo[] info = MachikoroClient.ViewModel.ServerModel.quality_info;
            if(info != null)
			{
                for (int i = 0; i < info.Length; ++i)
				{
					if(info[i]==null) continue;
                    newData.SelectableButtonId.Add(info[i].index);
				}
			}
            return newData;
		}
		#endregion
	}
}
