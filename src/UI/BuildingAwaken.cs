using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// 覚醒。A character card that can advance takes other unprotected character cards as
	/// materials.
	/// </summary>
	public class BuildingAwaken : BuildingCombinerPanel
	{
		protected override bool UsesBaseCard { get { return true; } }

		protected override bool CanChoose(CardViewModel card, bool asBase)
		{
			if (card.CharaID <= 0)
			{
				return false;
			}
			return asBase ? card.AwakenData != null : !IsProtected(card);
		}

		protected override bool CanConfirm()
		{
			return BaseCard != null && materials.Count > 0;
		}

		protected override WebApi.WebApiBase CreateConfirmApi()
		{
			return new WebApi.CardsAwaken(BaseCard.UniqueId, GetUniqueIds(materials));
		}
	}
}
