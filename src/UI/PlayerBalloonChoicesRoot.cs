/*
 * Shows, hides and reports the visibility of a choice balloon by toggling the active flag of its
 * own GameObject.
 */
using UnityEngine;

namespace UI
{
	public class PlayerBalloonChoicesRoot : EngineBehaviour
	{
		public void ShowMenu()
		{
			gameObject.SetActive(true);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);
		}

		public bool IsVisible()
		{
			// activeSelf ignores parents, so this can be true while an inactive parent keeps the
			// balloon hidden.
			return gameObject.activeSelf;
		}

		void Awake()
		{
		}

		void Update()
		{
		}
	}
}
