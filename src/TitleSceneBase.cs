/*
 * Supplies the shared exit logic for title-style scenes. End_Enter starts a wipe transition, stops
 * the music and launches EndCoroutine. The coroutine waits for the transition, hides the derived
 * scene's menu, runs quality setup if needed, and then picks the next scene in a fixed priority
 * order. The derived class provides BattleStateId so the coroutine can reserve the GotoBattle
 * state, whose handlers request a battle start and load Battle on success. The Tips helpers show a
 * randomly chosen tip for the upcoming scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Machikoro;
using Machikoro.Battle;
using Machikoro.Model;

using WebApi;
using UI;
using UiScene;

public abstract class TitleSceneBase : SceneBase {

    protected abstract int BattleStateId {

        get;
    }

    /// <summary>
    /// Raised by End_Enter and cleared at the end of EndCoroutine; End_Tick returns early while it
    /// is set.
    /// </summary>
    private bool isEndCoroutineRunning = false;

    protected abstract void HideMenu();

    public void End_Enter(StateMachine sm) {

        SetDisableAnnounce();

        // A new transition starts only when none has completed, and the loading indicator stays
        // hidden until EndCoroutine decides where to go.
        if (!Engine.TransitionManager.IsCompleted) {
            Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
            //カメラ有効化
            Engine.SetEnbaleMainCamera(true);

            Engine.TransitionManager.StartTransition();
            Engine.TransitionManager.Current.SetLoadingVisible(false);
        }

        AudioManager.StopBgm(1.5f);

        isEndCoroutineRunning = true;
        StartCoroutine(EndCoroutine());
    }

    public void End_Exit(StateMachine sm) {
        ResetDisableAnnounce();
    }

    public void End_Tick(StateMachine sm) {

        // Nothing else happens here in either case, because state changes come from EndCoroutine
        // through LoadLevel or ReserveState.
        if (isEndCoroutineRunning) {

            return;
        }
    }

    private IEnumerator ChangeScreenSizeCoroutine() {

        // Quality setup runs only when QualityManager reports it has not been set up, with two
        // empty frames before it and two after it.
        if (!QualityManager.HasSetup) {

            // ストレスを表示させないようにローディング画面(Splash)表示中に静かに実行する
            yield return null;
            yield return null;

            QualityManager.SetupQuality();

            // ストレスを表示させないようにローディング画面(Splash)表示中に静かに実行する
            yield return null;
            yield return null;
        }
    }

    /// <summary>
    /// 終了シーケンス呼び出し
    /// タイトルメニューUIのクリック後に呼び出される
    /// </summary>
    private IEnumerator EndCoroutine() {

        //共通トランジションへ切り替え
        yield return new WaitUntil(() => { return Engine.TransitionManager.IsCompleted; });
        Engine.TransitionManager.SetCurrentType(TransitionManager.Type.WipeH);
        Engine.TransitionManager.SetCompletedForce();

        HideMenu();


        //****************************************
        //初回通信と、セーブデータ生成は終了している

        Machikoro.TutorialManager tutorial = EngineSingleton<Machikoro.TutorialManager>.Instance;

        //****************************************
        //シーン移行処理

        if (Machikoro.MachikoroClient.ViewModel.IsAssetBundleExpired) {

            //マニフェストファイルのデータが古い場合はDownloadシーンに遷移
            Engine.TransitionManager.Current.SetLoadingVisible(true); // ローディング表示
            LoadLevel("Download");
            yield break;

        } else if (!QualityManager.HasSetup) {

            yield return base.StartCoroutine(ChangeScreenSizeCoroutine());
        }

        //****************************************

        Engine.TransitionManager.Current.SetLoadingVisible(true); // ローディング表示

        // After the optional quality setup, the order is single-player battle resume, unfinished
        // tutorial, multiplayer battle resume, a pending next level, and then Home.
        if (Machikoro.MachikoroClient.ViewModel.RecallComBattle != null) {

            //１人用バトルパート再開時
            BattleRecall recall = Machikoro.MachikoroClient.ViewModel.RecallComBattle;
            EngineSingleton<MachikoroClient>.Instance.SetupBattleForResume(recall);

            //Tipsの表示処理:通信立て直し後にシーン移行をするので、どこかでTips表示をさせないとTipsは出ない
            ShowTips(GetTipsId(Tips.TipsCategory.BattleStart, recall.battle.battle_settings.QuestId), true);

            LoadLevel("Battle");

        } else if (!tutorial.IsCompleted) {

            string entrySceneName = tutorial.GetEntryScene();
            switch (entrySceneName) {

                case "Prologue":
                    // The prologue case loads without showing a tip.
                    LoadLevel("Prologue");
                    break;
                case "Battle":
                    int questId = tutorial.GetQuestId();
                    Machikoro.MachikoroClient.ViewModel.SetNextQuestId(questId);    //Input User Cord実行時や、Titleへの再度戻り用
                    // This case loads no level but reserves the battle state, whose Enter reads
                    // NextQuestId as set by SetNextQuestId just above.
                    stateMachine.ReserveState(BattleStateId); // 独自の通信を挟む
                    break;
                case "BattleMenu":
                    int questIdfsf = tutorial.GetQuestId();
                    Machikoro.MachikoroClient.ViewModel.SetNextQuestId(questIdfsf); //Input User Cord実行時や、Titleへの再度戻り用

                    //このタイミングではTipsIdは取得出来ないので、固定処理
                    ShowTips(GetTipsId(Tips.TipsCategory.Normal), true);
                    LoadLevel("BattleMenu");
                    break;
                case "Home":

                    //このタイミングではTipsIdは取得出来ないので、固定処理
                    ShowTips(GetTipsId(Tips.TipsCategory.Normal), true);
                    LoadLevel(entrySceneName);
                    break;
                default:

                    //このタイミングではTipsIdは取得出来ないので、固定処理
                    ShowTips(GetTipsId(Tips.TipsCategory.Normal), true);
                    LoadLevel(entrySceneName);
                    break;
            }

        } else if (Machikoro.MachikoroClient.ViewModel.RecallMultiBattle != null) {

            //マルチバトルバトルパート再開時
            //マルチは別シーンで再開処理を行う。
            BattleRecall recall = Machikoro.MachikoroClient.ViewModel.RecallMultiBattle;

            EngineSingleton<MachikoroClient>.Instance.SetupMultiplayerBattleForResume(recall, false);

            //Tipsの表示処理:通信立て直し後にシーン移行をするので、どこかでTips表示をさせないとTipsは出ない
            ShowTips(GetTipsId(Tips.TipsCategory.BattleStart, recall.battle.battle_settings.QuestId), true);
            LoadLevel("MultiBattleResume");

        } else if (EngineSingleton<UiSceneManager>.Instance.NextLevel != null) {

            //このタイミングではTipsIdは取得出来ないので、固定処理
            ShowTips(GetTipsId(Tips.TipsCategory.Normal), true);
            LoadLevel(EngineSingleton<UiSceneManager>.Instance.NextLevel);

        } else {

            ShowTips(GetTipsId(Tips.TipsCategory.Normal), true);
            LoadLevel("Home");
        }

        isEndCoroutineRunning = false;
    }

    #region GotoBattle

    public void GotoBattle_Enter(StateMachine sm) {

        SetDisableAnnounce();

        Machikoro.MachikoroViewModel viewModel = Machikoro.MachikoroClient.ViewModel;

        // The quest id comes from the view model, where the tutorial branch sets it; team level 1,
        // result id 0 and a null last argument are fixed for this request.
        int questId = viewModel.NextQuestId;
        int expectedTeamLevel = 1;
        int battleResultId = 0;

        var battle = new WebApi.BattleComStartTask(questId, expectedTeamLevel, battleResultId, null);

        EngineSingleton<UiSceneManager>.Instance.Reset();
        UiScene.AppUiSceneView.ExecWebApiTask(battle);
    }

    public void GotoBattle_Exit(StateMachine sm) {

        ResetDisableAnnounce();
    }

    public void GotoBattle_Tick(StateMachine sm) {

        // Waits until the UI scene manager has no scenes left before checking the request.
        if (EngineSingleton<UiSceneManager>.Instance.SceneCount == 0) {

            var webApiTask = WebApi.WebApiManager.WebApiTask;

            if (webApiTask != null && webApiTask.IsSucceeded) {

                var viewModel = Machikoro.MachikoroClient.ViewModel;
                LoadLevel("Battle");

                // The tip id is chosen after LoadLevel is called, from the BattleStart category
                // for the same quest.
                int tipsId = UiScene.TipsMenuViewModel.GetRandomTipsId(Tips.TipsCategory.BattleStart, viewModel.NextQuestId);

                ShowTips(tipsId, true);

            } else {

                // A failed or missing task reserves the battle state again instead of loading.
                stateMachine.ReserveState(BattleStateId);
            }
        }
    }

    #endregion

    #region Tips

    /// <summary>
    /// 再開用クエストID取得
    /// </summary>
    /// <returns></returns>
    protected int GetQuestId() {

        BattleResume resume = EngineSingleton<BattleResumeDataManager>.Instance.LoadBattleResume();

        if (resume != null) {

            return resume.Settings.QuestId;
        }
        // -1 signals that no resume is stored, and GetTipsId uses the same -1 as its default quest
        // id.
        return -1;
    }

    /// <summary>
    /// 現状の達成状況に応じたTipsIDを取得する
    /// </summary>
    /// <param name="tipsCategory"></param>
    /// <param name="questId"></param>
    /// <returns></returns>
    protected int GetTipsId(Tips.TipsCategory tipsCategory, int questId = -1) {

        int tipsId = UiScene.TipsMenuViewModel.GetRandomTipsId(tipsCategory, questId);

        return tipsId;
    }

    /// <summary>
    /// Tips 表示
    /// </summary>
    /// <param name="tipsId"></param>
    /// <param name="isForce"></param>
    protected void ShowTips(int tipsId, bool isForce = false) {


        UI.SystemUi systemUi = EngineSingleton<UIManager>.Instance.GetSystemUi();
        UI.GlobalMenuUi globalMenu = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();

        // If the system UI or its tips menu is missing, no tip is shown.
        if (systemUi != null && systemUi.TipsMenuRoot != null) {

            // Without isForce an already visible tip is kept, but every call in this class passes
            // true, so the tip is always replaced.
            if (!isForce && systemUi.TipsMenuRoot.IsShowing()) {

                return;
            }

            systemUi.TipsMenuRoot.ShowMenu();
            systemUi.TipsMenuRoot.SetTips(tipsId);
        }
    }

    #endregion
}
