/*
 * Shows a tip looked up by id in one of three layouts: a picture, plain text, or a character image
 * with text. SetTips picks the layout from the tip's view type, sets each part's visibility, fills
 * in the matching content and hides the OK button. Every view field is optional, and null
 * references are skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using Tips;

namespace UI
{
	/// <summary>
	/// 公開情報画面
	/// </summary>
	public class TipsMenu : EngineBehaviour
	{
		public GameObject BaseBgRoot;
		public Text TitleText;
		public Image TipsImage;
		public Text TipsText;
		public GameObject TipsTextRoot;
		public GameObject TipsCharaRoot;
		public Text TipsCharaText;
		public Image TipsCharaImage;
		public GameObject OKButton;

		/// <summary>
		/// 表示しているか判定
		/// </summary>
		public bool IsShowing()
		{
			// activeSelf reflects only this object's own flag, not whether a parent is inactive.
			return this.gameObject.activeSelf;
		}

		public void ShowMenu()
		{
			this.gameObject.SetActive (true);
		}

		public void HideMenu()
		{
			this.gameObject.SetActive (false);
		}

		public void SetTips(int tipsId)
		{
			TipsData tipsData = ResourceManager.TipsDataBase.GetData (tipsId);
			// An unknown id returns before anything changes, so the previous tip stays on screen.
			if (tipsData == null) {
				return;
			}

			SetVisibleOKButton (false);

			if (BaseBgRoot != null) {
				// The base background shows for picture and text tips and hides for the character
				// layout.
				BaseBgRoot.SetActive (tipsData.ViewType != TipsViewType.CharaPicture);
			}

			// Each flag is true for exactly one view type, so a type outside these three hides all
			// three areas.
			SetVisibleImage (tipsData.ViewType == TipsViewType.Picture);
			SetVisibleText (tipsData.ViewType == TipsViewType.Text);
			SetVisibleChara (tipsData.ViewType == TipsViewType.CharaPicture);

			if (TitleText != null) {
				TitleText.text = tipsData.Title;
			}

			switch (tipsData.ViewType) {
			case TipsViewType.Picture:
				SetImage (tipsData.FileName);
				break;
			case TipsViewType.Text:
				SetText (tipsData.Text);
				break;
			case TipsViewType.CharaPicture:
				SetChara (tipsData.NpcId, tipsData.Text);
				break;
			}
		}

		public void SetImage(string textureName)
		{
			if (TipsImage != null) {
				TipsImage.overrideSprite = ResourceManager.GetTipsImage (textureName);
			}
		}

		public void SetVisibleImage(bool visible)
		{
			if (TipsImage != null) {
				TipsImage.gameObject.SetActive (visible);
			}
		}

		public void SetText(string text)
		{
			if (TipsText != null) {
				TipsText.text = text;
			}
		}

		public void SetChara(int npcId, string text)
		{
			if (TipsCharaText != null) {
				TipsCharaText.text = text;
			}

			if (TipsCharaImage != null) {
				Machikoro.NpcData npc = ResourceManager.NpcDatabase.GetData (npcId);
				// A missing NPC falls back to avatar id 0, so an image is still requested.
				int avatarId = (npc == null ? 0 : npc.AvatarId);
				TipsCharaImage.overrideSprite = ResourceManager.GetAvatarStandImage (avatarId, Machikoro.TalkFaceType.normal); 
			}
		}

		public void SetVisibleText(bool visible)
		{
			if (TipsTextRoot != null) {
				TipsTextRoot.SetActive (visible);
			}
		}

		public void SetVisibleChara(bool visible)
		{
			if (TipsCharaRoot != null) {
				TipsCharaRoot.SetActive (visible);
			}
		}

		public void SetVisibleOKButton(bool visible)
		{
			if (OKButton != null) {
				OKButton.SetActive (visible);
			}
		}
	}
}
