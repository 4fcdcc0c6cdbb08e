/*
 * Parses a gacha product's pickup JSON into display data: a list of per-rarity rate strings and
 * the pickup card table. Rates arrive as integers in hundredths of a percent and are formatted by
 * RateValueToString.
 */
using System;
using System.Linq;
using Machikoro.Model;

namespace Machikoro
{
	/// <summary>
	/// FinalGachaでのピックアップ情報.
	/// </summary>
	public class GachaLineupViewModel
	{
		/// <summary>
		/// レアリティの出現率情報.
		/// </summary>
		public string[] RarerityRateList{ get; private set; }
		/// <summary>
		/// ピックアップカード情報.
		/// </summary>
		public GachaLineupCardModel[] CardList{ get; private set; }
		
		public static string RateValueToString(int rate)
		{
			if (rate > 0) {
				// Example: 1234 gives "12.34%" and 5 gives "0.05%"; a zero or negative rate
				// returns null.
				if (rate % 100 >= 10) {
					return (rate / 100).ToString() + "." + (rate % 100).ToString() + "%";
				} else {
					return (rate / 100).ToString() + ".0" + (rate % 100).ToString() + "%";
				}
			}
			return null;
		}

		public string GetRarityRate(CardRarity rarity)
		{
			// The list is ordered by rarity starting at 1, so rarity 1 reads index 0; an
			// out-of-range index returns null.
			int index = (int)rarity - 1;
			if (RarerityRateList.IsValidIndex(index)) {
				return RarerityRateList[index];
			}
			return null;
		}

		public void Setup(GachaProductModel model)
		{
			if (model.pickup != null) {
				// Any exception during parsing or mapping is swallowed, so RarerityRateList and
				// CardList keep their earlier values, which are null on a new object.
				try {
					var lineup = JsonMapper.ToObject<GachaLineupModel>(model.pickup);
					if (lineup != null) {
						RarerityRateList = lineup.RarerityRateList.Select(it => RateValueToString(it)).ToArray();
						CardList = lineup.CardTable;
					    for (int i = 0; i < CardList.SafeLength(); i++) {
					        // A card with a zero or negative rate gets an empty RateText rather
					        // than null.
					        if (CardList[i].Rate > 0) {
                                CardList[i].RateText = RateValueToString(CardList[i].Rate);
                            }
                            else {
                                CardList[i].RateText = string.Empty;
                            }
					    }
					}
				} catch (Exception ) {
				}
			}
		}
	}
}
