/*
 * Records tutorial and quest progress steps, plus review points, as analytics events. Each public
 * recorder maps a game event to a numeric step code. For example, a quest id and round become one
 * Tutorial value. The helpers append the code as "prefix_code" to a static two-slot buffer. Some
 * steps also send a fixed LTV id through FoxPlugin. Once-only events are guarded by bits in the
 * local save model's AnalysisFlags. Update starts the ExecKpiProgress coroutine for the slot that
 * idx selects, once that slot holds text.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using LitJson;
using Machikoro.Model;
using Machikoro;

// アナリティクス
public partial class AnalysisManager : EngineSingleton<AnalysisManager>
{
	/// <summary>
	/// Quest ids that the recorders compare against their int questId argument after a cast. An id
	/// that is not listed here matches no case, so nothing is recorded for it.
	/// </summary>
	private enum QuestId
	{
		Tutorial1	= 10001,
		Tutorial2	= 10002,
		Tutorial3	= 10003,
		Tutorial4	= 10004,
		Quest1_1	= 10010001,
		Quest1_2	= 10010002,
		Quest1_3	= 10010003,
	}

	/// <summary>
	/// Card ids that BuildCard compares against its cardId argument. Any other card built during a
	/// tutorial records nothing.
	/// </summary>
	private enum CardId
	{
		Bakery		= 2001,		// パン屋
		WheatField	= 1001,		// 麦畑
		Cafe		= 3004,		// カフェ
		FlowerBed	= 1011,		// 花壇
	}

	/// <summary>
	/// Step codes written after "tutorial_" into the request buffer. The values rise in steps of
	/// 100, in the order the steps happen. For example, the first Tutorial 1 dice roll is written
	/// as "tutorial_1000".
	/// </summary>
	public enum Tutorial
	{
		Start = 100,				// チュートリアル開始
		Agree = 200,				// 使用許諾バナー
		Avatar2 = 400,				// アバター設定
		Name2 = 600,				// 名前設定
		Name3 = 700,				// 名前設定　名前入力
		Tutorial1_1 = 800,			// チュートリアル１　マチ子
		Tutorial1_2 = 900,			// チュートリアル１　バトル開始
		Tutorial1_3 = 1000,			// チュートリアル１　ダイスロール１
		Tutorial1_4 = 1100,			// チュートリアル１　スタートボタン１
		Tutorial1_5 = 1200,			// チュートリアル１　パン屋 建設
		Tutorial1_6 = 1300,			// チュートリアル１　ダイスロール２
		Tutorial1_7 = 1400,			// チュートリアル１　スタートボタン２
		Tutorial1_8 = 1500,			// チュートリアル１　麦畑　建設
		Tutorial1_9 = 1600,			// チュートリアル１　ダイスロール３
		Tutorial1_10 = 1700,		// チュートリアル１　スタートボタン３
		Tutorial1_11 = 1800,		// チュートリアル１　ランドマーク前
		Tutorial1_12 = 1900,		// チュートリアル１　バトル終了
		Tutorial2_1 = 2000,			// チュートリアル２　開始前確認
		Tutorial2_2 = 2100,			// チュートリアル２　開始
		Tutorial2_3 = 2200,			// チュートリアル２　バトル開始
		Tutorial2_4 = 2300,			// チュートリアル２　ダイスロール１
		Tutorial2_5 = 2400,			// チュートリアル２　カフェ 建設
		Tutorial2_6 = 2500,			// チュートリアル２　ダイスロール２
		Tutorial2_7 = 2600,			// チュートリアル２　ターンを終了
		Tutorial2_8 = 2700,			// チュートリアル２　ランドマーク前
		Tutorial2_9 = 2800,			// チュートリアル２　バトル終了
		Tutorial3_1 = 2900,			// チュートリアル３　開始前確認
		Tutorial3_2 = 3000,			// チュートリアル３　開始
		Tutorial3_3 = 3100,			// チュートリアル３　ダイスロール１
		Tutorial3_4 = 3200,			// チュートリアル３　ダイスロール２
		Tutorial3_5 = 3300,			// チュートリアル３　ダイスロール３
		Tutorial3_6 = 3400,			// チュートリアル３　ランドマーク前
		Tutorial3_7 = 3500,			// チュートリアル３　バトル終了
		Tutorial4_1 = 3600,			// チュートリアル４　開始前確認
		Tutorial4_2 = 3700,			// チュートリアル４　開始
		Tutorial4_3 = 3800,			// チュートリアル４　ドラッグ
		Tutorial4_4 = 3900,			// チュートリアル４　ダイスロール１
		Tutorial4_5 = 4000,			// チュートリアル４　花壇 建設
		Tutorial4_6 = 4100,			// チュートリアル４　ドラッグ２
		Tutorial4_7 = 4200,			// チュートリアル４　奇跡
		Tutorial4_8 = 4300,			// チュートリアル４　ランドマーク前
		Tutorial4_9 = 4400,			// チュートリアル４　バトル終了
		Tutorial4_10 = 4500,		// チュートリアル４　ダイヤ５０
		Tutorial4_11 = 4600,		// チュートリアル４　子供への愛の形ガチャ
		Tutorial4_12 = 4700,		// チュートリアル４　子供への愛の形１回ボタン
		Tutorial4_13 = 4800,		// チュートリアル４　完了
		Quest1_1_1 = 4900,			// タブクエ１−１　バトル開始
		Quest1_1_2 = 5000,			// タブクエ１−１　ランドマーク前
		Quest1_1_3 = 5100,			// タブクエ１−１　バトル終了
		Quest1_2_1 = 5200,			// タブクエ１−２　バトル開始
		Quest1_2_2 = 5300,			// タブクエ１−２　ランドマーク前
		Quest1_2_3 = 5400,			// タブクエ１−２　バトル終了
		Quest1_2_4 = 5500,			// タブクエ１−２　ホーム→カード
		Quest1_2_5 = 5600,			// タブクエ１−２　カード強化
		Quest1_2_6 = 5700,			// タブクエ１−２　ごうか実行
		Quest1_2_7 = 5800,			// タブクエ１−２　ごうか完了
		Quest1_3_1 = 5900,			// タブクエ１−３　バトル開始
		Quest1_3_2 = 6000,			// タブクエ１−３　カードダイアログ
		Quest1_3_3 = 6100,			// タブクエ１−３　マジックポイントを獲得する
		Quest1_3_4 = 6200,			// タブクエ１−３　バトル終了
		Quest1_3_5 = 6300,			// タブクエ１−３　ダイヤ１００
		Quest2_1_1 = 6400,			// タブクエ２−１　インフォ終わる
		Quest2_1_2 = 6500,			// タブクエ２−１　ログボ終わる
        RankingBattle = 6600,		// ランク戦に出る
	}

	/// <summary>
	/// Codes written after "review_" into the request buffer. ReviewPoint translates
	/// Machikoro.ReviewPoint values into these codes, which are separate from that enum's own
	/// values.
	/// </summary>
	public enum ReviewPoint_
	{
		BeforeChapter1 = 100,	// チュートリアル-１開始直前
		AfterChapter1Gacha = 200,	// 第一話完了直後　ガチャ
		AfterChapter2 = 300,	// チュートリアル２完了直後
		FirstRankingBattleWin = 400,	// 一度目のランキングバトルに勝利
		Lv10 = 500,	// 名々蔵のレベル10到達
		Lv20 = 600,	// 名々蔵のレベル20到達
		RankC = 700,	// ランクCに到達
	}

    // チュートリアルフラグ
    private enum FlagId
    {
        /// <summary>
        /// Each value is a bit position in LocalSaveModel.AnalysisFlags. Tutorial4_3 is bit 0, and
        /// RankingBattle, the fifth value, is bit 4, which is mask 16.
        /// </summary>
        Tutorial4_3 = 0,			// チュートリアル４　ドラッグ
        Tutorial4_6,				// チュートリアル４　ドラッグ２
        Quest2_1_1,					// タブクエ２−１　インフォ終わる
        Quest2_1_2,					// タブクエ２−１　ログボ終わる
        RankingBattle,				// ランク戦に出る
    }

    /// <summary>
    /// Prefixes that Set puts before each code, so tutorial steps and review points can be told
    /// apart in the same buffer.
    /// </summary>
    private const string tutorialStr = "tutorial";
    private const string reviewStr = "review";

    /// <summary>
    /// Built once in Awake with a JSON content type and a Client-Version entry.
    /// </summary>
    private Dictionary<string, string> headers;

    void Awake()
    {
        headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json; charset=utf-8");
        headers.Add("Client-Version", string.Empty);
        // request, busy and idx are static, so this resets the buffer shared by every caller of
        // the static recorders. Resetting busy and idx to 0 makes Update watch slot 0 first.
        for(int i = 0;i < request.Length; i++)
        {
            request[i] = null;
        }
        busy = 0;
        idx = 0;
    }
    /// <summary>
    /// Starts a send only when the current slot holds data and busy points at that same slot, so at
    /// most one coroutine runs per filled slot; events wait until the version check gives the API host.
    /// </summary>
    void Update()
    {
        if(request[idx] != null && busy == idx && !string.IsNullOrEmpty(MachikoroClient.ViewModel.HostAp))
        {
            StartCoroutine(ExecKpiProgress());
        }
    }

    /// <summary>
    /// Two pending event strings. A null slot has nothing queued, and the first Set into it
    /// replaces the null with text.
    /// </summary>
    private static string[] request = new string[2];
    /// <summary>
    /// Update starts a send only while busy equals idx.
    /// </summary>
    private static int busy;
    /// <summary>
    /// The slot that Set appends to.
    /// </summary>
    private static int idx;

    /// <summary>
    /// Returns true, so every recorder gated on it always reaches its switch.
    /// </summary>
    private static bool IsTutorial
    {
        get
        {
		return true;
        }
    }

    /// <summary>
    /// Ignores progress and returns true, so CloseInfo and CloseLoginBonus are gated only by their
    /// flags.
    /// </summary>
    private static bool CheckTutorial(TutorialProgress progress)
    {
		return true;
    }

    private static bool CheckFlag(FlagId flagId)
    {
        // Tests one bit. For RankingBattle (4), 1UL << 4 = 16, so the check is true once bit 16 of
        // AnalysisFlags is set.
        return (MachikoroClient.ViewModel.LocalSaveModel.AnalysisFlags & ((ulong)1 << (int)flagId)) != 0;
    }

    private static void SetFlag(FlagId flagId, bool save = true)
    {
        // The & 63 keeps the shift count within the 64 bits of a ulong.
        MachikoroClient.ViewModel.LocalSaveModel.AnalysisFlags |= (ulong)1 << ((int)flagId & 63);
        // By default the change is written out at once through SaveSaveModel. Passing false leaves
        // only the in-memory flag set.
        if(save)
        {
            MachikoroClient.Instance.SaveSaveModel();
        }
    }

    /// <summary>
    /// Public entry point gated by IsTutorial. The recorders below call _set directly because they
    /// have already checked the gate.
    /// </summary>
    public static void Set(Tutorial id)
    {
        if (IsTutorial)
        {
            _set(id);
        }
    }

    private static void _set(Tutorial id)
    {
        // Appends the step to the buffer before any LTV send, so every step is buffered even when
        // SendFox sends nothing for it.
        Set(tutorialStr, (int)id);
        SendFox( id );
    }

    public static void Start()
    {
        Set(Tutorial.Start);
    }

    public static void Agree()
    {
        Set(Tutorial.Agree);
    }

    public static void Avatar2()
    {
        Set(Tutorial.Avatar2);
    }

    public static void PlayerName2()
    {
        Set(Tutorial.Name2);
    }

    public static void PlayerName3()
    {
        Set(Tutorial.Name3);
    }

    public static void Machiko()
    {
        Set(Tutorial.Tutorial1_1);
    }

    /// <summary>
    /// Only Tutorial 2 to 4 have a ready screen step. Tutorial 1 and the Quest ids record nothing
    /// here.
    /// </summary>
    public static void QuestReady(int questId)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial2:
                    _set(Tutorial.Tutorial2_1);         // チュートリアル２　開始前確認
                    break;
                case QuestId.Tutorial3:
                    _set(Tutorial.Tutorial3_1);         // チュートリアル３　開始前確認
                    break;
                case QuestId.Tutorial4:
                    _set(Tutorial.Tutorial4_1);         // チュートリアル４　開始前確認
                    break;
            }
        }
    }

    public static void QuestStart(int questId)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial2:
                    _set(Tutorial.Tutorial2_2);         // チュートリアル２　開始
                    break;
                case QuestId.Tutorial3:
                    _set(Tutorial.Tutorial3_2);         // チュートリアル３　開始
                    break;
                case QuestId.Tutorial4:
                    _set(Tutorial.Tutorial4_2);         // チュートリアル４　開始
                    break;
                case QuestId.Quest1_1:
                    _set(Tutorial.Quest1_1_1);          // タブクエ１−１　バトル開始
                    break;
                case QuestId.Quest1_2:
                    _set(Tutorial.Quest1_2_1);          // タブクエ１−２　バトル開始
                    break;
                case QuestId.Quest1_3:
                    _set(Tutorial.Quest1_3_1);          // タブクエ１−３　バトル開始
                    break;
            }
        }
    }

    public static void BattleStart(int questId, bool isRankingBattle)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial1:
                    _set(Tutorial.Tutorial1_2);         // チュートリアル１　バトル開始
                    break;
                case QuestId.Tutorial2:
                    _set(Tutorial.Tutorial2_3);         // チュートリアル２　バトル開始
                    break;
            }
        }

        // ランク戦の最初のバトル！！
        if(isRankingBattle && !CheckFlag(FlagId.RankingBattle))
        {
            _set(Tutorial.RankingBattle);
            SetFlag(FlagId.RankingBattle);
        }
    }

    public static void BuildLandmark(int questId)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial1:
                    _set(Tutorial.Tutorial1_11);        // チュートリアル１　ランドマーク前
                    break;
                case QuestId.Tutorial2:
                    _set(Tutorial.Tutorial2_8);         // チュートリアル２　ランドマーク前
                    break;
                case QuestId.Tutorial3:
                    _set(Tutorial.Tutorial3_6);         // チュートリアル３　ランドマーク前
                    break;
                case QuestId.Tutorial4:
                    _set(Tutorial.Tutorial4_8);         // チュートリアル４　ランドマーク前
                    break;
                case QuestId.Quest1_1:
                    _set(Tutorial.Quest1_1_2);          // タブクエ１−１　ランドマーク前
                    break;
                case QuestId.Quest1_2:
                    _set(Tutorial.Quest1_2_2);          // タブクエ１−２　ランドマーク前
                    break;
            }
        }
    }

    public static void BuildCard(int questId, int round, int cardId)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial1:
                    // The round decides the step, not the card. Building either Bakery or
                    // WheatField in round 1 records Tutorial1_5, and building either in round 2
                    // records Tutorial1_8. Other rounds record nothing.
                    if (cardId == (int)CardId.Bakery || cardId == (int)CardId.WheatField)
                    {
                        switch (round)
                        {
                            case 1:
                                _set(Tutorial.Tutorial1_5);     // チュートリアル１　パン屋 建設
                                break;
                            case 2:
                                _set(Tutorial.Tutorial1_8);     // チュートリアル１　麦畑　建設
                                break;
                        }
                    }
                    break;
                case QuestId.Tutorial2:
                    if (cardId == (int)CardId.Cafe)
                    {
                        _set(Tutorial.Tutorial2_5);         // チュートリアル２　カフェ 建設
                    }
                    break;
                case QuestId.Tutorial4:
                    if (cardId == (int)CardId.FlowerBed)
                    {
                        _set(Tutorial.Tutorial4_5);         // チュートリアル４　花壇 建設
                    }
                    break;
            }
        }
    }

    public static void RollDice(int questId, int round)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial1:
                    switch (round)
                    {
                        case 1:
                            _set(Tutorial.Tutorial1_3);     // チュートリアル１　ダイスロール１
                            break;
                        case 2:
                            _set(Tutorial.Tutorial1_6);     // チュートリアル１　ダイスロール２
                            break;
                        case 3:
                            _set(Tutorial.Tutorial1_9);     // チュートリアル１　ダイスロール３
                            break;
                    }
                    break;
                case QuestId.Tutorial2:
                    switch (round)
                    {
                        case 1:
                            _set(Tutorial.Tutorial2_4);     // チュートリアル２　ダイスロール１
                            break;
                        case 2:
                            _set(Tutorial.Tutorial2_6);     // チュートリアル２　ダイスロール２
                            break;
                    }
                    break;
                case QuestId.Tutorial3:
                    switch (round)
                    {
                        case 1:
                            _set(Tutorial.Tutorial3_3);     // チュートリアル３　ダイスロール１
                            break;
                        case 2:
                            _set(Tutorial.Tutorial3_4);     // チュートリアル３　ダイスロール２
                            break;
                        case 3:
                            _set(Tutorial.Tutorial3_5);     // チュートリアル３　ダイスロール３
                            break;
                    }
                    break;
                case QuestId.Tutorial4:
                    switch (round)
                    {
                        case 1:
                            _set(Tutorial.Tutorial4_4);     // チュートリアル４　ダイスロール１
                            break;
                    }
                    break;
            }
        }
    }

    public static void DragDice(int questId, int round)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial4:
                    switch (round)
                    {
                        case 1:
                            // Guarded by its own flag bit, so repeated drags in round 1 record
                            // Tutorial4_3 only once.
                            if (!CheckFlag(FlagId.Tutorial4_3))
                            {
                                _set(Tutorial.Tutorial4_3);     // チュートリアル４　ドラッグ
                                SetFlag(FlagId.Tutorial4_3);
                            }
                            break;
                        case 2:
                            if (!CheckFlag(FlagId.Tutorial4_6))
                            {
                                _set(Tutorial.Tutorial4_6);     // チュートリアル４　ドラッグ２
                                SetFlag(FlagId.Tutorial4_6);
                            }
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Records the Tutorial 1 start-button steps for rounds 1 to 3. No other quest or round records
    /// anything.
    /// </summary>
    public static void BattleCoin(int questId, int round)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial1:
                    switch (round)
                    {
                        case 1:
                            _set(Tutorial.Tutorial1_4);     // チュートリアル１　スタートボタン１
                            break;
                        case 2:
                            _set(Tutorial.Tutorial1_7);     // チュートリアル１　スタートボタン２
                            break;
                        case 3:
                            _set(Tutorial.Tutorial1_10);    // チュートリアル１　スタートボタン３
                            break;
                    }
                    break;
            }
        }
    }

    public static void EndTurn(int questId)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial2:
                    _set(Tutorial.Tutorial2_7);         // チュートリアル２　ターンを終了
                    break;
            }
        }
    }

    public static void Miracle(int questId, int round)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial4:
                    switch (round)
                    {
                        // Only round 2 of Tutorial 4 records the miracle step.
                        case 2:
                            _set(Tutorial.Tutorial4_7);         // チュートリアル４　奇跡
                            break;
                    }
                    break;
            }
        }
    }

    public static void BattleResult(int questId)
    {
        if (IsTutorial)
        {
            switch ((QuestId)questId)
            {
                case QuestId.Tutorial1:
                    _set(Tutorial.Tutorial1_12);        // チュートリアル１　バトル終了
                    break;
                case QuestId.Tutorial2:
                    _set(Tutorial.Tutorial2_9);         // チュートリアル２　バトル終了
                    break;
                case QuestId.Tutorial3:
                    _set(Tutorial.Tutorial3_7);         // チュートリアル３　バトル終了
                    break;
                case QuestId.Tutorial4:
                    _set(Tutorial.Tutorial4_9);         // チュートリアル４　バトル終了
                    break;
                case QuestId.Quest1_1:
                    _set(Tutorial.Quest1_1_3);          // タブクエ１−１　バトル終了
                    break;
                case QuestId.Quest1_2:
                    _set(Tutorial.Quest1_2_3);          // タブクエ１−２　バトル終了
                    break;
                case QuestId.Quest1_3:
                    _set(Tutorial.Quest1_3_4);          // タブクエ１−３　バトル終了
                    break;
            }
        }
    }

    public static void Diamond50()
    {
        Set(Tutorial.Tutorial4_10);                     // チュートリアル４　ダイヤ５０
    }

    /// <summary>
    /// Routes home and shop button presses to their step recorders. Any other button id falls to
    /// default and records nothing.
    /// </summary>
    public static void HomeMenuButton(UI.EButtonID buttonId)
    {
        if (IsTutorial)
        {
            switch (buttonId)
            {
                case UI.EButtonID.Machi_Gacha:
                    HomeGacha();
                    break;
                case EButtonID.Shop_Single_Gacha:
                    GachaSingle();
                    break;
                case EButtonID.HomeTab_Card:
                    HomeCard();
                    break;
                case EButtonID.Combiner_Confirm:
                    CardCombineConfirm();
                    break;
                default:
                    break;
            }
        }
    }

    public static void HomeGacha()
    {
        Set(Tutorial.Tutorial4_11);                     // チュートリアル４　子供への愛の形ガチャ
    }

    public static void GachaSingle()
    {
        Set(Tutorial.Tutorial4_12);                     // チュートリアル４　子供への愛の形１回ボタン
    }

    public static void GachaEnd()
    {
        Set(Tutorial.Tutorial4_13);                     // チュートリアル４　完了
    }

    public static void HomeCard()
    {
        Set(Tutorial.Quest1_2_4);                       // タブクエ１−２　ホーム→カード
    }

    public static void CardCombine()
    {
        Set(Tutorial.Quest1_2_5);                       // タブクエ１−２　カード強化
    }

    public static void CardCombineConfirm()
    {
        Set(Tutorial.Quest1_2_6);                       // タブクエ１−２　ごうか実行
    }

    public static void CardCombineDone()
    {
        Set(Tutorial.Quest1_2_7);                       // タブクエ１−２　ごうか完了
    }

    public static void MagicCardConfirm()
    {
        Set(Tutorial.Quest1_3_2);                       // タブクエ１−３　カードダイアログ
    }

    public static void MagicCardTo()
    {
        Set(Tutorial.Quest1_3_3);                       // タブクエ１−３　マジックポイントを獲得する
    }

    public static void Diamond100()
    {
        Set(Tutorial.Quest1_3_5);                       // タブクエ１−３　ダイヤ１００
    }

    /// <summary>
    /// Records Quest2_1_1 at most once, using the Quest2_1_1 flag bit.
    /// </summary>
    public static void CloseInfo()
    {
        if (CheckTutorial(TutorialProgress.Quest2_1))
        {
            if (!CheckFlag(FlagId.Quest2_1_1))
            {
                _set(Tutorial.Quest2_1_1);                   // タブクエ２−１　インフォ終わる
                SetFlag(FlagId.Quest2_1_1);
            }
        }
    }

    public static void CloseLoginBonus()
    {
        if (CheckTutorial(TutorialProgress.Quest2_1))
        {
            if (!CheckFlag(FlagId.Quest2_1_2))
            {
                _set(Tutorial.Quest2_1_2);                   // タブクエ２−１　ログボ終わる
            SetFlag(FlagId.Quest2_1_2);
            }
        }
    }

    /// <summary>
    /// Review points are only buffered under "review". SendFox is not called for them.
    /// </summary>
    private static void _set(ReviewPoint_ id)
    {
        Set(reviewStr, (int)id);
    }

    /// <summary>
    /// Translates Machikoro.ReviewPoint into the local review code. A value not listed records
    /// nothing.
    /// </summary>
    public static void ReviewPoint(ReviewPoint review_point)
    {
        switch (review_point)
        {
            case Machikoro.ReviewPoint.BeforeChapter1:
                _set(ReviewPoint_.BeforeChapter1);
                break;
            case Machikoro.ReviewPoint.AfterChapter1Gacha:
                _set(ReviewPoint_.AfterChapter1Gacha);
                break;
            case Machikoro.ReviewPoint.AfterChapter2:
                _set(ReviewPoint_.AfterChapter2);
                break;
            case Machikoro.ReviewPoint.FirstRankingBattleWin:
                _set(ReviewPoint_.FirstRankingBattleWin);
                break;
            case Machikoro.ReviewPoint.Lv10:
                _set(ReviewPoint_.Lv10);
                break;
            case Machikoro.ReviewPoint.Lv20:
                _set(ReviewPoint_.Lv20);
                break;
            case Machikoro.ReviewPoint.RankC:
                _set(ReviewPoint_.RankC);
                break;
        }
    }

	/// <summary>
	/// Appends to the slot that idx selects, with a comma before every entry except the first. For
	/// example, Set("tutorial", 100) and then Set("tutorial", 200) leave
	/// "tutorial_100,tutorial_200".
	/// </summary>
	public static void Set(string prefix, int val)
	{
		if (request[idx] == null)
		{
			request[idx] = string.Empty;
		}
		else
		{
			request[idx] += ",";
		}
        request[idx] += string.Format("{0}_{1}", prefix, val);
	}

    /// <summary>
    /// Sends a fixed LTV id for only a few steps. Every other listed step breaks without sending,
    /// and a value that is not listed does the same.
    /// </summary>
    private static void SendFox(Tutorial id)
    {
        switch ( id )
        {
        case Tutorial.Start:
            FoxPlugin.sendLtv( 8099 );
            break;
        case Tutorial.Agree:
            FoxPlugin.sendLtv( 8100 );
            break;
        case Tutorial.Avatar2:
            FoxPlugin.sendLtv( 8101 );
            break;
        case Tutorial.Name2:
            FoxPlugin.sendLtv( 8102 );
            break;
        case Tutorial.Name3:
            // Name3 sends the same id as Name2.
            FoxPlugin.sendLtv( 8102 );
            break;
        case Tutorial.Tutorial1_1:
            break;
        case Tutorial.Tutorial1_2:
            FoxPlugin.sendLtv( 8103 );
            break;
        case Tutorial.Tutorial1_3:
            break;
        case Tutorial.Tutorial1_4:
            break;
        case Tutorial.Tutorial1_5:
            break;
        case Tutorial.Tutorial1_6:
            break;
        case Tutorial.Tutorial1_7:
            break;
        case Tutorial.Tutorial1_8:
            break;
        case Tutorial.Tutorial1_9:
            break;
        case Tutorial.Tutorial1_10:
            break;
        case Tutorial.Tutorial1_11:
            break;
        case Tutorial.Tutorial1_12:
            break;
        case Tutorial.Tutorial2_1:
            break;
        case Tutorial.Tutorial2_2:
            break;
        case Tutorial.Tutorial2_3:
            break;
        case Tutorial.Tutorial2_4:
            break;
        case Tutorial.Tutorial2_5:
            break;
        case Tutorial.Tutorial2_6:
            break;
        case Tutorial.Tutorial2_7:
            break;
        case Tutorial.Tutorial2_8:
            break;
        case Tutorial.Tutorial2_9:
            break;
        case Tutorial.Tutorial3_1:
            break;
        case Tutorial.Tutorial3_2:
            break;
        case Tutorial.Tutorial3_3:
            break;
        case Tutorial.Tutorial3_4:
            break;
        case Tutorial.Tutorial3_5:
            break;
        case Tutorial.Tutorial3_6:
            break;
        case Tutorial.Tutorial3_7:
            break;
        case Tutorial.Tutorial4_1:
            break;
        case Tutorial.Tutorial4_2:
            break;
        case Tutorial.Tutorial4_3:
            break;
        case Tutorial.Tutorial4_4:
            break;
        case Tutorial.Tutorial4_5:
            break;
        case Tutorial.Tutorial4_6:
            break;
        case Tutorial.Tutorial4_7:
            break;
        case Tutorial.Tutorial4_8:
            break;
        case Tutorial.Tutorial4_9:
            break;
        case Tutorial.Tutorial4_10:
            break;
        case Tutorial.Tutorial4_11:
            break;
        case Tutorial.Tutorial4_12:
            break;
        case Tutorial.Tutorial4_13:
            FoxPlugin.sendLtv( 8104 );
            break;
        case Tutorial.Quest1_1_1:
            break;
        case Tutorial.Quest1_1_2:
            break;
        case Tutorial.Quest1_1_3:
            break;
        case Tutorial.Quest1_2_1:
            break;
        case Tutorial.Quest1_2_2:
            break;
        case Tutorial.Quest1_2_3:
            break;
        case Tutorial.Quest1_2_4:
            break;
        case Tutorial.Quest1_2_5:
            break;
        case Tutorial.Quest1_2_6:
            break;
        case Tutorial.Quest1_2_7:
            break;
        case Tutorial.Quest1_3_1:
            break;
        case Tutorial.Quest1_3_2:
            break;
        case Tutorial.Quest1_3_3:
            break;
        case Tutorial.Quest1_3_4:
            FoxPlugin.sendLtv( 8105 );
            break;
        case Tutorial.Quest1_3_5:
            break;
        case Tutorial.Quest2_1_1:
            break;
        case Tutorial.Quest2_1_2:
            break;
        case Tutorial.RankingBattle:
            FoxPlugin.sendLtv( 8108 );
            break;
        }
    }

}
