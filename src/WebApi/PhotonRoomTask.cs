using System.Collections;
using Machikoro;

namespace WebApi {
	/// <summary>
	/// Photonのルーム操作(Co*のAPI)を1つ実行するタスク。AppIDとリージョンはバージョン情報から取る。
	/// </summary>
	public abstract class PhotonRoomTask : WebApiTask {
		// ------------------------------ protected methods
		protected abstract AppWebApi CreateApi(string appId, string region);

		public override IEnumerator TaskCoroutine() {
			MachikoroViewModel vm = MachikoroClient.ViewModel;
			CurrentWebApi = CreateApi(vm.PhotonAppId, vm.PhotonRegion);
			yield return ExecWebApi();
			if (!TestApi()) {
				yield break;
			}
			IsFinished = true;
		}
	}
}
