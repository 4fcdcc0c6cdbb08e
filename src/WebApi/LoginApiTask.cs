/*
 * Builds the login sequence as steps and walks it by hand, so that it can act between steps. When
 * the asset bundle setup has succeeded, it loads master data before going on. The player is
 * created only for an unregistered device. The ids from that new player are stored before the
 * token request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// タイトルからのログイン: バージョン確認 -> アセットバンドル確認 -> (初回なら) プレイヤー作成 -> トークン -> ログイン -> チュートリアル進行 (タイトルが入るシーンを決める)
    /// </summary>
    public class LoginApiTask : AppWebApiTask
    {
        public LoginApiTask(bool agreesTos)
        {
            this.AgreesTos = agreesTos;
        }

        // 規約に同意し直した時だけ、その規約のハッシュを送る
        public bool AgreesTos { get; private set; }

        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            var vm = MachikoroClient.ViewModel;
            // Because TaskCoroutine is an iterator, OnPreLogin runs on the first MoveNext, not
            // when the task is built.
            vm.OnPreLogin();
            // Each lambda runs when its step is reached, so IsUnregistered and
            // VersionModel.contract_hash are read at that moment. They are not read when this
            // array is built.
            IEnumerator steps = RunSteps(new Func<WebApiBase>[] {
                () => new VersionCheck(),
                // バージョン確認で分かった配信先のアセットバンドルと保存済みのものを比べる
                () => new CoAssetBundleInfo(),
                () => new CoAssetBundleSetup(),
                () => vm.IsUnregistered ? new PlayerNew(MachikoroClient.GenerateUdid()) : null,
                () => {
                    // The `as` cast yields null unless the previous API was a PlayerNew. So
                    // OnNewGame runs only right after a player was created on this device.
                    var playerNew = PrevWebApi as PlayerNew;
                    if (playerNew != null)
                    {
                        vm.OnNewGame(playerNew.response.d_id, playerNew.response.s_id);
                    }
                    return new Token();
                },
                () => new Login(AgreesTos ? vm.VersionModel.contract_hash : null),
                () => new TutorialStatus(),
            });
            // Each step's yielded value is passed through unchanged, so the caller waits on the
            // same things RunSteps waits on.
            while (steps.MoveNext())
            {
                yield return steps.Current;
                // タイトルは組み込みシーンなのでマスターデータを読まない。保存済みのアセットバンドルが
                // 最新と分かった所で読む (ログインの応答、ログイン後の更新、タイトル終了時の Tips が使う)
                if (CurrentWebApi is CoAssetBundleSetup && CurrentWebApi.IsSucceeded)
                {
                    // The check runs after every yield. Master data is therefore loaded only once
                    // CoAssetBundleSetup is current and has succeeded, and before the Token and
                    // Login steps.
                    yield return ResourceManager.Instance.CoSetupMasterData();
                }
            }
        }
    }
}
