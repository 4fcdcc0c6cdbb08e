/*
 * Loads, caches and hands out the game's resources from one engine-wide instance: localized text
 * tables and lists, master-data databases, sprites, textures and prefabs, and a shared set of
 * scene prefabs. Every load goes through LoadAsset, LoadAssetAll or LoadAssetAsync. Each of these
 * asks the asset-bundle manager first and falls back to Resources. Three setup coroutines,
 * CoSetupBuiltIn, CoSetupMasterData and CoSetupCommonAssets, fill the instance state and raise a
 * ready flag when they finish; the static getters only read that state. Icon and prefab getters
 * turn ids into asset names through per-type ResourceInfo entries, whose dictionaries keep every
 * result, including null, until ClearCache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static members read and write fields of Instance, such as textTableList, the databases,
/// SpriteSets and commonAssets. ResourceInfoList and languages are static and shared by all
/// callers.
/// </summary>
public class ResourceManager : EngineSingleton<ResourceManager>
{
    // Public Constants and Enums ------------------------------------------

    public enum CharaIconId
    {
        /// <summary>
        /// GetNaviCharaIcon casts this value to int and hands it to GetAvatarIcon, which pads it to
        /// four digits, so 999 becomes the sprite name avatar0999_icon.
        /// </summary>
        NaviChara = 999,
    }

    public enum ETextLanguage
    {
        /// <summary>
        /// The integer value indexes languages, so 0 selects the suffix JPN that ends every
        /// language-dependent text asset name; a new value needs a matching suffix at the same
        /// position in languages.
        /// </summary>
        Japanese = 0,
    }

    /// <summary>
    /// Each value serves as an index into textTableList and, through GetTextTableName, as part of
    /// an asset name: Battle gives TextBattle, the loaders append JPN and prefix SO, and so request
    /// SOTextBattleJPN. Num names no table; it sizes textTableList and bounds the loops and range
    /// checks.
    /// </summary>
    public enum ETextTable
    {
        // 順番を変えないこと（GetTextTable, loadTextTable参照）
        Common = 0,
        HomeSubMenu,
        Battle,
        BuiltIn,
        LocalError,
        WebApiError,
        UrlList,
        DownloadTipsMessage,
        CardName,
        CardSubName,
        CardHelp,
        CardIllustratorName,
        CardVoiceActorName,
        DiceName,
        DiceHelp,
        ItemName,
        ItemHelp,
        BattleItemName,
        BattleItemHelp,
        TownBaseName,
        TownBaseHelp,
        Reward,
        Mission,
        NpcName,
        QuestGroupTitle,
        QuestTitle,
        QuestContent,
        QuestMapTime,
        MissionMainTitle,
        MissionMainContent,
        MissionMainClearedContent,
        MissionMainCondition,
        MissionDailyTitle,
        MissionDailyContent,
        MissionDailyClearedContent,
        MissionDailyCondition,
        MissionLimitedTitle,
        MissionLimitedContent,
        MissionLimitedClearedContent,
        MissionLimitedCondition,
        ChallengeName,
        TipsMessage,
        TipsTitle,
        TownNameStyleA,
        TownName,
        TownBaseThemeName,
        PlayerTitleName,
        PlayerTitleHelp,
        Num,
    }

    /// <summary>
    /// GetQuestIcon turns QuestTop into the suffix _top and RaidJoin into _join, and uses the base
    /// name unchanged for Normal.
    /// </summary>
    public enum QuestIconType
    {
        Normal,
        RaidJoin,
        QuestTop,
    }

    /// <summary>
    /// Values before CardDatabaseText each name a master asset: SetupMasterDataAsync loads SO plus
    /// the value's name, so Cards loads SOCards. The values from CardDatabaseText onward name no
    /// asset; CoSetupMasterData raises them as markers once a database has taken in its texts.
    /// hasSetupList is sized from the full enum and CoSetupMasterData waits for every flag, so each
    /// new value also needs code that marks it done.
    /// </summary>
    public enum MasterData
    {
        GameConfig,
        PlayerLevelTable,
        TownBuildingData, 
        CardBattleEffectTable,
        Cards,
        CardLevelExpTable,
        CardLevelParamTable,
        CardTownGoldTable,
        CardCharaAdvanceDataList,
        CardCategorySortKey,
        TownBases,
        Dice,
        Items,
        Flags,
        TeamFlags,
        BattleItem,
        Challenge,
        CardEvolveRecipes,
        NpcData,
        QuestGroups,
        Quests,
        QuestRewards,
        QuestNpcs,
        QuestDecks,
        QuestNpcList,
        MissionMain,
        MissionDaily,
        MissionLimited,
        Ranking,
        TownTrains,
        TownCars,
        AI,
        MagicCardTrigger,
        BattleConfig,
        BattleLocalConfig,
        GachaTutorial,
        TownBuildingTypeData,
        TownCarData,
        TownNameSystemStyleDataA,
        TownNameSystemStyleDataB,
        TownNameSystemSymbolData,
        TownNameData,
        TipsData,
        TalkData,
        PlayerTitle,
        GameProgressData,
        ChatStamp,
        TeamCards,
        TeamEmblemIcon,
        TeamEmblemBG,
        TeamEmblemFrame,
        CounterKeys,

        CardDatabaseText,
        TownBaseDatabaseText,
        DiceDatabaseText,
        MiscItemDatabaseText,
        BattleItemDatabaseText,
        ChallengeDataBaseText,
        NpcDatabaseText,
        QuestDatabaseText,
        MissionDatabaseText,
        TeamDatabaseSetupEmblem,
    }

    // Public Properties -------------------------------------------------

    public static bool IsBuiltInAssetReady
    {
        // Raised at the end of CoSetupBuiltIn, after the built-in text tables and the download
        // tips database are in place.
        get { return Instance.isBuiltInAssetReady; }
    }

    public static bool IsMasterDataReady
    {
        // Raised by CoSetupMasterData only after every text table slot, each card text list and
        // every MasterData flag, markers included, has been filled.
        get { return Instance.isMasterDataReady; }
    }

    public static bool IsCommonAssetReady
    {
        // Raised by CoSetupCommonAssets after SpriteSets and the common scene assets are loaded;
        // the sprite-set getters and LoadCommonSceneAsset read both.
        get { return Instance.isCommonAssetReady; }
    }

    public static bool UsesAssetBundle
    {
        get { return Instance.usesAssetBundle; }
        set { Instance.usesAssetBundle = value; }
    }

    private static string GetTextTableName(ETextTable table)
    {
        // Appends the enum name, so ETextTable.Common gives TextCommon; the loaders then add the
        // language suffix and the SO prefix.
        return "Text" + table;
    }

    // 組み込みメッセージ用テキストテーブル
    public static TextTable BuiltInTextTable
    {
        // CoSetupBuiltIn fills this table synchronously from built-in resources, so it is
        // available before master data setup; until then the getter returns null.
        get { return GetTextTable(ETextTable.BuiltIn); }
    }

    // ローカルエラーのテキストテーブル
    public static TextTable LocalErrorTextTable
    {
        get { return GetTextTable(ETextTable.LocalError); }
    }

    // Webエラーのテキストテーブル
    public static TextTable WebApiErrorTextTable
    {
        get { return GetTextTable(ETextTable.WebApiError); }
    }

    // Urlのテキストテーブル
    public static TextTable UrlTextTable
    {
        get { return GetTextTable(ETextTable.UrlList); }
    }

    // 共通テキストテーブル
    public static TextTable CommonTextTable
    {
        // Common is loaded only by the loop in CoSetupMasterData, so this getter returns null
        // until that asynchronous load has completed.
        get { return GetTextTable(ETextTable.Common); }
    }

    // バトルテキストテーブル
    public static TextTable BattleTextTable
    {
        get { return GetTextTable(ETextTable.Battle); }
    }

    // NPC名テキストテーブル
    public static TextTable NpcNameTextTable
    {
        get { return GetTextTable(ETextTable.NpcName); }
    }

    // Cardのタイプ欄に表示するテキストリスト
    public static TextList CardTypeTextList
    {
        // Assigned by a loader callback during CoSetupMasterData; null before that and whenever
        // the asset produced no data.
        get { return Instance.cardTypeTextList; }
    }

    // Cardのカテゴリー欄に表示するテキストリスト
    public static TextList CardCategoryTextList
    {
        get { return Instance.cardCategoryTextList; }
    }
    
    // Cardのカテゴリー欄のアイコンに表示するテキストリスト
    public static TextList CardCategoryIconTextList
    {
        // Loaded by loadNoLangTextListAsync, so its asset name carries no language suffix and is
        // SOTextListCardCategoryIcon whatever the language.
        get { return Instance.cardCategoryIconTextList; }
    }

    // Cardのレアリティ欄に表示するテキストリスト
    public static TextList CardRarityTextList
    {
        get { return Instance.cardRarityTextList; }
    }

    // Cardのレアリティのヘルプ欄に表示するテキストリスト
    public static TextList CardRarityHelpTextList
    {
        get { return Instance.cardRarityHelpTextList; }
    }
    
    public static TextTable RewardTextTable
    {
        get { return ResourceManager.GetTextTable(ResourceManager.ETextTable.Reward); }
    }

    public static TextTable MissionTextTable
    {
        get { return ResourceManager.GetTextTable(ResourceManager.ETextTable.Mission); }
    }

    /*-----------------------------------------------------------------------------------------------------------------------
        Utility methods
    -----------------------------------------------------------------------------------------------------------------------*/
    private GameObject LoadPrefab(string fileName)
    {
        // Loads synchronously through LoadAsset without the built-in flag; CoSetupCommonAssets
        // calls this for each sprite-set prefab and gets null when one is absent.
        GameObject prefab = LoadAsset<GameObject>(fileName, false);
        
        return prefab;
    }

    public static TextTable GetTextTable(ETextTable table)
    {
        // Returns null both for an index outside textTableList and for a table that has not loaded
        // yet, so callers cannot tell the two apart; ETextTable.Num also yields null.
        int index = (int)table;
        if (index < 0 || index >= Instance.textTableList.Length)
        {
            return null;
        }
        return Instance.textTableList[(int)table];
    }

    public static void LoadTextTable(ETextTable table, bool isBuiltInRes = false)
    {
        int index = (int)table;
        if (index < 0 || index >= Instance.textTableList.Length)
        {
            return;
        }
        // The slot is overwritten with whatever loadTextTable returns, so a reload whose asset
        // yields no data turns a loaded table back into null.
        Instance.textTableList[index] = Instance.loadTextTable(GetTextTableName(table), isBuiltInRes);
    }

    /// <summary>
    /// Coroutine form of LoadTextTable: it runs loadTextTableAsync and stores the result, null
    /// included, in the table's slot. CoSetupMasterData starts one of these per table without
    /// waiting, so all tables load side by side.
    /// </summary>
    public IEnumerator LoadTextTableAsync(ETextTable table, bool isBuiltInRes = false)
    {
        var index = (int)table;
        if (index < 0 || index >= Instance.textTableList.Length)
        {
            yield break;
        }

        var fileName = GetTextTableName(table);

        yield return loadTextTableAsync(fileName, (textTable) =>
        {
            // The callback writes into the slot captured in index, so each table lands in its own
            // place whatever order the parallel loads finish in.
            Instance.textTableList[index] = textTable;
        });
    }

    private TextTable loadTextTable(string fileName, bool isBuiltInRes = false)
    {
        TextTable textTable = null;
        // isBuiltInRes goes straight to LoadScriptableObject; for Common in Japanese the name
        // passed is TextCommonJPN, which LoadScriptableObject turns into SOTextCommonJPN.
        TextTable.TextPair[] data = LoadScriptableObject<TextTable.TextPair[]>(fileName + languages[(int)lang], isBuiltInRes);
        if (data != null)
        {
            // A table is built only when the loader returned data; otherwise the method returns
            // null.
            textTable = new TextTable(data);
        }

        return textTable;
    }

    private IEnumerator loadTextTableAsync(string fileName, Action<TextTable> callback)
    {
        TextTable textTable = null;

        // Unlike the synchronous path, this one adds the SO prefix itself and calls LoadAssetAsync
        // without the built-in flag.
        var req = LoadAssetAsync<SOBase>("SO" + fileName + languages[(int)lang]);
        // Suspends the coroutine until the request, whether from a bundle or from Resources,
        // reports that it is done.
        yield return new WaitUntil(() => req.IsDone);

        var data = req.GetScriptableObject<TextTable.TextPair[]>();
        if (data != null)
        {
            textTable = new TextTable(data);
        }
        
        // The callback runs even when no data came back, passing null, so the caller's slot is
        // written exactly once per call.
        callback(textTable);
    }

    private TextList loadTextList(string fileName)
    {
        TextList textList = null;
        TextList.TextPair[] data = LoadScriptableObject<TextList.TextPair[]>(fileName + languages[(int)lang]);
        if (data != null)
        {
            textList = new TextList(data);
        }

        return textList;
    }

    private IEnumerator loadTextListAsync(string fileName, Action<TextList> callback)
    {
        TextList textList = null;

        // Same steps as loadTextTableAsync but builds a TextList; for TextListCardType the request
        // is SOTextListCardTypeJPN.
        var req = LoadAssetAsync<SOBase>("SO" + fileName + languages[(int)lang]);
        yield return new WaitUntil(() => req.IsDone);

        var data = req.GetScriptableObject<TextList.TextPair[]>();
        if (data != null)
        {
            textList = new TextList(data);
        }

        callback(textList);
    }

    /// <summary>
    /// 言語切替えができない時のデータ
    /// </summary>
    private TextList loadNoLangTextList(string fileName)
    {
        TextList result = null;
        SOBase textListData = LoadAsset<SOBase>("SO" + fileName);

        if (textListData != null)
        {
            TextList.TextPair[] data = textListData.BaseData as TextList.TextPair[];
            if (data != null)
            {
                result = new TextList(data);
            }
        }

        return result;
    }

    /// <summary>
    /// 言語切替えができない時のデータ
    /// </summary>
    private IEnumerator loadNoLangTextListAsync(string fileName, Action<TextList> callback)
    {
        TextList textList = null;

        // Leaves out the language suffix; that is the only difference from loadTextListAsync.
        var req = LoadAssetAsync<SOBase>("SO" + fileName);
        yield return new WaitUntil(() => req.IsDone);
        
        var data = req.GetScriptableObject<TextList.TextPair[]>();
        if (data != null)
        {
            textList = new TextList(data);
        }

        callback(textList);
    }

    /// <summary>
    /// Runs one entry of the master setup table. It waits for the entry's dependency if there is
    /// one, loads the asset, hands the payload to setup, and then reports the value through
    /// finished. In CoSetupMasterData, finished marks the value's flag in hasSetupList.
    /// </summary>
    private IEnumerator SetupMasterDataAsync(
        MasterData masterData,
        Action<object> setup,
        Action<MasterData> finished,
        WaitUntil waitUntil = null)
    {
        if (waitUntil != null)
        {
            // The optional WaitUntil holds the load back until other entries are done: Cards waits
            // on TownBuildingData and CardBattleEffectTable, and QuestNpcs waits on the
            // NpcDatabaseText marker.
            yield return waitUntil;
        }

        // Concatenating an empty string yields the enum name, so MasterData.Dice becomes Dice and
        // the request is SODice.
        var filename = masterData + "";

        var req = LoadAssetAsync<SOBase>("SO" + filename);
        yield return new WaitUntil(()=>req.IsDone);
            
        // The payload is handed on untyped; each setup delegate casts it with as, so a payload of
        // another type reaches the database as null.
        var data = req.GetScriptableObject<object>();

        setup(data);

        // finished runs even if setup received null, so a value counts as set up whether or not
        // its asset delivered data.
        finished(masterData);
    }

    // マスタの保存
    public static Machikoro.GameDatabase GameDatabase
    {
        // Each database getter returns null until CoSetupMasterData constructs the objects; a
        // forced rerun creates new instances, so references taken earlier keep pointing at the old
        // ones.
        get { return Instance.gameDatabase; }
    }

    // カードデータベース
    public static Machikoro.CardDatabase CardDatabase
    {
        get { return Instance.cardDatabase; }
    }

    // 拠点データベース
    public static Machikoro.TownBaseDatabase TownBaseDatabase
    {
        get { return Instance.townBaseDatabase; }
    }

    // ダイスデータベース
    public static Machikoro.DiceDatabase DiceDatabase
    {
        get { return Instance.diceDatabase; }
    }

    // アイテムデータベース
    public static Machikoro.MiscItemDatabase MiscItemDatabase
    {
        get { return Instance.miscItemDatabase; }
    }

    // フラッグデータベース
    public static Machikoro.FlagDatabase FlagDatabase
    {
        get { return Instance.flagDatabase; }
    }

    // チームフラッグデータベース
    public static Machikoro.TeamFlagDatabase TeamFlagDatabase
    {
        get { return Instance.teamFlagDatabase; }
    }

    // バトルアイテムデータベース
    public static Machikoro.BattleItemDatabase BattleItemDatabase
    {
        get { return Instance.battleItemDataBase; }
    }
    
    // マジックカード進化レシピデータベース
    public static Machikoro.CardEvolveRecipeDatabase CardEvolveRecipeDatabase
    {
        get { return Instance.cardEvolveRecipeDatabase; }
    }

    // クエストデータベース
    public static Machikoro.QuestDatabase QuestDatabase
    {
        get { return Instance.questDatabase; }
    }

    // ミッションデータベース
    public static Machikoro.MissionDatabase MissionDatabase
    {
        get { return Instance.missionDatabase; }
    }

    // ランキングデータベース
    public static Machikoro.RankingDatabase RankingDatabase
    {
        get { return Instance.rankingDatabase; }
    }

    // 電車データベース
    public static Machikoro.TrainDatabase TrainDatabase
    {
        get { return Instance.trainDatabase; }
    }

    // 車データベース
    public static Machikoro.CarDatabase CarDatabase
    {
        get { return Instance.carDatabase; }
    }

    // 町NPCデータベース
    public static Machikoro.TownNpcDatabase TownNpcDatabase
    {
        get { return Instance.townNpcDatabase; }
    }

    // 町建物データベース
    public static Machikoro.TownBuildingDatabase BuildingDatabase
    {
        get { return Instance.townBuildingDatabase; }
    }

    // 町名システムデータベース
    public static Machikoro.TownNameSystemDatabase TownNameSystemDatabase
    {
        get { return Instance.townNameSystemDatabase; }
    }

    // Tipsデータベース
    public static Tips.TipsDatabase TipsDataBase
    {
        get { return Instance.tipsDatabase; }
    }

    // Download用Tipsデータベース
    public static Tips.DownloadTipsDatabase DownloadTipsDatabase
    {
        get { return Instance.downloadTipsDatabase; }
    }

    // 会話データベース
    public static Machikoro.TalkDatabase TalkDataBase
    {
        get { return Instance.talkDatabase; }
    }

    //プレイヤー称号データベース
    public static Machikoro.PlayerTitleDatabase PlayerTitleDatabase
    {
        get { return Instance.playerTitleDatabase; }
    }

    // チャレンジデータベース
    public static Machikoro.ChallengeDatabase ChallengeDataBase
    {
        get { return Instance.challengeDataBase; }
    }

    // ゲーム内進捗データベース
    public static Machikoro.GameProgressDatabase GameProgressDatabase
    {
        get { return Instance.gameProgressDatabase; }
    }

    // NPCデータベース
    public static Machikoro.NpcDatabase NpcDatabase
    {
        get { return Instance.npcDatabase; }
    }

    // チャットスタンプデータベース
    public static Machikoro.ChatStampDatabase ChatStampDataBase
    {
        get { return Instance.chatStampDataBase; }
    }

    // チームデータベース
    public static Machikoro.TeamDatabase TeamDatabase
    {
        get { return Instance.teamDatabase; }
    }


    // クイックバトル設定データベース
    public static BattleConfig BattleConfig
    {
        // Assigned directly from the BattleConfig master payload by its setup delegate, not built
        // by a database object; null before setup or when the payload has another type.
        get { return Instance.battleConfig; }
    }
    public static BattleLocalConfig BattleLocalConfig
    {
        get { return Instance.battleLocalConfig; }
    }

    // AIデータベース
    public static Machikoro.AIDatabase AIDatabase
    {
        get { return Instance.aiDatabase; }
    }

    public static Machikoro.CardDatabase GetBattleCardDatabase(int version)
    {
        return CardDatabase;
    }

    public static Machikoro.DiceDatabase GetBattleDiceDatabase(int version)
    {
        return DiceDatabase;
    }

    public static Machikoro.BattleItemDatabase GetBattleItemDatabase(int version)
    {
        return BattleItemDatabase;
    }

    public static Machikoro.ChallengeDatabase GetBattleChallengeDatabase(int version)
    {
        return ChallengeDataBase;
    }

    public static Machikoro.AIDatabase GetAIDatabase(int version)
    {
        return AIDatabase;
    }

    /// <summary>
    /// Pairs a MasterData value with the delegate that stores its payload and an optional WaitUntil
    /// that must be met before the load begins. CoSetupMasterData builds one entry per loadable
    /// value and starts a SetupMasterDataAsync coroutine for each.
    /// </summary>
    private class MasterDataSetupInfo
    {
        public MasterData Master;
        public Action<object> Setup;
        public WaitUntil WaitUntil;

        public MasterDataSetupInfo(MasterData master, Action<object> setup, WaitUntil waitUntil = null)
        {
            Master = master;
            Setup = setup;
            WaitUntil = waitUntil;
        }
    }

    /// <summary>すれ違いメッセージ表示時に使うカウンターキー配列</summary>
    public static string[] CounterKeys
    {
        // Set during CoSetupMasterData from the CounterKeys master asset; null before that or when
        // the payload is not a string array.
        get { return Instance.counterKeys; }
    }


    // ガチャデータベース
    public static Machikoro.GachaDatabase GachaDatabase
    {
        // Constructed in CoSetupMasterData; its tutorial products come from the GachaTutorial
        // master asset.
        get { return Instance.gachaDatabase; }
    }


    // Public Methods ----------------------------------------------------

    public static string LoadAssetBundleVersion()
    {
        string assetBundleVersion = string.Empty;

        // The asset name comes from AppConfig and the load passes the built-in flag; the asset's
        // whole text is the version, and an absent asset gives an empty string rather than null.
        var assetBundleVersionRes = LoadAsset<TextAsset>(AppConfig.AssetBundleVersionResourceName, true);
        if (assetBundleVersionRes == null)
            return string.Empty;
        assetBundleVersion = assetBundleVersionRes.text;

        return assetBundleVersion;
    }


    public static void ClearCache()
    {
        // Empties whichever dictionaries each resource type created and skips the rest.
        // GetCachedAsset also keeps failed loads as null, so clearing is what lets an absent asset
        // be requested again. Text tables, databases, SpriteSets and commonAssets are left as they
        // are.
        for (int i = 0; i < ResourceInfoList.SafeLength(); ++i)
        {
            var rInfo = ResourceInfoList[i];
            if (rInfo.PrefabCache != null)
                rInfo.PrefabCache.Clear();
            if (rInfo.TextureCache != null)
                rInfo.TextureCache.Clear();
            if (rInfo.SpriteCache != null)
                rInfo.SpriteCache.Clear();
            if (rInfo.SpritesCache != null)
                rInfo.SpritesCache.Clear();
        }
    }

    // ナビキャラクターのアイコン
    public static Sprite GetNaviCharaIcon()
    {
        return GetAvatarIcon((int)CharaIconId.NaviChara);
    }

    // アバターアイコンを取得
    public static Sprite GetAvatarIcon(int avatarId)
    {
        // Looks up the four-digit avatar icon, e.g. id 12 becomes avatar0012_icon; a null result
        // falls back to the shared default avatar icon, which may itself be null.
        Sprite icon = GetSprite(ResourceType.AvatarIcon, avatarId);
        if (icon != null)
            return icon;

        return GetSprite(ResourceType.DefaultSprite, "avatardefault_icon");
    }

    // アバターアイコンのテクスチャを取得
    public static Texture GetAvatarIconTexture(int avatarId)
    {
        // Goes through GetAvatarIcon, so an unknown avatar yields the default icon's texture.
        // Sprite.texture is the whole texture the sprite lies on, which for a packed sheet holds
        // more than this one image.
        var icon = GetAvatarIcon(avatarId);
        if (icon == null)
            return null;

        return icon.texture;
    }

    // アバター立ち絵を取得
    public static Sprite GetAvatarBustImage(int avatarId)
    {
        // Id 0 skips the per-avatar lookup and returns a fixed entry from the default sprites
        // rather than requesting avatar0000_bust_shot.
        if (avatarId == 0)
        {
            return GetSprite(ResourceType.DefaultSprite, "avatar0010_bust_shot");
        }
        // AvatarBustImage pads integer ids to four digits, so 7 becomes avatar0007_bust_shot; the
        // same entry's string mapping serves card bust images.
        var icon = GetSprite(ResourceType.AvatarBustImage, avatarId);
        if (icon != null)
            return icon;

        return GetSprite(ResourceType.DefaultSprite, "avatardefault_bust_shot");
    }

    public static Sprite GetAvatarStandImage(int avatarId, Machikoro.TalkFaceType faceType = Machikoro.TalkFaceType.normal)
    {
        // No face, or avatar id 0, returns null at once, without the default image used below.
        if (faceType == Machikoro.TalkFaceType.none || avatarId == 0)
        {
            return null;
        }

        string itemName = null;

        // The normal face has no suffix: id 12 gives avatar0012, and any other face gives
        // avatar0012 followed by an underscore and the face's enum name.
        if (faceType == Machikoro.TalkFaceType.normal)
        {
            itemName = string.Format("avatar{0:D4}", avatarId);
        }
        else
        {
            itemName = string.Format("avatar{0:D4}_{1}", avatarId, faceType.ToString());
        }

        Sprite icon = GetSprite(ResourceType.AvatarStandImage, itemName);

        // A non-normal face with no sprite first falls back to the same avatar's normal image and
        // only then to the shared default; the failed lookups stay cached as null.
        if ((icon == null) && (faceType != Machikoro.TalkFaceType.normal))
        {
            // Normal表情アイコン取得
            itemName = string.Format("avatar{0:D4}", avatarId);

            icon = GetSprite(ResourceType.AvatarStandImage, itemName);
        }

        if (icon == null)
        {
            icon = GetSprite(ResourceType.DefaultSprite, "avatardefault");
        }

        return icon;
    }

    // カードのモデルプレハブを取得
    public static GameObject GetCardModelPrefab(string cardBid)
    {
        // CardModelPrefab uses the card id unchanged as the asset name; when that yields no
        // prefab, the shared default model prefab is returned.
        var prefab = GetPrefab(ResourceType.CardModelPrefab, cardBid);
        if (prefab == null)
        {
            // デフォルト(NotFound)マークを取得
            prefab = GetPrefab(ResourceType.DefaultPrefabs, "model_default");
        }

        return prefab;
    }

    // カードのアイコンを取得
    public static Sprite GetCardIcon(string cardBid)
    {
        // The card id gets the suffix _icon, e.g. c001 becomes c001_icon; a null result falls back
        // to the default model icon.
        Sprite icon = GetSprite(ResourceType.CardIcon, cardBid);
        if (icon != null)
            return icon;

        return GetSprite(ResourceType.DefaultSprite, "model_default_icon");
    }

    // カードアイコンを、サイズを指定して取得
    public static Sprite GetCardSizeIcon(string cardBid, int width, int height)
    {
        // カードのサイズ違いアイコンを取得
        Sprite[] icons = GetSprites(ResourceType.CardIcons, cardBid);
        // CardIcons loads every sprite in the card's _icon asset, so one asset can carry size
        // variants; a null or empty result switches to the default sheet, which must then hold at
        // least one sprite for the final return.
        if (icons == null || icons.Length <= 0)
        {
            icons = GetSprites(ResourceType.DefaultSprites, "model_default_icon");
        }

        // サイズ違いのアイコンを検索
        if (icons.SafeLength() > 1)
        {
            // Variant names are the first sprite's name plus width x height: if the first sprite
            // is c001_icon and 128 by 96 is asked for, the loop looks for c001_icon128x96. The
            // search runs only when the sheet holds more than one sprite.
            string sizeIconSuffix = string.Format("{0}{1}x{2}", icons[0].name, width, height);

            for (int i = 0; i < icons.Length; i++)
            {
                if (icons[i].name == sizeIconSuffix)
                {
                    return icons[i];
                }
            }
        }

        // サイズ違いのアイコンが見つからなかった場合はベースのアイコンを返します
        return icons[0];
    }

    // カードのテクスチャを取得
    public static Texture GetCardTexture(string cardBid)
    {
        // Returns the whole texture behind the card icon, or behind the default icon when the card
        // has none.
        var icon = GetCardIcon(cardBid);
        if (icon == null)
            return null;

        return icon.texture;
    }

    // カードの詳細絵を取得
    public static Sprite GetMagicCardDetailImage(string cardBid)
    {
        // Index 0 of the card's detail sheet is the full picture; GetMagicCardCroppedImage takes
        // index 1 of the same sheet.
        return GetMagicCardDetailImage(cardBid, 0);
    }

    // カードの切り抜き画像(400*400＆丸型)を取得
    public static Sprite GetMagicCardCroppedImage(string cardBid)
    {
        return GetMagicCardDetailImage(cardBid, 1);
    }

    // カードの立ち絵を取得
    public static Sprite GetMagicCardBustImage(string cardBid)
    {
        // Shares the AvatarBustImage entry with avatars through its string mapping, so card id
        // c001 is looked up as c001_bust_shot.
        Sprite icon = GetSprite(ResourceType.AvatarBustImage, cardBid);
        if (icon != null)
            return icon;

        return GetSprite(ResourceType.DefaultSprite, "avatardefault_bust_shot");
    }

    // カードの詳細絵を指定配列インデックスで取得
    static Sprite GetMagicCardDetailImage(string cardBid, int index)
    {
        // カードの詳細絵を取得
        Sprite[] sprites = GetSprites(ResourceType.CardDetailImage, cardBid);
        // Only a null result switches to the default sheet; a non-null array is kept as loaded.
        if (sprites == null)
        {
            // なかったらデフォルトを探す
            sprites = GetSprites(ResourceType.DefaultSprites, "avatardefault");
        }

        // When IsValidIndex rejects the index for this sheet, null is returned instead of indexing
        // it.
        if (!sprites.IsValidIndex(index))
        {
            return null;
        }

        return sprites[index];
    }

    // 拠点の床用テクスチャを取得
    public static Texture GetCardFloorTexture(BuildingControl.EFloorTex floorTex)
    {
        // None means no floor texture. Other values are passed as int, and the CardFloorTexture
        // mapping casts them back to the enum and names the asset with Utils.ToString.
        if (floorTex == BuildingControl.EFloorTex.None)
        {
            return null;
        }

        return GetTexture(ResourceType.CardFloorTexture, (int)floorTex);
    }

	public static GameObject GetCardFloorPrefab(BuildingControl.EFloorSize floorType)
	{
		// The enum name is used as a key in the common scene assets. The result is null until
		// CoSetupCommonAssets has loaded them, and null when no entry has that key.
		if (floorType == BuildingControl.EFloorSize.None)
		{
			return null;
		}
		
		return LoadCommonSceneAsset( floorType.ToString() );
	}

    // ダイスアイコンを取得
    public static Sprite GetDiceIcon(int diceId)
    {
        // Dice ids are padded to three digits, so 5 becomes icon_dice005; a null result falls back
        // to the default dice icon.
        Sprite icon = GetSprite(ResourceType.DiceIcon, diceId);
        if (icon != null)
            return icon;

        return GetSprite(ResourceType.DefaultSprite, "icon_dicedefault");
    }

    // ダイスプレハブを取得
    public static GameObject GetDicePrefab(int diceId)
    {
        // The DicePrefab mapping resolves the id through DiceDatabase, so this needs master data.
        // The cache is keyed by prefab name, so ids that share a prefab share one cached entry.
        return GetPrefab(ResourceType.DicePrefab, diceId);
    }

    // ダイス表示時にロードして直ぐに使用出来るようにロード(身に付け＆ステッカー)
    public static void PreLoadDicePrefab(int diceID)
    {
        // ダイスの情報取得
        Machikoro.DiceData diceData = DiceDatabase.GetDiceData(diceID);
        // An id unknown to the dice database returns without preloading anything.
        if (diceData == null)
        {
            return;
        }

        // 情報があったらプリロード
        PreLoadBundleWithAsset(diceData.PrefabName, false, true);
    }

    /// <summary>
    /// Name of the fallback item icon; IsDefaultIcon compares it with the sprite's texture name,
    /// not the sprite's own name.
    /// </summary>
    private const string DefaultSpriteName = "ui_cmn_icon_presentbox";

    // テクスチャがデフォルトテクスチャか
    public static bool IsDefaultIcon(Sprite sprite)
    {
        // A null sprite never counts as the default icon.
        return sprite != null && sprite.texture.name == DefaultSpriteName;
    }

    // アイテムアイコンを取得
    public static Sprite GetMiscItemIcon(int miscItemId)
    {
        Machikoro.MiscItemData miscItemData = MiscItemDatabase.GetData(miscItemId);
        if (miscItemData == null)
        {
            // デフォルト取得する方法がないので一応旧仕様の呼び出しをしておく（青）デフォルトシートがなかったら内部でnullを返す
            IsDefaultIcon(GetSprite(ResourceType.ItemIcon, DefaultSpriteName));
            // An unknown item id returns the fallback present-box item icon, which is null when
            // that sprite does not exist.
            return GetSprite(ResourceType.ItemIcon, DefaultSpriteName);
        }

        // SubItemOption is read as a dice id for dice items and as a map index into the town
        // background sprite set for town items; the other listed types use FileName as the sprite
        // name.
        Machikoro.MiscItemType type = miscItemData.MiscItemType;
        int option = miscItemData.SubItemOption;
        Sprite icon = null;

        switch (type)
        {
        case Machikoro.MiscItemType.Dice:
            icon = GetDiceIcon(option);
            break;
        case Machikoro.MiscItemType.Town:				// 拠点はそのまま拠点アイコンを返しちゃってるよ
            // Reads SpriteSets directly, so this needs CoSetupCommonAssets to have run and option
            // to index an existing sprite in that set.
            icon = GetDeckBgIcon(option);
            break;
        case Machikoro.MiscItemType.HeartRestore:
        case Machikoro.MiscItemType.HeartFullRestore:
            icon = GetSprite(ResourceType.ItemIcon, miscItemData.FileName);
            break;
        case Machikoro.MiscItemType.StaminaRestore:
        case Machikoro.MiscItemType.StaminaFullRestore:
            icon = GetSprite(ResourceType.ItemIcon, miscItemData.FileName);
            break;
        case Machikoro.MiscItemType.GachaCoupon:
            icon = GetSprite(ResourceType.ItemIcon, miscItemData.FileName);
            break;
        case Machikoro.MiscItemType.RaidTicket:
            icon = GetSprite(ResourceType.ItemIcon, miscItemData.FileName);
            break;
        }

        // Covers both item types the switch does not list and file names with no sprite.
        if (icon == null)
        {
            // デフォルトがあったらリターン
            icon = GetSprite(ResourceType.ItemIcon, DefaultSpriteName);
        }

        return icon;
    }

    // バナー画像を取得
    public static Sprite GetEventBanner(string fileName)
    {
        return GetSprite(ResourceType.Banner, fileName);
    }

    // クエストアイコンを取得
    public static Sprite GetQuestIcon(string baseName, QuestIconType iconType = QuestIconType.Normal)
    {
        string fileName = null;
        // Normal uses baseName unchanged; with baseName q01, QuestTop gives q01_top and RaidJoin
        // gives q01_join.
        if (iconType == QuestIconType.QuestTop)
        {
            fileName = baseName + "_top";
        }
        else if (iconType == QuestIconType.RaidJoin)
        {
            fileName = baseName + "_join";
        }
        else
        {
            fileName = baseName;
        }

        // The name can be null only for Normal with a null baseName, since appending a suffix
        // always produces a string.
        if (fileName == null)
        {
            return null;
        }

        Sprite icon = GetSprite(ResourceType.QuestIcon, fileName);

        return icon;
    }

    // レイドチケットアイコンを取得
    public static Sprite GetRaidTicketIconForQuest(int miscItemId)
    {
        Machikoro.MiscItemData miscItemData = MiscItemDatabase.GetData(miscItemId);

        if (miscItemData == null)
        {
            return null;
        }

        // The quest variant of a raid ticket icon is the item's FileName plus _quest; unlike
        // GetMiscItemIcon there is no default fallback.
        string fileName = miscItemData.FileName + "_quest";

        Sprite icon = GetSprite(ResourceType.ItemIcon, fileName);

        return icon;
    }

    // チャットスタンプ画像を取得
    public static Sprite GetChatStamp(string fileName)
    {
        return GetSprite(ResourceType.ChatStamp, fileName);
    }

    // チーム用エンブレム画像を取得
    public static Sprite GetTeamEmblem(string fileName)
    {
        // A null or empty name returns before the cache is consulted, so no entry is stored for
        // it.
        if (string.IsNullOrEmpty(fileName))
        {
            return null;
        }

        return GetSprite(ResourceType.TeamEmblem, fileName);
    }

    public static GameObject GetSceneAssetPrefab(string sceneName, bool isBuiltInScene = false)
    {
        // Scene asset prefabs are named after the scene plus SceneAssets, e.g. Title gives
        // TitleSceneAssets; CoSetupCommonAssets loads CommonSceneAssets the same way.
        var ret = LoadAsset<GameObject>(sceneName + "SceneAssets", isBuiltInScene);

        return ret;
    }

    public static ResourceWrapper GetSceneAssetPrefabAsync(string sceneName, bool isBuiltInScene = false)
    {
        // Returns the wrapper at once for the caller to poll; it is null for an empty scene name
        // or when no request could be made.
        var req = LoadAssetAsync<GameObject>(sceneName + "SceneAssets", isBuiltInScene);

        return req;
    }

    // サウンド系のプレハブをロード
    public static GameObject LoadSoundAsset(string assetName, bool isBuiltInScene = false)
    {
        var ret = LoadAsset<GameObject>(assetName, isBuiltInScene);

        return ret;
    }

    // テキストアセットをロード
    public static TextAsset GetTextAsset(string assetName)
    {
        var ret = LoadAsset<TextAsset>(assetName);

        return ret;
    }

    // アニメーションクリップをロード
    public static AnimationClip GetAnimationClip(string clipName)
    {
        var ret = LoadAsset<AnimationClip>(clipName);

        return ret;
    }

    // バトルプレファブを取得
    public static GameObject GetBattlePrefab(string assetName, string backUp)
    {
        // Tries assetName first and loads backUp only when that returns null; neither load goes
        // through the resource caches.
        GameObject result = LoadAsset<GameObject>(assetName);
        if (result != null)
        {
            return result;
        }
        return LoadAsset<GameObject>(backUp);
    }

    // バトルBGを取得
    public static Texture GetBattleBGTexture(string assetName)
    {
        return LoadAsset<Texture>(assetName);
    }
    //背景 en_bg_ground テクスチャ取得
    public static Texture GetBasePlaneTexture(string texName)
    {
        return LoadAsset<Texture>(texName);
    }

    // 電車プレファブを取得
    public static GameObject GetTrainPrefab(string assetName)
    {
        return LoadAsset<GameObject>(assetName);
    }
    // 車プレファブを取得
    public static GameObject GetCarPrefab(string assetName)
    {
        return LoadAsset<GameObject>(assetName);
    }

    // ガシャ演出を取得
    public static GameObject GetGachaPrefab(int gachaId)
    {
        // The id is appended without padding, so 5 gives GachaResource_5.
        var fileName = "GachaResource_" + gachaId.ToString();
        return LoadAsset<GameObject>(fileName);
    }

    // ショップイベント商品取得
    public static GameObject GetShopEventItemPrefab(int productId)
    {
        // The id is appended without padding, so 3 gives ShopEventMenu_3.
        var fileName = "ShopEventMenu_" + productId.ToString();
        return LoadAsset<GameObject>(fileName);
    }

    // ショップ一覧のアイコンSprite取得
    public static Sprite GetShopListIcontSprite(string assetName)
    {
        return LoadAsset<Sprite>(assetName);
    }

    // パスポートチケット画像取得
    public static Sprite GetPassportIconSprite()
    {
        return GetSprite(ResourceType.ItemIcon, "item_icon_passport_ticket");
    }

    // ログインボーナスのPrefab取得
    public static GameObject GetLoginBonusPrefab(int loginBonusId)
    {
        // The id is padded to four digits, so 7 gives LoginBonus_0007.
        var fileName = "LoginBonus_" + loginBonusId.ToString("D4");
        return LoadAsset<GameObject>(fileName);
    }

	// 道値取得
	public static UnityEngine.Sprite[] GetRoadSprites( string assetName )
	{
		UnityEngine.Sprite[] road = LoadAssetAll<UnityEngine.Sprite>( assetName ); 

		// Only a null result switches to the tile_land_001 sprites; an array from the first load
		// is returned as is.
		if ( road == null )
		{
			return LoadAssetAll<UnityEngine.Sprite>( "tile_land_001" );
		}

		return road;
	}

    // ナビゲーションプレファブを取得
    public static GameObject GetNavigationPrefab(string assetName)
    {
        return LoadAsset<GameObject>(assetName);
    }

	// 町BGを取得
	public static GameObject GetTownBGPrefab(string assetName)
	{
		return LoadAsset<GameObject>(assetName);
	}
	public static ResourceWrapper GetTownBGPrefabAsync(string assetName)
	{
        var req = LoadAssetAsync<GameObject>(assetName);
        return req;
	}
	
    // Tipsの画像取得
    public static Sprite GetTipsImage(string spriteName)
    {
        return LoadAsset<Sprite>(spriteName);
    }

    // カードカテゴリアイコンの取得
    // return : Sprite カテゴリアイコン
    public static Sprite GetCategoryIcon(Machikoro.CardCategory category)
    {
        // SpriteSets is filled by CoSetupCommonAssets in SpriteSetIndex order, and the category's
        // integer value indexes that set's Sprites, so the set must be loaded and the value within
        // its array.
        return Instance.SpriteSets[(int)SpriteSetIndex.CategoryIcons].Sprites[(int)category];
    }

    // レアリティ枠画像の取得
    public static Sprite GetRarityImage(Machikoro.RarityImageType imageType, Machikoro.RarityImageViewType viewType)
    {
        // Each view type reads its own sprite set, indexed by imageType; a view type other than
        // these three returns null.
        switch (viewType)
        {
        case Machikoro.RarityImageViewType.Center:
            return Instance.SpriteSets[(int)SpriteSetIndex.RarityIconsCenter].Sprites[(int)imageType];
        case Machikoro.RarityImageViewType.Left:
            return Instance.SpriteSets[(int)SpriteSetIndex.RarityIconsLeft].Sprites[(int)imageType];
        case Machikoro.RarityImageViewType.Right:
            return Instance.SpriteSets[(int)SpriteSetIndex.RarityIconsRight].Sprites[(int)imageType];
        }

        return null;
    }

    // タウンタイプの取得
    // return : Sprite タウンタイプ
    public static Sprite GetDeckTypeIcon(int mapId)
    {
        // mapId indexes the set's Sprites directly, so it must lie within that array; the same
        // holds for GetDeckBgIcon.
        return Instance.SpriteSets[(int)SpriteSetIndex.TownDeckTypeIcons].Sprites[mapId];
    }

    // タウン背景アイコンの取得
    // return : Sprite アイコン
    public static Sprite GetDeckBgIcon(int mapId)
    {
        return Instance.SpriteSets[(int)SpriteSetIndex.TownDeckBgIcons].Sprites[mapId];
    }

    // ランキング順位リーグアイコンの取得
    // return : Sprite アイコン
    public static Sprite GetRankingLeagueImage(Machikoro.RankingLeagueType leagueType)
    {
        // Unknown gives null; a value past the end of the set falls back to sprite 0, so with four
        // sprites a league value of 6 returns the first sprite.
        if(leagueType == Machikoro.RankingLeagueType.Unknown)
        {
            return null;
        }

        int index = (int)leagueType;

        if (index >= Instance.SpriteSets[(int)SpriteSetIndex.RankingLeagueIcons].Sprites.Length)
        {
            return Instance.SpriteSets[(int)SpriteSetIndex.RankingLeagueIcons].Sprites[0];
        }
        return Instance.SpriteSets[(int)SpriteSetIndex.RankingLeagueIcons].Sprites[index];
    }

    // ランキング順位リーグアイコン（結果画面用）取得
    public static Sprite GetRankingLeagueImageResult(Machikoro.RankingLeagueType leagueType)
    {
        // Same rules as GetRankingLeagueImage, applied to the result-screen sprite set.
        if (leagueType == Machikoro.RankingLeagueType.Unknown)
        {
            return null;
        }

        int index = (int)leagueType;

        if (index >= Instance.SpriteSets[(int)SpriteSetIndex.RankingLeagueIconsResult].Sprites.Length)
        {
            return Instance.SpriteSets[(int)SpriteSetIndex.RankingLeagueIconsResult].Sprites[0];
        }
        return Instance.SpriteSets[(int)SpriteSetIndex.RankingLeagueIconsResult].Sprites[index];
    }

    // ランキング順位リーグアイコン（指数カウント横長）取得
    public static Sprite GetRankingLeagueImageLong(Machikoro.RankingLeagueType leagueType)
    {
        // Same rules as GetRankingLeagueImage, applied to the wide sprite set.
        if (leagueType == Machikoro.RankingLeagueType.Unknown)
        {
            return null;
        }

        int index = (int)leagueType;

        if (index >= Instance.SpriteSets[(int)SpriteSetIndex.RankingLeagueIconsLong].Sprites.Length)
        {
            return Instance.SpriteSets[(int)SpriteSetIndex.RankingLeagueIconsLong].Sprites[0];
        }
        return Instance.SpriteSets[(int)SpriteSetIndex.RankingLeagueIconsLong].Sprites[index];
    }

    // キャッシュからアセットを取得、なければロードしてキャッシュに登録
    private static T GetCachedAsset<T>(Dictionary<string, T> cache, string assetName, Func<string, T> load)
    {
        T asset;
        // The dictionary is checked first; on a miss the asset is loaded once and stored even when
        // the load gives null, so an absent asset is not requested again until ClearCache empties
        // the dictionary.
        if (!cache.TryGetValue(assetName, out asset))
        {
            asset = load(assetName);
            cache.Add(assetName, asset);
        }
        return asset;
    }

    private static GameObject GetPrefab(ResourceType type, int id)
    {
        // ResourceInfoList is indexed by the enum's integer value, so the entry at each position
        // must be the one for that ResourceType. The entry must also supply IntToAssetName and a
        // PrefabCache.
        ResourceInfo info = ResourceInfoList[(int)type];
        return GetCachedAsset(info.PrefabCache, info.IntToAssetName(id), name => LoadAsset<GameObject>(name));
    }

    private static GameObject GetPrefab(ResourceType type, string id)
    {
        ResourceInfo info = ResourceInfoList[(int)type];
        // String ids go through StringToAssetName into the same PrefabCache, keyed by the final
        // asset name.
        return GetCachedAsset(info.PrefabCache, info.StringToAssetName(id), name => LoadAsset<GameObject>(name));
    }

    private static Texture GetTexture(ResourceType type, int id)
    {
        ResourceInfo info = ResourceInfoList[(int)type];
        // Texture lookups need the entry to provide a TextureCache; CardFloorTexture and
        // DefaultTexture are the entries that create one.
        return GetCachedAsset(info.TextureCache, info.IntToAssetName(id), name => LoadAsset<Texture>(name));
    }

    private static Texture GetTexture(ResourceType type, string id)
    {
        ResourceInfo info = ResourceInfoList[(int)type];
        return GetCachedAsset(info.TextureCache, info.StringToAssetName(id), name => LoadAsset<Texture>(name));
    }

    private static Sprite GetSprite(ResourceType type, int id)
    {
        ResourceInfo info = ResourceInfoList[(int)type];
        // Integer and string ids both end up in the same SpriteCache, keyed by the final asset
        // name rather than by the id.
        return GetCachedAsset(info.SpriteCache, info.IntToAssetName(id), name => LoadAsset<Sprite>(name));
    }

    private static Sprite GetSprite(ResourceType type, string id)
    {
        ResourceInfo info = ResourceInfoList[(int)type];
        return GetCachedAsset(info.SpriteCache, info.StringToAssetName(id), name => LoadAsset<Sprite>(name));
    }

    private static Sprite[] GetSprites(ResourceType type, int id)
    {
        ResourceInfo info = ResourceInfoList[(int)type];
        // Sprite arrays come from LoadAssetAll and are cached in SpritesCache, apart from single
        // sprites, so single and array lookups of one name do not share results.
        return GetCachedAsset(info.SpritesCache, info.IntToAssetName(id), name => LoadAssetAll<Sprite>(name));
    }

    private static Sprite[] GetSprites(ResourceType type, string id)
    {
        ResourceInfo info = ResourceInfoList[(int)type];
        return GetCachedAsset(info.SpritesCache, info.StringToAssetName(id), name => LoadAssetAll<Sprite>(name));
    }

    // 共通シーンアセットからプレハブを取得
    public static GameObject LoadCommonSceneAsset(string assetName)
    {
        // commonAssets is null until CoSetupCommonAssets finishes, and until then every key
        // returns null.
        SceneAssets assets = Instance.commonAssets;
        if (assets == null)
        {
            return null;
        }

        // Linear search that returns the first ScenePrefabs entry whose Key matches.
        for (int i = 0; i < assets.ScenePrefabs.Length; i++)
        {
            if (assets.ScenePrefabs[i].Key == assetName)
            {
                return assets.ScenePrefabs[i].Prefab;
            }
        }

        return null;
    }

    // 共通シーンアセットからUIプレハブを取得
    public static GameObject LoadCommonSceneUIAsset(string assetName)
    {
        SceneAssets assets = Instance.commonAssets;
        if (assets == null)
        {
            return null;
        }

        // Same first-match search, over UiPrefabs.
        for (int i = 0; i < assets.UiPrefabs.Length; i++)
        {
            if (assets.UiPrefabs[i].Key == assetName)
            {
                return assets.UiPrefabs[i].Prefab;
            }
        }

        return null;
    }

    /// <summary>
    /// One slot per ETextTable value below Num. A slot stays null until its load completes, and
    /// CoSetupMasterData does not finish until every slot is filled.
    /// </summary>
    private TextTable[] textTableList = new TextTable[(int)ETextTable.Num];

    private bool isBuiltInAssetReady = false;
    private bool isMasterDataReady = false;
    private bool isCommonAssetReady = false;

    private bool usesAssetBundle = false;

    // Private Variables -------------------------------------------------
    private SpriteSet[] SpriteSets;

    /// <summary>
    /// Indexed by (int)lang to get the suffix of language-dependent text assets, so its order must
    /// follow ETextLanguage.
    /// </summary>
    private static string[] languages = { "JPN" };
    private ETextLanguage lang = ETextLanguage.Japanese;

    /// <summary>
    /// Card text lists, each assigned by a loader callback started in CoSetupMasterData, which
    /// waits for all five before it finishes.
    /// </summary>
    private TextList cardTypeTextList = null;
    private TextList cardCategoryTextList = null;
    private TextList cardCategoryIconTextList = null;
    private TextList cardRarityTextList = null;
    private TextList cardRarityHelpTextList = null;

    // データベースたち
    private Machikoro.GameDatabase gameDatabase = null;
    private Machikoro.CardDatabase cardDatabase = null;
    private Machikoro.TownBaseDatabase townBaseDatabase = null;
    private Machikoro.DiceDatabase diceDatabase = null;
    private Machikoro.MiscItemDatabase miscItemDatabase = null;
    private Machikoro.FlagDatabase flagDatabase = null;
    private Machikoro.TeamFlagDatabase teamFlagDatabase = null;
    private Machikoro.BattleItemDatabase battleItemDataBase = null;
    private Machikoro.AIDatabase aiDatabase = null;
    private Machikoro.CardEvolveRecipeDatabase cardEvolveRecipeDatabase = null;
    private Machikoro.QuestDatabase questDatabase = null;
    private Machikoro.MissionDatabase missionDatabase = null;
    private Machikoro.RankingDatabase rankingDatabase = null;
    private Machikoro.TrainDatabase trainDatabase = null;
    private Machikoro.CarDatabase carDatabase = null;
    private BattleConfig battleConfig = null;
    private BattleLocalConfig battleLocalConfig = null;
    private Machikoro.TownNpcDatabase townNpcDatabase = null;
    private Machikoro.TownBuildingDatabase townBuildingDatabase = null;
    private Machikoro.TownNameSystemDatabase townNameSystemDatabase = null;
    private Tips.TipsDatabase tipsDatabase = null;
    private Tips.DownloadTipsDatabase downloadTipsDatabase = null;
    private Machikoro.TalkDatabase talkDatabase = null;
    private Machikoro.PlayerTitleDatabase playerTitleDatabase = null;
    private Machikoro.ChallengeDatabase challengeDataBase = null;
    private Machikoro.GameProgressDatabase gameProgressDatabase = null;
    private Machikoro.NpcDatabase npcDatabase = null;
    private Machikoro.ChatStampDatabase chatStampDataBase = null;
    private Machikoro.TeamDatabase teamDatabase = null;

    private string[] counterKeys;

    // ガシャデータベース
    private Machikoro.GachaDatabase gachaDatabase = null;

    /// <summary>
    /// Component of the CommonSceneAssets prefab; LoadCommonSceneAsset and LoadCommonSceneUIAsset
    /// search its prefab lists.
    /// </summary>
    private SceneAssets commonAssets = null;

    /// <summary>
    /// Each name is also a prefab name: CoSetupCommonAssets loads the prefab named after each value
    /// and stores its SpriteSet at the value's index, which the sprite-set getters read back.
    /// </summary>
    enum SpriteSetIndex
    {
        RarityIconsRight,
        RarityIconsCenter,
        RarityIconsLeft,
        CategoryIcons,
        TownDeckTypeIcons,
        TownDeckBgIcons,
        RankingLeagueIcons,
        RankingLeagueIconsResult,
        RankingLeagueIconsLong,
    }

    /// <summary>
    /// Built once for the whole program and looked up by ResourceType's integer value. Each entry
    /// supplies the integer or string mapping its getters use and creates only the cache kind they
    /// need; ClearCache skips the caches an entry leaves null.
    /// </summary>
    private static ResourceInfo[] ResourceInfoList = new ResourceInfo[]
    {
        new ResourceInfo() {
            ResourceType = ResourceType.AvatarIcon,
            IntToAssetName = (int avatarId) => string.Format("avatar{0:D4}_icon", avatarId),
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.AvatarBustImage,
            IntToAssetName = (int avatarId) => string.Format("avatar{0:D4}_bust_shot", avatarId),
            StringToAssetName = (string cardBid) => cardBid + "_bust_shot",
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.AvatarStandImage,
            StringToAssetName = (string fileName) => fileName,
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.CardModelPrefab,
            StringToAssetName = (string cardBid) => cardBid,
            PrefabCache = new Dictionary<string, GameObject>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.CardIcon,
            StringToAssetName = (string cardBid) => cardBid + "_icon",
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.CardIcons,
            StringToAssetName = (string cardBid) => cardBid + "_icon",
            SpritesCache = new Dictionary<string, Sprite[]>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.CardDetailImage,
            StringToAssetName = (string cardBid) => cardBid,
            SpritesCache = new Dictionary<string, Sprite[]>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.CardFloorTexture,
            IntToAssetName = (int floorTex) => Utils.ToString((BuildingControl.EFloorTex)floorTex),
            TextureCache = new Dictionary<string, Texture>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.DiceIcon,
            IntToAssetName = (int diceId) => string.Format("icon_dice{0:D3}", diceId),
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.DicePrefab,
            IntToAssetName = (int diceId) => {
                Machikoro.DiceData diceData = DiceDatabase.GetDiceData(diceId);
                // An id the dice database does not know falls back to dice 1, so unknown ids share
                // dice 1's prefab name and therefore its cache entry.
                if (diceData == null)
                {
                    diceData = DiceDatabase.GetDiceData(1);
                }
                return diceData.PrefabName;
            },
            PrefabCache = new Dictionary<string, GameObject>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.ItemIcon,
            StringToAssetName = (string itemFileName) => itemFileName,
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.Banner,
            StringToAssetName = (string itemFileName) => itemFileName,
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.QuestIcon,
            StringToAssetName = (string itemFileName) => itemFileName,
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.ChatStamp,
            StringToAssetName = (string itemFileName) => itemFileName,
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.TeamEmblem,
            StringToAssetName = (string itemFileName) => itemFileName,
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.DefaultSprite,
            StringToAssetName = (string itemFileName) => itemFileName,
            SpriteCache = new Dictionary<string, Sprite>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.DefaultSprites,
            StringToAssetName = (string itemFileName) => itemFileName,
            SpritesCache = new Dictionary<string, Sprite[]>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.DefaultPrefabs,
            StringToAssetName = (string itemFileName) => itemFileName,
            PrefabCache = new Dictionary<string, GameObject>(),
        },
        new ResourceInfo() {
            ResourceType = ResourceType.DefaultTexture,
            StringToAssetName = (string itemFileName) => itemFileName,
            TextureCache = new Dictionary<string, Texture>(),
        },
    };

    /// <summary>
    /// Loads what is needed before master data: the built-in audio assets, the text tables for
    /// built-in messages, URLs, local and web errors and download tips, and the download tips
    /// database.
    /// </summary>
    public IEnumerator CoSetupBuiltIn()
    {
        // After this setup call, each step yields one frame only when
        // Utils.CheckCoroutineReturnTiming returns true, so the work can be spread over frames.
        Utils.CheckCoroutineReturnTimingSetup();

        // 効果音関連読み込み
        yield return AudioManager.Instance.InitializeBuiltInAudioAssets();
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        // These loads are synchronous and use built-in resources, so each table is ready as soon
        // as its call returns.
        LoadTextTable(ETextTable.BuiltIn, true);
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        LoadTextTable(ETextTable.UrlList, true);
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        LoadTextTable(ETextTable.LocalError, true);
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        LoadTextTable(ETextTable.WebApiError, true);

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        LoadTextTable(ETextTable.DownloadTipsMessage, true);
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        // The database object is created even when no tips data exists, so DownloadTipsDatabase is
        // non-null after this coroutine and simply empty in that case.
        downloadTipsDatabase = new Tips.DownloadTipsDatabase();
        Tips.DownloadTipsData[] tipsData = GetBuildInMasterData<Tips.DownloadTipsData[]>("DownloadTipsData");
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        if (tipsData != null)
        {
            downloadTipsDatabase.RegisterTipses(tipsData);
            
            if (Utils.CheckCoroutineReturnTiming())
            {
                yield return null;
            }
        }

        isBuiltInAssetReady = true;
    }

    // マスターデータをロード
    public static T GetMasterData<T>(string masterDataName) where T : class
    {
        // Loads without the built-in flag; GetBuildInMasterData passes it instead.
        T data = GetMasterData<T>(masterDataName, false);
        return data;
    }

    public static T GetBuildInMasterData<T>(string masterDataName) where T : class
    {
        T data = GetMasterData<T>(masterDataName, true);
        return data;
    }

    private static T GetMasterData<T>(string masterDataName, bool isBuiltInResource) where T : class
    {
        // Requests SO plus the name, e.g. DownloadTipsData becomes SODownloadTipsData.
        SOBase smd = LoadAsset<SOBase>("SO" + masterDataName, isBuiltInResource);

        if (smd == null)
        {
            return default(T);
        }

        // The payload is cast with as, so a type mismatch gives null, just as an absent asset
        // does.
        T data = smd.BaseData as T;
        return data;
    }

    public IEnumerator CoSetupMasterData(bool force = false)
    {
        // Returns at once when master data is ready, unless force is set. With force, the tables,
        // lists and databases are loaded and rebuilt again, and IsMasterDataReady stays true
        // during the rerun.
        if (isMasterDataReady && !force)
        {
            yield break;
        }

        Utils.CheckCoroutineReturnTimingSetup();

        for (int i = 0; i < (int)ETextTable.Num; ++i)
        {
            // Starts one coroutine per text table without waiting; the wait for all of them comes
            // at the end of this method.
            StartCoroutine(LoadTextTableAsync((ETextTable)i));
            
            if (Utils.CheckCoroutineReturnTiming())
            {
                yield return null;
            }
        }

        // Text lists load the same way, each storing its result through a callback; the category
        // icon list uses the language-free loader.
        StartCoroutine(loadTextListAsync("TextListCardType", (textList) =>
        {
            cardTypeTextList = textList;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(loadTextListAsync("TextListCardCategory", (textList) =>
        {
            cardCategoryTextList = textList;
        }));
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(loadNoLangTextListAsync("TextListCardCategoryIcon", (textList) =>
        {
            cardCategoryIconTextList = textList;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(loadTextListAsync("TextListCardRarity", (textList) =>
        {
            cardRarityTextList = textList;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(loadTextListAsync("TextListCardRarityHelp", (textList) =>
        {
            cardRarityHelpTextList = textList;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        // データベース準備
        gameDatabase = new Machikoro.GameDatabase();
        // Fresh database objects must exist before any setup delegate runs, because the delegates
        // started below write into these fields.
        townBuildingDatabase = new Machikoro.TownBuildingDatabase();
        cardDatabase = new Machikoro.CardDatabase();
        townBaseDatabase = new Machikoro.TownBaseDatabase();
        diceDatabase = new Machikoro.DiceDatabase();
        miscItemDatabase = new Machikoro.MiscItemDatabase();
        flagDatabase = new Machikoro.FlagDatabase();
        teamFlagDatabase = new Machikoro.TeamFlagDatabase();
        battleItemDataBase = new Machikoro.BattleItemDatabase();
        challengeDataBase = new Machikoro.ChallengeDatabase();
        cardEvolveRecipeDatabase = new Machikoro.CardEvolveRecipeDatabase(); // クエスト
        npcDatabase = new Machikoro.NpcDatabase();
        questDatabase = new Machikoro.QuestDatabase();
        missionDatabase = new Machikoro.MissionDatabase();
        rankingDatabase = new Machikoro.RankingDatabase();
        trainDatabase = new Machikoro.TrainDatabase();
        carDatabase = new Machikoro.CarDatabase();
        townNpcDatabase = new Machikoro.TownNpcDatabase();
        townNameSystemDatabase = new Machikoro.TownNameSystemDatabase();
        aiDatabase = new Machikoro.AIDatabase();
        gachaDatabase = new Machikoro.GachaDatabase();
        tipsDatabase = new Tips.TipsDatabase();
        talkDatabase = new Machikoro.TalkDatabase();
        playerTitleDatabase = new Machikoro.PlayerTitleDatabase();
        gameProgressDatabase = new Machikoro.GameProgressDatabase();
        chatStampDataBase = new Machikoro.ChatStampDatabase();
        teamDatabase = new Machikoro.TeamDatabase();

        // マスターロード
        Machikoro.TeamEmblemDataBase[] emblemIconData = null;
        // The three emblem payloads are kept in locals by their setup delegates and handed to the
        // team database together once all three flags are set.
        Machikoro.TeamEmblemDataBase[] emblemBgData = null;
        Machikoro.TeamEmblemDataBase[] emblemFrameData = null;

        // hasSetupList covers every MasterData value, markers included, indexed by the enum's
        // integer value; a fresh array on each run means a forced rerun waits for everything
        // again.
        int numMasterData = Utils.EnumLength<MasterData>();
        bool[] hasSetupList = new bool[numMasterData];
        // Each entry runs as its own coroutine, so loads overlap and finish in any order; the
        // array order sets only the start order. An entry with a WaitUntil starts loading only
        // once those flags are true, so Cards loads after TownBuildingData and
        // CardBattleEffectTable are marked.
        MasterDataSetupInfo[] setupTable = new MasterDataSetupInfo[] {
            new MasterDataSetupInfo(MasterData.TownBuildingData, (data) => townBuildingDatabase.RegisterBuildings(data as Machikoro.TownBuildingData[])),
            new MasterDataSetupInfo(MasterData.GameConfig, (data) => gameDatabase.SetupGameConfig(data as Machikoro.GameConfig)),
            new MasterDataSetupInfo(MasterData.PlayerLevelTable, (data) => gameDatabase.SetupPlayerLevelTable(data as Machikoro.PlayerLevelData[])),
            new MasterDataSetupInfo(MasterData.CardBattleEffectTable, (data) => cardDatabase.SetupCardEffectData(data as Machikoro.CardEffectData[])),
            new MasterDataSetupInfo(MasterData.Cards, (data) => cardDatabase.SetupCardData(data as Machikoro.CardData[]), new WaitUntil(() => hasSetupList[(int)MasterData.TownBuildingData] && hasSetupList[(int)MasterData.CardBattleEffectTable])),
            new MasterDataSetupInfo(MasterData.CardLevelExpTable, (data) => cardDatabase.SetupLevelExpTable(data as Machikoro.CardLevelExpList[])),
            new MasterDataSetupInfo(MasterData.CardLevelParamTable, (data) => cardDatabase.SetupLevelParamTable(data as Machikoro.CardLevelTypeParam[])),
            new MasterDataSetupInfo(MasterData.CardTownGoldTable, (data) => cardDatabase.SetupTownGoldTable(data as Machikoro.CardTownGoldList[])),
            new MasterDataSetupInfo(MasterData.CardCharaAdvanceDataList, (data) => cardDatabase.SetupCharaAdvanceDataList(data as Machikoro.CardCharaAdvanceData[])),
            new MasterDataSetupInfo(MasterData.CardCategorySortKey, (data) => cardDatabase.SetupCategorySortKeys(data as Machikoro.CardCategorySortKey[])),
            new MasterDataSetupInfo(MasterData.TownBases, (data) => townBaseDatabase.Setup(data as Machikoro.TownBaseData[])),
            new MasterDataSetupInfo(MasterData.Dice, (data) => diceDatabase.Setup(data as Machikoro.DiceData[])),
            new MasterDataSetupInfo(MasterData.Items, (data) => miscItemDatabase.Setup(data as Machikoro.MiscItemData[])),
            new MasterDataSetupInfo(MasterData.Flags, (data) => flagDatabase.Setup(data as Machikoro.FlagData[])),
            new MasterDataSetupInfo(MasterData.TeamFlags, (data) => teamFlagDatabase.Setup(data as Machikoro.TeamFlagData[])),
            new MasterDataSetupInfo(MasterData.BattleItem, (data) => battleItemDataBase.Setup(data as Machikoro.BattleItemData[])),
            new MasterDataSetupInfo(MasterData.Challenge, (data) => challengeDataBase.Setup(data as Machikoro.ChallengeData[])), // バトル
            new MasterDataSetupInfo(MasterData.CardEvolveRecipes, (data) => cardEvolveRecipeDatabase.Setup(data as Machikoro.CardEvolveRecipe[])), // クエスト
            new MasterDataSetupInfo(MasterData.NpcData, (data) => npcDatabase.RegisterData(data as Machikoro.NpcData[])), // クエスト
            new MasterDataSetupInfo(MasterData.QuestGroups, (data) => questDatabase.RegisterQuestGroups(data as Machikoro.QuestGroupData[])), // クエスト
            new MasterDataSetupInfo(MasterData.Quests, (data) => questDatabase.RegisterQuests(data as Machikoro.QuestData[])), // クエスト
            new MasterDataSetupInfo(MasterData.QuestRewards, (data) => questDatabase.RegisterQuestRewards(data as Machikoro.QuestRewardData[])), // クエスト
            new MasterDataSetupInfo(MasterData.QuestNpcs, (data) => questDatabase.RegisterNpcs(data as Machikoro.QuestNpc[]), new WaitUntil(() => hasSetupList[(int)MasterData.NpcDatabaseText])), // クエスト
            new MasterDataSetupInfo(MasterData.QuestDecks, (data) => questDatabase.RegisterDecks(data as Machikoro.DeckData[])), // クエスト
            new MasterDataSetupInfo(MasterData.QuestNpcList, (data) => questDatabase.RegisterNpcIdLists(data as Machikoro.QuestNpcIdList[])), // クエスト
            new MasterDataSetupInfo(MasterData.MissionMain, (data) => missionDatabase.SetupMainMission(data as Machikoro.MissionData[])), // ミッション
            new MasterDataSetupInfo(MasterData.MissionDaily, (data) => missionDatabase.SetupDailyMission(data as Machikoro.MissionData[])), // ミッション
            new MasterDataSetupInfo(MasterData.MissionLimited, (data) => missionDatabase.SetupLimitedMission(data as Machikoro.MissionData[])), // ミッション
            new MasterDataSetupInfo(MasterData.Ranking, (data) => rankingDatabase.RegisterRankingData(data as Machikoro.RankingData[])), // ランキング_データ
            new MasterDataSetupInfo(MasterData.TownTrains, (data) => trainDatabase.Setup(data as Machikoro.TrainData[])), // 街
            new MasterDataSetupInfo(MasterData.TownCars, (data) => carDatabase.Setup(data as Machikoro.CarData[])), // 街
            new MasterDataSetupInfo(MasterData.AI, (data) => aiDatabase.SetupAIData(data as Machikoro.AIData[])), // AIデータベース
            new MasterDataSetupInfo(MasterData.MagicCardTrigger, (data) => aiDatabase.SetupMagicCardTriggerData(data as Machikoro.MagicCardTriggerData[])), // AIデータベース
            new MasterDataSetupInfo(MasterData.BattleConfig, (data) => battleConfig = data as BattleConfig),
            new MasterDataSetupInfo(MasterData.BattleLocalConfig, (data) => battleLocalConfig = data as BattleLocalConfig), // クイックバトル用設定
            new MasterDataSetupInfo(MasterData.GachaTutorial, (data) => gachaDatabase.SetupTutorialGachaProducts(data as Machikoro.GachaDatabase.GachaList)), // ガシャ
            new MasterDataSetupInfo(MasterData.TownBuildingTypeData, (data) => townNpcDatabase.RegisterBuildingTypes(data as Machikoro.TownBuildingTypeData[])), // 街
            new MasterDataSetupInfo(MasterData.TownCarData, (data) => townNpcDatabase.RegisterCars(data as Machikoro.TownNpcData[])), // 街
            new MasterDataSetupInfo(MasterData.TownNameSystemStyleDataA, (data) => townNameSystemDatabase.RegisterStyleA(data as Machikoro.TownStyleData[])),
            new MasterDataSetupInfo(MasterData.TownNameSystemStyleDataB, (data) => townNameSystemDatabase.RegisterStyleB(data as Machikoro.TownStyleData[])),
            new MasterDataSetupInfo(MasterData.TownNameSystemSymbolData, (data) => townNameSystemDatabase.RegisterSymbolName(data as Machikoro.TownSymbolNameData[])),
            new MasterDataSetupInfo(MasterData.TownNameData, (data) => townNameSystemDatabase.RegisterTownName(data as Machikoro.TownNameData[])),
            new MasterDataSetupInfo(MasterData.TipsData, (data) => tipsDatabase.RegisterTipses(data as Tips.TipsData[])),
            new MasterDataSetupInfo(MasterData.TalkData, (data) => talkDatabase.RegisterData(data as Machikoro.TalkData[])),
            new MasterDataSetupInfo(MasterData.PlayerTitle, (data) => playerTitleDatabase.Setup(data as Machikoro.PlayerTitleData[])),
            new MasterDataSetupInfo(MasterData.GameProgressData, (data) => gameProgressDatabase.RegisterData(data as Machikoro.GameProgressData[])),
            new MasterDataSetupInfo(MasterData.ChatStamp, (data) => chatStampDataBase.Setup(data as Machikoro.ChatStampData[])),
            new MasterDataSetupInfo(MasterData.TeamCards, (data) => teamDatabase.Setup(data as Machikoro.TeamCard[])),
            new MasterDataSetupInfo(MasterData.TeamEmblemIcon, (data) => emblemIconData = data as Machikoro.TeamEmblemDataBase[]),
            new MasterDataSetupInfo(MasterData.TeamEmblemBG, (data) => emblemBgData = data as Machikoro.TeamEmblemDataBase[]),
            new MasterDataSetupInfo(MasterData.TeamEmblemFrame, (data) => emblemFrameData = data as Machikoro.TeamEmblemDataBase[]),
            new MasterDataSetupInfo(MasterData.CounterKeys, (data) => counterKeys = data as string[]),
        };

        Action<MasterData> finishCallback = (master) =>
        {
            // Shared by every setup coroutine and by the text-update steps below to mark a value
            // as done.
            hasSetupList[(int)master] = true;
        };

        for(int i = 0; i < setupTable.Length; i++)
        {
            var setup = setupTable[i];

            // The started coroutines are not awaited here; the flag loop at the end of the method
            // waits for them.
            StartCoroutine(SetupMasterDataAsync(setup.Master, setup.Setup, finishCallback, setup.WaitUntil));
            
            if (Utils.CheckCoroutineReturnTiming())
            {
                yield return null;
            }
        }

        // DB終わったらテキスト反映
        StartCoroutine(new WaitUntil(() => {
            // A WaitUntil started as a coroutine checks its predicate once per frame until it
            // returns true. The while acts as an if: while an input is missing it returns false.
            // The first time all inputs are present, it pushes the texts into the card database,
            // marks CardDatabaseText and returns true, so UpdateText runs once.
            while (!hasSetupList[(int)MasterData.Cards] || CardTypeTextList == null || CardCategoryTextList == null || CardCategoryIconTextList == null || GetTextTable(ETextTable.CardName) == null || GetTextTable(ETextTable.CardSubName) == null || GetTextTable(ETextTable.CardHelp) == null || GetTextTable(ETextTable.QuestMapTime) == null || GetTextTable(ETextTable.CardIllustratorName) == null || GetTextTable(ETextTable.CardVoiceActorName) == null)
            { 
                return false;
            }

            cardDatabase.UpdateText();

            finishCallback(MasterData.CardDatabaseText);
            
            return true;
        }));
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(new WaitUntil(() => {
            // Same polling pattern for town bases, which need their master data plus the name,
            // help and theme name tables.
            while ( !hasSetupList[(int)MasterData.TownBases] || GetTextTable(ETextTable.TownBaseName) == null || GetTextTable(ETextTable.TownBaseHelp) == null || GetTextTable(ETextTable.TownBaseThemeName) == null )
            { 
                return false;
            }

            townBaseDatabase.UpdateText();

            finishCallback(MasterData.TownBaseDatabaseText);
            
            return true;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(new WaitUntil(() => { 
            // Dice texts need the dice master data and the dice name and help tables.
            while (!hasSetupList[(int)MasterData.Dice] || GetTextTable(ETextTable.DiceName) == null || GetTextTable(ETextTable.DiceHelp) == null) { 
                return false;
            } 
            diceDatabase.UpdateText();

            finishCallback(MasterData.DiceDatabaseText);
            
            return true;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(new WaitUntil(() => { 
            // Item texts need the item master data and the item name and help tables.
            while (!hasSetupList[(int)MasterData.Items] || GetTextTable(ETextTable.ItemName) == null || GetTextTable(ETextTable.ItemHelp) == null) { 
                return false;
            } 
            miscItemDatabase.UpdateText();

            finishCallback(MasterData.MiscItemDatabaseText);
            
            return true;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(new WaitUntil(() => { 
            // Battle item texts need the battle item master data and the battle item name and help
            // tables.
            while (!hasSetupList[(int)MasterData.BattleItem] || GetTextTable(ETextTable.BattleItemName) == null || GetTextTable(ETextTable.BattleItemHelp) == null) { 
                return false;
            } 
            battleItemDataBase.UpdateText();

            finishCallback(MasterData.BattleItemDatabaseText);
            
            return true;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(new WaitUntil(() => { 
            // Challenge texts need only the challenge master data and the challenge name table.
            while (!hasSetupList[(int)MasterData.Challenge] || GetTextTable(ETextTable.ChallengeName) == null) { 
                return false;
            } 
            challengeDataBase.UpdateText();

            finishCallback(MasterData.ChallengeDataBaseText);
            
            return true;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(new WaitUntil(() => { 
            // NPC texts; the NpcDatabaseText marker raised here also releases the QuestNpcs load,
            // which waits on it in the setup table.
            while (!hasSetupList[(int) MasterData.NpcData] || GetTextTable(ETextTable.NpcName) == null) { 
                return false;
            } 
            npcDatabase.UpdateText();

            finishCallback(MasterData.NpcDatabaseText);
            
            return true;
        }));
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(new WaitUntil(() => { 
            // Quest texts need the quest group and quest data and the quest tables, and also the
            // card name and NPC name tables.
            while (!hasSetupList[(int) MasterData.QuestGroups] || !hasSetupList[(int) MasterData.Quests] || GetTextTable(ETextTable.QuestGroupTitle) == null || GetTextTable(ETextTable.QuestTitle) == null || GetTextTable(ETextTable.QuestContent) == null || GetTextTable(ETextTable.CardName) == null || GetTextTable(ETextTable.NpcName) == null) { 
                return false;
            } 
            questDatabase.UpdateText();

            finishCallback(MasterData.QuestDatabaseText);
            
            return true;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(new WaitUntil(() => { 
            // Mission texts need all three mission kinds and the twelve title, content, cleared
            // content and condition tables for them.
            while (!hasSetupList[(int) MasterData.MissionMain] || !hasSetupList[(int) MasterData.MissionDaily] || !hasSetupList[(int) MasterData.MissionLimited] || GetTextTable(ETextTable.MissionMainTitle) == null || GetTextTable(ETextTable.MissionMainContent) == null || GetTextTable(ETextTable.MissionMainClearedContent) == null || GetTextTable(ETextTable.MissionMainCondition) == null || GetTextTable(ETextTable.MissionDailyTitle) == null || GetTextTable(ETextTable.MissionDailyContent) == null || GetTextTable(ETextTable.MissionDailyClearedContent) == null || GetTextTable(ETextTable.MissionDailyCondition) == null || GetTextTable(ETextTable.MissionLimitedTitle) == null || GetTextTable(ETextTable.MissionLimitedContent) == null || GetTextTable(ETextTable.MissionLimitedClearedContent) == null || GetTextTable(ETextTable.MissionLimitedCondition) == null) { 
                return false;
            } 
            missionDatabase.UpdateText();

            finishCallback(MasterData.MissionDatabaseText);
            
            return true;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        StartCoroutine(new WaitUntil(() =>
        {
            // Emblem setup needs no text; it waits only for the three emblem payloads.
            while (!hasSetupList[(int)MasterData.TeamEmblemIcon] || !hasSetupList[(int)MasterData.TeamEmblemBG] || !hasSetupList[(int)MasterData.TeamEmblemFrame])
            {
                return false;
            }
            teamDatabase.SetupEmblem(emblemIconData, emblemBgData, emblemFrameData);

            finishCallback(MasterData.TeamDatabaseSetupEmblem);

            return true;
        }));

        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }


        // From here the coroutine waits frame by frame: first for every text table slot, then for
        // each card text list, then for every hasSetupList flag, including the markers raised by
        // the steps above.
        for(int i = 0; i < (int)ETextTable.Num; ++i)
        {
            while(textTableList[i] == null)
            {
                yield return null;
            }
        }

        while (CardTypeTextList == null)
        {
            yield return null;
        }
        while (CardCategoryTextList == null)
        {
            yield return null;
        }
        while (CardCategoryIconTextList == null)
        {
            yield return null;
        }
        while (CardRarityTextList == null)
        {
            yield return null;
        }
        while (CardRarityHelpTextList == null)
        {
            yield return null;
        }

        for(int i = 0; i < hasSetupList.Length; i++)
        {
            while(!hasSetupList[i])
            {
                yield return null;
            }
        }

        // The flag is raised before the view model is told, so handlers of OnMasterDataSetup
        // already see IsMasterDataReady as true.
        isMasterDataReady = true;
        Machikoro.MachikoroClient.ViewModel.OnMasterDataSetup();
        
        Utils.CheckCoroutineReturnTiming();
    }

    public IEnumerator CoSetupCommonAssets(bool force = false)
    {
        // Returns at once when the common assets are already loaded, unless force is set.
        if (isCommonAssetReady && !force)
        {
            yield break;
        }

        Utils.CheckCoroutineReturnTimingSetup();

        // One sprite set per SpriteSetIndex value, each taken from a prefab of the same name; an
        // absent prefab leaves its slot null.
        int num = Utils.EnumLength<SpriteSetIndex>();

        SpriteSets = new SpriteSet[num];

        for (int i = 0; i < num; ++i)
        {
            // The enum name is the prefab name, so index 3 loads CategoryIcons.
            string prefabName = ((SpriteSetIndex)i).ToString();
            GameObject prefab = LoadPrefab(prefabName);
            if (prefab != null)
            {
                SpriteSets[i] = prefab.GetComponent<SpriteSet>();
                
                if (Utils.CheckCoroutineReturnTiming())
                {
                    yield return null;
                }
            }
        }
        
        // The common scene asset prefab loads asynchronously. The loop yields first, then asks for
        // the asset, and stops once the asset is there or the request reports done.
        var req = LoadAssetAsync<GameObject>("CommonSceneAssets");

        GameObject commonAssetPrefab = null;

        while (commonAssetPrefab == null)
        {
            yield return null;
            
            commonAssetPrefab = req.GetAsset<GameObject>();

            if (req.IsDone)
            {
                break;
            }
        }

        // The SceneAssets component supplies the ScenePrefabs and UiPrefabs lists that
        // LoadCommonSceneAsset and LoadCommonSceneUIAsset search.
        commonAssets = commonAssetPrefab.GetComponent<SceneAssets>();
        
        if (Utils.CheckCoroutineReturnTiming())
        {
            yield return null;
        }

        isCommonAssetReady = true;
        
        Utils.CheckCoroutineReturnTiming();
    }

    public static void PreLoadBundleWithAsset(string assetName, bool dontClear = false, bool addToCount = false)
    {
        if (string.IsNullOrEmpty(assetName))
            return;
    }

    public static void PreLoadSceneAssets(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
            return;
    }

    public static bool IsBundleWithAssetLoaded(string assetName)
    {
        if (string.IsNullOrEmpty(assetName))
            return false;

        return true;
    }

    public static int GetBundleLoadingCount()
    {
        if (AssetBundles.AssetBundleManager.IsEnableAssetBundleManager())
        {
            return 0;
        }

        return 0;
    }
    
    public static T LoadResource<T>(string resource) where T : UnityEngine.Object
    {
        return Resources.Load<T>(resource);
    }

    public static ResourceRequest LoadResourceAsync<T>(string resource) where T : UnityEngine.Object
    {
        return Resources.LoadAsync<T>(resource);
    }

    public static T LoadAsset<T>(string resource, bool isBuiltInResource = false) where T : UnityEngine.Object
    {
        // An empty or null name returns null before either source is tried.
        if (string.IsNullOrEmpty(resource))
        {
            return (T)(UnityEngine.Object)null;
        }

        // When the asset-bundle manager is enabled, its non-null result is returned. A null from
        // it, or a disabled manager, falls through to Resources.Load, so an asset in both places
        // comes from the bundle.
        if (AssetBundles.AssetBundleManager.IsEnableAssetBundleManager())
        {
            T result = AssetBundles.AssetBundleManager.LoadAssetFromBundle<T>(resource);

            if (result != null)
            {
                return result;
            }
        }

        return LoadResource<T>(resource);
    }

    public static T LoadScriptableObject<T>(string resource, bool isBuiltInResource = false) where T : class
    {
        // Prefixes SO, so TextCommonJPN requests SOTextCommonJPN, and extracts the payload with
        // GetData; an absent asset gives null.
        SOBase smd = LoadAsset<SOBase>("SO" + resource, isBuiltInResource);

        if (smd != null)
        {
            return smd.GetData<T>();
        }

        return null;
    }

    /// <summary>
    /// Same bundle-then-Resources order as LoadAsset, but returns every asset of type T under the
    /// name, which is how sprite sheets are read as arrays.
    /// </summary>
    static T[] LoadAssetAll<T>(string resource, bool isBuiltInResource = false) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(resource))
        {
            return null;
        }

        if (AssetBundles.AssetBundleManager.IsEnableAssetBundleManager())
        {
            T[] result = AssetBundles.AssetBundleManager.LoadAllAssetsFromBundle<T>(resource);
            if (result != null)
            {
                return result;
            }
        }

        return Resources.LoadAll<T>(resource);
    }

    /// <summary>
    /// Wraps either the bundle request or a Resources.LoadAsync request in a ResourceWrapper,
    /// preferring the bundle when the manager is enabled and returns a request; the result is null
    /// for an empty name or when no request was made.
    /// </summary>
    public static ResourceWrapper LoadAssetAsync<T>(string resource, bool isBuiltInResource = false) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(resource))
        {
            return null;
        }

        if (AssetBundles.AssetBundleManager.IsEnableAssetBundleManager())
        {
            UnityEngine.AssetBundleRequest result = AssetBundles.AssetBundleManager.LoadAssetFromBundleAsync<T>(resource);

            if (result != null)
            {
                return new ResourceWrapper(result);
            }
        }

        var resourceRequest = LoadResourceAsync<T>(resource);
        
        if (resourceRequest != null)
        {
            return new ResourceWrapper(resourceRequest);
        }

        return null;
    }

    public static void UnloadNonPersistantBundles(bool full, string prevSceneName, string nextSceneName)
    {
    }

    // アセットバンドルの開発者情報（AdditionalInfoList の JSON）の URL. ダウンロード先のプラットフォームフォルダにある.
    public static string AssetBundleDeveloperConfigUrl
    {
        get { return Machikoro.MachikoroClient.ViewModel.GetAssetBundleUrl("developer_config.json"); }
    }
}
