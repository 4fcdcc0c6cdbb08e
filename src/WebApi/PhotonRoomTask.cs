using System;
using System.Collections;
using Machikoro;

namespace WebApi {
	/// <summary>
	/// Photonのルーム操作(Co*のAPI)を1つ実行するタスク。AppIDとリージョンはバージョン情報から取る。
	/// </summary>
	public abstract class PhotonRoomTask : AppWebApiTask {
		// ------------------------------ protected methods
		protected abstract AppWebApi CreateApi(string appId, string region);

		public override IEnumerator TaskCoroutine() {
			MachikoroViewModel vm = MachikoroClient.ViewModel;
			return RunSteps(new Func<WebApiBase>[] { () => CreateApi(vm.PhotonAppId, vm.PhotonRegion) });
		}

		/// <summary>
		/// The room call, then (once the room's master has seated its players) the battle's settings
		/// synced and the battle started on the server.
		/// </summary>
		protected IEnumerator RunAndStartBattle(Func<WebApiBase> battleStart) {
			MachikoroViewModel vm = MachikoroClient.ViewModel;
			return RunSteps(new Func<WebApiBase>[] {
				() => CreateApi(vm.PhotonAppId, vm.PhotonRegion),
				() => new CoSyncPlayerSettings(),
				battleStart,
			});
		}
	}
}
