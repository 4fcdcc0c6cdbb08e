/*
 * Window for either donating gold to the team or spending team points on a card upgrade. Setup
 * fills the amount buttons and picks the texts and panel for the mode, with a null card meaning
 * donation. isValid tracks the requested state separately from the object's active flag. This way,
 * repeated show or hide calls are ignored even while an Out animation is still playing.
 */
using System.Collections;

namespace UI
{
    /// <summary>
    /// 寄付ウィンドウ
    /// </summary>
    public class TeamDonationWindow : EngineBehaviour
    {
        public UnityEngine.Animator Animation;

        public TeamDonationButton[] Buttons;

        public UnityEngine.UI.Text TitleText;
        public UnityEngine.UI.Text DescText;

        // 寄付の場合とカード強化の場合で表示を切り替える
        public UnityEngine.GameObject GoldRoot;
        public UnityEngine.UI.Text CurrentGold;
        public UnityEngine.UI.Text CurrentPointsGold;

        public UnityEngine.GameObject PointRoot;
        public UnityEngine.UI.Text CurrentPoints;
        public UnityEngine.UI.Text NextPoints;
        
        public bool IsShowing { get { return gameObject.activeSelf; } }
        
        private bool isValid = false;

        private static readonly int AnimationNameHash_In = UnityEngine.Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = UnityEngine.Animator.StringToHash("Base Layer.Out");
        
        /// <summary>
        /// チームカードの強化、チームへの寄付の設定
        /// </summary>
        public void Setup(int[] donateValues, Machikoro.TeamCardViewModel teamBuilding)
        {
            if (donateValues == null)
            {
                return;
            }

            // Buttons beyond the length of donateValues keep whatever value they had before.
            for (int i = 0; i < Buttons.Length; i++)
            {
                if (i >= donateValues.Length)
                {
                    continue;
                }
                Buttons[i].SetValue(donateValues[i], teamBuilding);
            }

            // 文字列セットアップ
            var tip = ResourceManager.CommonTextTable;
            if (teamBuilding == null)
            {
                // 寄付の場合
                TitleText.text = tip.GetFormatText("TeamDonateTitle");
                // The description is formatted with the configured team_point_gold_rate.
                DescText.text = tip.GetFormatText("TeamDonateDesc", Machikoro.MachikoroClient.GameConfig.team_point_gold_rate);
                CurrentGold.text = "" + Machikoro.MachikoroClient.ViewModel.PlayerInfo.Gold;
                CurrentPointsGold.text = "" + Machikoro.MachikoroClient.ViewModel.MyTeam.AvailableTeamPoint;

                GoldRoot.SetActive(true);
                PointRoot.SetActive(false);
            }
            else
            {
                // カード強化の場合
                TitleText.text = tip.GetFormatText("TeamCardUpgradeTitle");
                DescText.text = tip.GetFormatText("TeamCardUpgradeDesc");

                GoldRoot.SetActive(false);
                PointRoot.SetActive(true);

                CurrentPoints.text = "" + Machikoro.MachikoroClient.ViewModel.MyTeam.AvailableTeamPoint;
                // Remaining points for the next level; e.g. 500 needed and 320 current show 180.
                NextPoints.text = "" + (teamBuilding.NextTeamPoint - teamBuilding.CurrentTeamPoint);
            }
        }

        public void ShowMenu()
        {
            if( isValid ) {
                return;
            }
            
            isValid = true;
            
            // 前のアニメーション完了待ち暫定回避 
            StopCoroutine("HideRoutine");
            
            // Stopping a pending HideRoutine first keeps it from deactivating the window just
            // after it reappears; the name must match the string used in HideMenu.
            gameObject.SetActive( true );
            Animation.Play(AnimationNameHash_In);
            
            AudioManager.PlaySystemSound(1);
        }

        public void HideMenu()
       {
            if( ! isValid ) {
                return;
            }
            
            isValid = false;
            
            // Unity cannot start a coroutine on an inactive object, so the hide routine only runs
            // when the window is active.
            if (gameObject.activeSelf)
            {
                StartCoroutine("HideRoutine");
            }
            Animation.Play(AnimationNameHash_Out);
            
            AudioManager.PlaySystemSound(2);
        }

        /// <summary>
        /// 設定したボタンを有効無効を切り替える
        /// </summary>
        /// <param name="set"></param>
        public void SetEnabled(bool set)
        {
            // Each button's interactable is forced to set, overriding the affordability check from
            // SetValue.
            for (int i = 0; i < Buttons.Length; i++)
            {
                Buttons[i].SetEnabled(set);
            }
        }

        /// <summary>
        /// メニュー非表示コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator HideRoutine()
        {
            // One frame is awaited so the state info read next belongs to the Out state just
            // requested.
            yield return null;
            while (Animation.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
            gameObject.SetActive(false);
        }
    }
}
