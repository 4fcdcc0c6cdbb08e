/*
 * Collects the refresh requests into a list and runs them in order. The Player step comes first,
 * and the home and battle data follow. AfterLogin adds deck, friend, mute, checker, delivery,
 * banner, chat-auth and interrupted-battle steps. With AfterLogin false there are 6 steps. With
 * true there are 16.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// ログイン後・バトル後にプレイヤー、クエスト、ミッション、ランキングなどをまとめて取り直す
    /// </summary>
    public class VariousInfoUpdateApiTask : AppWebApiTask
    {
        public VariousInfoUpdateApiTask(bool afterLogin)
        {
            this.AfterLogin = afterLogin;
        }

        // ログイン直後はデッキやチェッカーも含めて全て取る
        public bool AfterLogin { get; private set; }

        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            var steps = new List<Func<WebApiBase>>();
            // The player is fetched first with every flag, so the later steps run against fresh
            // player data.
            steps.Add(() => new Player(Player.Flags.All, true));
            if (AfterLogin)
            {
                steps.Add(() => new DecksAll());
                // ホームのフレンドのバッジが申請数を数える
                steps.Add(() => new FriendsAll());
                // プロフィールのミュート状態と応援の結果がミュートリストを見る
                steps.Add(() => new Mutes());
            }
            steps.Add(() => new Quests());
            // バトルメニューがバフ効果を見る
            steps.Add(() => new ScheduleBuffEffect());
            // ホームの準備でミッション数を、ホームの入り口でカウンターの更新を見るので、ホームに入る前に取る
            steps.Add(() => new Missions());
            steps.Add(() => new MissionsMissionCounters());
            steps.Add(() => new Ranking());
            // The second AfterLogin group goes after Ranking. This keeps the recall steps last,
            // after everything the home screen reads.
            if (AfterLogin)
            {
                steps.Add(() => new Checker(0));
                // ホームの入り口のレビュー誘導の文言
                steps.Add(() => new DeliveryMaster());
                // ホームのお知らせバナー
                steps.Add(() => new Banners());
                // チャットはログイン後に一度だけ認証して開く
                steps.Add(() => new FirebaseToken());
                steps.Add(() => new CoFirebaseWait());
                // タイトルが中断したバトルの再開を尋ねる
                steps.Add(() => new BattleComRecall());
                steps.Add(() => new BattleMultiRecall());
            }
            // The list order is the run order. Moving a step changes what has been fetched when
            // the steps after it run.
            return RunSteps(steps);
        }
    }
}
