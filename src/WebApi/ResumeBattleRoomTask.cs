/*
 * Runs BattleMultiRecall once and marks the task finished only when TestApi accepts its result.
 */
using System.Collections;

namespace WebApi {
	/// <summary>
	/// ルーム再接続後、中断していたマルチバトルの情報をサーバから取り直す
	/// </summary>
	public class ResumeBattleRoomTask : WebApiTask {
		public override IEnumerator TaskCoroutine() {
			CurrentWebApi = new BattleMultiRecall();
			yield return ExecWebApi();
			// When TestApi returns false, the coroutine ends early and IsFinished stays unset.
			if (!TestApi()) {
				yield break;
			}
			IsFinished = true;
		}
	}
}
