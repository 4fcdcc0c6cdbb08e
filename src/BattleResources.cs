// --------------------
// BattleResources.cs
// 2014/12/09
//
// バトル基本リソース管理コンポーネント
// --------------------

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Machikoro;
using Machikoro.Battle;

/// <summary>
/// Battle scene resources class.
/// </summary>
public class BattleResources : EngineBehaviour
{
    public CardDatabase CardDatabase { get; private set; }
    public DiceDatabase DiceDatabase { get; private set; }
    public TextTable TextTable { get; private set; }
    public GameObject MapPrefab { get; private set; }
    public GameObject CloudPrefab { get; private set; }
    public GameObject StagePrefab { get; private set; }
    public GameObject LightPrefab { get; private set; }
    public GameObject BlockPrefab { get; private set; }
    public UI.EFontValueColor DiceLabelColor { get; private set; }
    public Texture[] AvatarTextures { get; private set; }
    /// <summary>
    /// Filled in BattlePrefabs enum order, each entry loaded by the enum member's name, so index it
    /// by casting the enum value to int.
    /// </summary>
    public GameObject[] Prefabs { get; private set; }
    public Texture BasePlaneTexture { get; private set; }
    /// <summary>
    /// Stays false from Setup until LoadCoroutine reaches its end; the card prefab list and Prefabs
    /// are built only inside the coroutine.
    /// </summary>
    public bool IsLoadComplete { get; private set; }
    public Texture MapBGTexture { get; private set; }
    public UI.BattleStatusEffect StatusEffectManager { get; private set; }

    // prefab arrays
    private List<GameObject> battleCardPrefabs;
    private BattleSettings battleSettings;
    private List<BattleCardViewModel> cardList;

    /// <summary>
    /// The index is the battle card id, that is, the position in the cards list. Slot 0, Magic
    /// cards and unknown cards hold null, and the list exists only once loading has built it.
    /// </summary>
    public GameObject GetBattleCardPrefab(UInt64 battleCardId)
    {
        return battleCardPrefabs[(int)battleCardId];
    }

    public bool Setup(BattleSettings settings, BattleContext battle)
    {
        int playerNum = settings.PlayerSettings.Length;
        this.battleSettings = settings;
        this.cardList = battle.Cards;
        this.CardDatabase = battle.CardDatabase;
        this.DiceDatabase = battle.DiceDatabase;
        this.TextTable = ResourceManager.BattleTextTable;
        this.IsLoadComplete = false;
        // Four fixed slots, filled one per player setting, so no more than four players fit.
        this.AvatarTextures = new Texture[4];

        for (int i = 0; i < playerNum; ++i)
        {
            int avatarImageId = battleSettings.PlayerSettings[i].AvatarImageId;
            AvatarTextures[i] = ResourceManager.GetAvatarIconTexture(avatarImageId);
        }

        //NOTE: battle以外で使うことになったら非同期にする.

        // 全カード使うので呼んじゃう
        for (int i = 1; i < cardList.Count; ++i)
        {
            BattleCardViewModel card = cardList[i];
            int cardId = card.Id;

            // Every card's bundle is preloaded from index 1 on; index 0 of the cards list is
            // skipped here, as it is in the prefab list.
            ResourceManager.PreLoadBundleWithAsset(card.Bid, false, true);
        }

        // Team and raid modes pick a plane texture by the first team's size: 2 gives the 2vs2
        // layout, 3 the 3vs1 and 1 the 1vs3.
        if (settings.IsTeamMode || settings.IsRaidMode)
        {
            if (settings.TeamOnePlayerNum == 2)
            {
                BasePlaneTexture = ResourceManager.GetBasePlaneTexture("cube_player_color2vs2");
            }
            else if (settings.TeamOnePlayerNum == 3)
            {
                BasePlaneTexture = ResourceManager.GetBasePlaneTexture("cube_player_color3vs1");
            }
            else if (settings.TeamOnePlayerNum == 1)
            {
                BasePlaneTexture = ResourceManager.GetBasePlaneTexture("cube_player_color1vs3");
            }
        }
        else
        {
            BasePlaneTexture = ResourceManager.GetBasePlaneTexture("cube_player_color");
        }

        // Falls back to the default plane when the team size was none of 1, 2 or 3, or when the
        // lookup returned nothing.
        if (BasePlaneTexture == null)
        {
            BasePlaneTexture = ResourceManager.GetBasePlaneTexture("cube_player_color");
        }

        // Setup returns before loading finishes, so callers have to wait for IsLoadComplete.
        StartCoroutine("LoadCoroutine");

        return true;
    }

    public void SetStatusEffectManager(UI.BattleStatusEffect manager)
    {
        StatusEffectManager = manager;
    }

    /// <summary>
    /// Loads the coroutine.
    /// 3フレーム経過するとDB検索できてしまうため1,2フレーム以内に処理する
    /// </summary>
    /// <returns>The coroutine.</returns>
    private IEnumerator LoadCoroutine()
    {
        // 固定のdb使うからLoadとるのは最初に
        QuestData quest = ResourceManager.QuestDatabase.GetQuest(battleSettings.QuestId);

        // ブロック系
        string blockName = "cube_" + quest.MapBlockType;
        ResourceManager.PreLoadBundleWithAsset(blockName, false, true);
        // Snow blocks get black dice labels; every other block type gets white.
        if (quest.MapBlockType == "snow")
        {
            DiceLabelColor = UI.EFontValueColor.Black;
        }
        else
        {
            DiceLabelColor = UI.EFontValueColor.White;
        }
        // ステージ系
        string bgName = "BattleBG_" + quest.MapType;
        string bgBackup = "BattleBG_grass";
        string stageName = "battle_stage";
        // A single map row takes the _half_1 variants, and a width of six or less takes the _half
        // ones. For example, width 6 on two rows gives battle_stage_half and
        // BattleBG_<MapType>_Half. The row check comes first, so one row wins over a narrow width.
        if (battleSettings.MapRow == 1)
        {
            // 半分船のみ
            stageName += "_half_1";
            bgName += "_Half1";
            bgBackup += "_Half1";
        }
        else if (battleSettings.MapWidth <= 6)
        {
            // 半分
            stageName += "_half";
            bgName += "_Half";
            bgBackup += "_Half";
        }
        // 汎用Prefab
        CloudPrefab = Engine.SceneBase.GetScenePrefab("cloud01");
        LightPrefab = Engine.SceneBase.GetScenePrefab("BattleLights");

        // Each GetBattlePrefab call gets a second name, the grass or unsuffixed variant, alongside
        // the chosen one.
        BlockPrefab = ResourceManager.GetBattlePrefab(blockName, "cube_grass");
        // These yields spread the loads over several frames.
        yield return null;

        // 基本的に指定のものは全部用意されている。お金かかるから消せばインゲーム用に減る。
        // なお安定化は遅くなる
        StagePrefab = ResourceManager.GetBattlePrefab(stageName, "battle_stage");
        yield return null;
        MapPrefab = ResourceManager.GetBattlePrefab(bgName, bgBackup);

        switch (quest.MapTime)
        {
            case MapTime.Evening:
                MapBGTexture = ResourceManager.GetBattleBGTexture("battle_bg_sky_sunset");
                break;
            case MapTime.Night:
                MapBGTexture = ResourceManager.GetBattleBGTexture("battle_bg_sky_star");
                break;
            // Any other time of day leaves no sky background texture.
            default:
                MapBGTexture = null;
                break;
        }
        yield return null;

        // カードprefab
        battleCardPrefabs = new List<GameObject>(cardList.Count);
        // raw=0は強制スキップ
        battleCardPrefabs.Add(null);
        // Slot 0 is null so that list positions match battle card ids. The loop yields after ids
        // 5, 10, 15 and so on, keeping each frame to five loads.
        for (int battleCardId = 1; battleCardId < cardList.Count; ++battleCardId)
        {
            BattleCardViewModel card = cardList[battleCardId];
            int cardId = card.Id;
            GameObject prefab = getCardPrefab(cardId);
            battleCardPrefabs.Add(prefab);
            if (battleCardId % 5 == 0)
            {
                yield return null;
            }
        }

        // enum使ったロードに変更
        Prefabs = new GameObject[Utils.EnumLength<BattlePrefabs>()];
        for (int i = 0; i < Prefabs.Length; i++)
        {
            Prefabs[i] = Engine.SceneBase.GetScenePrefab( ((BattlePrefabs)i).ToString() );
            // Same five-per-frame batching, but counting from zero, so it also yields right after
            // the first prefab.
            if(i % 5 == 0 )
            {
                yield return null;
            }
        }

        IsLoadComplete = true;
        yield break;
    }

    /// <summary>
    /// Returns a model prefab only for cards found in the database that are not in the Magic
    /// category; everything else maps to null.
    /// </summary>
    private GameObject getCardPrefab(int cardId)
    {
        GameObject battleCardPrefab = null;
        CardData cardData = CardDatabase.GetCardData(cardId);
        // 記念碑も生産カードが紐付いているが、実体は魔法カード
        if (cardData != null && cardData.Category != CardCategory.Magic)
        {
            battleCardPrefab = ResourceManager.GetCardModelPrefab(cardData.Bid);
            return battleCardPrefab;
        }
        return null;
    }

}
