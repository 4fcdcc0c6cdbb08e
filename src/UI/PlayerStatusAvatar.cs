/*
 * Sets the avatar image's override sprite for an avatar ID. It uses the bust image by default, or
 * the standing image with the normal face when stand is true; nothing happens without an
 * AvatarImage.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{

// プレイヤーステータスアバター
public class PlayerStatusAvatar : EngineBehaviour {
	public Image AvatarImage;

	public void SetPlayerInfo(int avatarID, bool stand = false) {
		if(AvatarImage != null) {
			if(!stand) {
				AvatarImage.overrideSprite = ResourceManager.GetAvatarBustImage(avatarID);
			} else {
				AvatarImage.overrideSprite = ResourceManager.GetAvatarStandImage(avatarID, Machikoro.TalkFaceType.normal);
			}
		}
	}
}

}
