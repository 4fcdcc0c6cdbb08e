/*
 * Holds the dice-pause buttons, registers them with the current scene once initialised, and shows
 * or hides them by toggling its own GameObject.
 */
using UnityEngine;

namespace UI
{
    public class BattleButtonDicePause : EngineInitializeBehaviour
    {
        private ButtonBase[] buttonList;

        private void Start()
        {
            buttonList = this.GetComponentsInChildren<ButtonBase>();
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Registration happens when the engine base initialises this object, not in Start.
            Engine.SceneBase.RegisterButtons(this.gameObject);
        }

        public void ShowButtons()
        {
            this.gameObject.SetActive(true);
        }

        public void HideButtons()
        {
            this.gameObject.SetActive(false);
        }
    }
}
