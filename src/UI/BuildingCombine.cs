using UnityEngine;
using Machikoro;

namespace UI
{
	/// <summary>
	/// 合成。A card below its max level takes unprotected cards as materials and gains their
	/// experience.
	/// </summary>
	public class BuildingCombine : BuildingCombinerPanel
	{
		/// <summary>
		/// Experience the chosen materials give the base card.
		/// </summary>
		public int ExpGain
		{
			get
			{
				int exp = 0;
				for (int i = 0; i < materials.Count; ++i)
				{
					exp += materials[i].MaterialExp;
				}
				return exp;
			}
		}

		public bool IsNormalState()
		{
			return !SentConfirm;
		}

		protected override bool UsesBaseCard { get { return true; } }

		protected override bool CanChoose(CardViewModel card, bool asBase)
		{
			return asBase ? card.Level < card.MaxLevel : !IsProtected(card);
		}

		protected override bool CanConfirm()
		{
			return BaseCard != null && materials.Count > 0;
		}

		protected override WebApi.WebApiBase CreateConfirmApi()
		{
			// The combiner tutorial's combine moves the tutorial on through its own step.
			GameProgress progress = EngineSingleton<TutorialManager>.Instance.CurrentProgress.GetCombinerTutorialGameProgress();
			if (progress != GameProgress.None)
			{
				return new WebApi.TutorialNextBuildup(progress, BaseCard.UniqueId, GetUniqueIds(materials));
			}
			return new WebApi.CardsBuildup(BaseCard.UniqueId, GetUniqueIds(materials));
		}
	}
}
