/*
 * Shows replays from a profile view model in a scrolling list built from a fixed pool of row
 * objects. Reset stores the model and the own-replay flag, sizes the list to the replay count and
 * fills rows from replay 0. UpdateObjects refills the rows for a top index, giving each button its
 * replay, the flag and the favorite state.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI {
// リプレイリスト
public class ReplayList : BasicList
{
	private ReplayListButton[] buttonScriptList;

	// リプレイデータリスト
	UiScene.PlayerProfileViewModel replayDataList;
	// 自分のリプレイかどうか
	bool isMyReplay;
	
	// リストのアイテム数を指定して、サイズを動的に変えるリストを再生成
	public void Reset(UiScene.PlayerProfileViewModel viewModel, bool isMyReplay)
	{
		replayDataList = viewModel;
		this.isMyReplay = isMyReplay;

		int size = replayDataList.GetReplayCount();

		ResetList(size);
		UpdateObjects(0);
	}

	public int GetFriendCount() {
		return ObjectListNum;
	}

	public void SetVisible(bool visible)
	{
		this.gameObject.SetActive(visible);
	}

	protected override void Awake()
	{
		base.Awake();

		// 初期化しておかないとNull参照エラーが出るので
		buttonScriptList = new ReplayListButton[objectList.Length];

		for (int i = 0; i < buttonScriptList.Length; i++)
		{
			buttonScriptList[i] = objectList[i].GetComponentInChildren<ReplayListButton>();
		}
	}

	protected override void Update()
	{
		base.Update();

	}

	protected override void Initialize()
	{
		base.Initialize();
		RegisterButtons(this.gameObject);
	}

	// ボタン番号が一番上に来るように、ボタンの情報を更新する
	protected override void UpdateObjects(int topIndex)
	{
		if (replayDataList == null || objectList == null)
			return;

		// objectListのサイズで処理する(一画面に表示可能な個数で処理)
		int objIndex = 0;
		// With 5 rows, 7 replays and topIndex 4, replays 4 to 6 fill rows 0 to 2, and rows 3 and 4
		// are hidden.
		for (int i = topIndex, end = topIndex + objectList.Length; i < end; ++i)
		{
			// リストが有効かを判定
			if (i >= this.ObjectListNum)
			{
				objectList[objIndex].SetActive(false);
				++objIndex;
			}
			else
			{
				objectList[objIndex].SetActive(true);

				var btn = buttonScriptList[objIndex];
				var data = replayDataList.GetReplayData(i);
				// 該当するボタンを取得して、そのボタンをセットしたボタンが押されたらコマンドを実行するように登録する
				btn.SetButtonData(i, data, isMyReplay);

				// お気に入りの情報を決める
				btn.UpdateFavorite(data.isFavorite);

				++objIndex;
			}
		}
	}

}
}
