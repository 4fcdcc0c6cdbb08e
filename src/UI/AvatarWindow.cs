/*
 * Window that shows one avatar's icon and name. ShowMenu stores the avatar, activates the window,
 * fills it, sets whether the back button is visible and plays the In animation with a sound.
 * HideMenu disables the back button, plays Out and starts HideRoutine. HideRoutine checks every
 * 0.1 s until layer 0's animation finishes, then OnWindowClosed deactivates the object. Back
 * clicks that reach ButtonClicked take the same path.
 */
using UnityEngine;
using UnityEngine.UI;
namespace UI {
    public class AvatarWindow : EngineBehaviour {

        public GameObject BackButtonObj;
        public Image AvatarIcon;//アバターの画像
        public Text AvatarName;//アバターの名前
        public Animator Animator;//アニメーション用Animator

        public ButtonBase BackButton;//戻るボタン
        public GameObject LevelObj;
        public ImageFontValueRoot AvatarLevelNow;
        public ImageFontValueRoot AvatarLevelMax;

        public GameObject RarityObj;            //アバターレアリティ用オブジェクト
        public AvatarRarityLabel AvatarRarity;  //アバターのレアリティ表示
        public GameObject SkillLock;
        public Text SkillLockText;
        public int SkillLockReleaseLevel {get; set;}
        public AvatarSelectSkill SelectSkill;
        private UiScene.LocalAvatarData Avatar;

        /// <summary>
        /// メニュー表示。
        /// </summary>
        /// <param name="enableBack">戻るボタンが必要だったらtrue。スクリプトからの表示はfalse</param>
        /// <param name="avatar">表示するアバター</param>
        public void ShowMenu(bool enableBack, UiScene.LocalAvatarData avatar) {
            // The avatar is stored before activation. UpdateAvatarInfo can also be called on its
            // own to refresh the display without reopening the window.
            this.Avatar = avatar;

            gameObject.SetActive(true);

            UpdateAvatarInfo(avatar);

            //戻るボタンが必要かどうかで出し入れする
            if (null != BackButtonObj) {
                BackButtonObj.SetActive(enableBack);
            }
            if (null != BackButton) {
                // Turned back on at every open, because HideMenu turns interaction off while the
                // close animation plays.
                BackButton.interactable = true;
            }

            StartOpenAnimation();

            AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
        }

        /// <summary>
        /// アバター情報を更新する。
        /// </summary>
        /// <param name="avatar"></param>
        public void UpdateAvatarInfo(UiScene.LocalAvatarData avatar)
        {
            if (null != AvatarIcon) {
                // The icon is looked up by the avatar's image id, and name is shown as given.
                AvatarIcon.overrideSprite = ResourceManager.GetAvatarIcon(avatar.avatarImageId);
            }
            if (null != AvatarName) {
                AvatarName.text = avatar.name;
            }

        }

        /// <summary>
        /// 実行アニメーションで使う、Animator.Playのハッシュ。
        /// </summary>
        private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

        /// <summary>
        /// 開始アニメーションを流す。
        /// </summary>
        public void StartOpenAnimation() {
            if (null == Animator) {
                return;
            }

            Animator.Play(AnimationNameHash_In);
        }

        /// <summary>
        /// 終了アニメーションを流す
        /// </summary>
        public void StartCloseAnimation() {
            if (null == Animator) {
                return;
            }

            Animator.Play(AnimationNameHash_Out);
        }

        /// <summary>
        /// アニメのフレームが終了したかを見る。
        /// </summary>
        /// <returns>アニメーション再生中だっったらtrue,再生が終わってたらfalse</returns>
        public bool IsPlayingAnimation() {
            if (null == Animator) {
                return false;
            }

            // !フレーム終わっているかどうかを見る!
            if (Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) {
                // Counts as playing while the current state on layer 0 is still in its first pass,
                // the same test AvatarSelectMenuRoot uses.
                return true;
            }
            return false;
        }

        public override bool ButtonClicked(ButtonBase buttonPressed) {
            if (base.ButtonClicked(buttonPressed)) {
                return true;
            }

            //戻るボタンが押されたとき。
            if (EButtonID.Common_Back == buttonPressed.ButtonID) {
                // Back starts the animated close instead of hiding the window at once.
                HideMenu();
                return true;
            }

            return false;
        }

        /// <summary>
        /// 非表示にする。
        /// </summary>
        public void HideMenu() {
            // A window that is already inactive is ignored, which also keeps StartCoroutine from
            // being called on an inactive object.
            if (!gameObject.activeSelf) {
                return;
            }

            if (null != BackButton) {
                // Stops further Back clicks while the close animation runs.
                BackButton.interactable = false;
            }

            //「閉じる」アニメーションを再生する
            if (null != Animator) {
                Animator.Play(AnimationNameHash_Out);
                // Started by string name, so StopCoroutine("HideRoutine") on this behaviour can
                // cancel it.
                StartCoroutine("HideRoutine", AnimationNameHash_Out);
            }
            // The close sound plays when the close begins, not when the window is finally
            // deactivated.
            AudioManager.PlaySystemSound((int)Sound.SeId.SE_03);
        }

        /// <summary>
        /// 終了時の演出を行う
        /// </summary>
        /// <param name="animNameHash"></param>
        /// <returns></returns>
        public System.Collections.IEnumerator HideRoutine(int animNameHash) {

            // The first wait gives Animator.Play time to take effect. If the check ran at once,
            // normalizedTime could still belong to the previous, already finished state and end
            // the loop immediately.
            yield return new WaitForSeconds(0.1f);

            //アニメはIdleに戻った
            while (IsPlayingAnimation()) {
                // Checks in 0.1 s steps, so the window can stay visible for up to about 0.1 s
                // after Out ends.
                yield return new WaitForSeconds(0.1f);
            }

            // Deactivation happens only after the Out animation has finished.
            OnWindowClosed();

        }

        //画面を消した時。
        public void OnWindowClosed() {

            gameObject.SetActive(false);
            return;
        }
    }
}
