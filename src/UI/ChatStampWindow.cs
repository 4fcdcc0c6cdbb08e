/*
 * Runs a chat stamp window through four states. Show moves Hide to Showing and fires the Show
 * trigger, and only OnShowingAnimEnd moves it on to Show. Hide works only from Show, and
 * OnHidingAnimEnd returns it to Hide and deactivates root. Calls made in any other state are
 * ignored without error, so if an end callback never arrives the window stays stuck. Stamp list,
 * type selection and send button operations are passed through to the serialized child components.
 */
#region ChatStampWindow


using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Machikoro;

namespace UI
{
	/// <summary>
	/// チャットスタンプページ
	/// </summary>
	public class ChatStampWindow : EngineInitializeBehaviour
	{
		#region プロパティ
		/// <summary>
		/// The trigger hashes are computed once, so the animator controller must define triggers
		/// with these exact names.
		/// </summary>
		private static readonly int AnimationNameHash_Show = Animator.StringToHash("Show");
		private static readonly int AnimationNameHash_Hide = Animator.StringToHash("Hide");

		/// <summary>
		/// ウィンドウが表示中かどうか
		/// </summary>
		public bool IsShowWindow { get { return state != State.Hide; } }
		#endregion

		[SerializeField]
		private GameObject root;

		/// <summary>
		/// スタンプ一覧部分
		/// </summary>
		[SerializeField]
		private ChatStampList stampList;

		/// <summary>
		/// スタンプタイプ選択ボタングループ
		/// </summary>
		[SerializeField]
		private SelectButtonGroup stampTypeButtonGroup;
		/// <summary>
		/// 個々のスタンプタイプ選択ボタン
		/// </summary>
		[SerializeField]
		private ChatStampTypeButton[] stampTypeButtons = null;

		/// <summary>
		/// 送信ボタン
		/// </summary>
		[SerializeField]
		private ButtonBase sendButton = null;

		/// <summary>
		/// スタンプがない場合にでる、空のスタンプ
		/// </summary>
		[SerializeField]
		private GameObject emptyStampObject = null;

		/// <summary>
		/// ウィンドウをアニメーションさせるためのアニメーションへのハンドル
		/// </summary>
		[SerializeField]
		private Animator animator;

		/// <summary>
		/// 事前定義ステート
		/// </summary>
		public enum State
		{
			/// <summary>
			/// Hide is the enum's default value, so a freshly created window counts as hidden and
			/// Show can run.
			/// </summary>
			Hide,
			Showing,
			Show,
			Hiding
		}

		/// <summary>
		/// 現在のステート
		/// </summary>
		private State state;

		/// <summary>
		/// ウィンドウ表示
		/// </summary>
		public void Show()
		{
			// A Show that arrives while Hiding is dropped, not queued.
			if (state != State.Hide)
			{
				return;
			}

			state = State.Showing;

			// Both objects are activated because OnHidingAnimEnd deactivates only root and leaves
			// this object active.
			gameObject.SetActive(true);
			root.SetActive(true);

			animator.SetTrigger(AnimationNameHash_Show);
		}

		/// <summary>
		/// ウィンドウ非表示
		/// </summary>
		public void Hide()
		{
			// A Hide that arrives during Showing is dropped, so the window stays open if it is
			// closed before the show animation ends.
			if (state != State.Show)
			{
				return;
			}

			state = State.Hiding;

			//アニメーションで隠す
			animator.SetTrigger(AnimationNameHash_Hide);
		}

		/// <summary>
		/// リストリセット
		/// </summary>
		/// <param name="dataList"></param>
		public void ResetList(ChatStampData[] dataList)
		{
			if (stampList == null)
			{
				return;
			}

			// After the reset, the empty placeholder is shown only when the array has zero
			// entries.
			stampList.Reset(dataList);

			//0個だったら空枠を出す
			emptyStampObject.SetActive(dataList.Length <= 0);
		}

		/// <summary>
		/// Stamp types are one-based: type 1 maps to stampTypeButtons[0]. Returns true only when a
		/// button was selected. An already selected type returns false unless isForce is set, and a
		/// type above the array length returns false.
		/// </summary>
		public bool SetSelectedStampType(ChatStampType type, bool soundOn, bool isForce = false)
		{
			if (stampTypeButtons.Length >= (int)type)
			{
				if (!isForce && stampTypeButtons[((int) type) - 1].IsSelected)
				{
					return false;
				}
				stampTypeButtons[((int)type) - 1].SetSelected(true, soundOn, false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 選択中のスタンプタイプを返す
		/// </summary>
		/// <returns></returns>
		public ChatStampType GetSelectedStampType()
		{
			// The type is read from whichever button the group currently reports as selected.
			ChatStampTypeButton typeButton = stampTypeButtonGroup.GetSelectedButton() as ChatStampTypeButton;
			return typeButton.GetMyType();
		}

		/// <summary>
		/// 送信ボタンのインタラクトを切り替える
		/// </summary>
		public void SetSendButtonInteractable(bool flg)
		{
			sendButton.interactable = flg;
		}

		/// <summary>
		/// ウィンドウの表示アニメーション完了時に呼ばれるコールバック
		/// </summary>
		public void OnShowingAnimEnd()
		{
			// Hide requires the Show state, and only this callback sets it.
			state = State.Show;
		}

		/// <summary>
		/// ウィンドウの非表示アニメーション完了時に呼ばれるコールバック
		/// </summary>
		public void OnHidingAnimEnd()
		{
			// Returning to Hide lets Show run again; only root is deactivated here, this object
			// stays active.
			state = State.Hide;
			root.SetActive(false);
		}

		#region リストに対する処理のパススルー


		/// <summary>
		/// 直前に選択したスタンプ選択状態をリセットする
		/// </summary>
		public void ResetSelectedStampDisp()
		{
			stampList.ResetSelectedDisp();
		}

		/// <summary>
		/// 選択されているスタンプのデータを取得する
		/// </summary>
		/// <returns></returns>
		public ChatStampData GetSelectedStampData()
		{
			return stampList.GetSelectedStampData();
		}
		#endregion
	}
}

#endregion // ChatStampWindow
