/*
 * Fills a card icon from a CardListItem: SetCardListItem picks the magic or building layout,
 * starts preloading the card's bundle, and sets the rarity background, category icon and frame
 * sprites from the card type. The building sprite itself is set by LoadCoroutine once the bundle
 * reports loaded. When an item is assigned while the object is inactive, OnEnable later repeats
 * the preload and starts the coroutine. AdjustIconWidthToBuilding sets setToIconWidth, which makes
 * later loads use the size icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Machikoro;

namespace UI
{
	/// <summary>
	/// カードアイコン基底クラス.
	/// 画像繰り返し表示処理を抽象化
	/// </summary>
	public class BuildingIconBase : EngineBehaviour
	{
		#region コンポーネント
		/// <summary>
		/// 建物画像.
		/// </summary>
		public Image BuildingImage;
		public Mask Mask;
		public Image MaskImage;

		/// <summary>
		/// 枠画像.
		/// </summary>
		public Image BGFrame;
		public Sprite[] BGFrameList;

		/// <summary>
		/// レアリティ背景画像.
		/// </summary>
		public DetailRarityBG BGImage;

		/// <summary>
		/// カテゴリ画像用ルート.
		/// </summary>
		public GameObject CategoryRoot;

		/// <summary>
		/// カテゴリアイコン.
		/// </summary>
		public Image CategoryIcon;
		
		/// <summary>
		/// カテゴリ背景.
		/// </summary>
		public Image CategoryBG;
		public Sprite[] CategorySpriteList;

		/// <summary>
		/// レアリティ背景のルート.
		/// </summary>
		public RectTransform BGRarityRoot;

		/// <summary>
		/// 建物画像.
		/// </summary>
		public RectTransform ImageTransform;

		/// <summary>
		/// 建物用の座標.
		/// </summary>
		public Vector3 BuildingPos;

		/// <summary>
		/// 建物用のサイズ.
		/// </summary>
		public Vector2 BuildingSize;

		/// <summary>
		/// クラウンマジック用の座標.
		/// </summary>
		public Vector3 AvatarPos;

		/// <summary>
		/// クラウンマジック用のサイズ.
		/// </summary>
		public Vector2 AvatarSize;
		#endregion

		/// <summary>
		/// 建物データ.
		/// </summary>
		private CardListItem cardListItem;

		/// <summary>
		/// アイコンサイズに合わせて表示するかどうか.
		/// </summary>
		private bool setToIconWidth = false;

		/// <summary>
		/// 表示の切り替え.
		/// </summary>
		public void SetVisible(bool set)
		{
			gameObject.SetActive(set);
		}

		/// <summary>
		/// データを設定して、場建物用の画像を取得する.
		/// </summary>
		/// <param name="item">Item.</param>
		public void SetCardListItem(CardListItem item)
		{
			// アイテム情報を設定.
			cardListItem = item;

			// 建物データを取得
			var card = cardListItem.Card;

			// Magic cards use the masked avatar position and size; all other cards turn the mask
			// off and use the building layout.
			if (card.IsMagicCard) {
				Mask.enabled = true;
				MaskImage.enabled = true;
				ImageTransform.localPosition = AvatarPos;
				ImageTransform.sizeDelta = AvatarSize;
			} else {
				Mask.enabled = false;
				MaskImage.enabled = false;
				ImageTransform.localPosition = BuildingPos;
				ImageTransform.sizeDelta = BuildingSize;
			}

			BuildingImage.gameObject.SetActive(true);

			// カード情報を取得して表示させる
			// 事前に読み込みを行わないとアイコンを表示してしまうので
			// BundleのOnEnableと同時に読み込みを始めるために事前読み込み
			ResourceManager.PreLoadBundleWithAsset(cardListItem.Card.Bid, false, true);

			// Unity cannot start a coroutine on an inactive object, so in that case loading is
			// left to OnEnable.
			if(gameObject.activeInHierarchy)
			{
				StartCoroutine("LoadCoroutine");
			}

			// 表示用レアリティ背景を取得
			if(BGImage != null)
			{
				BGImage.SetCard(item.Card);
			}

			// One index serves both the category background list and the frame list; each lookup
			// is skipped when its list is too short, e.g. Magic gives 7 and needs at least eight
			// sprites.
			int barrackPos = GetFrameSpriteIndex(card.Type);
			
			// 風水ならばカテゴリ画像を表示しない
			if(card.Type == CardType.Landmark)
			{
				CategoryRoot.SetActive(false);
			}
			else if(CategoryIcon != null)
			{
				CategoryRoot.SetActive(true);
				CategoryIcon.sprite = ResourceManager.GetCategoryIcon(card.Category);
			}
			
			// カテゴリの背景取得
			if(CategoryBG != null && barrackPos < CategorySpriteList.Length)
			{
				CategoryBG.overrideSprite = CategorySpriteList[barrackPos];
			}
			
			// 枠
			if(BGFrame != null && barrackPos < BGFrameList.Length)
			{
				BGFrame.overrideSprite = BGFrameList[barrackPos];
			}
		}
		
		/// <summary>
		/// アイコンの大きさを建物のサイズに合わせる
		/// </summary>
		public void AdjustIconWidthToBuilding(float multiplier)
		{
			// Reads cardListItem, so SetCardListItem must come first; any multiplier other than 1
			// marks the icon as width-adjusted so LoadCoroutine requests the size icon.
			setToIconWidth = multiplier != 1;

			// 背景用のアンカーを再調整
			BGRarityRoot.localScale = new Vector3(1 / multiplier, 1);
			// With the inverse x scale above, multiplier 2 gives width 200 at scale 0.5, so the
			// drawn width stays 100 units.
			BGRarityRoot.sizeDelta = new Vector2(100 * multiplier,100);
			
			// カテゴリの大きさを戻す
			CategoryRoot.transform.localScale = new Vector3(0.55f / multiplier, 0.55f);

			// カード画像を変える
			BuildingImage.sprite = ResourceManager.GetCardSizeIcon(this.cardListItem.Card.Bid, (int)multiplier * 2 ,2);
		}
		
		/// <summary>
		/// アイテム値から背景フレームの絵を選択して返す.
		/// </summary>
		/// <returns>The frame sprite index.</returns>
		/// <param name="type">Type.</param>
		private int GetFrameSpriteIndex(CardType type)
		{
			// Unlisted types fall back to 5, the same index as Boost.
			int barrackPos = 5;
			
			switch(type)
			{
			case CardType.Blue:         barrackPos = 0; break;
			case CardType.Green:        barrackPos = 1; break;
			case CardType.Red:          barrackPos = 2; break;
			case CardType.Purple:       barrackPos = 3; break;
			case CardType.Landmark:     barrackPos = 4; break;
			case CardType.Boost:		barrackPos = 5; break;
			case CardType.Deco:			barrackPos = 6; break;
			case CardType.Magic:		barrackPos = 7; break;
			}
			
			return barrackPos;
		}
		
		IEnumerator LoadCoroutine()
		{
			// Polls once per frame until the card's bundle is loaded, then picks the sprite: size
			// icon at width×2 by 2 when width-adjusted, bust image for magic cards, else the
			// regular icon.
			while(!ResourceManager.IsBundleWithAssetLoaded(cardListItem.Card.Bid))
			{
				yield return null;
			}

			// カード画像を変える
			if(setToIconWidth)
			{
				BuildingImage.sprite = ResourceManager.GetCardSizeIcon
					(this.cardListItem.Card.Bid, cardListItem.Card.Battle.Width * 2, 2);
			}
			else if( cardListItem.Card.IsMagicCard )
			{
				BuildingImage.sprite = ResourceManager.GetMagicCardBustImage(this.cardListItem.Card.Bid);
			}
			else
			{
				BuildingImage.sprite = ResourceManager.GetCardIcon(this.cardListItem.Card.Bid);
			}
		}
		
		void OnEnable()
		{
			// Nothing loads until an item has been assigned.
			if(cardListItem != null)
			{
				ResourceManager.PreLoadBundleWithAsset(cardListItem.Card.Bid, false, true);
				
				StartCoroutine("LoadCoroutine");
			}
		}
	}
}
