/*
 * Shows a landmark card with its icon, cost and built state. Awake finds the child player and cost
 * labels and instantiates the icon prefab. SetBuildingInfo records the card, preloads its asset
 * bundle and starts LoadCoroutine, which waits for the bundle before filling the icon. OnEnable
 * restarts the coroutine whenever the object is re-enabled with card data, since coroutines run
 * only on active objects.
 */
namespace UI
{
    using Machikoro;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class BattleMenuLandmark : EngineBehaviour
    {
        public GameObject BuildingIconPrefab;

        public GameObject IconRoot;
        private BuildingIconBase iconBase;

        public GameObject IconConstruction;

        public GameObject CostRoot;

        public GameObject IconAlreadyBuilding;

        private BattleLandMarkPlayer playerLabel;
        private ImageFontValueRoot costLabel;

        private CardData cardData;
        public CardData CardData
        {
            get
            {
                return this.cardData;
            }
        }
        /// <summary>
        /// Holds the price last passed in, which is replaced by the displayed price when a cost
        /// label exists.
        /// </summary>
        public int Price { get; private set; }

        private void Awake()
        {
            this.playerLabel = gameObject.GetComponentInChildren<BattleLandMarkPlayer>();
            this.costLabel = gameObject.GetComponentInChildren<ImageFontValueRoot>();
            if (this.BuildingIconPrefab != null)
            {
                var newRoot = EngineBehaviour.InstantiatePrefab(this.BuildingIconPrefab, this.IconRoot, false);
                this.iconBase = newRoot.GetComponentInChildren<BuildingIconBase>(true);
            }
        }

        public void SetBuildingInfo(CardData data, int overwrittenPrice = 0, bool isConstracted = false)
        {
            if (data == null)
            {
                gameObject.SetActive(false);
                return;
            }

            this.Price = overwrittenPrice;
            gameObject.SetActive(true);
            cardData = data;

            ResourceManager.PreLoadBundleWithAsset(data.Bid, false, true);
            if (gameObject.activeInHierarchy)
            {
                // A coroutine cannot be started on an inactive object, so the load starts here
                // only when the object is active in the hierarchy; otherwise OnEnable starts it.
                StartCoroutine("LoadCoroutine");
            }

            if (costLabel != null)
            {
                // A positive override wins over the card's battle price; for example, an override
                // of 0 with a battle price of 3 shows 3 and sets Price to 3.
                int price = overwrittenPrice > 0 ? overwrittenPrice : data.Battle.Price;
                costLabel.SetValue(price, 0f);
                Price = price;
            }
            // Built landmarks hide the cost and the construction icon and show the already-built
            // icon instead.
            this.CostRoot.SetActive(!isConstracted);

            if (playerLabel != null)
            {
                playerLabel.gameObject.SetActive(false);
            }

            if (IconConstruction != null)
            {
                IconConstruction.SetActive(!isConstracted);
            }

            if (this.IconAlreadyBuilding != null)
            {
                this.IconAlreadyBuilding.SetActive(isConstracted);
            }
        }

        public IEnumerator LoadCoroutine()
        {
            // Polls once per frame until the card's bundle is loaded.
            while (!ResourceManager.IsBundleWithAssetLoaded(cardData.Bid))
            {
                yield return null;
            }

            var model = new Machikoro.Model.CardModel();
            model.card_id = cardData.Id;
            // The icon is fed a model that carries only the card id, with the instance id left at
            // 0.
            model.id = 0;
            var view = new Machikoro.CardViewModel(model);

            this.iconBase.SetVisible(true);
            this.iconBase.SetCardListItem(new Machikoro.CardListItem(view));
        }

        private void OnEnable()
        {
            if (this.cardData != null)
            {
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine("LoadCoroutine");
                }
            }
        }
    }
}
