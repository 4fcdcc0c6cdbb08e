using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// Chat of the global menu: the open button on the screen edge and the chat window it opens.
	/// Screens show or hide the button; the window lists the channels of the selected group from
	/// ChatManager.
	/// </summary>
	public class ChatRoot : EngineBehaviour
	{
		/// <summary>
		/// チャンネルのグループ。ChatWindow のグループボタンの並び順。
		/// </summary>
		public enum ChannelGroupKind
		{
			Global,
			Team,
			Friend,
			Recently,
		}

		/// <summary>
		/// チャット開くボタン
		/// </summary>
		public GameObject OpenButtonRoot;
		/// <summary>
		/// チャットウィンドウ
		/// </summary>
		public ChatWindow Window;

		/// <summary>
		/// Seconds left before the open button appears; negative when no show is pending.
		/// </summary>
		float showWait = -1.0f;
		/// <summary>
		/// Whether the button was showing when a tutorial hid it.
		/// </summary>
		bool shownBeforeTutorial;

		/// <summary>
		/// Height of the open button, the wait a scene passes when it shows the chat after a
		/// tutorial page.
		/// </summary>
		public float OpenButtonPosY
		{
			get { return OpenButtonRoot != null ? OpenButtonRoot.transform.localPosition.y : 0.0f; }
		}

		public bool IsShowWindow
		{
			get { return Window != null && Window.IsShow; }
		}

		bool IsShowButton
		{
			get { return OpenButtonRoot != null && OpenButtonRoot.activeSelf; }
		}

		/// <summary>
		/// Shows the open button after wait seconds (hidden until then).
		/// </summary>
		public void ShowChat(float wait = 0.0f)
		{
			gameObject.SetActive(true);
			if (wait <= 0.0f)
			{
				showWait = -1.0f;
				SetButtonActive(true);
			}
			else
			{
				showWait = wait;
				SetButtonActive(false);
			}
		}

		/// <summary>
		/// Hides the button and the window, and cancels a pending show.
		/// </summary>
		public void HideChat()
		{
			showWait = -1.0f;
			SetButtonActive(false);
			HideChatWindow();
		}

		/// <summary>
		/// Shows the button for a screen that does not keep the chat, without a wait.
		/// </summary>
		public void ShowTemporary()
		{
			ShowChat(0.0f);
		}

		public void HideForTutorial()
		{
			shownBeforeTutorial = IsShowButton || showWait >= 0.0f;
			HideChat();
		}

		public void ShowPostTutorial()
		{
			if (shownBeforeTutorial)
			{
				ShowChat(0.0f);
			}
			shownBeforeTutorial = false;
		}

		/// <summary>
		/// Opens the window on the given channel group.
		/// </summary>
		public void ShowChatWindow(ChannelGroupKind kind)
		{
			if (Window == null)
			{
				return;
			}
			Window.Show();
			Window.SetSelectedChannelGroupKind(kind, false);
			if (ChatManager.IsInstanced)
			{
				ChatManager.Instance.OnUpdated = OnChatUpdated;
				Window.ResetChannelList(ChatManager.Instance.GetChatChannelList(kind), ChatManager.Instance.initialized ? ChatManager.Instance.CurrentChannel : null);
				ResetConversation();
			}
		}

		/// <summary>
		/// Shows the messages of ChatManager's current channel and its name.
		/// </summary>
		void ResetConversation()
		{
			ChatChannelViewModel channel = ChatManager.Instance.initialized ? ChatManager.Instance.CurrentChannel : null;
			Window.SetSelectedChannelData(channel);
			Window.ResetConversationList(channel != null ? channel.MessageList : null, channel != null ? channel.ChannelType : ChatChannelType.Unknown);
		}

		/// <summary>
		/// ChatManager tells of a message added to or removed from a channel; true when it is the
		/// current one.
		/// </summary>
		void OnChatUpdated(bool isCurrentChannel)
		{
			if (!IsShowWindow)
			{
				return;
			}
			if (isCurrentChannel)
			{
				ResetConversation();
			}
			Window.UpdateChannelGroupBadgeDisp();
		}

		/// <summary>
		/// Sends the text of the window's message field to the current channel.
		/// </summary>
		void SendMessage()
		{
			InputField field = Window.GetComponentInChildren<InputField>(true);
			if (field == null || string.IsNullOrEmpty(field.text) || !ChatManager.Instance.initialized || !ChatManager.Instance.IsAuthed || ChatManager.Instance.CurrentChannel == null)
			{
				return;
			}
			ChatManager.Instance.SendChatMessage(field.text);
			Window.SetMessageFieldText(string.Empty);
		}

		/// <summary>
		/// Makes the channel of the pressed list item the current one and shows its messages.
		/// </summary>
		void SelectChannel(ButtonBase item)
		{
			ChatChannelItem channelItem = item.GetComponentInParent<ChatChannelItem>();
			if (channelItem == null || channelItem.GetDispData() == null)
			{
				return;
			}
			ChatManager.Instance.SetCurrentChannel(channelItem.GetDispData().Channeltype, channelItem.GetDispData().Id);
			ResetConversation();
		}

		/// <summary>
		/// Closes the window; true when it was open, so a back press is taken by the chat.
		/// </summary>
		public bool HideChatWindow()
		{
			if (!IsShowWindow)
			{
				return false;
			}
			Window.Hide();
			return true;
		}

		public bool IsContainChatWindow(Vector2 inputPos)
		{
			return IsShowWindow && Window.IsContainInput(inputPos);
		}

		public override bool ButtonClicked(ButtonBase buttonPressed)
		{
			switch (buttonPressed.ButtonID)
			{
				case EButtonID.Chat_Open:
				case EButtonID.New_Chat_Open:
					ShowChatWindow(ChannelGroupKind.Recently);
					return true;
				case EButtonID.New_Chat_Close:
					return HideChatWindow();
				case EButtonID.Chat_Send:
				case EButtonID.New_Chat_Send:
					SendMessage();
					return true;
				case EButtonID.New_Chat_Channel_Item:
					SelectChannel(buttonPressed);
					return true;
				case EButtonID.New_Chat_Channel_Group:
					ShowChatWindow(Window.GetSelectedChannelGroupKind());
					return true;
			}
			return false;
		}

		/// <summary>
		/// The chat takes the clicks of its own buttons (open, send, close, tabs, channels), as the
		/// stamp window does; the menu that made it registered them first.
		/// </summary>
		void Start()
		{
			RegisterButtons(gameObject);
		}

		void Update()
		{
			if (showWait < 0.0f)
			{
				return;
			}
			showWait -= Time.deltaTime;
			if (showWait < 0.0f)
			{
				SetButtonActive(true);
			}
		}

		void SetButtonActive(bool active)
		{
			if (OpenButtonRoot != null)
			{
				OpenButtonRoot.SetActive(active);
			}
		}
	}
}
