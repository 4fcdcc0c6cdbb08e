/*
 * Builds the team menu screens from prefabs, keeps one typed reference to each, and hides them
 * all. CreateObjectRoutine starts the CreateObject coroutine. For each prefab it instantiates the
 * object, looks up its root component, registers its buttons and hides it, pausing a frame between
 * groups. Hide walks every reference that exists and hides it, and Reset hides everything and then
 * clears all references. A scene load calls Reset, so CreateObjectRoutine has to run again before
 * the properties can be used.
 */
using UnityEngine;
using System.Collections;
using Machikoro;

namespace UI
{
    /// <summary>
    /// The prefab fields are set in the Inspector, and each one feeds one step of CreateObject and
    /// one read-only property below.
    /// </summary>
    public class TeamMenuUi : EngineInitializeBehaviour
    {
        [SerializeField]
        GameObject TopMenuMemberPrefab;

        [SerializeField]
        GameObject TeamCreateMenuPrefab;

        [SerializeField]
        GameObject TeamSettingMenuPrefab;

        [SerializeField]
        GameObject TeamProfileWindowPrefab;

        [SerializeField]
        GameObject TeamBoardTopMenuPrefab;

        [SerializeField]
        GameObject TeamBoardCreatePrefab;

        [SerializeField]
        GameObject TeamBoardDetailPrefab;

        [SerializeField]
        GameObject TeamListPrefab;

        [SerializeField]
        GameObject TeamMemberListPrefab;

        [SerializeField]
        GameObject MemberManagementMenuPrefab;

        [SerializeField]
        GameObject MenuBgPrefab;

        [SerializeField]
        GameObject TeamDonationWindowPrefab;

        [SerializeField]
        GameObject TeamHomeRootPrefab;

        [SerializeField]
        GameObject TeamEmblemSelectPrefab;
        
        /// <summary>
        /// Only CreateObject assigns these properties and Reset clears them, so callers get null
        /// before creation reaches a screen, after a scene load, or when its prefab failed to
        /// instantiate.
        /// </summary>
        public TeamMainMenuRoot TopMenuMemberRoot { get; private set; }
        public TeamCreateMenuRoot TopCreateMenuRoot { get; private set; }
        public TeamSettingMenuRoot TopSettingMenuRoot { get; private set; }
        public TeamProfileWindowRoot TopProfileWindowRoot { get; private set; }
        public TeamBoardListMenuRoot TopBoardMenuRoot { get; private set; }
        public TeamBoardCreateMenuRoot TopBoardCreateRoot { get; private set; }
        public TeamBoardDetailRoot TopBoardDetailRoot { get; private set; }
        public TeamListRoot TeamListRoot { get; private set; }
        public TeamMemberListRoot TeamMemberListRoot { get; private set; }
        public MemberManagementMenu MemberManagementMenu { get; private set; }
        public TeamMenuBG BGMenuRoot { get; private set; }
        public TeamDonationWindow DonationWindow { get; private set; }
        public TeamHomeRoot HomeRoot { get; private set; }
        public TeamEmblemSelectMenu TeamEmblemSelectRoot { get; private set; }
        void Awake()
        {
        }
        /// <summary>
        /// Unity calls this after a new scene loads. Reset hides the menus and drops the
        /// references, so the screens must be created again for the new scene.
        /// </summary>
        void OnLevelWasLoaded(int level)
        {
            Reset();
        }

        /// <summary>
        /// Returns the Coroutine so a caller can yield on it and wait until every screen is built.
        /// The coroutine runs on this behaviour, so deactivating or destroying this GameObject
        /// stops it part way.
        /// </summary>
        public UnityEngine.Coroutine CreateObjectRoutine()
        {
            return StartCoroutine(CreateObject());
        }

        /// <summary>
        /// Creates the screens in a fixed order, each in its own block so the name obj can be
        /// reused. The four yield return null steps spread the work over five frames. The first
        /// frame builds background, main, create, setting and profile; the second the three board
        /// screens; the third the team and member lists; the fourth member management and donation;
        /// the fifth home and emblem select.
        /// </summary>
        IEnumerator CreateObject()
        {
            MachikoroClient.DispCurrentTimeLog("TeamMenuUI Instantiate Start");
            {
                var obj = InstantiateUiPrefab(MenuBgPrefab);
                // A null result skips the whole step and leaves that property unset; later steps
                // still run.
                if (obj != null)
                {
                    // Passing true lets GetComponentInChildren find the component on an inactive
                    // child. The background is the one screen here with no RegisterButtons call.
                    BGMenuRoot = obj.GetComponentInChildren<TeamMenuBG>(true);
                    BGMenuRoot.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("BGMenuRoot End");
            {
                var obj = InstantiateUiPrefab(TopMenuMemberPrefab);
                if (obj != null)
                {
                    TopMenuMemberRoot = obj.GetComponentInChildren<TeamMainMenuRoot>(true);
                    RegisterButtons(obj);
                    // Hiding right after creation leaves each screen closed until something opens
                    // it.
                    TopMenuMemberRoot.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("TopMenuMemberRoot End");
            {
                var obj = InstantiateUiPrefab(TeamCreateMenuPrefab);
                if (obj != null)
                {
                    TopCreateMenuRoot = obj.GetComponentInChildren<TeamCreateMenuRoot>(true);
                    RegisterButtons(obj);
                    // The create and board-create menus are hidden with HideMenu(true) and the
                    // emblem select with HideMenu(false). Hide passes the same arguments, so a
                    // freshly built screen ends in the same state as one closed by Hide.
                    TopCreateMenuRoot.HideMenu(true);
                }
            }
            MachikoroClient.DispCurrentTimeLog("TopCreateMenuRoot End");
            {
                var obj = InstantiateUiPrefab(TeamSettingMenuPrefab);
                if (obj != null)
                {
                    TopSettingMenuRoot = obj.GetComponentInChildren<TeamSettingMenuRoot>(true);
                    RegisterButtons(obj);
                    TopSettingMenuRoot.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("TopSettingMenuRoot End");
            {
                var obj = InstantiateUiPrefab(TeamProfileWindowPrefab);
                if (obj != null)
                {
                    TopProfileWindowRoot = obj.GetComponentInChildren<TeamProfileWindowRoot>(true);
                    RegisterButtons(obj);
                    TopProfileWindowRoot.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("TopProfileWindowRoot End");
            // Waits one frame before the board screens so the instantiation cost does not land on
            // a single frame.
            yield return null;
            {
                var obj = InstantiateUiPrefab(TeamBoardTopMenuPrefab);
                if (obj != null)
                {
                    TopBoardMenuRoot = obj.GetComponentInChildren<TeamBoardListMenuRoot>(true);
                    RegisterButtons(obj);
                    TopBoardMenuRoot.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("TopBoardMenuRoot End");
            {
                var obj = InstantiateUiPrefab(TeamBoardCreatePrefab);
                if (obj != null)
                {
                    TopBoardCreateRoot = obj.GetComponentInChildren<TeamBoardCreateMenuRoot>(true);
                    RegisterButtons(obj);
                    TopBoardCreateRoot.HideMenu(true);
                }
            }
            MachikoroClient.DispCurrentTimeLog("TopBoardCreateRoot End");
            {
                var obj = InstantiateUiPrefab(TeamBoardDetailPrefab);
                if (obj != null)
                {
                    TopBoardDetailRoot = obj.GetComponentInChildren<TeamBoardDetailRoot>(true);
                    RegisterButtons(obj);
                    TopBoardDetailRoot.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("TopBoardDetailRoot End");
            yield return null;
            {
                var obj = InstantiateUiPrefab(TeamListPrefab);
                if (obj != null)
                {
                    TeamListRoot = obj.GetComponentInChildren<TeamListRoot>(true);
                    RegisterButtons(obj);
                    TeamListRoot.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("TeamListRoot End");
            {
                var obj = InstantiateUiPrefab(TeamMemberListPrefab);
                if (obj != null)
                {
                    TeamMemberListRoot = obj.GetComponentInChildren<TeamMemberListRoot>(true);
                    RegisterButtons(obj);
                    TeamMemberListRoot.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("TeamMemberListRoot End");
            yield return null;
            {
                var obj = InstantiateUiPrefab(MemberManagementMenuPrefab);
                if (obj != null)
                {
                    MemberManagementMenu = obj.GetComponentInChildren<MemberManagementMenu>(true);
                    RegisterButtons(obj);
                    MemberManagementMenu.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("MemberManagementMenu End");
            {
                var obj = InstantiateUiPrefab(TeamDonationWindowPrefab);
                if (obj != null)
                {
                    DonationWindow = obj.GetComponentInChildren<TeamDonationWindow>(true);
                    RegisterButtons(obj);
                    // The donation window gets no HideMenu call; it is hidden by deactivating its
                    // GameObject, and Hide does the same.
                    DonationWindow.gameObject.SetActive(false);
                }
            }
            MachikoroClient.DispCurrentTimeLog("TeamDonationWindow End");
            yield return null;
            {
                var obj = InstantiateUiPrefab(TeamHomeRootPrefab);
                if (obj != null)
                {
                    HomeRoot = obj.GetComponentInChildren<TeamHomeRoot>(true);
                    RegisterButtons(obj);
                    HomeRoot.HideMenu();
                }
            }
            MachikoroClient.DispCurrentTimeLog("HomeRootTemp End");
            {
                var obj = InstantiateUiPrefab(TeamEmblemSelectPrefab);
                if (obj != null)
                {
                    TeamEmblemSelectRoot = obj.GetComponentInChildren<TeamEmblemSelectMenu>(true);
                    RegisterButtons(obj);
                    TeamEmblemSelectRoot.HideMenu(false);
                }
            }
            MachikoroClient.DispCurrentTimeLog("TeamEmblemRoot End");
        }

        /// <summary>
        /// Hides first, while the references are still set, because Hide skips anything already
        /// null. Clearing only drops the references held here; CreateObject has to run again to
        /// fill them.
        /// </summary>
        public void Reset()
        {
            Hide();
            BGMenuRoot = null;
            TopMenuMemberRoot = null;
            TopCreateMenuRoot = null;
            TopSettingMenuRoot = null;
            TopProfileWindowRoot = null;
            TopBoardMenuRoot = null;
            TopBoardCreateRoot = null;
            TopBoardDetailRoot = null;
            TeamListRoot = null;
            TeamMemberListRoot = null;
            MemberManagementMenu = null;
            DonationWindow = null;
            HomeRoot = null;
            TeamEmblemSelectRoot = null;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
        //-----------------------------------------------
        //非表示制御
        //-----------------------------------------------
        public void Hide()
        {
            // Every reference is null-checked, so Hide just skips any screen that was never
            // created, was cleared by Reset, or whose prefab failed to instantiate. The HideMenu
            // arguments match those CreateObject used when first hiding each screen.
            if (TopMenuMemberRoot != null)
            {
                TopMenuMemberRoot.HideMenu();
            }
            if (TopCreateMenuRoot != null)
            {
                TopCreateMenuRoot.HideMenu(true);
            }
            if (TopSettingMenuRoot != null)
            {
                TopSettingMenuRoot.HideMenu();
            }
            if (TopProfileWindowRoot != null)
            {
                TopProfileWindowRoot.HideMenu();
            }
            if (TopBoardMenuRoot != null)
            {
                TopBoardMenuRoot.HideMenu();
            }
            if (TopBoardCreateRoot != null)
            {
                TopBoardCreateRoot.HideMenu(true);
            }
            if (TopBoardDetailRoot != null)
            {
                TopBoardDetailRoot.HideMenu();
            }
            if (TeamListRoot != null)
            {
                TeamListRoot.HideMenu();
            }
            if (TeamMemberListRoot != null)
            {
                TeamMemberListRoot.HideMenu();
            }
            if (MemberManagementMenu != null)
            {
                MemberManagementMenu.HideMenu();
            }
            if (BGMenuRoot != null)
            {
                BGMenuRoot.HideMenu();
            }
            if (DonationWindow != null)
            {
                DonationWindow.gameObject.SetActive(false);
            }
            if (HomeRoot != null)
            {
                HomeRoot.HideMenu();
            }
            if (TeamEmblemSelectRoot != null)
            {
                TeamEmblemSelectRoot.HideMenu(false);
            }
        }
    }
}
