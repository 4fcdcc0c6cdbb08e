/*
 * Fills a player summary panel with an avatar icon, dice icon and ability value, dice and deck
 * texts, and a helper card slot. Awake creates the helper card icon, so SetPlayerInfo needs Awake
 * to have run first. Each call sets the panel from its arguments, and the helper-enabled flag
 * decides whether the change button is interactable and which of the not-selected and disabled
 * overlays show.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// プレイーヤ情報部
	/// </summary>
	public class BattleMenuPlayerInfo : EngineBehaviour
	{
		
		public Image AvatarImage;										// アバター
		public Image DiceImage;											// ダイスイメージ
		public ImageFontValueRoot DiceNum;								// ダイス能力数値
		public GameObject DiceNum_0;									// ダイス能力数値０
		public GameObject DiceNum_00;									// ダイス能力数値００
		public GameObject DiceNum_Inf;									// ダイス能力数値％

		public Text DiceAbilityText;									// ダウス能力テキスト
		public Text DeckName;											// デッキ名
		
		public GameObject HelperCardIconRoot;							// ヘルパーカードアイコン親
		public GameObject HelperCardIconPrefab;							// ヘルパーカードアイコンプレハブ
		private BuildingListButtonRoot helperCardIcon;

		public GameObject HelperDisableRoot;							// ヘルパー変更不可のルート

		public GameObject HelperNotSelectRoot;							// ヘルパーが未選択の場合に表示させるルートオブジェクト

		public ButtonBase HelperChangeButton;							// ヘルパー変更ボタン


		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Awake()
		{
			// The icon is created once here and reused by each SetPlayerInfo call; resetting
			// anchoredPosition to zero puts it on the root's anchor.
			var iconObject = InstantiatePrefab (HelperCardIconPrefab, HelperCardIconRoot);
			this.helperCardIcon = iconObject.GetComponent<BuildingListButtonRoot>();
			Vector2 zero = Vector2.zero;
			iconObject.GetComponent<RectTransform> ().anchoredPosition = zero;
		}


		/// <summary>
		/// プレーヤ情報の設定
		/// </summary>
		/// <param name="avatarId">Avatar identifier.</param>
		/// <param name="avatarText1">Avatar text1.</param>
		/// <param name="avatarText2">Avatar text2.</param>
		/// <param name="avatarText3">Avatar text3.</param>
		/// <param name="diceId">Dice identifier.</param>
		/// <param name="diceNum">Dice number.</param>
		/// <param name="diceText">Dice text.</param>
		/// <param name="deckText">Deck name.</param>
		/// <param name="helperCard">Helper card.</param>
		/// <param name="helperCardEnable">If set to <c>true</c> helper card enable.</param>
		public void SetPlayerInfo( 
			int avatarId, string avatarText1, string avatarText2, string avatarText3, 
			int diceId, int diceNum, string diceText, 
			string deckText, Machikoro.CardViewModel helperCard, bool helperCardEnable)
		{
			// アバター？
			if (AvatarImage != null)
			{
				// An avatar id of zero or below hides the image instead of loading an icon.
				if ( 0< avatarId)
				{
					AvatarImage.gameObject.SetActive(true);
					AvatarImage.overrideSprite = ResourceManager.GetAvatarIcon(avatarId);
				}
				else
				{
					AvatarImage.gameObject.SetActive(false);
				}
			}

			// ダイス
			if (DiceImage != null)
			{
				DiceImage.gameObject.SetActive(true);
				DiceImage.overrideSprite = ResourceManager.GetDiceIcon(diceId);

			}
			if (DiceNum != null)
			{
				// Dice id 0 hides both digit objects and shows the special marker instead of a
				// number. Any other id writes diceNum through the font root and hides the marker.
				// Only the zero branch touches the digit objects.
				bool isDiceZero = diceId == 0;
				if (isDiceZero)
				{
					DiceNum_0.SetActive(!isDiceZero);
					DiceNum_00.SetActive(!isDiceZero);
				}
				else
				{
					DiceNum.SetValue(diceNum);
				}
				DiceNum_Inf.SetActive(isDiceZero);
			}
			if (DiceAbilityText != null)
			{
				DiceAbilityText.text = diceText;
			}

			// デッキ名
			if (DeckName != null)
			{
				DeckName.text = deckText;
			}

			// ヘルパー未設定
			if (HelperNotSelectRoot != null)
			{
				// Shows only when helpers are allowed but no card was passed: enabled with a null
				// card shows it, and a disabled helper shows the disable overlay instead.
				HelperNotSelectRoot.SetActive(helperCardEnable && helperCard == null);
			}

			if (HelperDisableRoot != null)
			{
				HelperDisableRoot.SetActive(!helperCardEnable);
			}

			// With helpers disabled, the icon is hidden and the change button locked, and the
			// method returns before the card branch, so any card passed is ignored.
			if(!helperCardEnable)
			{
				this.helperCardIcon.SetButtonActive(false);
				this.HelperChangeButton.interactable = false;
				return;
			}

			this.HelperChangeButton.interactable = true;

			// ヘルパーカード
			if(helperCard!=null)
			{
				// The card is wrapped in a new list item on each call and shown with its level.
				this.helperCardIcon.SetCardListItem(new Machikoro.CardListItem(helperCard));
				this.helperCardIcon.SetButtonActive(true);
				this.helperCardIcon.SetVisibleInfomation(ECardViewInfo.Level);
			}
			else
			{
				this.helperCardIcon.SetButtonActive(false);
			}
		}
	}
}
