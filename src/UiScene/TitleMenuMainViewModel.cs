/*
 * Holds the title screen's web API tasks: login, the info update stored as RankingListApiTask, and
 * link-auth restore. A Setup method creates each task on request, and Clear methods release the
 * first two. HasMadePlayer reads the tutorial's player-making progress.
 */
using UnityEngine;

namespace UiScene
{
	public class TitleMenuMainViewModel : UiSceneViewModel
	{
		public TitleMenuMainViewModel()
		{
		}

		public WebApi.LoginApiTask LoginWebApiTask { get; private set; }
		public WebApi.VariousInfoUpdateApiTask RankingListApiTask { get; private set; }
		public WebApi.LinkAuthRestoreApiTask LinkAuthRestoreApiTask { get; private set; }

		public bool HasMadePlayer { get { return EngineSingleton<Machikoro.TutorialManager>.Instance.IsDone(Machikoro.TutorialProgress.PlayerMaking); } }

		public void Setup()
		{
		}
		public void SetupLoginWebApiTask(bool agreesTos)
		{
			LoginWebApiTask = new WebApi.LoginApiTask(agreesTos);
		}
		public void SetupRankingListApiTask()
		{
			RankingListApiTask = new WebApi.VariousInfoUpdateApiTask(true);
		}
		public void SetupRestoreLinkAuthApiTask()
		{
			LinkAuthRestoreApiTask = new WebApi.LinkAuthRestoreApiTask();
		}
		public void ClearLoginWebApiTask()
		{
			LoginWebApiTask = null;
		}
		public void ClearRankingListApiTask()
		{
			RankingListApiTask = null;
		}
	}
}
