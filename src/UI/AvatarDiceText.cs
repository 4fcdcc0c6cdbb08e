/*
 * Five rows of label and value text, numbered 0 to 4, with each half of a row held as its own
 * GameObject. SetText fills one row and shows or hides it by toggling the parents of its two Text
 * components. SetShow reveals the first num rows with fixed placeholder strings and activates the
 * panel. SetHide clears every row and deactivates the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;
namespace UI
{
    public class AvatarDiceText : EngineBehaviour {
        private DiceData dice;

        public GameObject StatesText0;
        public GameObject States0;
        public GameObject StatesText1;
        public GameObject States1;
        public GameObject StatesText2;
        public GameObject States2;
        public GameObject StatesText3;
        public GameObject States3;
        public GameObject StatesText4;
        public GameObject States4;

        public void SetText(int num, bool show, string str1, string str2)
        {
            Text text = null;
            Text value = null;
            switch (num)
            {
                case 0:
                    text = StatesText0.GetComponent<Text>();
                    value = States0.GetComponent<Text>();
                    break;
                case 1:
                    text = StatesText1.GetComponent<Text>();
                    value = States1.GetComponent<Text>();
                    break;
                case 2:
                    text = StatesText2.GetComponent<Text>();
                    value = States2.GetComponent<Text>();
                    break;
                case 3:
                    text = StatesText3.GetComponent<Text>();
                    value = States3.GetComponent<Text>();
                    break;
                case 4:
                    text = StatesText4.GetComponent<Text>();
                    value = States4.GetComponent<Text>();
                    break;
                // A num outside 0..4 matches no row, so both Text references stay null and SetText
                // changes nothing.
                default:
                    break;
            }
            if(text != null && value != null)
            {
                // Visibility is set on each Text's parent, not on the Text itself, so the whole
                // row container appears or disappears as one.
                text.gameObject.transform.parent.gameObject.SetActive(show);
                value.gameObject.transform.parent.gameObject.SetActive(show);
                text.text = str1;
                value.text =  str2;
            }
        }
        public void SetHide()
        {
            for (int i = 0; i < 5; i++)
            {
                SetText(i, false, string.Empty, string.Empty);
            }
            // The rows are cleared before the panel itself is deactivated.
            gameObject.SetActive(false);
        }
        public void SetShow(int num = 0)
        {
            for (int i = 0; i < 5; i++)
            {
                // Rows with an index below num are shown. With num 2, rows 0 and 1 show and rows 2
                // to 4 are hidden. The default 0 hides all five but still activates the panel.
                bool show = i < num;
                SetText(i, show, "説明文", "効果+0％");
            }
            gameObject.SetActive(true);
        }

        void Awake()
        {
        }
        void Start()
        {	
        }
        
        void Update () {	
        }
    }
}
