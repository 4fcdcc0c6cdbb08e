/*
 * Creates the title-screen parts from assigned prefabs and keeps references to their root
 * components. CreateObjectRoutine runs CreateObject as a coroutine, which instantiates the
 * background, press-start button, logo, menu and terms panel. Each part's buttons are registered
 * and the part is hidden. Hide hides whatever has been created. Reset hides the parts and drops
 * the references, and it runs when a level loads, so the routine must run again before the parts
 * are usable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace UI
{
	public class TitleMenuUi : EngineBehaviour
	{
		public GameObject TitleBgPrefab;
		public GameObject StartButtonPrefab;
		public GameObject LogoPrefab;
		public GameObject TitleMenuPrefab;
		public GameObject TermsOfServicePrefab;

		public GameObject TitleBgRoot { get; private set; }
		public PressStart StartButtonRoot { get; private set; }
		public TitleLogo TitleLogoRoot { get; private set; }
		public TitleMenu TitleMenuRoot { get; private set; }
		public TermsOfServiceRoot TermsServiceRoot { get; private set; }

		/// <summary>
		/// Raises the level was loaded event.
		/// </summary>
		/// <param name="level">Level.</param>
		void OnLevelWasLoaded(int level)
		{
			Reset();
		}

		/// <summary>
		/// Createobjects this instance.
		/// </summary>
		public Coroutine CreateObjectRoutine()
		{
			return StartCoroutine(CreateObject());
		}

		private IEnumerator CreateObject()
		{
			// TitleMenuBg
			TitleBgRoot = InstantiateUiPrefab(TitleBgPrefab, true);
			TitleBgRoot.SetActive(false);
			// Each step yields one frame, so the five prefabs are created over five frames. A
			// caller can yield the returned Coroutine to wait for all of them.
			yield return null;

			// Press Start Button
			GameObject obj = InstantiateUiPrefab(StartButtonPrefab, true);
			if(obj != null) {
				StartButtonRoot = obj.GetComponentInChildren<PressStart>();
				RegisterButtons(obj);
				StartButtonRoot.HideMenu();
			}
			yield return null;

			// Title Logo
			obj = InstantiateUiPrefab(LogoPrefab, true);
			if(obj != null) {
				TitleLogoRoot = obj.GetComponent<TitleLogo>();
				RegisterButtons(obj);
				TitleLogoRoot.HideMenu();
			}
			yield return null;

			// Menu
			obj = InstantiateUiPrefab(TitleMenuPrefab, true);
			if(obj != null) {
				TitleMenuRoot = obj.GetComponentInChildren<TitleMenu>();
				RegisterButtons(obj);
				TitleMenuRoot.HideMenu();
			}
			yield return null;

			// 約款

			obj = InstantiateUiPrefab(TermsOfServicePrefab, true);
			if (obj != null) {
				// Passing true finds the component even when its object starts inactive in the
				// prefab.
				TermsServiceRoot = obj.GetComponentInChildren<TermsOfServiceRoot>(true);
				RegisterButtons(obj);
				TermsServiceRoot.HideMenu ();
			}
			yield return null;
		}

		/// <summary>
		/// Only the references are cleared here; the created objects are hidden, not destroyed.
		/// </summary>
		public void Reset()
		{
			Hide();
			TitleBgRoot = null;
			StartButtonRoot = null;
			TitleLogoRoot = null;
			TitleMenuRoot = null;
			TermsServiceRoot = null;
		}
		/// <summary>
		/// Each part is checked for null, so Hide can run before or partway through creation.
		/// </summary>
		public void Hide()
		{
			if(TitleBgRoot != null) {
				TitleBgRoot.SetActive(false);
			}
			if(StartButtonRoot != null) {
				StartButtonRoot.HideMenu();
			}
			if(TitleLogoRoot != null) {
				TitleLogoRoot.HideMenu();
			}
			if(TitleMenuRoot != null) {
				TitleMenuRoot.HideMenu();
			}
			if (TermsServiceRoot != null) {
				TermsServiceRoot.HideMenu ();
			}
		}
	}
}
