/*
 * Shows a team board's chat thread with a message input, a send button and a choices balloon
 * placed next to a chosen chat entry. UpdateList refills the chat list from the view model, clears
 * the input and locks it once the message count reaches the configured maximum. Each frame, Update
 * hides the balloon if the list is scrolling while it is visible, and switches the send button
 * only when the input's emptiness changes. UpdateBalloonPosition moves the balloon beside the
 * selected entry. Awake starts the balloon hidden.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Machikoro;


namespace UI
{
	public class TeamBoardDetailRoot : EngineBehaviour
	{
        [SerializeField]
        private TeamChatList ChatList = null;

        [SerializeField]
        private InputField chatMessage = null;
        [SerializeField]
        private Text messagePlaceholder = null;
        [SerializeField]
        private ButtonBase sendButton = null;

        /// <summary>
        /// Holds the last value applied to sendButton, so Update can skip frames where nothing
        /// changed.
        /// </summary>
        private bool isSendEnable = false;

        [SerializeField]
        private PlayerBalloonChoicesRoot balloonChoicesRoot = null;
        [SerializeField]
        private RectTransform balloonRectChat = null;
        /// <summary>
        /// Holds the last button passed to UpdateBalloonPosition, and is stored even when it is
        /// null.
        /// </summary>
        private TeamChatListButton selectChat;


        [SerializeField]
        private Animator animator = null;
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");


        private void Awake()
        {
            // バルーンは初期状態は非表示とする
            SetVisibleBalloon(false);
        }

        private void Start()
        {
        }

        private void Update()
        {
            // スクロールして初期位置からずれたらバルーンを非表示にする
            if (balloonChoicesRoot != null &&
                balloonChoicesRoot.IsVisible() &&
                ChatList.IsScrolling)
            {
                // The visibility check in the condition keeps HideMenu from being called on every
                // frame of a scroll.
                SetVisibleBalloon(false);
            }
            
            // 入力有無が変わったときだけ送信ボタンを切り替える
            if (sendButton != null)
            {
                // Any character counts as input, including a single space.
                bool sendEnable = chatMessage.text.Length > 0;
                if (sendEnable != isSendEnable)
                {
                    isSendEnable = sendEnable;
                    SetSendButtonActive(isSendEnable);
                }
            }
        }

		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

        public void StartAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_In);
            }
        }

        public void CloseAnimation()
        {
            if (animator != null)
            {
                animator.Play(AnimationNameHash_Out);
            }
        }

        public bool IsPlayingAnimation()
        {
            if (animator != null)
            {
                float time = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                return time < 1f;
            }
            return false;
        }

        public void UpdateList(UiScene.TeamBoardDetailViewModel viewModel)
        {
            ChatList.Reset(viewModel.GetChatData());

            // 入力欄をクリア
            isSendEnable = false;
            // The flag is cleared along with the text, so Update finds no change on the next frame
            // and does not write the button again.
            chatMessage.text = string.Empty;
            SetSendButtonActive(isSendEnable);

            // メッセージ数によって入力可能か判定
            bool inputEnable = viewModel.GetChatData().Count < MachikoroClient.GameConfig.TeamBbsMessageMax;
            chatMessage.interactable = inputEnable;
            string placeholderKey = inputEnable
                ? "TeamBoardDetailEnableInputMessage"
                : "TeamBoardDetailDisableInputMessage";
            messagePlaceholder.text = ResourceManager.CommonTextTable.GetText(placeholderKey);
        }

        public void UpdateBalloonPosition(TeamChatListButton button)
        {
            // The reference is stored before the null checks, so a null button still replaces the
            // previous selection.
            selectChat = button;
            if (selectChat == null ||
                balloonChoicesRoot == null ||
                balloonRectChat == null)
            {
                return;
            }

            var buttonPos = selectChat.transform.position;
            var basePos = balloonRectChat.transform.position;
            float chatHeightSiz = balloonRectChat.rect.height;

            // 相談のメッセージ詳細部分の高さの左下から半分の位置にバルーンの中心が来るイメージ
            float y = buttonPos.y + chatHeightSiz * 0.5f;

            balloonChoicesRoot.transform.position = new Vector3(basePos.x, y, basePos.z);

        }

        // バルーンの表示/非表示を切り替える
        public void SetVisibleBalloon(bool visible)
        {
            if (balloonChoicesRoot == null) return;

            if (visible)
            {
                balloonChoicesRoot.ShowMenu();
            }
            else
            {
                balloonChoicesRoot.HideMenu();
            }
        }

        public void SetSendButtonActive(bool enable)
        {
            // The opposite value is written first, so the property always receives a changed value
            // before it is set to the requested one.
            sendButton.interactable = !enable;
            sendButton.interactable = enable;
        }

        // 現在入力されている文字列を取得
        public string GetChatMessageString()
        {
            // Returns the raw field text, untrimmed.
            return chatMessage.text;
        }
    }
}
