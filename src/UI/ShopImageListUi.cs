/*
 * Instantiates five shop image-list prefabs (town, plus ticket deco, facility, avatar and dice)
 * and keeps the ShopContentImageList found under each one, so other code can read the roots after
 * CreateObject runs. Reset also runs on every scene load and drops all five references.
 * CreateObject must therefore run again after a level change before the roots can be used.
 */
using UnityEngine;

namespace UI
{
    public class ShopImageListUi : EngineInitializeBehaviour
    {
        private void Awake()
        {
        }

        /// <summary>
        /// Unity calls this after a scene loads, so references into the previous scene are cleared.
        /// </summary>
        private void OnLevelWasLoaded(int level)
        {
            Reset();
        }

        public GameObject TownImangeListPrefab;
        public ShopContentImageList TownImangeListRoot { get; private set; }
        public GameObject CoroTicketDecoPrefab;
        public ShopContentImageList CoroTicketDecoListRoot { get; private set; }
        public GameObject CoroTicketFacilityPrefab;
        public ShopContentImageList CoroTicketFacilityListRoot { get; private set; }
        public GameObject CoroTicketAvatarPrefab;
        public ShopContentImageList CoroTicketAvatarListRoot { get; private set; }
        public GameObject CoroTicketDicePrefab;
        public ShopContentImageList CoroTicketDiceListRoot { get; private set; }

        public void CreateObject()
        {
            // When instantiation returns null the matching root is left unchanged, which is null
            // after Reset, so each consumer must null-check its root.
            GameObject obj = InstantiateUiPrefab(TownImangeListPrefab);
            if (obj != null) {
                TownImangeListRoot = obj.GetComponentInChildren<ShopContentImageList>();
            }
            obj = InstantiateUiPrefab(CoroTicketDecoPrefab);
            if (obj != null) {
                CoroTicketDecoListRoot = obj.GetComponentInChildren<ShopContentImageList>();
            }
            obj = InstantiateUiPrefab(CoroTicketFacilityPrefab);
            if (obj != null) {
                CoroTicketFacilityListRoot = obj.GetComponentInChildren<ShopContentImageList>();
            }
            obj = InstantiateUiPrefab(CoroTicketAvatarPrefab);
            if (obj != null) {
                CoroTicketAvatarListRoot = obj.GetComponentInChildren<ShopContentImageList>();
            }
			obj = InstantiateUiPrefab(CoroTicketDicePrefab);
			if (obj != null) {
				CoroTicketDiceListRoot = obj.GetComponentInChildren<ShopContentImageList>();
			}
		}

        /// <summary>
        /// Only the references are cleared; the instantiated objects are not destroyed here.
        /// </summary>
        public void Reset()
        {
            TownImangeListRoot = null;
            CoroTicketDecoListRoot = null;
            CoroTicketFacilityListRoot = null;
            CoroTicketDiceListRoot = null;
            CoroTicketAvatarListRoot = null;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
    }
}
