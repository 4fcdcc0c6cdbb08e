/*
 * Creates and holds the prologue screens: the background, the name input and the avatar selection.
 * The creation coroutine instantiates each prefab, waits one frame between them and hides each one
 * as soon as it exists. Hide deactivates whichever screens exist. Reset runs on every level load,
 * hides the screens and clears the references, so they have to be created again.
 */
using System.Collections;
using UnityEngine;
using Machikoro;


namespace UI {
	public class PrologueMenuUi : EngineBehaviour {
		public GameObject PrologueBgRoot { get; private set; }
		public GameObject PrologueBgPrefab;
		public InputNameMenu InputNameRoot { get; private set; }
		public GameObject InputNamePrefab;
		public AvatarSelectMenuRoot AvatarSelectMenuRoot { get; private set; }
		public GameObject AvatarSelectMenuPrefab;
		public GameObject QuestMatchingRoomPrefab;
		
		void OnLevelWasLoaded(int level) {
			Reset();
		}

		/// <summary>
		/// オブジェクトの事前生成
		/// </summary>
		public Coroutine CreateObjectRoutine() {
			return StartCoroutine( CreateObject() );
		}

		/// <summary>
		/// Each yield spreads the work over frames. Callers can yield on the Coroutine from
		/// CreateObjectRoutine to wait until all three screens exist.
		/// </summary>
		IEnumerator CreateObject() {
			// 背景の生成
			PrologueBgRoot = InstantiateUiPrefab( PrologueBgPrefab );
			PrologueBgRoot.SetActive( false );
			yield return null;
			
			// 名前入力の生成
			{
				GameObject root = InstantiateUiPrefab( InputNamePrefab );
				if ( root != null ) {
					// The search includes inactive children, so the component is found even if the
					// instantiated root is inactive.
					InputNameRoot = root.GetComponentInChildren<InputNameMenu>( true );
					RegisterButtons( root );
					InputNameRoot.HideMenu();
				}
			}
			yield return null;
			// アバター選択の生成
			{
				GameObject root = InstantiateUiPrefab( AvatarSelectMenuPrefab, false );
				if ( root != null ) {
					AvatarSelectMenuRoot = root.GetComponentInChildren<AvatarSelectMenuRoot>( true );
					RegisterButtons( root );
					AvatarSelectMenuRoot.HideMenu();
				}
			}
			yield return null;
		}

		/// <summary>
		/// メニュー情報をリセット
		/// </summary>
		public void Reset()
		{
			Hide();
			// The references are cleared only after Hide has run on the old objects.
			PrologueBgRoot = null;
			InputNameRoot = null;
			AvatarSelectMenuRoot = null;
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void Hide()
		{
			if ( PrologueBgRoot != null ) {
				PrologueBgRoot.SetActive( false );
			}
			if ( InputNameRoot != null ) {
				InputNameRoot.HideMenu();
			}
			if ( AvatarSelectMenuRoot != null ) {
				AvatarSelectMenuRoot.HideMenu();
			}
		}
	}
}
