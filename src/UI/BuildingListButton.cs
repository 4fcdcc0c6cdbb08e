/*
 * Binds one list button to a card item and registers its ButtonBase for callbacks, either with a
 * given parent behaviour or, when none is given, with the scene. The registration runs both when a
 * parent is set and again in Initialize, each time using whichever parent is stored at that
 * moment. Card data normally arrives through UpdateCardInfo: the root view fills its display and
 * then hands the item back through SetCardItem.
 */
using UnityEngine;
using Machikoro;

namespace UI
{
    public class BuildingListButton : EngineInitializeBehaviour
    {
        public BuildingListButtonRoot ButtonParent;
        public ButtonBase Button;
        public Animator Animator;
        CardListItem cardListItem = null;

        EngineBehaviour callbackParent = null;

        public ButtonBase GetButton()
        {
            return Button;
        }

        public BuildingListButtonRoot GetParent()
        {
            return ButtonParent;
        }

        /// <summary>
        /// A null parent sends registration to Engine.SceneBase, so passing null is the way to fall
        /// back to scene-level callbacks.
        /// </summary>
        public void SetButtonCallbackParent(EngineBehaviour parent)
        {
            callbackParent = parent;

            if (callbackParent == null)
            {
                Engine.SceneBase.RegisterButton(Button);
            }
            else
            {
                callbackParent.RegisterButton(Button);
            }
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void Initialize()
        {
            base.Initialize();

            if (callbackParent == null)
            {
                Engine.SceneBase.RegisterButton(Button);
            }
            else
            {
                callbackParent.RegisterButton(Button);
            }
        }

        /// <summary>
        /// The root compares references and ignores an item it already holds, so passing the same
        /// item again does not refresh the display or call SetCardItem.
        /// </summary>
        public void UpdateCardInfo(CardListItem item)
        {
            ButtonParent.SetCardListItem(item);
        }

        public void SetCardItem(CardListItem item)
        {
            cardListItem = item;
        }

        public void SetEnabled(bool set)
        {
            Button.interactable = set;
        }

        /// <summary>
        /// Needs SetCardItem to have run first; unlike GetCard, it dereferences the item without a
        /// null check.
        /// </summary>
        public int GetBuildingID()
        {
            return cardListItem.Card.Id;
        }

        public CardListItem GetCardItem()
        {
            return cardListItem;
        }

        public CardViewModel GetCard()
        {
            return cardListItem != null ? cardListItem.Card : null;
        }

        public void SetButtonType(EButtonType type)
        {
            if (Button != null)
            {
                Button.ButtonType = type;
            }
        }
    }
}
