using System.Collections.Generic;
using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// 進化。A card at its max level with an evolve recipe; the recipe's materials are taken from
	/// the player's cards as the client view model picks them.
	/// </summary>
	public class BuildingEvolve : BuildingCombinerPanel
	{
		protected override bool UsesBaseCard { get { return true; } }

		protected override bool CanChoose(CardViewModel card, bool asBase)
		{
			// Materials come from the recipe, not from taps.
			return asBase && MachikoroClient.ViewModel.CanEvolve(card, true, true) == EEvolePermission.OK;
		}

		protected override void OnBaseCardChosen()
		{
			List<CardViewModel> recipe = MachikoroClient.ViewModel.GetEvolveMaterialList(BaseCard);
			for (int i = 0; i < recipe.Count; ++i)
			{
				if (recipe[i] != null)
				{
					AddMaterial(recipe[i]);
				}
			}
		}

		protected override bool CanConfirm()
		{
			return BaseCard != null && materials.Count > 0
				&& materials.Count == MachikoroClient.ViewModel.GetEvolveMaterialList(BaseCard).Count;
		}

		protected override WebApi.WebApiBase CreateConfirmApi()
		{
			return new WebApi.CardsEvolve(BaseCard.UniqueId, GetUniqueIds(materials));
		}
	}
}
