/*
 * Controls the mission detail panel. SetInfo fills in the text, avatar, limit label and passport
 * art, and builds the list of buttons to reveal later. ShowMenu plays the open animation and
 * enters Start; Update waits there while the main animator is still in that state, then activates
 * the buttons and returns to Normal. StartClear plays the clear animation and sound and moves
 * through StartClear to Clear; once the clear animation's normalized time reaches 1, Update hides
 * the clear object and restores the buttons. Reward slots are addressed by index into RewardList.
 */
using UnityEngine;
using System.Collections.Generic;
using Machikoro;
using UiScene;
using DG.Tweening;

namespace UI
{
	public class MissionInfoRoot : EngineBehaviour
	{
		public enum ViewType
		{
			Normal,
			Passport,
		}

		public UnityEngine.UI.Text Title;
		public UnityEngine.UI.Text Info;
		public UnityEngine.UI.Text LimitTypeName;
		public UnityEngine.UI.Text TimeText;
		public GameObject TimeRoot;
		public UnityEngine.UI.Text ProgressText;
		public UnityEngine.UI.Text ConditionText;
		public UnityEngine.UI.Image AvatarIcon;
		public UnityEngine.UI.Text AvatarName;
		public GameObject Clear;

		public Animator ClearAnimator;
		public Animator MainAnimator;

		public GameObject ProgressBar;
		
		public GameObject ButtonRoot1;
		public GameObject ButtonRoot2;
		public GameObject BackButton;
		public GameObject BackButtonShadow;

		public GameObject ShortcutButton;
		
		public MissionListReward[] RewardList;

		public GameObject PassportIcon;
		public UnityEngine.UI.Image BGRoot;
		public Sprite[] BGImageList;
		public UnityEngine.UI.Image TitleImageRoot;
		public Sprite[] TitleImageList;

		private int dataIndex = 0;
		
		private static readonly int AnimationNameHash_MissionInfoClearStart = Animator.StringToHash("Base Layer.MissionInfoClearStart");
		private static readonly int AnimationNameHash_FromMission = Animator.StringToHash("Base Layer.FromMission");
		private static readonly int AnimationNameHash_toMission = Animator.StringToHash("Base Layer.toMission");

		private enum State
		{
			Start,
			Normal,
			StartClear,
			Clear
		};
		
		/// <summary>
		/// Starts at Normal, so Update does nothing until ShowMenu or StartClear changes the state.
		/// </summary>
		private State currentState = State.Normal;

		/// <summary>
		/// Rebuilt by each SetInfo call; holds the objects that SetButtonActive toggles, and null
		/// entries are skipped.
		/// </summary>
		private List<GameObject> buttonList = new List<GameObject>();


		private void Update()
		{
			switch( currentState )
			{
			case State.Start:
			{
				// This checks the state hash rather than the normalized time, so the buttons
				// appear as soon as the animator has left the open state.
				if( IsOpenPlayingAnim() )
				{
					break;
				}
				SetButtonActive( true );
				currentState = State.Normal;
				break;
			}
			case State.Normal:
				break;
				
			case State.StartClear:
			{
				// The clear animation's progress is only checked from the next Update onward, one
				// frame after Play was called.
				currentState = State.Clear;
			}
				break;
				
			case State.Clear:
			{
				// Example: a normalizedTime of 0.6 keeps waiting; at 1.0 or more, the clear object
				// is hidden and the buttons come back.
				if( IsPlayingClear() == true )
				{
					break;
				}
				if( Clear != null )
				{
					Clear.SetActive( false );
				}
				
				SetButtonActive( true );
				currentState = State.Normal;
			}
				break;
				
			default:
				break;
			}
		}
		
		public void SetInfo( int Id, MissionTabType tabType, string title, int npcId, string info, string condition, bool isNew, bool isPassport, bool hasLimit, bool isShortcutButtonOn )
		{
			dataIndex = Id;
			if( Title != null )
			{
				Title.text = title;
			}

			var avatarData = ResourceManager.NpcDatabase.GetData( npcId );
			if( avatarData != null )
			{
				if( AvatarIcon != null )
				{
					AvatarIcon.overrideSprite = ResourceManager.GetAvatarStandImage( avatarData.AvatarId, TalkFaceType.normal );
				}
				if( AvatarName != null )
				{
					AvatarName.text = avatarData.Name;
				}
			}
			
			if( LimitTypeName != null )
			{
				// Any other tab type leaves the previous label text in place.
				switch( tabType )
				{
				case MissionTabType.Main:
					LimitTypeName.text = ResourceManager.CommonTextTable.GetText("MissionLimitNone");
					break;
				case MissionTabType.Daily:
					LimitTypeName.text = ResourceManager.CommonTextTable.GetText("MissionLimitDaily");
					break;
				case MissionTabType.HasLimite:
					LimitTypeName.text = ResourceManager.CommonTextTable.GetText("MissionHasLimit");
					break;
				}
			}

			if( Info != null )
			{
				// The mission text is used as a format string whose placeholder receives the
				// player name; string.Format throws a FormatException if the text has stray braces
				// or an index above 0.
				Info.text = string.Format( info, MachikoroClient.ViewModel.PlayerInfo.Name );
			}
			
			if( ConditionText != null )
			{
				ConditionText.text = condition;
			}
			
			if( TimeRoot != null )
			{
				TimeRoot.SetActive( hasLimit );
			}
			
			if( Clear != null )
			{
				Clear.SetActive( false );
			}
			
			if ( ShortcutButton != null )
			{
				ShortcutButton.SetActive( isShortcutButtonOn );
			}
			
			buttonList.Clear();
			if( ButtonRoot2 != null )
			{
				ButtonRoot2.SetActive( false );
			}
			if( ButtonRoot1 != null )
			{
				ButtonRoot1.SetActive( false );
			}
			// Only one of the two button roots goes into the list: ButtonRoot2 when the shortcut
			// is on, ButtonRoot1 otherwise. Both start hidden.
			if( isShortcutButtonOn )
			{
				buttonList.Add( ButtonRoot2 );
			}
			else
			{
				buttonList.Add( ButtonRoot1 ); 
			}
			buttonList.Add( BackButton);
			buttonList.Add( BackButtonShadow);
			// The buttons stay hidden here; Update reveals them after the open animation has
			// finished.
			SetButtonActive( false );

			UpdatePassportInfo( isPassport );
		}
		private void UpdatePassportInfo( bool isPassport )
		{
			if( PassportIcon != null )
			{
				PassportIcon.SetActive( isPassport );
			}
			// Index 0 selects the normal art and 1 the passport art, so each sprite array needs an
			// entry at the chosen index.
			int index = isPassport ? 1 : 0;
			if( BGRoot != null && BGImageList != null )
			{
				BGRoot.overrideSprite = BGImageList[index];
			}
			if( TitleImageRoot != null && TitleImageList != null )
			{
				TitleImageRoot.overrideSprite = TitleImageList[index];
			}
		}

		public void UpdateTime( string time )
		{
			if( TimeText == null )
			{
				return;
			}
			
			// 非表示でなければ更新
			if( TimeRoot.activeSelf )
			{
				TimeText.text = time;
			}
		}
		
		public void UpdateProgress( float rate, string progressText )
		{
			if( ProgressText == null )
			{
				return;
			}
			
			// 非表示でなければ更新
			if( ProgressText.gameObject.activeSelf )
			{
				ProgressText.text = progressText;
				
				// バー
				if( ProgressBar != null )
				{
					// rate scales the bar along x only; for example, a rate of 0.5 draws the bar
					// at half its width.
					ProgressBar.transform.localScale = new Vector3( rate, 1f, 1f );
				}
			}
		}
		
		public void StartClear()
		{
			// Without the animator or the clear object, nothing happens and the state stays as it
			// was.
			if( ClearAnimator == null || Clear == null )
			{
				return;
			}
			
			AudioManager.PlaySystemSound( 601, 1f, false );
			
			Clear.SetActive( true );
			ClearAnimator.Play( AnimationNameHash_MissionInfoClearStart );
			
			currentState = State.StartClear;
			
			// 閉じるまでクリアモーションを再生させる為、ボタン配置しない
			SetButtonActive( false );
		}
		
		public int GetRewardNum()
		{
			if( RewardList == null )
			{
				return 0;
			}
			
			return RewardList.Length;
		}
		
		public void SetRewardInfo( int rewardIndex, ItemViewModel reward )
		{
			if( RewardList == null )
			{
				return;
			}
			
			// rewardIndex must fall within RewardList, whose size GetRewardNum reports.
			RewardList[ rewardIndex ].SetText( "" + reward.ItemNum );
			RewardList[ rewardIndex ].SetRewardType( reward.ItemType, reward.ItemId, reward.ItemNum );
		}
		
		public void SetRewardVisible( int rewardIndex, bool visible )
		{
			if( RewardList == null )
			{
				return;
			}
			
			RewardList[ rewardIndex ].gameObject.SetActive( visible );
		}
		
		public Vector3 GetRewardIconPos( int rewardIndex )
		{
			if( RewardList == null )
			{
				return new Vector3( 0f, 0f, 0f );
			}
			
			return RewardList[ rewardIndex ].gameObject.transform.position;
		}
		
		public bool IsStateClear()
		{
			// Both clear states count, so callers see a clear in progress from the moment
			// StartClear runs.
			return (currentState == State.Clear || currentState == State.StartClear);
		}
		
		public bool IsPlayingClear()
		{
			if(ClearAnimator==null){
				return false;
			}
			var currentAnimatorState = ClearAnimator.GetCurrentAnimatorStateInfo( 0 );
			// Only layer 0 is checked. A looping state's normalized time keeps climbing past 1, so
			// this is true during its first cycle only.
			if(currentAnimatorState.normalizedTime < 1){
				return true;
			}
			return false;
		}
		
		public bool IsPlayingAnim()
		{
			if( MainAnimator == null )
			{
				return false;
			}
			var currentAnimatorState = MainAnimator.GetCurrentAnimatorStateInfo( 0 );
			if(currentAnimatorState.normalizedTime < 1){
				return true;
			}
			return false;
		}
		
		public bool IsOpenPlayingAnim()
		{
			if( MainAnimator == null )
			{
				return false;
			}
			var currentAnimatorState = MainAnimator.GetCurrentAnimatorStateInfo( 0 );
			// Compares against the precomputed full path hash in the Base Layer, not the short
			// state name.
			if(currentAnimatorState.fullPathHash == AnimationNameHash_FromMission){
				return true;
			}
			return false;
		}
		
		public void ShowMenu()
		{
			this.gameObject.SetActive( true );
			
			currentState = State.Start;
			
			if( MainAnimator != null )
			{
				MainAnimator.Play( AnimationNameHash_FromMission );
			}
			// The buttons stay hidden until Update sees the open animation finish.
			SetButtonActive( false );
		}
		
		public void StartHide()
		{
			// This only starts the closing animation; HideMenu deactivates the object separately.
			if( MainAnimator != null )
			{
				MainAnimator.Play( AnimationNameHash_toMission );
			}
		}
		
		public void HideMenu()
		{
			this.gameObject.SetActive( false );
		}
		
		public bool IsVisible()
		{
			return this.gameObject.activeSelf;
		}
		
		private void SetButtonActive( bool active )
		{
			for( int i=0; i<buttonList.Count; i++)
			{
				if( buttonList[ i ] != null )
				{
					buttonList[ i ].SetActive( active );
				}
			}
		}
	}
}
