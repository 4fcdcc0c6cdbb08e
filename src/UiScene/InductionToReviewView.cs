/*
 * Shows a two-button popup built from the review data found by InductionToReviewViewModel. Tick
 * then waits until the popup closes and marks every listed review point as done, saving once. If
 * Yes was pressed, it also opens the review URL, clears HasNotReviewed, saves again and reports
 * the highest review point. Either way it then calls OnBack.
 */
using UI;
using UnityEngine;
using Machikoro;

namespace UiScene
{
    public class InductionToReviewView : UiSceneView
    {
		private InductionToReviewViewModel viewModel;

        protected override bool Init(bool isFirstFrame)
        {
			viewModel = GetViewModel<InductionToReviewViewModel>();

            return true;
        }

        protected override bool FadeIn(bool isFirstFrame)
        {
            if (isFirstFrame)
            {
				var data = viewModel.Data;
				// When no review data matches, no popup opens, so the next non-first Tick finds
				// none showing and goes straight to marking the points and going back.
				if (data == null)
				{
					return true;
				}
				
				var message = data.Text;

				var popUpInfo = new PopUpInfo(EPopUpLayout.Button2, message);
				popUpInfo.text = message;
				popUpInfo.layoutType = EPopUpLayout.Button2;
				// btnInfos[0] takes the cancel text and btnInfos[1] the OK text.
				popUpInfo.btnInfos[0].text = data.CancelText;
				popUpInfo.btnInfos[1].text = data.OkText;
				EngineSingleton<UIManager>.Instance.ShowPopUpWindow(popUpInfo);
            }
            return true;
        }

        protected override void OnTopSceneChanged(bool isTopScene)
        {

        }

        protected override void Tick(bool isFirstFrame)
        {
            if (!IsTopScene)
            {
                return;
            }

			if (isFirstFrame)
			{
				return;
			}

            // PopUp閉じたら戻る
			if (!EngineSingleton<UIManager>.Instance.IsShowingPopUpWindow(PopUpWindowType.Normal))
            {
				if (viewModel.ReviewPointList != null)
				{
					for (int iter = 0; iter < viewModel.ReviewPointList.Count; iter++)
					{
						var targetPoint = viewModel.ReviewPointList[iter];
                        MachikoroClient.ViewModel.LocalReviewModel.ReviewPointDoneList[targetPoint] = true;
					}
					EngineSingleton<MachikoroClient>.Instance.SaveReviewModel();
				}

				var isYesPush = EngineSingleton<UIManager>.Instance.GetPopUpWindowButtonID(PopUpWindowType.Normal) == EButtonID.Common_Window_Yes;
 				if (isYesPush)
				{
                    OnBack();

					MachikoroClient.OpenReviewUrl();
                    MachikoroClient.ViewModel.LocalReviewModel.HasNotReviewed = false;
                    EngineSingleton<MachikoroClient>.Instance.SaveReviewModel();

					// The reported value is the highest point from Setup, cast to ReviewPoint.
					AnalysisManager.ReviewPoint((ReviewPoint)viewModel.ReviewPoint);
				}
				else
				{
					OnBack();
				}
            }
        }

        protected override bool FadeOut(bool isFirstFrame)
        {
            return true;
        }

        public override void Uninit()
        {

        }
    }
}
