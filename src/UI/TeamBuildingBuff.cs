/*
 * Shows a buff value and its result, with optional percent signs; the result and the arrow appear
 * only when the result is positive.
 */
using UnityEngine;
using UI;
using Machikoro;


namespace UI
{
    public class TeamBuildingBuff : EngineBehaviour
    {
        public UnityEngine.UI.Text Buff;
        public UnityEngine.UI.Text Result;

        public GameObject Arrow;

        public void Setup(int buff, int result, bool percent)
        {
            Result.gameObject.SetActive(result > 0);
            Arrow.gameObject.SetActive(result > 0);
            Buff.text = "+"+buff+ (percent ? "%" : "");
            // Example: buff 5, result 20 and percent true give "+5%" and "20%".
            Result.text = "" + result + (percent ? "%" : "");
        }

        public void SetVisible( bool set )
        {
            gameObject.SetActive(set);
        }
    }
}
