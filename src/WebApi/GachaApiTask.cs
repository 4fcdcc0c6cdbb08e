/*
 * Draws from a gacha. During the tutorial, when the current progress has a gacha step, the draw
 * goes through that tutorial step instead. Otherwise the gacha is bought Count times, and the
 * gacha list is fetched again afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Machikoro;

namespace WebApi
{
    /// <summary>
    /// ガチャを引き、在庫と次に引ける時間が変わるのでガチャ一覧を取り直す (チュートリアルのガチャはチュートリアルの次の段階で引く)
    /// </summary>
    public class GachaApiTask : AppWebApiTask
    {
        public GachaApiTask(int gachaId, int count)
        {
            this.GachaId = gachaId;
            this.Count = count;
        }

        public int GachaId { get; private set; }
        public int Count { get; private set; }

        public override bool UsesInputBlockPlane { get { return true; } }

        public override IEnumerator TaskCoroutine()
        {
            // The tutorial's gacha draws through the tutorial's step, which moves the tutorial on.
            GameProgress tutorialStep = TutorialManager.Instance.CurrentProgress.GetGachaTutorialGameProgress();
            // Both conditions must hold: either a stopped tutorial or a None step falls through to
            // the normal purchase.
            if (TutorialManager.Instance.IsPlaying && tutorialStep != GameProgress.None)
            {
                return RunSteps(new Func<WebApiBase>[] { () => new TutorialNextGacha(GachaId, tutorialStep) });
            }
            // The list is fetched only after the purchase step, so it reflects the draw.
            return RunSteps(new Func<WebApiBase>[] {
                () => new GachaGachaIdBuy(GachaId, Count),
                () => new GachaList(),
            });
        }
    }
}
