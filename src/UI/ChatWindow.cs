using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// チャットウィンドウ用クラス
	/// チャットチャンネルの一覧表示、チャット会話一覧表示、チャット発言を行う
	/// </summary>
	public class ChatWindow : EngineBehaviour {
	
		/// <summary>
		/// ウインドウルートGameObject
		/// </summary>
		[SerializeField]
		UnityEngine.GameObject Root;
		/// <summary>
		/// チャットチャンネル一覧
		/// </summary>
		[SerializeField]
		ChatChannelList ChannelList;
		/// <summary>
		/// グループボタン管理用
		/// </summary>
		[SerializeField]
		SelectButtonGroup ChannelGroupButtonGroup;
		/// <summary>
		/// チャットグループボタン
		/// </summary>
		[SerializeField]
		ChatChannelGroupButton[] GroupButtons;
		/// <summary>
		/// チャットグループボタンの新着通知用バッジ
		/// </summary>
		[SerializeField]
		GameObject[] GroupBadges;
		/// <summary>
		/// チャットメッセージ一覧（選択チャンネルの発言履歴）
		/// </summary>
		[SerializeField]
		ChatConversationList ConversationList;
		/// <summary>
		/// チャットチャンネル名表示テキスト
		/// </summary>
		[SerializeField]
		Text ChannelName;
		/// <summary>
		/// チャットメッセージ入力フィールド
		/// </summary>
		[SerializeField]
		InputField MessageField;
		
		/// <summary>
		/// チャットメッセージ送信ボタン
		/// </summary>
		[SerializeField]
		ButtonBase SendButton;
		/// <summary>
		/// スタンプ送信ボタン
		/// </summary>
		[SerializeField]
		ButtonBase StampButton;
		/// <summary>
		/// 閉じるボタン
		/// </summary>
		[SerializeField]
		ButtonBase CloseButton;

		/// <summary>
		/// サイズを取得するためのRectTransform
		/// </summary>
		[SerializeField]
		RectTransform[] TransRects;

		/// <summary>
		/// チャットウィンドウが開かれているかどうかを返す。
		/// </summary>
		/// <value><c>true</c> if is show; otherwise, <c>false</c>.</value>
		public bool IsShow {
			get {
				// Visibility is read from the root's own active flag, so this stays true even when
				// a parent object is inactive.
				return this.Root.activeSelf;
			}
		}
		/// <summary>
		/// ウィンドウが開かれる処理
		/// </summary>
		public void Show() {
			this.Root.SetActive( true );
		}
	
		/// <summary>
		/// チャットウィンドウが閉じられる処理
		/// </summary>
		public void Hide() {
			this.Root.SetActive( false );
		}
	
		/// <summary>
		/// チャンネル一覧表示に表示する内容を設定する
		/// </summary>
		/// <param name="dataList">設定するチャットチャンネルデータのリスト</param>
		/// <param name="selectedData">追加で選択解除対象とするチャンネルデータ</param>
		public void ResetChannelList( List<Machikoro.ChatChannelViewModel> dataList, Machikoro.ChatChannelViewModel selectedData ) {
			// The channel list is optional in the inspector; without it the call is ignored
			// instead of throwing.
			if( this.ChannelList == null ) {
				return;
			}
			this.ChannelList.Reset( dataList, selectedData );
		}
	
		/// <summary>
		/// 会話一覧の表示を再計算する。
		/// </summary>
		/// <param name="dataList">データリスト</param>
		/// <param name="channelType">チャンネルタイプ</param>
		public void ResetConversationList( List<Machikoro.ChatMessageViewModel> dataList, Machikoro.ChatChannelType channelType ) {
			// Unlike the channel list, the conversation list is not null-checked here, so it must
			// be assigned for this and the following conversation calls.
			this.ConversationList.Reset( dataList, channelType );
		}
	
		/// <summary>
		/// 新規会話情報をセットする。
		/// </summary>
		/// <param name="data">データ</param>
		public void AddConversationData( Machikoro.ChatMessageViewModel data ) {
			this.ConversationList.Add( data );
		}
		
		/// <summary>
		/// 指定したIDの会話情報を削除する。
		/// </summary>
		/// <param name="id">ID</param>
		public void RemoveConversationData( ulong id ) {
			this.ConversationList.Remove( id );
		}
	
		/// <summary>
		/// 入力チャンネルの種類に対応するチャンネルリスト表示ボタンを選択状態に設定する。
		/// </summary>
		/// <param name="kind">入力チャンネルの種類</param>
		/// <param name="soundOn">サウンドを鳴らすかどうか</param>
		public void SetSelectedChannelGroupKind( ChatRoot.ChannelGroupKind kind, bool soundOn ) {
			// The enum value is used directly as an array index, so GroupButtons must be ordered
			// to match ChannelGroupKind; kinds past the end of the array are ignored.
			if( this.GroupButtons.Length > (int)kind ) {
				this.GroupButtons[(int)kind].SetSelected( true, soundOn, false );
			}
		}
		/// <summary>
		/// 現在選択されているチャンネルのグループを返す。
		/// </summary>
		/// <returns>選択されているチャンネルグループ</returns>
		public ChatRoot.ChannelGroupKind GetSelectedChannelGroupKind() {
			// If no button is selected, or the selected one is not a ChatChannelGroupButton, the
			// cast yields null and the next line throws.
			ChatChannelGroupButton button = this.ChannelGroupButtonGroup.GetSelectedButton() as ChatChannelGroupButton;
			return button.GetMyGroup();
		}
		/// <summary>
		/// 選択チャンネルの名称を表示するテキストを設定する
		/// </summary>
		/// <param name="channelData">チャンネルデータ</param>
		public void SetSelectedChannelData( Machikoro.ChatChannelViewModel channelData ) {
			// A null channel clears the title to an empty string so the previous channel's name is
			// not left showing.
			if( channelData == null ) {
				this.ChannelName.text = string.Empty;
			} else {
				this.ChannelName.text = channelData.Name;
			}
		}
		/// <summary>
		/// 会話一覧の現在表示座標の下端（会話履歴上端表示）を返す
		/// </summary>
		/// <returns>会話リストの表示位置</returns>
		public float GetConversationListPosOfDispBottom() {
			return this.ConversationList.GetListPosOfDispBottom();
		}
	
		/// <summary>
		/// 会話一覧の現在表示座標の下端（会話履歴上端表示）を設定する
		/// </summary>
		/// <param name="pos">会話リストの表示座標</param>
		public void SetConversationListPosOfDispBottom( float pos ) {
			this.ConversationList.SetListPosOfDispBottom( pos );
		}
		/// <summary>
		/// 会話リストのスクロール率を設定する。
		/// </summary>
		/// <param name="scrollRate">会話リストのスクロール率</param>
		public void SetConversationListScrollRate( float scrollRate ) {
			this.ConversationList.SetScrollRate( scrollRate );
		}
		/// <summary>
		/// チャットメッセージ送信ボタンのアクティブを設定する
		/// </summary>
		/// <param name="flg">ボタンのアクティブ状態</param>
		public void SetSendButtonInteractable( bool flg ) {
			// The send, stamp and input controls are each optional; a missing one is skipped
			// without error.
			if( this.SendButton == null ) {
				return;
			}
			this.SendButton.interactable = flg;
		}
		/// <summary>
		/// チャットメッセージ入力欄のテキストを設定する
		/// </summary>
		/// <param name="text">チャットメッセージ入力欄に設定するテキスト</param>
		public void SetMessageFieldText( string text ) {
			if( this.MessageField == null ) {
				return;
			}
			this.MessageField.text = text;
		}
		/// <summary>
		/// チャットメッセージ入力フォームのアクティブを設定する
		/// </summary>
		/// <param name="flg">チャットメッセージ入力フォームのアクティブ状態</param>
		public void SetMessageFieldInteractable( bool flg ) {
			if( this.MessageField == null ) {
				return;
			}
			this.MessageField.interactable = flg;
		}
		/// <summary>
		/// スタンプ送信ボタンをアクティブにする
		/// </summary>
		/// <param name="flg">アクティブ状態</param>
		public void SetStampButtonInteractable( bool flg ) {
			if( this.StampButton == null ) {
				return;
			}
			this.StampButton.interactable = flg;
		}
		/// <summary>
		/// リストの入力許可状態を設定する。
		/// </summary>
		/// <param name="flg">入力を許可するかどうか(true/false:許可する/しない)</param>
		public void SetListEnableScroll( bool flg ) {
			// Both lists get the same flag, so scrolling is enabled or disabled for the whole
			// window at once.
			if( this.ChannelList != null ) {
				// チャンネルリストの入力許可状態を設定する
				this.ChannelList.AllowInput = flg;
			}
			if( this.ConversationList != null ) {
				// 会話リストの入力許可状態を設定する
				this.ConversationList.AllowInput = flg;
			}
		}
		/// <summary>
		/// グループボタンの状態を更新できるように通知するメソッド
		/// </summary>
		public void UpdateChatChannelGroupButtonInteractable() {
			Machikoro.MachikoroViewModel viewModel = Machikoro.MachikoroClient.ViewModel;
			// チャットチャンネルグループボタンのインタラクタブルを更新
			for (int i = 0; i < this.GroupButtons.Length; i++) {
				// Global has no case and is never touched here, so whatever interactable state it
				// has from the scene is kept.
				switch (this.GroupButtons[i].GetMyGroup()) {
				case ChatRoot.ChannelGroupKind.Global:
					// 常にタップ可能（何も設定しない）
					break;
				case ChatRoot.ChannelGroupKind.Team:
					this.GroupButtons [i].interactable = viewModel.IsJoinedTeam;
					break;
				case ChatRoot.ChannelGroupKind.Friend:
					this.GroupButtons [i].interactable = viewModel.FriendCount > 0;
					break;
				case ChatRoot.ChannelGroupKind.Recently:
					// 直近チャンネルが1個以上あるか
					this.GroupButtons [i].interactable = EngineSingleton<Machikoro.ChatManager>.Instance.GetChatChannelList( ChatRoot.ChannelGroupKind.Recently ).Count > 0;
					break;
				}
			}
		}
		/// <summary>
		/// 各ボタンについて、新着情報の有無に基づいて、新着バッジの表示を切り替える
		/// </summary>
		public void UpdateChannelGroupBadgeDisp() {
			Machikoro.MachikoroViewModel viewModel = Machikoro.MachikoroClient.ViewModel;
			// 各グループボタンについて、更新があればバッジを表示する
			for( int i = 0; i < this.GroupButtons.Length; ++i ) {
				this.GroupBadges[i].SetActive( EngineSingleton<Machikoro.ChatManager>.Instance.IsExistUpdatedChannel( (ChatRoot.ChannelGroupKind)i ) );
			}
		}
	
		/// <summary>
		/// 閉じるボタン操作を許可する・しないを設定する
		/// </summary>
		/// <param name="interactable">true:操作を許可する、false:操作を許可しない</param>
		public void SetInteractableCloseButton(bool interactable)
		{
			if (this.CloseButton != null)
			{
				// Setting the opposite value first makes the assignment below a real state change,
				// even when the value is already the requested one.
				this.CloseButton.interactable = !interactable;
				this.CloseButton.interactable = interactable;
			}
		}
	
		/// <summary>
		/// 入力座標が受付範囲かどうか
		/// </summary>
		/// <returns><c>true</c>, 受付範囲内, <c>false</c> いずれかの受付範囲外.</returns>
		/// <param name="inputPos">Input position.</param>
		public bool IsContainInput( Vector2 inputPos ) {
			if (this.TransRects == null) {
				return false;
			}
	
			// The touch point is converted to UI-camera world space and then made relative to each
			// rect's position, so it can be tested against the local rect.
			Vector3 pos = Engine.UiCamera.ScreenToWorldPoint(inputPos);
			// Returns true when the point lies inside any one of the rects; an empty array gives
			// false.
			for (int i = 0; i < TransRects.Length; i++) {
				if( this.TransRects[i].rect.Contains( pos - this.TransRects[i].position ) ) {
					return true;
				}
			}
			return false;
		}
	}
}
