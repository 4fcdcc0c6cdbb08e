/*
 * Holds the tutorial calls that share one base: a status fetch, a step advance, a gacha step and a
 * buildup step. The step calls post PrevProgress of the given progress as an integer status. The
 * gacha step also records its gacha id before connecting. The buildup step adds the card id and a
 * CSV of material ids to the same POST fields.
 */
using System.Collections.Generic;

using LitJson;

using Machikoro;
using Machikoro.Model;

namespace WebApi
{
	/// <summary>旧TutorialStatusApiと同等です</summary>
	public class TutorialStatus : TutorialWebApiBase
	{
		public TutorialStatus() : base(ApiId.TutorialStatus) { }
	}

	/// <summary>旧TutorialNextStepApiと同等です</summary>
	public class TutorialNextStep : TutorialWebApiBase
	{
		public TutorialNextStep(GameProgress gameProgress) : this(ApiId.TutorialNextStep, gameProgress) { }

		/// <summary>
		/// Protected so the gacha and buildup variants can pass their own ApiId while keeping the
		/// shared status posting.
		/// </summary>
		protected TutorialNextStep(ApiId apiId, GameProgress gameProgress) : base(apiId)
		{
			GameProgress = gameProgress;
		}

		//==========================================================================================
		// public
		//==========================================================================================

		public GameProgress GameProgress { get; private set; }

		public override void AddPostParam(ref JsonData param)
		{
			// The server receives PrevProgress of the stored progress, not GameProgress itself,
			// cast to int.
			GameProgress prevProgress = GameProgressExtension.PrevProgress(GameProgress);
			param["status"] = (int)prevProgress;
		}
	}

	/// <summary>旧TutorialNextGacha</summary>
	public class TutorialNextGacha : TutorialNextStep
	{
		public TutorialNextGacha(int gachaId, GameProgress gameProgress) : base(ApiId.TutorialNextGacha, gameProgress)
		{
			GachaId = gachaId;
		}

		//==========================================================================================
		// public
		//==========================================================================================

		public int GachaId { get; private set; }

		public override void PreConnectionProcess()
		{
			// Recorded before connecting, matching what GachaGachaIdBuy does for regular gacha
			// purchases.
			MachikoroClient.ViewModel.SetLastGachaInfo(GachaId);
		}
	}

	/// <summary>旧TutorialNextBuildupApiと同等です</summary>
	public class TutorialNextBuildup : TutorialNextStep
	{
		public TutorialNextBuildup(GameProgress gameProgress, ulong cardId, List<ulong> materialIds) : base(ApiId.TutorialNextBuildup, gameProgress)
		{
			this.cardId = cardId;
			this.materialIds = materialIds;
		}

		//==========================================================================================
		// public
		//==========================================================================================

		public ulong cardId { get; set; }
		public List<ulong> materialIds { get; set; }

		public override void AddPostParam(ref JsonData param)
		{
			// Calls the base first so the status field is still posted alongside the buildup
			// fields.
			base.AddPostParam(ref param);
			param["card_id"] = cardId;
			param["add_cards"] = ToCsv(materialIds);
		}
	}
}
