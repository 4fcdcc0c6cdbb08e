/*
 * Detail window for either a misc item or a dice. It fills an icon, a title, a help text and a
 * stock counter that shows a number or an infinite marker, and plays the "In" and "Out" states by
 * hash. ResetData blanks it to the "DiceNoneData" help text. SetupData reads the item database and
 * icon, while SetupDiceData takes all values from the caller. Every UI field is optional and is
 * skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ItemDetaileWiondow : EngineBehaviour
	{

		public Image Icon;

		public Text TitleName;
		public Text Help;

		public ImageFontValueRoot StockNum;
		public GameObject[] StockNumList;
		public GameObject StockInfinit;

		// ウィンドウアニメーター
		public Animator Animator;

		// アニメーション名前ハッシュ
		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

		//--------------------------------
		// パブリック 
		//--------------------------------

		// メニューを表示
		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		// メニューを非表示
		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		public void ResetData()
        {
			if (Icon != null)
			{
				Icon.gameObject.SetActive(false);
			}
			if (TitleName != null)
			{
				TitleName.text = string.Empty;
			}
			if (Help != null)
			{
				Help.text = ResourceManager.CommonTextTable.GetText("DiceNoneData");
			}

			if (StockNum != null )
            {
				StockNum.gameObject.SetActive(false);
            }
		}


		public void SetupData(int itemId, int num)
		{
			// アイテム情報から情報を取得
			var item = ResourceManager.MiscItemDatabase.GetData(itemId);

			//////////////////////////////////////
			// 反映する
			//////////////////////////////////////
			if (Icon != null)
            {
                var icon = ResourceManager.GetMiscItemIcon(itemId);
                // A missing icon hides the image object; overrideSprite is still set, to null in
                // that case.
                Icon.gameObject.SetActive(icon != null);
                Icon.overrideSprite = icon;
            }

			if (TitleName != null)
			{
				TitleName.text = item.Name;
			}

			if (Help != null)
			{
				Help.text = item.Help;
			}

			if (StockNum != null)
            {
				// With infinit false, the counter and its digit objects show only when num is
				// above zero. The infinite marker stays hidden and num is always written; e.g. num
				// 0 hides the whole counter.
				bool infinit = false;
                StockNum.gameObject.SetActive(infinit || num > 0);
                if (StockNumList != null)
                {
                    for (int i = 0; i < StockNumList.Length; i++)
                    {
                        StockNumList[i].SetActive(infinit == false && num > 0);
                    }
                }
				if (StockInfinit != null)
				{
					StockInfinit.SetActive(infinit);
				}

				if (infinit == false)
				{
					StockNum.SetValue(num, 0f);
				}
			}
		}

		public void SetupDiceData(int diceId, string diceName, string info, int stock, bool inf)
        {
			if ( Icon != null )
			{
				Icon.gameObject.SetActive(true);
				Icon.overrideSprite = ResourceManager.GetDiceIcon(diceId);
			}

			if (TitleName != null)
			{
				TitleName.text = diceName;
			}

			if (Help != null)
			{
				Help.text = info;
			}

			if ( StockNum != null)
			{
				// Infinite stock shows the counter with its digit objects hidden and the infinite
				// marker on, and skips writing the value. A finite stock of 0 hides the counter,
				// while a stock of 5 shows the digits with 5.
				StockNum.gameObject.SetActive(inf || stock > 0);
				if (StockNumList != null)
				{
					for (int i = 0; i < StockNumList.Length; i++)
					{
						StockNumList[i].SetActive(inf==false && stock > 0);
					}
				}
				if ( StockInfinit != null)
                {
					StockInfinit.SetActive(inf);
				}

				if (inf == false)
				{
					StockNum.SetValue(stock, 0f);
				}

			}

		}

		public void StartOpenAnimation()
		{
			if (Animator == null)
			{
				return;
			}
			Animator.Play(AnimationNameHash_In);
		}

		public void StartCloseAnimation()
		{
			if (Animator == null)
			{
				return;
			}
			Animator.Play(AnimationNameHash_Out);
		}

		public bool IsPlayingAnimation()
		{
			if (Animator == null)
			{
				return false;
			}
			// A normalizedTime below 1 means the current layer-0 state has not finished its first
			// pass. With no Animator, this reports false.
			if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				return true;
			}
			return false;
		}

	}

}
