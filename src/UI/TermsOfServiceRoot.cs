/*
 * Shows or hides the terms-of-service panel by toggling this component's own game object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class TermsOfServiceRoot : EngineBehaviour
    {
        public void HideMenu()
        {
            gameObject.SetActive(false);
        }
        public void ShowMenu()
        {
            gameObject.SetActive(true);
        }
    }
}
