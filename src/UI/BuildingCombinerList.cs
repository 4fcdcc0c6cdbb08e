/*
 * Routes card-list input for a building screen to one of four mode roots: combine, sell, evolve
 * and awaken. SetMode or the Set…Mode methods activate and reset one root, deactivate the other
 * three and record the mode in combineMode. Every selection, click, confirm, update and query
 * method then switches on that field and forwards the call to the matching root. ShowMenu and
 * OnOutAnimEnd pair the list's own animator with showing or hiding the current root. SetTabType
 * pushes one tab type to all roots. Until a mode is set, combineMode keeps its default value,
 * Combine.
 */
using UnityEngine;

namespace UI
{
    public class BuildingCombinerList : EngineBehaviour
    {
        /// <summary>
        /// Selects which root receives forwarded calls; Combine is the first member and so the
        /// default value of combineMode.
        /// </summary>
        public enum EMode
        {
            Combine,
            Sell,
            Evolve,
            Awaken
        }

        /// <summary>
        /// Written only by the four Set…Mode methods, each after switching roots, and read by every
        /// forwarding method.
        /// </summary>
        private EMode combineMode;

        /// <summary>
        /// Holds the last value passed to SetTabType; writing this field directly does not reach
        /// the roots.
        /// </summary>
        public CardListTabButtonGroup.ETabType TabType;
        
        public Animator RootAnimator;

        /// <summary>
        /// Animator state hashes computed once per type; ShowMenu plays the In state and HideMenu
        /// the Out state.
        /// </summary>
        private static readonly int AnimationNameHash_SynthesizeListIn = Animator.StringToHash("Base Layer.SynthesizeListIn");
        private static readonly int AnimationNameHash_SynthesizeListOut = Animator.StringToHash("Base Layer.SynthesizeListOut");

        /// <summary>
        /// All four roots are dereferenced without checks by SetTabType and every Set…Mode method,
        /// so an unassigned root throws NullReferenceException there.
        /// </summary>
        public BuildingCombine CombineRoot;
        public BuildingSell SellRoot;
        public BuildingEvolve EvolveRoot;
        public BuildingAwaken AwakenRoot;

        /// <summary>
        /// Forwards the card to the current mode's root and returns its answer. The final false is
        /// reached only if combineMode holds a value outside the four members.
        /// </summary>
        public bool IncrementSelection(BuildingListButton card)
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    return CombineRoot.IncrementSelection(card);
                
                case EMode.Sell:
                    return SellRoot.IncrementSelection(card);

                case EMode.Evolve:
                    return EvolveRoot.IncrementSelection(card);

                case EMode.Awaken:
                    return AwakenRoot.IncrementSelection(card);
            }

            return false;
        }

        /// <summary>
        /// Same routing as IncrementSelection, passing the clicked button to the root's
        /// ProcessClick.
        /// </summary>
        public bool OnSingleClick(ButtonBase button)
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    return CombineRoot.ProcessClick(button);
                
                case EMode.Sell:
                    return SellRoot.ProcessClick(button);

                case EMode.Evolve:
                    return EvolveRoot.ProcessClick(button);

                case EMode.Awaken:
                    return AwakenRoot.ProcessClick(button);
            }

            return false;
        }

        /// <summary>
        /// TryConfirm, Confirm and ConfirmFailed each reach only the current root, so changing mode
        /// between these calls sends the later ones to a different root.
        /// </summary>
        public bool TryConfirm()
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    return CombineRoot.TryConfirm();
                
                case EMode.Sell:
                    return SellRoot.TryConfirm();

                case EMode.Evolve:
                    return EvolveRoot.TryConfirm();

                case EMode.Awaken:
                    return AwakenRoot.TryConfirm();
            }

            return false;
        }

        /// <summary>
        /// Reads the current root's SentConfirm flag; the other roots' flags are not consulted.
        /// </summary>
        public bool DidSendConfirm()
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    return CombineRoot.SentConfirm;

                case EMode.Sell:
                    return SellRoot.SentConfirm;

                case EMode.Evolve:
                    return EvolveRoot.SentConfirm;

                case EMode.Awaken:
                    return AwakenRoot.SentConfirm;
            }

            return false;
        }

        /// <summary>
        /// Reads CantSendConfirm from the current root only, and returns false for an unrecognized
        /// mode.
        /// </summary>
        public bool CantSendConfirm()
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    return CombineRoot.CantSendConfirm;

                case EMode.Sell:
                    return SellRoot.CantSendConfirm;

                case EMode.Evolve:
                    return EvolveRoot.CantSendConfirm;

                case EMode.Awaken:
                    return AwakenRoot.CantSendConfirm;
            }

            return false;
        }

        public bool Confirm()
        {
            switch(combineMode)
            {
                case EMode.Combine:
                    return CombineRoot.Confirm();
                
                case EMode.Sell:
                    return SellRoot.Confirm();

                case EMode.Evolve:
                    return EvolveRoot.Confirm();

                case EMode.Awaken:
                    return AwakenRoot.Confirm();
            }
            return false;
        }

        /// <summary>
        /// Returns nothing; with an unrecognized mode no root is called.
        /// </summary>
        public void ConfirmFailed()
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    CombineRoot.ConfirmFailed();
                    break;

                case EMode.Sell:
                    SellRoot.ConfirmFailed();
                    break;

                case EMode.Evolve:
                    EvolveRoot.ConfirmFailed();
                    break;

                case EMode.Awaken:
                    AwakenRoot.ConfirmFailed();
                    break;
            }
        }

        /// <summary>
        /// Only the current root is reset; inactive roots are not touched.
        /// </summary>
        public void ResetPressed()
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    CombineRoot.ResetPressed();
                    break;
                
                case EMode.Sell:
                    SellRoot.ResetPressed();
                    break;

                case EMode.Evolve:
                    EvolveRoot.ResetPressed();
                    break;

                case EMode.Awaken:
                    AwakenRoot.ResetPressed();
                    break;
            }
        }

        public void CancelSelection()
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    break;

                case EMode.Sell:
                    break;

                case EMode.Evolve:
                    break;

                case EMode.Awaken:
                    break;
            }
        }

        /// <summary>
        /// Refreshes only the current root's list; inactive roots are not updated here.
        /// </summary>
        public void UpdateCardList()
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    CombineRoot.UpdateCardList();
                    break;
                
                case EMode.Sell:
                    SellRoot.UpdateCardList();
                    break;

                case EMode.Evolve:
                    EvolveRoot.UpdateCardList();
                    break;

                case EMode.Awaken:
                    AwakenRoot.UpdateCardList();
                    break;
            }
        }

        /// <summary>
        /// Choosing the mode already in use still calls Reset on that root again, and a value
        /// outside the four members changes nothing.
        /// </summary>
        public void SetMode(EMode mode)
        {
            switch (mode)
            {
                case EMode.Combine:
                    SetCombineMode();
                    break;
                
                case EMode.Sell:
                    SetSellMode();
                    break;

                case EMode.Evolve:
                    SetEvolveMode();
                    break;

                case EMode.Awaken:
                    SetAwakenMode();
                    break;
            }
        }

        /// <summary>
        /// Asks only the current root, so a card held in another mode's material is not reported.
        /// </summary>
        public bool IsCardInMaterial(Machikoro.CardViewModel card)
        {
            switch (combineMode)
            {
                case EMode.Combine:
                    return CombineRoot.IsCardInMaterial(card);
                
                case EMode.Sell:
                    return SellRoot.IsCardInMaterial(card);

                case EMode.Evolve:
                    return EvolveRoot.IsCardInMaterial(card);

                case EMode.Awaken:
                    return AwakenRoot.IsCardInMaterial(card);
            }
            return false;
        }

        /// <summary>
        /// Sends the same tab type to all four roots, active or not, so a root selected later
        /// already matches.
        /// </summary>
        public void SetTabType(CardListTabButtonGroup.ETabType type)
        {
            TabType = type;
            CombineRoot.TabType = type;
            EvolveRoot.TabType = type;
            SellRoot.TabType = type;
            AwakenRoot.TabType = type;
        }

        /// <summary>
        /// Pattern shared by the four Set…Mode methods: activate the chosen root and call Reset on
        /// it, deactivate the other three, then record the mode. Example: SetSellMode after
        /// SetCombineMode leaves only SellRoot active, and the next IncrementSelection goes to
        /// SellRoot.
        /// </summary>
        public void SetCombineMode()
        {
            CombineRoot.gameObject.SetActive(true);
            CombineRoot.Reset();

            SellRoot.gameObject.SetActive(false);
            EvolveRoot.gameObject.SetActive(false);
            AwakenRoot.gameObject.SetActive(false);

            combineMode = EMode.Combine;
        }

        /// <summary>
        /// Sell variant, with the mode recorded after the roots are switched.
        /// </summary>
        public void SetSellMode()
        {
            CombineRoot.gameObject.SetActive(false);

            SellRoot.gameObject.SetActive(true);
            SellRoot.Reset();

            EvolveRoot.gameObject.SetActive(false);
            AwakenRoot.gameObject.SetActive(false);
            combineMode = EMode.Sell;
        }

        /// <summary>
        /// Evolve variant of the same switch-then-record order.
        /// </summary>
        public void SetEvolveMode()
        {
            CombineRoot.gameObject.SetActive(false);
            SellRoot.gameObject.SetActive(false);

            EvolveRoot.gameObject.SetActive(true);
            EvolveRoot.Reset();

            AwakenRoot.gameObject.SetActive(false);
            combineMode = EMode.Evolve;
        }

        public void SetAwakenMode()
        {
            CombineRoot.gameObject.SetActive(false);
            SellRoot.gameObject.SetActive(false);
            EvolveRoot.gameObject.SetActive(false);

            AwakenRoot.gameObject.SetActive(true);
            AwakenRoot.Reset();

            combineMode = EMode.Awaken;
        }

        /// <summary>
        /// Activates the list and plays SynthesizeListIn, then shows the current root; the mode
        /// should be set before this call, or the default Combine root is shown.
        /// </summary>
        public void ShowMenu()
        {
            gameObject.SetActive(true);

            RootAnimator.Play(AnimationNameHash_SynthesizeListIn);

            // The card list window is fetched from the UI manager singleton on each call, and its
            // buttons are re-registered before the root is shown.
            var cardListUi = EngineSingleton<UIManager>.Instance.GetCommonMenuUi().CardListWindow;

            cardListUi.ReRegisterButtons();

            switch(combineMode)
            {
                case EMode.Combine:
                    CombineRoot.ShowMenu();
                    break;

                case EMode.Sell:
                    SellRoot.ShowMenu();
                    break;

                case EMode.Evolve:
                    EvolveRoot.ShowMenu();
                    break;

                case EMode.Awaken:
                    AwakenRoot.ShowMenu();
                    break;
            }
        }

        /// <summary>
        /// Starts only the out animation; the list and root stay active until OnOutAnimEnd runs.
        /// </summary>
        public void HideMenu()
        {
            RootAnimator.Play(AnimationNameHash_SynthesizeListOut);
        }

        /// <summary>
        /// Deactivates the list first, then hides the current root. A mode change between HideMenu
        /// and this call therefore hides the newer mode's root.
        /// </summary>
        public void OnOutAnimEnd()
        {
            gameObject.SetActive(false);

            switch(combineMode)
            {
                case EMode.Combine:
                    CombineRoot.HideMenu();
                    break;

                case EMode.Sell:
                    SellRoot.HideMenu();
                    break;

                case EMode.Evolve:
                    EvolveRoot.HideMenu();
                    break;

                case EMode.Awaken:
                    AwakenRoot.HideMenu();
                    break;
            }
        }
    }
}
