/*
 * Builds every shop menu page from its prefab inside a coroutine. The work is spread across frames
 * with yield return null after the gacha, passport and town pages, and a timestamp is logged after
 * each step. Each instantiated page is searched, including inactive children, for its root
 * component and has its buttons registered. The coroutine finishes by hiding all pages and the
 * background. Reset, which also runs on each scene load, hides the pages and then drops every
 * reference, so CreateObjectRoutine must run again afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace UI
{
    public class ShopMenuUi : EngineInitializeBehaviour
    {
        private void Awake()
        {
        }

        private void OnLevelWasLoaded(int level)
        {
            Reset();
        }

        public GameObject TopMenuPrefab;
        public ShopMenuRoot TopMenuRoot { get; private set; }
        public GameObject GachaMenuPrefab;
        public GachaMenuRoot GachaMenuRoot { get; private set; }
        public GameObject PassportMenuPrefab;
        public ShopProductPassportMenuRoot PassportMenuRoot { get; private set; }
        public GameObject TownMenuPrefab;
        public ShopTownMenuRoot TownMenuRoot { get; private set; }
        public GameObject CoroTicketMenuPrefab;
        public ShopTicketProductMenuRoot CoroTicketMenuRoot { get; private set; }
        public GameObject EventContentMenuPrefab;
        public ShopProductMenuRoot EventContentMenuRoot { get; private set; }
        public GameObject ShopBGPrefab;
        public ShopMenuBG BGMenuRoot { get; private set; }

        /// <summary>
        /// Returns the Coroutine so callers can yield on it until every page exists.
        /// </summary>
        public Coroutine CreateObjectRoutine()
        {
            return StartCoroutine(CreateObject());
        }

        private IEnumerator CreateObject()
        {
            MachikoroClient.DispCurrentTimeLog("ShopMenuUI Instantiate Start");
            GameObject obj = InstantiateUiPrefab(ShopBGPrefab);
            if (obj != null)
            {
                // The true argument lets GetComponentInChildren also find components on inactive
                // objects.
                BGMenuRoot = obj.GetComponentInChildren<ShopMenuBG>(true);
            }
            MachikoroClient.DispCurrentTimeLog("ShopBGPrefab End");
            obj = InstantiateUiPrefab(TopMenuPrefab);
            if (obj != null) {
                TopMenuRoot = obj.GetComponentInChildren<ShopMenuRoot>(true);
                RegisterButtons(obj);
            }
            MachikoroClient.DispCurrentTimeLog("TopMenuPrefab End");
            obj = InstantiateUiPrefab(GachaMenuPrefab);
            if (obj != null)
            {
                GachaMenuRoot = obj.GetComponentInChildren<GachaMenuRoot>(true);
                RegisterButtons(obj);
            }
            MachikoroClient.DispCurrentTimeLog("GachaMenuPrefab End");
            // Each yield defers the rest of the instantiation to the next frame.
            yield return null;
            obj = InstantiateUiPrefab(PassportMenuPrefab);
            if (obj != null)
            {
                PassportMenuRoot = obj.GetComponentInChildren<ShopProductPassportMenuRoot>(true);
                RegisterButtons(obj);
            }
            MachikoroClient.DispCurrentTimeLog("PassportShopMenuPrefab End");

            yield return null;
            obj = InstantiateUiPrefab(TownMenuPrefab);
            if (obj != null) {
                TownMenuRoot = obj.GetComponentInChildren<ShopTownMenuRoot>(true);
                RegisterButtons(obj);
            }
            MachikoroClient.DispCurrentTimeLog("TownMenuPrefab End");

            yield return null;
            obj = InstantiateUiPrefab(CoroTicketMenuPrefab);
            if (obj != null) {
                CoroTicketMenuRoot = obj.GetComponentInChildren<ShopTicketProductMenuRoot>(true);
                RegisterButtons(obj);
            }
            MachikoroClient.DispCurrentTimeLog("CoroTicketMenuPrefab End");
            obj = InstantiateUiPrefab(EventContentMenuPrefab);
            if (obj != null) {
                EventContentMenuRoot = obj.GetComponentInChildren<ShopProductMenuRoot>(true);
                RegisterButtons(obj);
            }
            MachikoroClient.DispCurrentTimeLog("EventContentMenuPrefab End");

            // Pages are hidden only after all are created; a page whose prefab gave null keeps a
            // null root and Hide skips it.
            Hide();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public void Reset() {
            // Hide must run before the references are cleared, or it would find only nulls.
            Hide();

            TopMenuRoot = null;
            GachaMenuRoot = null;
            TownMenuRoot = null;
            CoroTicketMenuRoot = null;
            EventContentMenuRoot = null;
            BGMenuRoot = null;
            PassportMenuRoot = null;
        }

        /// <summary>
        /// Every page is null-checked, so Hide also works before creation or after a partial
        /// creation.
        /// </summary>
        public void Hide() {
            if (TopMenuRoot != null)
                TopMenuRoot.HideMenu();
            if (GachaMenuRoot != null)
                GachaMenuRoot.HideMenu();
            if (PassportMenuRoot != null)
                PassportMenuRoot.HideMenu();
            if (TownMenuRoot != null)
                TownMenuRoot.HideMenu();
            if (CoroTicketMenuRoot != null)
                CoroTicketMenuRoot.HideMenu();
            if (EventContentMenuRoot != null)
                EventContentMenuRoot.HideMenu();
            if (BGMenuRoot != null)
                BGMenuRoot.HideMenu();
        }
    }
}
