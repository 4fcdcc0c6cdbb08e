/*
 * Narrows the combiner panel to selling. There is no base card, and any card that is not protected
 * can be picked. Confirming needs at least one pick, and the picks are sent in the sell request by
 * unique id.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// 売却。Any unprotected cards are sold together.
	/// </summary>
	public class BuildingSell : BuildingCombinerPanel
	{
		protected override bool UsesBaseCard { get { return false; } }

		protected override bool CanChoose(CardViewModel card, bool asBase)
		{
			return !IsProtected(card);
		}

		protected override bool CanConfirm()
		{
			return materials.Count > 0;
		}

		protected override WebApi.WebApiBase CreateConfirmApi()
		{
			return new WebApi.CardsSell(GetUniqueIds(materials));
		}
	}
}
