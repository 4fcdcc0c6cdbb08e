using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Machikoro;

namespace UI
{
	/// <summary>
	/// 「ログインボーナス」の表示アイコンのスクリプト.
	/// </summary>
	public class LogInBonusMenuItemIcon : EngineBehaviour
	{
		/// <summary>
		/// Reset to None in Start unless SetBonusItemType has already been called before
		/// Start runs.
		/// </summary>
		public ItemType ItemType;
		public GameObject Gold;
		public GameObject Diamond;
		public GameObject Ticket;
		public GameObject Card;

		public Image BuildingImage;
		public RarityLabel RarityImage;
		public GameObject CheckStamp;
		public Animator Animator;

		public Image NextDayBGImage;
		public Image LastDayBGImage;

		#region Animation State Name

		private static readonly int AnimationNameHash_Normal2 = Animator.StringToHash("Base Layer.Normal2");
		private static readonly int AnimationNameHash_Stamp = Animator.StringToHash("Base Layer.Stamp");

		#endregion

		CardListItem cardListItem;
		bool bonusItemTypeSet;
		
		// Use this for initialization
		void Start ()
		{
			if (!bonusItemTypeSet)
			{
				ItemType = ItemType.None;
			}
		}

		// Update is called once per frame
		void Update ()
		{
		}

		/// <summary>
		/// 報酬アイテムの種類をセット.
		/// </summary>
		/// <param name="type">報酬アイテムの種類.</param>
		public void SetBonusItemType(ItemType type)
		{
			// Only the child matching the type stays active; any other type, including None, hides
			// all four.
			ItemType = type;
			bonusItemTypeSet = true;

			if (Gold != null)
			{
				Gold.SetActive((type == ItemType.Gold) ? true : false);
			}

			if (Diamond != null)
			{
				Diamond.SetActive((type == ItemType.Diamond) ? true : false);
			}

			if (Ticket != null)
			{
				Ticket.SetActive((type == ItemType.Ticket) ? true : false);
			}

			if (Card != null)
			{
				Card.SetActive((type == ItemType.Card) ? true : false);
			}
		}

		/// <summary>
		/// チェックを設定.
		/// </summary>
		/// <param name="check">If set to <c>true</c> check.</param>
		public void SetChecked(bool check)
		{
			// CheckStamp is required here; a null reference throws, unlike the null-guarded item
			// objects.
			CheckStamp.gameObject.SetActive(check);

			if(check == true)
			{
				// Jumps straight to the stamped idle state so an already-claimed day shows the
				// stamp without replaying the stamp animation.
				Animator.Play(AnimationNameHash_Normal2);
			}
		}

		/// <summary>
		/// アイコンの可視状態を変更.
		/// </summary>
		/// <param name="visible">If set to <c>true</c> visible.</param>
		public void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		/// <summary>
		/// 建物のアイコンを変更.
		/// </summary>
		/// <param name="item">Item.</param>
		public void SetCardListItem(CardListItem item)
		{
			// Passing the same item again skips reloading; passing a different item restarts
			// loading.
			if (cardListItem == item)
			{
				return;
			}
			cardListItem = item;
			if (BuildingImage != null)
			{
				// Preloading must start before the coroutine, which polls the bundle for this Bid
				// every frame until it reports loaded.
				ResourceManager.PreLoadBundleWithAsset(cardListItem.Card.Bid, false, true);
				// Started by name, so StopCoroutine("LoadCoroutine") can stop it; earlier runs are
				// not stopped here.
				StartCoroutine("LoadCoroutine");
			}

			if (RarityImage != null)
			{
				CardViewModel viewModel = cardListItem.Card;
				RarityImage.SetRarity(viewModel.Rarity);
			}
		}

		/// <summary>
		/// 建物のアイテムを取得.
		/// </summary>
		/// <returns>The card list item.</returns>
		public CardListItem GetCardListItem()
		{
			// The stored item is returned only while the icon shows a card; gold, diamond or
			// ticket icons give null.
			if (ItemType == ItemType.Card)
			{
				return cardListItem;
			}
			return null;
		}

		/// <summary>
		/// 建物のIDを取得.
		/// </summary>
		/// <returns>The building I.</returns>
		public int GetBuildingID()
		{
			if ((ItemType == ItemType.Card) && (cardListItem != null))
			{
				return cardListItem.Card.Id;
			}
			// Zero stands for "no building" for non-card icons or before an item is set.
			return 0;
		}

		/// <summary>
		/// 画像読み込み待つ.
		/// </summary>
		/// <returns>The coroutine.</returns>
		public IEnumerator LoadCoroutine()
		{
			while (true)
			{
				// Yields one frame per check with no timeout; a bundle that never loads keeps this
				// waiting while the object is active.
				if(ResourceManager.IsBundleWithAssetLoaded(cardListItem.Card.Bid) == false)
				{
					yield return null;
					continue;
				}
				break;
			}
			
			// Magic cards use the bust image, other cards the plain icon; overrideSprite leaves
			// the original sprite in place.
			if (cardListItem.Card.IsMagicCard)
			{
				BuildingImage.overrideSprite = ResourceManager.GetMagicCardBustImage(cardListItem.Card.Bid);
			}
			else
			{
				BuildingImage.overrideSprite = ResourceManager.GetCardIcon(cardListItem.Card.Bid);
			}
		}

		/// <summary>
		/// ログインボーナスをもらった日付のアイコンにスタンプの演出をする
		/// </summary>
		public void AnimeteGetStamp()
		{
			if (Animator == null)
			{
				return;
			}
			// The stamp Image is enabled before playing so the stamp is visible from the first
			// animation frame.
			CheckStamp.GetComponent<Image>().enabled = true;
			Animator.Play(AnimationNameHash_Stamp);
		}

		/// <summary>
		/// 次のログインボーナスの所に背景画像貼る
		/// </summary>
		/// <param name="check"></param>
		public void SetTrmorrowChecke(bool check)
		{
			// Only switches the background on; passing false never hides one that was already
			// shown.
			if (check)
			{
				NextDayBGImage.enabled = true;
			}
		}

		/// <summary>
		/// 今日分の背景画像貼る
		/// </summary>
		/// <param name="check"></param>
		public void SetLastDayChecke(bool check)
		{
			// As with the next-day background, false leaves the current state unchanged.
			if (check)
			{
				LastDayBGImage.enabled = true;
			}
		}
	}
}
