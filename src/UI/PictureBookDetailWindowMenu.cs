/*
 * Shows the zoomed detail window for a picture-book card. ShowMenu fills the avatar, the
 * illustrator and voice-actor names and the voice-button state from the card, then plays the
 * zoom-in animation. Update walks the states Start, StartWait, View on opening and StartClose,
 * Closing, None on closing, and deactivates the object only after the zoom-out ends. IsViewing and
 * IsClosed read that state, while IsOpened reads only whether the object is active.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	/// <summary>
	/// 「図鑑詳細ウィンドウ画面」の処理.
	/// </summary>
	public class PictureBookDetailWindowMenu : EngineBehaviour
	{
		/// <summary>
		/// 処理状態列挙.
		/// </summary>
		private enum State
		{
			None = 0,
			Start,
			StartWait,
			View,
			StartClose,
			Closing,
		}

		#region Animation State Name
		public static readonly int AnimationHashTag_In = Animator.StringToHash("Base Layer.PictureBookZoomIn");
		public static readonly int AnimationHashTag_Out = Animator.StringToHash("Base Layer.PictureBookZoomOut");
		#endregion

		#region Member Variables
		public Animator Animator;

		public Image AvatarImage;

		public GameObject IllustratorNameRoot;		//イラストレーター名を表示するオブジェクト
		public Text IllustratorName;

		public GameObject VoiceActorNameRoot;		//声優名を表示するオブジェクト
		public Text VoiceActorName;

		public ButtonBase VoiceButton;
		
		State currentState;
		CardViewModel cardData;
		
		#endregion

		/// <summary>
		/// 詳細ウィンドウが開いているかどうかを返す.
		/// </summary>
		/// <returns><c>true</c>, 開いていた, <c>false</c> 閉じていた.</returns>
		public bool IsOpened()
		{
			// Stays true during Closing until Update deactivates the object, unlike IsClosed.
			return gameObject.activeSelf;
		}

		/// <summary>
		/// 詳細ウィンドウが開かれていて、閲覧できる状態かを返す.
		/// </summary>
		/// <returns><c>true</c>, 詳細ウィンドウが開かれていて、閲覧できる状態</returns>
		/// <c>false</c>, 閲覧している状態じゃない.
		public bool IsViewing()
		{
			return currentState == State.View;
		}

		public bool IsClosed()
		{
			return currentState == State.None;
		}

		/// <summary>
		/// 詳細のウィンドウを表示する.
		/// </summary>
		/// <param name="card">詳細表示するカード情報</param>
		public void ShowMenu(CardViewModel card)
		{
			gameObject.SetActive(true);
			
			Setup(card);
			
			if (Animator != null )
			{
                    		Animator.Play(AnimationHashTag_In);
			}

			// Setting Start lets the next Update begin the open sequence; calling ShowMenu during
			// a close restarts the opening.
			currentState = State.Start;
		}

		/// <summary>
		/// 詳細ウィンドウを非表示にする
		/// </summary>
		public void HideMenu(bool isForce = false)
		{
			// Forced hiding skips the animation and resets the state at once.
			if (isForce)
			{
				gameObject.SetActive(false);
				currentState = State.None;
				return ;
			}
			
			//閉じている・最中なら何もしない.
			if (currentState == State.StartClose || currentState == State.Closing || currentState == State.None)
			{
				return;
			}

			if (Animator != null)
			{
				Animator.Play(AnimationHashTag_Out);
			}
			
			currentState = State.StartClose;
		}

		#region Monobehaviour

		/// <summary>
		/// Update を呼び出します.
		/// </summary>
		void Update()
		{
			switch (currentState)
			{
				case State.None:
					break;
				
				case State.Start:
					// Waits one frame because Animator.Play takes effect at the next animator
					// update, so checking the state in the same frame could still see the previous
					// state.
					currentState = State.StartWait;
					break;

				case State.StartWait:
					// Leaves StartWait once layer 0 is no longer in the zoom-in state; this hash
					// comparison ignores normalizedTime.
					if (IsOpeningPlayingAnimation())
					{
						break;
					}
					currentState = State.View;
					break;
				
				case State.View:
					break;
				
				case State.StartClose:
					// The same one-frame delay as Start, applied before the zoom-out progress is
					// checked.
					currentState = State.Closing;
					break;
				
				case State.Closing:
					if (IsPlayingAnimation())
					{
						//アニメ再生が終わっていない場合は待つ.
						break;
					}
					// Deactivating only here lets the zoom-out play to its end before the window
					// disappears.
					gameObject.SetActive(false);

					currentState = State.None;
					break;
			}
		}

		#endregion

		/// <summary>
		/// アニメーション再生中か取得.
		/// </summary>
		/// <returns><c>true</c>, アニメ中</returns>
		/// <c>false</c>, アニメ中じゃない
		bool IsPlayingAnimation()
		{
			// アニメ再生が終わっても1フレーム多くオブジェクトが残ってしまうので、
			// アクティブになっていない場合は処理を行わない.
			if (gameObject.activeSelf == false)
			{
				return false;
            			}
            			
			if (Animator != null)
			{
				// True until the current state's normalizedTime reaches 1, the end of its first
				// pass.
				return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f;
			}
			
			return false;
		}
		
		/// <summary>
		/// 開くアニメーションを再生中か取得.
		/// </summary>
		/// <returns><c>true</c>, アニメ中</returns>
		/// <c>false</c>, アニメ中じゃない
		bool IsOpeningPlayingAnimation()
		{
			// アニメ再生が終わっても1フレーム多くオブジェクトが残ってしまうので、
			// アクティブになっていない場合は処理を行わない.
			if (gameObject.activeSelf == false)
			{
				return false;
            			}
            			
			if (Animator != null)
			{
				return Animator.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationHashTag_In;
			}
			
			return false;
		}

		/// <summary>
		/// 設定.
		/// </summary>
		/// <param name="card">Card.</param>
		private void Setup(CardViewModel card)
		{
			// Clearing first means a null card, or one without CharaData, shows no names and a
			// non-interactable voice button rather than the previous card's values.
			ResetData();
	
			cardData = card;
			if (cardData == null)
			{
				return;
			}
			
			if (AvatarImage != null)
			{
				AvatarImage.overrideSprite = ResourceManager.GetMagicCardDetailImage(cardData.Bid);
			}

			if (cardData.CharaData != null)
			{
				// A name root is shown only for a non-empty name, and the text is written only
				// when it is shown.
				bool isValidIll = !string.IsNullOrEmpty(cardData.CharaData.IllustratorName);
				if (IllustratorNameRoot != null)
				{
					IllustratorNameRoot.SetActive(isValidIll);
				}
				if (isValidIll && IllustratorName != null)
				{
					IllustratorName.text = cardData.CharaData.IllustratorName;
				}

				bool isValidVoice = !string.IsNullOrEmpty(cardData.CharaData.VoiceActorName);
				if (VoiceActorNameRoot != null)
				{
					VoiceActorNameRoot.SetActive(isValidVoice);
				}
				if (isValidVoice && VoiceActorName != null)
				{
					VoiceActorName.text = cardData.CharaData.VoiceActorName;
				}
				
				if (VoiceButton != null)
				{
					// The voice button is interactable only when the voice list exists and has at
					// least one entry.
					VoiceButton.interactable = (cardData.CharaData.VoiceList != null && cardData.CharaData.VoiceList.Length > 0);
				}
			}
		}

		/// <summary>
		/// 表示データの整理.
		/// </summary>
		private void ResetData()
		{
			if (IllustratorNameRoot != null)
			{
				IllustratorNameRoot.SetActive(false);
			}
			if (VoiceActorNameRoot != null)
			{
				VoiceActorNameRoot.SetActive(false);
			}
			if (VoiceButton != null)
			{
				VoiceButton.interactable = true;
				VoiceButton.interactable = false;
			}
		}
	}
}
