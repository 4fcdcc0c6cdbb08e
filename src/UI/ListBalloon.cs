/*
 * Shows a balloon menu with one button per entry of a ListBalloonInfo, up to the number of
 * Buttons. ShowMenu stores the info, fills and hides the buttons, and sizes the background to the
 * button count. It then clamps the balloon vertically inside the virtual screen, moving or hiding
 * the beak so it still points at WorldPos. A click clears the previous choice, closes the menu and
 * records which ListBalloonButtonInfo was picked; callers read that choice back through
 * SelectedButtonInfo.
 */
using UnityEngine;
using System;

namespace UI
{
	/// <summary>
	/// リスト風ふきだし初期化処理に渡す引数
	/// </summary>
	public class ListBalloonInfo
	{
		public ListBalloonButtonInfo[] ButtonInfos;				// ボタンに表示する内容
		public Vector3 WorldPos;								// オブジェクト位置（親オブジェクトの座標系）
	}

	/// <summary>
	/// リスト風ふきだしのボタンに表示する内容に使う引数
	/// </summary>
	public class ListBalloonButtonInfo
	{
		public int Id;                                          // ID
		public string Text;										// ボタンに表示するテキスト
		/// <summary>
		/// Entries that are not interactable are still shown; SetupButtons only disables their
		/// button.
		/// </summary>
		public bool Interactable = true;						// ボタンが選択可能か
	}
	


	/// <summary>
	/// コマンドメニューの表示を担うクラス
	/// </summary>
	public class ListBalloon : EngineInitializeBehaviour
	{
		[System.Serializable]
		private class BalloonButton {
			public GameObject RootObject;
			public UnityEngine.UI.Text Text;
			public ButtonBase Button;
		}

		/// <summary>
		/// ふきだしの吹き出し口
		/// </summary>
		[SerializeField]
		GameObject Beak;

		/// <summary>
		/// ボタン配列
		/// </summary>
		[SerializeField]
		BalloonButton[] Buttons;

		/// <summary>
		/// ふきだし全体をまとめたオブジェクトのルート
		/// </summary>
		[SerializeField]
		GameObject BalloonRoot;

		/// <summary>
		/// ボタンの外をタップしたときに、ふきだしを閉じる
		/// </summary>
		[SerializeField]
		GameObject BgButton;

		/// <summary>
		/// 背景素材のRect
		/// 高さを動的に変えることになるので
		/// </summary>
		[SerializeField]
		RectTransform Bg;

		/// <summary>
		/// ボタン1個分の高さ
		/// </summary>
		[SerializeField]
		int HeightOf1Button;

		/// <summary>
		/// ボタン同士の間隔
		/// </summary>
		[SerializeField]
		int ButtonPosInterval;

		/// <summary>
		/// ふきだしの吹き出し口のY座標の上限を決めるための値
		/// </summary>
		[SerializeField]
		int BeakPosYMargin;


		/// <summary>
		/// ふきだしの情報
		/// </summary>
		ListBalloonInfo balloonInfo;

		/// <summary>
		/// ふきだし中かどうか
		/// </summary>
		bool isShowing;

		/// <summary>
		/// 選択されたボタンの内容
		/// </summary>
		ListBalloonButtonInfo selectedButtonInfo;


		/// <summary>
		/// ふきだし中かどうか
		/// </summary>
		/// <value><c>true</c> if is showing; otherwise, <c>false</c>.</value>
		public bool IsShowing
		{
			get
			{
				return isShowing;
			}
		}

		/// <summary>
		/// 選択されたボタンの情報
		/// </summary>
		/// <value>The selected button info.</value>
		public ListBalloonButtonInfo SelectedButtonInfo
		{
			get
			{
				return selectedButtonInfo;
			}
		}

		#region 初期化

		/// <summary>
		/// 初期化処理
		/// </summary>
		/// <returns></returns>
		protected override void Initialize()
		{
			base.Initialize();

			// ボタン登録
			RegisterButtons( gameObject );
		}

		#endregion

		#region 更新

		protected override void Update()
		{
			base.Update();


		}

		#endregion

		#region ボタン処理

		/// <summary>
		/// ボタンが押された時の挙動
		/// </summary>
		/// <returns></returns>
		public override bool ButtonClicked( ButtonBase buttonPressed )
		{
			// 選択されたアイテムのクリア
			selectedButtonInfo = null;
			// ふきだしを閉じる
			CloseMenu();

			// The menu is closed before the ID check, so any click, including IDs passed on to the
			// base class, hides the balloon; button ID n reads ButtonInfos index n-1, so that
			// entry must exist.
			switch (buttonPressed.ButtonID) {
				case EButtonID.List_Balloon_1:
					// 0番の内容を保存する
					selectedButtonInfo = balloonInfo.ButtonInfos[0];
					return true;
				case EButtonID.List_Balloon_2:
					// 1番の内容を保存する
					selectedButtonInfo = balloonInfo.ButtonInfos[1];
					return true;
				case EButtonID.List_Balloon_3:
					// 2番の内容を保存する
					selectedButtonInfo = balloonInfo.ButtonInfos[2];
					return true;
				case EButtonID.List_Balloon_4:
					// 3番の内容を保存する
					selectedButtonInfo = balloonInfo.ButtonInfos[3];
					return true;
				case EButtonID.List_Balloon_5:
					// 4番の内容を保存する
					selectedButtonInfo = balloonInfo.ButtonInfos[4];
					return true;
				case EButtonID.List_Balloon_6:
					// 5番の内容を保存する
					selectedButtonInfo = balloonInfo.ButtonInfos[5];
					return true;
				case EButtonID.List_Balloon_7:
					// 6番の内容を保存する
					selectedButtonInfo = balloonInfo.ButtonInfos[6];
					return true;
			}	// switch (buttonPressed.ButtonID)

			return base.ButtonClicked( buttonPressed );
		}

		#endregion
	
		#region 表示、非表示

		/// <summary>
		/// ふきだし表示
		/// </summary>
		/// <param name="info"></param>
		public void ShowMenu( ListBalloonInfo info )
		{
			// 内容を保存する
			balloonInfo = info;

			// 表示する
			gameObject.SetActive( true );
			BgButton.SetActive( true );

			// ふきだし中
			isShowing = true;

			// balloonInfo is stored first because SetupButtons and SetupTransform both read it;
			// SetupTransform also reads ButtonInfos.Length.
			SetupButtons();
			SetupTransform();

			SetOtherButtonsActive( false );
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		/// <returns>The menu.</returns>
		public bool CloseMenu()
		{
			// メニューを非表示化
			gameObject.SetActive( false );
			BgButton.SetActive( false );

			SetOtherButtonsActive( true );

			// The previous state is returned and the close sound plays only if the balloon was
			// open, so a second CloseMenu call is silent and returns false.
			bool returnValue = isShowing;

			if( isShowing ) {
				AudioManager.PlaySystemSound( (int)Sound.SeId.SE_01, 1f, false );
			}

			// ふきだし終了
			isShowing = false;

			return returnValue;
		}

		/// <summary>
		/// ボタン表示
		/// </summary>
		void SetupButtons()
		{
			if (balloonInfo == null || balloonInfo.ButtonInfos == null) {
				return;
			}

			// バルーン内のボタンについて、あるものは中身を表示し
			// 足りないものは、非表示にしておく
			for (int i = 0; i < Buttons.Length; i++) {
				// Buttons beyond the supplied entries are hidden, and entries beyond
				// Buttons.Length are never shown.
				if (i < balloonInfo.ButtonInfos.Length) {
					Buttons [i].RootObject.SetActive (true);
					Buttons [i].Text.text = balloonInfo.ButtonInfos [i].Text;
					Buttons [i].Button.interactable = balloonInfo.ButtonInfos [i].Interactable;
				} else {
					Buttons [i].RootObject.SetActive (false);
				}
			}
		}


		/// <summary>
		/// 位置の設定を行う
		/// </summary>
		void SetupTransform()
		{
			// ボタンの個数に応じた高さを算出
			float bgHeight = HeightOf1Button + ButtonPosInterval * (balloonInfo.ButtonInfos.Length - 1);

			// 背景の高さを設定
			Bg.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, bgHeight );

			// 画面の高さを求める
			float screenHeight = EngineSingleton<ScreenManager>.Instance.VirtualGameHeight;

			// 上の開始位置
			float topBalloonY = screenHeight / 2f - Bg.anchoredPosition.y;
			// 下限位置
			float topLimitY = bgHeight - Bg.anchoredPosition.y - screenHeight / 2f;

			// 吹き出し口の制限
			float beakTopLimit = Bg.anchoredPosition.y - BeakPosYMargin;
			// With HeightOf1Button 80, ButtonPosInterval 70 and three buttons, the background is
			// 220 high. For a 1136-high screen and a Bg anchored y of 20, the root's y is clamped
			// between -368 and 548. The beak may then sit at most 20 minus BeakPosYMargin above
			// the root, or 200 minus BeakPosYMargin below it.
			float beakBottomLimit = -(bgHeight - Bg.anchoredPosition.y - BeakPosYMargin);

			Vector3 scrollPos = balloonInfo.WorldPos;
			// z is zeroed so the balloon sits in the parent's plane whatever depth WorldPos
			// carries.
			scrollPos.z = 0;

			if (scrollPos.y > topBalloonY) {
				// 吹き出しの上端
				Vector3 reversePos = scrollPos;
				reversePos.y = topBalloonY;
				// バルーンの位置調整
				BalloonRoot.transform.localPosition = reversePos;

				// 吹き出し制限補正
				float beakPosY = scrollPos.y - topBalloonY;
				// The beak is offset by how far the target lies above the clamped balloon; for
				// example, a target y of 600 against the 548 limit puts it at 52. Past
				// beakTopLimit it cannot reach the target, so it is hidden.
				if (beakPosY > beakTopLimit) {
					Beak.SetActive (false);
				} else {
					Beak.SetActive (true);
					Vector3 beakPos = Beak.transform.localPosition;
					beakPos.y = beakPosY;
					Beak.transform.localPosition = beakPos;
				}
			} else if (scrollPos.y < topLimitY) {
				// 吹き出しの下限
				Vector3 reversePos = scrollPos;
				reversePos.y = topLimitY;
				// バルーンの位置調整
				BalloonRoot.transform.localPosition = reversePos;

				// 吹き出し制限補正
				float beakPosY = scrollPos.y - topLimitY;
				// The same correction applies below: the offset is negative, and beyond
				// beakBottomLimit the beak is hidden.
				if (beakPosY < beakBottomLimit) {
					Beak.SetActive (false);
				} else {
					Beak.SetActive (true);
					Vector3 beakPos = Beak.transform.localPosition;
					beakPos.y = beakPosY;
					Beak.transform.localPosition = beakPos;
				}
			} else {
				// 吹き出しを出す
				Beak.SetActive (true);
				Vector3 beakPos = Beak.transform.localPosition;
				// When no clamping is needed, the beak returns to local y 0, undoing any offset
				// left from an earlier showing.
				beakPos.y = 0f;
				Beak.transform.localPosition = beakPos;

				// 普通に中心位置
				BalloonRoot.transform.localPosition = scrollPos;
			}
		}
	
		/// <summary>
		/// 他のメニューのボタンを有効化、無効化する
		/// </summary>
		/// <param name="set">If set to <c>true</c> set.</param>
		void SetOtherButtonsActive( bool set )
		{
		}

		#endregion
	}
}
