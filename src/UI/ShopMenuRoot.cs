/*
 * Top shop menu page built on ShopMenuRootBase. It adds setters for the sale marks, the event and
 * passport deadline balloons, and the passport remaining-days label. It also sets the closed
 * overlays shown when the player has no passport, no event purchase or no diamond purchase. Setup
 * is overridden so that showing this menu plays no sound effect.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    public class ShopMenuRoot : ShopMenuRootBase
    {
        public GameObject EventBalloonRoot;
        public UnityEngine.UI.Text EventBalloonText;
        public GameObject PassportBalloonRoot;
        public UnityEngine.UI.Text PassportBalloonText;
        public GameObject PassportLimitDaysRoot;
        public UnityEngine.UI.Text PassportLimitDaysText;
        public GameObject ClosedEventRoot;
        public GameObject ClosedPassportRoot;
        public GameObject ClosedDiamondRoot;
        public GameObject DiamondSale;
        public GameObject StaminaSale;
        public GameObject HeartSale;

        public void SetSaleMark(bool isDiamondSale, bool isGoldSale, bool isStaminaSale, bool isHeartSale)
        {
            // These marks are used without null checks, so each must be assigned on the prefab.
            DiamondSale.SetActive(isDiamondSale);
            StaminaSale.SetActive(isStaminaSale);
            HeartSale.SetActive(isHeartSale);
        }

        /// <summary>
        /// Calling with only false clears the text to the empty default.
        /// </summary>
        public void SetEventLimit(bool isEventActive, string eventLimitText = "")
        {
            EventBalloonRoot.SetActive(isEventActive);
            EventBalloonText.text = eventLimitText;
        }

        public void SetPassportLimt(bool isPassportLimitActive, string passportLimitText = "")
        {
            // SetHasPassport also drives PassportBalloonRoot, so whichever of the two runs last
            // decides whether the balloon is visible.
            PassportBalloonRoot.SetActive(isPassportLimitActive);
            PassportBalloonText.text = passportLimitText;
        }

        public void SetPassportLimitDays(bool isActive, string passportLimitDays = "")
        {
            PassportLimitDaysRoot.SetActive(isActive);
            PassportLimitDaysText.text = passportLimitDays;
        }

        /// <summary>
        /// コロパスを持っていない場合は「未取得」表現にする
        /// </summary>
        /// <param name="has"></param>
        public void SetHasPassport(bool has)
        {
            // Balloon and closed overlay are opposites: has true shows the balloon and hides the
            // overlay.
            if (PassportBalloonRoot != null)
                PassportBalloonRoot.SetActive(has);
            if (ClosedPassportRoot != null)
                ClosedPassportRoot.SetActive(!has);
        }

        /// <summary>
        /// イベント購入されていない場合は「未購入」表現にする
        /// </summary>
        /// <param name="has"></param>
        public void SetHasEvent(bool has)
        {
            if (ClosedEventRoot != null)
                ClosedEventRoot.SetActive(!has);
        }

        /// <summary>
        /// ダイヤを購入していない場合は「貢献者」以外の表現
        /// </summary>
        public void SetHasDiamond(bool has)
        {
            if (ClosedDiamondRoot != null)
                ClosedDiamondRoot.SetActive(!has);
        }

		public override void Setup()
		{
			// Replaces the base value SE_01; ShowMenu calls Setup before its sound check, so this
			// menu opens silently.
			OnShowSound = Sound.SeId.None;
		}
    }
}
