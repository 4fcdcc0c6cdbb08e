/*
 * Panel that announces an avatar. SetInfo pushes the icon, name, info and title into whichever of
 * the four UI references are assigned and skips the rest. ShowMenu and HideMenu switch its
 * visibility.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class AvatarGetInfo : EngineBehaviour
    {
        public Image AvatarImage;
        public Text InfoText;
        public Text NameText;
        public Text TitleText;

        public GameObject RootObject;

        void Awake()
        {
        }

        void Start()
        {
        }

        public void ShowMenu()
        {
            // ShowMenu activates RootObject as well as this object. HideMenu deactivates only this
            // object and leaves RootObject as it is.
            RootObject.SetActive(true);
            gameObject.SetActive(true);
        }

        public void HideMenu()
        {
            gameObject.SetActive(false);
        }

        public void SetInfo(int avatarId, string avatarName, string info, string title)
        {
            if (null != AvatarImage)
            {
                AvatarImage.overrideSprite = ResourceManager.GetAvatarIcon(avatarId);
            }
            if (null != NameText)
            {
                NameText.text = avatarName;
            }
            if (null != InfoText)
            {
                InfoText.text = info;
            }
            if (null != TitleText)
            {
                TitleText.text = title;
            }
        }
    }
}
