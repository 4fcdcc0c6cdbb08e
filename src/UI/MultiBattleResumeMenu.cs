/*
 * Manages one ResumeProgressDisp instance. CreateObject instantiates it hidden, and Show and Hide
 * pass through to it. Each scene load drops the reference through Reset.
 */
using UnityEngine;

namespace UI
{
	public class  MultiBattleResumeMenu : EngineBehaviour
	{
	    public ResumeProgressDisp ProgressDispRoot { get; private set; }

	    public GameObject ResumeProgressDispPrefab;

		void Awake()
        {
        }

        private void OnLevelWasLoaded( int level )
        {
            Reset();
        }

		public void CreateObject()
		{
		    GameObject uiObject = InstantiateUiPrefab(ResumeProgressDispPrefab, true);

			if (uiObject != null)
			{
				ProgressDispRoot = uiObject.GetComponentInChildren<ResumeProgressDisp>();
			}

            Hide();
		}

		public void Reset()
		{
            Hide();
            // The display is hidden first, because after this line Show and Hide have nothing to
            // act on until CreateObject runs again.
            ProgressDispRoot = null;
		}

        public void Show()
        {
			if (ProgressDispRoot != null)
			{
				ProgressDispRoot.ShowMenu();
			}
        }

        public void Hide()
        {
			if (ProgressDispRoot != null)
			{
				ProgressDispRoot.HideMenu();
			}
        }
	}
}
