/*
 * Passes each ranking row's parameters to its row button component; RankingInfoList keeps one of
 * these for each pooled row.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
	public class RankingInfoListButtonRoot : EngineBehaviour
	{
		[SerializeField]private GameObject ButtonRoot;
		[SerializeField]private RankingInfoListButton ButtonScript;

		public void SetRankingInfo(RankingInfoListButton.ButtonParam param)
		{
			ButtonScript.SetRankingInfo(param);
		}

	}
}
