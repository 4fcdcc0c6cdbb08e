/*
 * Drives the login bonus window. Awake builds STAMP_MAX_COUNT slots, each made of an item view
 * under a PosMarker entry and a hidden stamp under the matching StampMaker entry.
 * CheckBonusItemsList resets the stamps, fills the slots from a reward list, stamps the slots
 * before the reward position, optionally marks that position, and shows the window with its open
 * animation. The polling methods report window, stamp, marker and info-space progress, so a caller
 * can wait before starting the next stamp, marker, card or close animation.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;
using UnityEngine.UI;

namespace UI
{
	/// <summary>
	/// ログインボーナス
	/// </summary>
	public class LogInBonusMenu : EngineBehaviour
	{
		private enum AnimState
		{
			Open = 0,
			Close,
			Wait,
			idle,
			CloseAnim,
		}

		public GameObject Root;
		public Sprite LoginBonusTitleImage;
		public Sprite CardSprite;
		public Image TitleImage;
		public Text TitleText;
		public Image CardImage;

		public Animator BGAnimator;
		public Animator WindowAnimator;
		public Animator InfoSpaceAnimator;
		public GameObject	FlareObject;
		public Animator FlareAnimator;

		public GameObject logInBonusMenuItemPrefab;
		public GameObject BildingIconBasePrefab;

		public GameObject OkButton;
		public GameObject NextButton;
		public Text NextButtonText;
		public GameObject[] PosMarker;
		public GameObject[] StampMaker;
		public GameObject FrontPanel;
		public GameObject StampPrefab;

		public GameObject PassportMenuRoot;
		public Text PassportLimitText;


		private List<LogInBonusMenuItem> MenuItemList;
		/// <summary>
		/// Awake indexes PosMarker and StampMaker from 0 to 9, so both arrays need at least 10
		/// entries. CheckBonusItemsList indexes the slots by reward position, so a reward list
		/// longer than 10 would run past the slots.
		/// </summary>
		private int STAMP_MAX_COUNT = 10;


		/// <summary>ログインボーナスの現在状態</summary>
		private AnimState currentState = AnimState.Close;

		private int RewardIndex;
		private bool PlaysStampAnim;

		/// <summary>ログインボーナスの状態</summary>

		private List<LogInBonusMenuItem> logInBonusMenuItem;

		private List<LogInBonusMenuStamp>LoginStamp;

		private static readonly int AnimationNameHash_In = Animator.StringToHash("Base Layer.In");
		private static readonly int AnimationNameHash_Out = Animator.StringToHash("Base Layer.Out");

		private static readonly int AnimationNameHash_CardIn = Animator.StringToHash("Base Layer.CardIn");
		private static readonly int AnimationNameHash_CardOut = Animator.StringToHash("Base Layer.CardOut");

		public LoginBonusType BonusType { get; private set;}

		void Awake()
		{
			// ログインボーナスアイテムのプレハブを生成
			logInBonusMenuItem = new List<LogInBonusMenuItem>();
			LoginStamp = new List<LogInBonusMenuStamp>();
			// ログインボーナスアイテムを
			for (int index = 0;index < STAMP_MAX_COUNT;index++)
			{
				// Each prefab is passed the marker at the same index, so slot i of
				// logInBonusMenuItem and LoginStamp lines up with PosMarker[i] and StampMaker[i].
				GameObject prefab = InstantiatePrefab(logInBonusMenuItemPrefab,PosMarker[index]);
				logInBonusMenuItem.Add(prefab.GetComponentInChildren<LogInBonusMenuItem>(true));
				 GameObject StampPre = InstantiatePrefab(StampPrefab,StampMaker[index],false);
				 LoginStamp.Add(StampPre.GetComponentInChildren<LogInBonusMenuStamp>(true));
				LoginStamp[index].HideStamp();
			}

			RegisterButtons(gameObject);
		}

		public void StartOpenAnimation()
		{
			if (WindowAnimator != null)
			{
				WindowAnimator.Play(AnimationNameHash_In);
			}
		}
		/// <summary>
		/// 閉じるアニメーション
		/// </summary>
		public void StartCloseAnimation()
		{
			// Both the window and the background play Out, but IsPlayingAnim polls only the
			// window's layer 0.
			currentState = AnimState.CloseAnim;
			if (WindowAnimator != null)
			{
				WindowAnimator.Play(AnimationNameHash_Out);
			}
			if (BGAnimator != null)
			{
				BGAnimator.Play(AnimationNameHash_Out);
			}
		}

		/// <summary>
		/// アニメーションが終了しているか判定する
		/// </summary>
		/// <returns></returns>
		public bool IsPlayingAnim()
		{
			// A hidden Root makes this return false, so a window that has been hidden never
			// reports an animation in progress.
			if (WindowAnimator == null || !Root.activeSelf)
			{
				return false;
			}
			if (WindowAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// メニューを表示する
		/// </summary>
		void ShowMenu(bool isFrare)
		{
			Root.SetActive(true);
			FlareObject.SetActive(isFrare);
			StartOpenAnimation();
		}
		
		
		/// <summary>
		/// メニューを隠す
		/// </summary>
		public void HideMenu()
		{
			Root.SetActive(false);
		}
		/// <summary>
		/// メニューを
		/// </summary>
		public void EndMenu()
		{
			HideMenu();
			currentState = AnimState.Close;
		}

		public void CheckBonusItemsList(List<ItemViewModel> bonusItemList, int rewardIndex, LoginBonusType bonusType,bool playsStampAnim, bool isFlare)
		{
			PlaysStampAnim = playsStampAnim;
			RewardIndex = rewardIndex;
			BonusType = bonusType;
			
			currentState = AnimState.Open;
			
			// Item objects held in MenuItemList from a previous call are destroyed, and the list
			// is emptied before the slots are refilled.
			if(MenuItemList != null)
			{
				if (MenuItemList.Count > 0 )
				{
					for (int count = 0;count < MenuItemList.Count;count++)
					{
						Destroy(MenuItemList[count].gameObject);
					}
				}
				MenuItemList.Clear();
			}
			
			currentState = AnimState.Open;
			
			if(MenuItemList == null)
			{
				MenuItemList = new List<LogInBonusMenuItem>();
			}

			for (int index = 0;index < LoginStamp.Count;index++) {
				LoginStamp[index].HideStamp();
			}

			// The window is shown before the null check. A null reward list still opens it, with
			// all stamps hidden and the slots holding whatever data they had before.
			ShowMenu(isFlare);
			if(bonusItemList == null)
			{
				return;
			}

			int rewardPosIndex = RewardIndex;
			for (int index = 0;index < bonusItemList.Count; index++)
			{
				logInBonusMenuItem[index].SetIconData(bonusItemList[index], index, (index < rewardPosIndex));
				logInBonusMenuItem[index].SetLogInBonusItem(bonusItemList[index].ItemType, bonusItemList[index].ItemNum, bonusItemList[index].ItemId);
				// With playsStampAnim true, only the slots before rewardIndex get the idle stamp,
				// leaving that slot for a later Stamp animation. With it false, that slot is
				// stamped too and gets the looping marker. Example: rewardIndex 3 stamps slots 0
				// to 2 when true; when false it stamps 0 to 3 and marks slot 3.
				bool isStamp = (PlaysStampAnim ? (index < rewardPosIndex):(index<=rewardPosIndex));
				if (isStamp)
				{
					StampAnimation(LogInBonusMenuStamp.StampAnimNameNum.IdleStamp,index);
				}
				if (!PlaysStampAnim && index == rewardPosIndex){

					SetNextGetItemMark(index,false);
				}
			}

			if (CardImage != null)
			{
				CardImage.sprite = CardSprite;
			}
			TitleImage.sprite = LoginBonusTitleImage;
		}

		public bool IsPlayingAnimation()
		{
			if(WindowAnimator != null)
			{
				return WindowAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
			}

			return false;
		}

		public void StampAnimation(LogInBonusMenuStamp.StampAnimNameNum AnimeNum,int index)
		{
			if(LoginStamp[index] != null)
			{
				LoginStamp[index].StampAnime(AnimeNum);

				if (AnimeNum == LogInBonusMenuStamp.StampAnimNameNum.Stamp)
				{
					// Only the Stamp animation plays SE_01; the IdleStamp used while filling the
					// slots is silent.
					AudioManager.PlaySystemSound((int)Sound.SeId.SE_01,1.0f);
				}
			}
		}

		public bool IsPlayingStartAnim()
		{
			if(WindowAnimator != null)
			{
				 // Compares full path hashes, so this is true whenever the current state is In,
				 // whether or not its clip has finished. IsPlayingAnimation instead checks
				 // normalizedTime.
				 return WindowAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash == AnimationNameHash_In;
			}
			else
			{
				return false;
			}
		}

		public bool IsPlayingStampAnim(int index)
		{
			if(LoginStamp[index] != null)
			{
				return LoginStamp[index].IsPlayngStampAnim();
			}
			else
			{
				return false;
			}
		}

		public void SetNextGetItemMark(int index ,bool isFrest)
		{
			if(logInBonusMenuItem[index] != null)
			{
				// isFrest true plays the TomorrowRewardIn entry state; false jumps straight to the
				// TomorrowReward state.
				if(isFrest)
				{
					logInBonusMenuItem[index].NextGetItemMarkAnimStart();	
				}else
				{
					logInBonusMenuItem[index].NextGetItemMarkAnim();
				}
			}
		}

		public bool IsPlayMarkerAnim(int index)
		{
			if(logInBonusMenuItem[index] != null)
			{
				// True while the slot's icon animator is in TomorrowRewardIn, which
				// SetNextGetItemMark with true starts.
				return logInBonusMenuItem[index].IsStartAnimation();
			}
			else
			{
				return false;
			}
		}

		public void ChangeNowNextLoginBonusCard( bool isNow){

			SetNextCardButtonText(isNow);
			SetTitleText(isNow);

		}

		public void SetActivePassportMenu(bool active){
			if(PassportMenuRoot != null){
				PassportMenuRoot.SetActive (active);
			}
		}
		public void UpdatePassportText(string text){
			if(PassportLimitText != null){
				PassportLimitText.text = text;
			}
		}

		private void SetNextCardButtonText( bool isEnable){
			// Labels come from CommonTextTable by key. isNow from ChangeNowNextLoginBonusCard
			// selects the next-card label and the current-card title; false selects the
			// previous-card pair.
			if (isEnable){
				NextButtonText.text = ResourceManager.CommonTextTable.GetText("LoginBonusNextCard");
			}else{
				NextButtonText.text = ResourceManager.CommonTextTable.GetText("LoginBonusBeforCard");
			}
		}

		private void SetTitleText(bool isNow){
			if(isNow){
				TitleText.text = ResourceManager.CommonTextTable.GetText("LoginBonusNowCardText");
			}else{
				TitleText.text = ResourceManager.CommonTextTable.GetText("LoginBonusBeforCardText");
			}	
		}

		public void InfoSpaceCardAnim(bool isIn){
			if(isIn){
				// InfoSpaceAnimator must be assigned here, because this method does not null-check
				// it.
				InfoSpaceAnimator.Play(AnimationNameHash_CardIn);
			}else{
				InfoSpaceAnimator.Play(AnimationNameHash_CardOut);
			}
		}

		public bool IsPlayingAnimInfoSpace()
		{
			if (InfoSpaceAnimator == null)
			{
				return false;
			}
			
			if (InfoSpaceAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
				return true;
			}
			
			return false;
		}

		public void SetButtonEnable(bool isActive)
		{
			// SetButtonEnable toggles both the OK and Next objects; SetPageButtonEnable below
			// touches only Next, so OK can stay as it is while paging changes.
			if (OkButton != null)
			{
				OkButton.SetActive(isActive);
			}
			if (NextButton != null)
			{
				NextButton.SetActive(isActive);
			}
		}

		public void SetPageButtonEnable(bool isActive)
		{
			if (NextButton != null)
			{
				NextButton.SetActive(isActive);
			}
		}
	}
}
