/*
 * Shows or hides a panel with one Text label whose content SetText replaces; the text field must
 * be assigned before SetText is called.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
    public class ResumeProgressDisp : EngineBehaviour
    {
        public Text text;

        void Awake()
        {

        }

        void Start()
        {

        }


        public void SetText( string text )
        {
            this.text.text = text;
        }

        public void ShowMenu()
        {
            gameObject.SetActive( true );
        }

        public void HideMenu()
        {
            gameObject.SetActive( false );
        }
    }
}
