/*
 * Tutorial form of the talk message window: it shows the speaker's picture and name, ignores
 * button clicks, and moves on when input ends. Tick checks input 0 before running the base tick.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI
{
	public class TutorialMessageWindowRoot : TalkMessageWindow
	{
		public Image AvatarIcon;
		public Image DiceGodIcon;

		public override void ShowMenu()
		{
			base.ShowMenu();
		}

		public override void HideMenu()
		{
			base.HideMenu();
		}

		public void SetInfoToTalkMode(int avatarId, string name)
		{
			if (AvatarIcon != null)
			{
				// Ids of 0 or less show the navigation character icon instead of an avatar, so
				// DiceGodIcon must be set whenever AvatarIcon is.
				if (avatarId <= 0)
				{
					// ダイスの神ちゃん
					AvatarIcon.gameObject.SetActive(false);
					DiceGodIcon.gameObject.SetActive(true);
					DiceGodIcon.overrideSprite = ResourceManager.GetNaviCharaIcon();
				}
				else
				{
					AvatarIcon.gameObject.SetActive(true);
					DiceGodIcon.gameObject.SetActive(false);
					AvatarIcon.overrideSprite = ResourceManager.GetAvatarStandImage(avatarId, TalkFaceType.normal);
				}
			}

			SetName(name);
		}

		public override bool ButtonClicked (ButtonBase buttonPressed)
		{
			return false;
		}

		protected override void Init ()
		{
			base.Init ();


		}

		protected override void Tick ()
		{
			bool input = InputManager.IsInputEnded(0);

			// Ended input during OpenWait is ignored; in any other state it triggers ExecClicked
			// before the base tick runs.
			if (input && CurrentState != State.OpenWait )
			{
				ExecClicked();
			}

			base.Tick ();
		}
	}
}
