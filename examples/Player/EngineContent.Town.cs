// The engine content of the town and gacha screens that is not shipped (prefab content): the home menu's
// town buttons and the shop menu's gacha screen.
using System.Linq;
using UnityEngine;

public static partial class EngineContent
{
    static partial void LayTownContent()
    {
        // The cards' rarity frames (a sprite a rarity, in each view) and category icons (a sprite a category),
        // as the gacha's result cards show them.
        int rarities = System.Enum.GetNames(typeof(Machikoro.RarityImageType)).Length;
        foreach (var set in new[] { ("RarityIconsRight", rarities), ("RarityIconsCenter", rarities), ("RarityIconsLeft", rarities),
            ("CategoryIcons", System.Enum.GetNames(typeof(Machikoro.CardCategory)).Length) })
        {
            GameObject sprites = Resources.Load<GameObject>(set.Item1);
            if (sprites.GetComponents<SpriteSet>().Length == 0) sprites.AddComponent<SpriteSet>().Sprites = new Sprite[set.Item2];
        }
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Gacha") LayGachaSceneAssets();
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Home") return;
        SceneAssets home = Resources.Load<GameObject>("HomeSceneAssets").GetComponent<SceneAssets>();
        if (home.UiPrefabs.Any(d => d.Prefab.name == "ShopMenuUi")) return;
        GameObject menu = home.UiPrefabs.First(d => d.Prefab.name == "HomeMenuUi").Prefab;
        // The town's gacha button on the footer's gacha button.
        GameObject gacha = menu.GetComponent<UI.HomeMenuUi>().FooterMenuPrefab.transform.Find("Gacha").gameObject;
        Child(gacha, "Machi_Gacha").AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Machi_Gacha;
        home.UiPrefabs = home.UiPrefabs.Concat(new[] { ShopMenuUiPrefab() }.Select(p => new PrefabData { Prefab = p })).ToArray();
        // The gacha of the server stand-in's catalog: its draw button.
        var material = Resources.Load<GameObject>("GachaResource_20001").GetComponent<UI.GachaMenuMaterialData>();
        material.GachaButtonPrefab.GetComponent<UI.GachaMenuDeicedButtonManager>().SingleButton.Button.ButtonID = UI.EButtonID.Shop_Gacha_Button;
    }

    /// <summary>The shop menu: its gacha screen.</summary>
    static GameObject ShopMenuUiPrefab()
    {
        GameObject prefab = GameObject.CreatePlaceholder("ShopMenuUi");
        // The gacha list: one gacha a row.
        UI.GachaShopGachaList list = prefab.AddComponent<UI.ShopMenuUi>().GachaMenuPrefab.AddComponent<UI.GachaMenuRoot>().GachaList;
        list.ColumNum = list.RowNum = 1;
        return prefab;
    }

    /// <summary>The gacha scene's prefabs: the camera, the bingo machine with a die a card of a ten-draw,
    /// the dice and their particles a rarity, the result list (a card place a slot, the back button) and
    /// the rarity banner (a mark a rarity).</summary>
    static void LayGachaSceneAssets()
    {
        GameObject prefab = Resources.Load<GameObject>("GachaSceneAssets");
        if (prefab.GetComponents<SceneAssets>().Length > 0) return;
        var assets = prefab.AddComponent<SceneAssets>();
        GameObject camera = GameObject.CreatePlaceholder("GachaCam");
        camera.AddComponent<Animator>();
        camera.AddComponent<GachaCameraAnimatorManager>();
        GameObject bingo = GameObject.CreatePlaceholder("GachaBingoSystem");
        bingo.AddComponent<GachaBingoMachine>().DiceList = Enumerable.Range(0, 10)
            .Select(i => Child(bingo, "Dice" + i).AddComponent<GachaDice>()).ToArray();
        assets.ScenePrefabs = new[] { camera, bingo }.Concat(new[] { "DiceGacha001B", "DiceGacha002A", "DiceGacha003S",
            "ParticleDiceGachaB", "ParticleDiceGachaA", "ParticleDiceGachaS" }.Select(GameObject.CreatePlaceholder))
            .Select(p => new PrefabData { Prefab = p }).ToArray();
        GameObject results = GameObject.CreatePlaceholder("GachaResultPos");
        var root = results.AddComponent<UI.GachaResultRoot>();
        root.GachaPosList = Enumerable.Range(0, 11).Select(i => Child(results, "Pos" + i)).ToArray();
        root.GachaPrefab = GameObject.CreatePlaceholder("GachaCard");
        // The card's detail view: a background a rarity.
        GameObject detail = root.GachaPrefab.AddComponent<UI.BattleCard>().CardDetailPrefab = GameObject.CreatePlaceholder("CardDetail");
        var cardDetail = detail.AddComponent<UI.CardDetailBase>();
        cardDetail.BGRarity.RaritySprites = new Sprite[System.Enum.GetNames(typeof(Machikoro.CardRarity)).Length - 1];
        // Its dice values, digits of the image font (digits 0 to 9, plus and minus).
        if (!UI.ImageFontValueTextures.IsInstanced)
        {
            var font = new GameObject("ImageFontValueTextures").AddComponent<UI.ImageFontValueTextures>();
            font.SpriteLists = new[] { new UI.ImageFontValueTextures.SpriteList {
                Sprites = Enumerable.Range(0, 12).Select(i => Resources.Load<Sprite>("font_digit_" + i)).ToArray() } };
            Object.DontDestroyOnLoad(font.gameObject);
        }
        foreach (UI.ImageFontValueDigit digit in new[] { cardDetail.DiceSingleValue, cardDetail.DiceWideLeftValue, cardDetail.DiceWideRightValue })
            digit.gameObject.AddComponent<UnityEngine.UI.Image>().overrideSprite = UI.ImageFontValueTextures.Instance.SpriteLists[0].Sprites[0];
        root.CloseButton.AddComponent<UI.ButtonBase>().ButtonID = UI.EButtonID.Common_Back;
        GameObject rarity = GameObject.CreatePlaceholder("GachaRarerity");
        rarity.AddComponent<GachaRarity>().Rarity = System.Enum.GetNames(typeof(Machikoro.CardRarity)).Skip(1)
            .Select(name => Child(rarity, name)).ToArray();
        assets.UiPrefabs = new[] { results, rarity }.Select(p => new PrefabData { Prefab = p }).ToArray();
    }
}
