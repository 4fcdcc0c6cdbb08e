/*
 * Overlays a card icon with one of three readouts for a material card: experience gained, sell
 * price, or awakening success rate. Each Show method records its mode (and the main card where
 * given), then toggles the roots for that mode. SetCardData stores the material card and replays
 * the current mode, so the readout follows new data. Show calls made before data is set only
 * switch visibility and return early.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// 建物アイコンのオーバーレイ表示クラス.
	/// 経験値やレベル等を表示する.
	/// </summary>
	public class BuildingIconDetail : EngineBehaviour
	{
		/// <summary>
		/// 表示モード.
		/// </summary>
		enum EType
		{
			EXP,
			Coin,
			Awaken,
		}

		/// <summary>
		/// 経験値の数字.
		/// </summary>
		public ImageFontValueRoot ValueRoot;
		public GameObject ExpLable;
		public ImageFontValueRoot ExpValue;

		/// <summary>
		/// 表示のルート.
		/// </summary>
		public GameObject MainRoot;

		/// <summary>
		/// テキスト表示用ルート.
		/// </summary>
		public GameObject TextRoot;

		/// <summary>
		/// 覚醒テキスト.
		/// </summary>
		public Text AwakenText;

		/// <summary>
		/// 表示モード.
		/// </summary>
		EType showType;
		
		/// <summary>
		/// 詳細用データ.
		/// </summary>
		Machikoro.CardViewModel cardData;
		public Machikoro.CardViewModel CardData
		{
			get
			{
				return cardData;
			}
		}

		/// <summary>
		/// 経験値表示用.
		/// </summary>
		Machikoro.CardViewModel mainCard;

		/// <summary>
		/// 経験値を表示する
		/// </summary>
		/// <param name="card">Card.</param>
		public void ShowExp(Machikoro.CardViewModel card)
		{
			mainCard = card;
			showType = EType.EXP;
			MainRoot.SetActive(true);

			ExpLable.SetActive(true);
			ExpValue.gameObject.SetActive(true);
			
			TextRoot.SetActive(false);
			ValueRoot.gameObject.SetActive(false);

			// データがなければ終了
			if(cardData == null || mainCard == null) return;

			// Base experience is the material's exp times its level; each bonus is a permyriad of
			// that base, e.g. base 500 with a 1000 permyriad bonus adds 50, and integer division
			// drops remainders.
			int expValue = cardData.MaterialExp * cardData.Level;

			// バフ計算
			int buffValue = 0;
			if(mainCard.Type == cardData.Type)
			{
				buffValue += expValue * MachikoroClient.GameConfig.buildup_same_card_type_additional_permyriad / 10000;
			}

			if(MachikoroClient.ViewModel.PlayerInfo.IsPassportActive)
			{
				buffValue += expValue * MachikoroClient.GameConfig.passport_3_buildup_additional_permyriad / 10000;
			}

			// Both bonuses come from the unbuffed base, so they add rather than compound.
			expValue += buffValue;
			
			ExpValue.SetValue(expValue, 0.2f);
		}

		/// <summary>
		/// コインを表示する
		/// </summary>
		public void ShowCoin()
		{
			showType = EType.Coin;
			MainRoot.SetActive(true);
			
			ValueRoot.gameObject.SetActive(true);

			TextRoot.SetActive(false);

			ExpLable.SetActive(false);
			ExpValue.gameObject.SetActive(false);

			if( cardData != null )
			{
				ValueRoot.SetValue(cardData.SellPrice, 0.2f);
			}
		}

		public void ShowAwaken(Machikoro.CardViewModel mainCard)
		{
			this.mainCard = mainCard;
			showType = EType.Awaken;
			MainRoot.SetActive(false);
			TextRoot.SetActive(true);

			if(mainCard == null || cardData == null) return;

			// データの確率表配列
			GameConfig config = MachikoroClient.GameConfig;
			// Rows follow the main card's rarity (A, S, SS) and columns the material's (A, S, SS,
			// SSS), four per row; index is row×4 + column, e.g. main S with material SS gives 4+2
			// = 6.
			float[] table =
			{
				config.awake_success_probability_4_4
				, config.awake_success_probability_4_5 
				, config.awake_success_probability_4_6
				, config.awake_success_probability_4_7
				, config.awake_success_probability_5_4 
				, config.awake_success_probability_5_5
				, config.awake_success_probability_5_6
				, config.awake_success_probability_5_7 
				, config.awake_success_probability_6_4
				, config.awake_success_probability_6_5
				, config.awake_success_probability_6_6
				, config.awake_success_probability_6_7
			};
			
			// 成功率
			float probability = 0.0f;

			// 表用インデックス計算
			int id = 0;
			// Rarities not listed in either switch add 0 to the index.
			switch(mainCard.Rarity)
			{
			case CardRarity.A:		id = 0;	break;
			case CardRarity.S:		id = 4;	break;
			case CardRarity.SS:		id = 8;	break;
			}

			switch(cardData.Rarity)
			{
			case CardRarity.A:  id += 0;	break;
			case CardRarity.S:  id += 1;	break;
			case CardRarity.SS: id += 2;	break;
			case CardRarity.SSS:id += 3;	break;
			}

			// 成功確率を100で割る
			probability = table[id] / 100;

			if(cardData != null)
			{
				// The table value is divided by 100 and shown with up to two decimals, e.g. 2500
				// becomes "25%".
				AwakenText.text = string.Format("{0:0.##}%", probability);
			}
		}

		/// <summary>
		/// カードのデータを変更する
		/// </summary>
		/// <param name="data">Data.</param>
		public void SetCardData(Machikoro.CardViewModel data)
		{
			// カードデータを更新する(nullかもしれないのでnullチェックはしない)
			cardData = data;

			// 表示モードに合わせて再度設定しなおす
			switch(showType)
			{
			case EType.EXP: ShowExp(mainCard);		break;
			case EType.Coin:ShowCoin();				break;
			case EType.Awaken:ShowAwaken(mainCard);	break;
			}
		}
	}
}
