/*
 * Draws one mission row: title, New or Clear badge, the avatar of NPC npcId, optional time limit,
 * progress bar and reward slots, in a normal or passport style. SetInfo sets the fixed parts and
 * ends by applying the style. UpdateTime and UpdateProgress change only the text and bar, and only
 * while their labels are active. Reward slots are filled one index at a time through SetRewardInfo
 * and SetRewardVisible.
 */
using UnityEngine;
using Machikoro;
using UI;
using UnityEngine.UI;
using UiScene;

namespace UI
{
	public class MissionListButton : EngineBehaviour
	{
		public enum ViewType
		{
			Normal = 0,
			Passport
		}

	    public UnityEngine.UI.Text TitleText;

	    public GameObject StateNew;
	    public GameObject StateClear;

		public Image AvatarIcon;

	    public UnityEngine.UI.Text TimeText;

        public MissionListReward[] RewardList;

        public GameObject ProgressBar;
        public UnityEngine.UI.Text ProgressText;



        // PassPort


        public GameObject PassportRoot;

        public Image BGRoot;
        public Sprite[] BGImageList;

        public Image AvatarRoot;
        public Color[] AvatarColorList;

        public Image InfoRoot;
        public Color[] InfoColorList;

        public Color[] TimeTextColorList;

        public Text ProgressTitleText;
        public Color[] ProcressTextColorList;

        public Image RewardImageRoot;
        public Sprite[] RewardImageList;


        /// <summary>
        /// dataId is the mission's unique id; dataIndex is its position in the list data, used to
        /// look the entry up again.
        /// </summary>
        private int dataId;
        private int dataIndex;

        void Awake()
        {
        }

		public int GetIndex()
		{
			return dataIndex;
		}

        public int GetId()
        {
            return dataId;
        }

        public void SetInfo( int index, int Id, string title, MissionListState state, int npcId, bool isPassport, bool hasLimit )
		{
            dataId = Id;
			dataIndex = index;
            if (TitleText != null)
            {
                TitleText.text = title;
            }

            // Badges change only when both objects are assigned; a state other than the three
            // handled leaves them as they were.
            if (StateNew != null && StateClear != null)
            {
                switch (state)
                {
                    case MissionListState.None:
                        StateNew.SetActive( false );
                        StateClear.SetActive( false );
                        break;

                    case MissionListState.New:
                        StateNew.SetActive( true );
                        StateClear.SetActive( false );
                        break;

                    case MissionListState.Clear:
                        StateNew.SetActive( false );
                        StateClear.SetActive( true );
                        break;
                }
            }

			if (AvatarIcon != null)
			{
				NpcData npcData = ResourceManager.NpcDatabase.GetData( npcId );

                // Keeps the avatar unchanged when the NPC id is not in the database.
                if( npcData != null )
                {
                    AvatarIcon.overrideSprite = ResourceManager.GetAvatarBustImage( npcData.AvatarId );
                }
			}

            if (TimeText != null)
            {
                // Hides the label for missions without a time limit, which also makes UpdateTime
                // ignore them.
                TimeText.gameObject.SetActive( hasLimit );
            }

            UpdatePassportInfo( isPassport );
		}

        private void UpdatePassportInfo( bool isPassport )
        {
            if (PassportRoot != null)
            {
                PassportRoot.SetActive( isPassport );
            }

            // Index 0 styles a normal mission and index 1 a passport one, the same numbering as
            // ViewType, so every assigned array needs at least two entries.
            var index = isPassport ? 1 : 0;

            if (BGRoot != null && BGImageList != null)
            {
                BGRoot.overrideSprite = BGImageList[index];
            }

            if (AvatarRoot != null && AvatarColorList != null)
            {
                AvatarRoot.color = AvatarColorList[index];
            }

            if (InfoRoot != null && InfoColorList != null)
            {
                InfoRoot.color = InfoColorList[index];
            }

            if (TimeText != null && TimeTextColorList != null)
            {
                TimeText.color = TimeTextColorList[index];
            }

            // Both progress labels share one color, which is applied only when both exist.
            if (ProgressText != null && ProgressTitleText != null && ProcressTextColorList != null)
            {
                ProgressTitleText.color = ProcressTextColorList[index];
                ProgressText.color = ProcressTextColorList[index];
            }

            if (RewardImageRoot != null && RewardImageList != null)
            {
                RewardImageRoot.overrideSprite = RewardImageList[index];
            }
        }

		public void UpdateTime( string time )
		{
			if (TimeText == null)
			{
			    return;
			}

			// An inactive label means SetInfo found no time limit, so the update is dropped.
			if ( !TimeText.gameObject.activeSelf )
			{
			    return;
			}

			TimeText.text = time;
		}

        public void UpdateProgress( float rate, string progress )
        {
            if( ProgressText == null )
            {
                return;
            }

            // Skips both the text and the bar when the progress label is inactive.
            if( !ProgressText.gameObject.activeSelf )
            {
                return;
            }

            ProgressText.text = progress;

            if( ProgressBar != null )
            {
                // Scales the bar horizontally by rate; a rate of 0.5 gives half its authored
                // width.
                ProgressBar.transform.localScale = new Vector3( rate, 1, 1 );
            }
        }

        /// <summary>
        /// rewardIndex must lie within RewardList. The count text is set first, then SetRewardType
        /// decides whether it is shown.
        /// </summary>
        public void SetRewardInfo( int rewardIndex, ItemViewModel reward )
        {
            if( RewardList == null )
            {
                return;
            }

            RewardList[rewardIndex].SetText( reward.ItemNum.ToString() );
            RewardList[rewardIndex].SetRewardType( reward.ItemType, reward.ItemId, reward.ItemNum );
        }

        public void SetRewardVisible( int rewardIndex, bool visible )
        {
            if( RewardList == null )
            {
                return;
            }

            RewardList[rewardIndex].gameObject.SetActive( visible );
        }
	}
}
