// The engine content of the card growth screens that is not shipped (prefab content): the card list's rows (each
// a card's button, named after its card), the combiner panels' confirm and reset buttons, the card detail's
// favourite (protect) button, and the gacha's multi-draw button.
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static void LayCardContent()
    {
        SceneAssets common = Resources.Load<GameObject>("CommonSceneAssets").GetComponent<SceneAssets>();
        // The card detail's favourite button: a card the player owns is protected from growth and sale.
        foreach (UI.CardDetailPopup popup in common.UiPrefabs.Where(d => d.Prefab.name == "BuildingDetailWindow")
            .SelectMany(d => d.Prefab.GetComponentsInChildren<UI.CardDetailPopup>(true)))
        {
            UI.CardDetailBase detail = popup.CardDetailPrefab == null ? null : popup.CardDetailPrefab.GetComponent<UI.CardDetailBase>();
            if (detail != null && detail.FavoriteButton != null) detail.FavoriteButton.ButtonID = UI.EButtonID.Building_Favorite;
        }
        // The card list window's list: twenty card rows, a card's button (Building_Type) each.
        UI.CommonMenuUi menus = common.UiPrefabs.Select(d => d.Prefab.GetComponents<UI.CommonMenuUi>().FirstOrDefault()).FirstOrDefault(m => m != null);
        UI.CardListRoot cards = menus == null || menus.CardListWindowPrefab == null ? null : menus.CardListWindowPrefab.GetComponent<UI.CardListRoot>();
        if (cards != null && cards.BuyList != null && cards.BuyList.MaxIconsCreated == 0)
        {
            cards.BuyList.MaxIconsCreated = 20;
            ((RectTransform)cards.BuyList.transform).sizeDelta = new Vector2(100f, 2000f);
            UI.BuildingListButtonRoot row = cards.BuyList.ObjectPrefab.GetComponentInChildren<UI.BuildingListButtonRoot>(true);
            LayCardIcon(row.gameObject, UI.EButtonID.Building_Type);
            row.gameObject.AddComponent<CardName>();
            cards.BuyList.ObjectPrefab = row.gameObject; // the card icon is the row
        }
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Home") return;
        // The combiner panels' confirm and reset buttons.
        var combiner = Resources.Load<GameObject>("HomeSceneAssets").GetComponent<SceneAssets>().UiPrefabs
            .First(d => d.Prefab.name == "BuildingCombiner").Prefab.GetComponent<UI.BuildingCombinerUI>();
        var list = combiner.CombinerListPrefab.GetComponent<UI.BuildingCombinerList>();
        foreach (UI.BuildingCombinerPanel panel in new UI.BuildingCombinerPanel[] { list.CombineRoot, list.SellRoot, list.EvolveRoot, list.AwakenRoot })
        {
            if (panel.GetComponentsInChildren<UI.ButtonBase>(true).Length > 0) continue;
            MenuButton(panel.gameObject, UI.EButtonID.Combiner_Confirm);
            MenuButton(panel.gameObject, UI.EButtonID.Combiner_Reset);
        }
        // The gacha's multi-draw button (shown when its pattern offers DrawMax draws at once).
        var gacha = Resources.Load<GameObject>("GachaResource_20001").GetComponent<UI.GachaMenuMaterialData>()
            .GachaButtonPrefab.GetComponent<UI.GachaMenuDeicedButtonManager>();
        if (gacha.MultiButton != null && gacha.MultiButton.Button != null) gacha.MultiButton.Button.ButtonID = UI.EButtonID.Shop_Ten_Gacha;
    }
}

/// <summary>Names a card row's button after its card (card_101 ...), so that a press picks a card by its kind.</summary>
class CardName : MonoBehaviour
{
    void LateUpdate()
    {
        UI.BuildingListButton button = GetComponent<UI.BuildingListButtonRoot>().ButtonScript;
        Machikoro.CardViewModel card = button.GetCard();
        if (card != null && !(UiSceneManager.Instance.TopSceneView is UiScene.UiSceneDeckEdit)) button.Button.name = "card_" + card.Id; // the deck editor names them by card (CardRowName)
    }
}
