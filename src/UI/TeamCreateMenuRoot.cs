/*
 * Runs the team creation form: name and comment inputs, a recruiting toggle, a team style choice
 * and an emblem preview. Awake creates the emblem under emblemRoot. ShowMenu activates the form
 * and resets every field through Initialize, so earlier input is cleared each time it opens.
 * GetDatas trims the inputs to the configured lengths and writes them back to the fields. It then
 * copies them, the recruiting state and the chosen style into the caller's model.
 */
namespace UI
{
    public class TeamCreateMenuRoot : EngineBehaviour
    {
        [UnityEngine.SerializeField]
        private UnityEngine.UI.InputField   InputTeamName;
        
        [UnityEngine.SerializeField]
        private UnityEngine.UI.InputField   InputTeamComment;
        [UnityEngine.SerializeField]
        private ButtonBase          buttonDecide;

        [UnityEngine.SerializeField]
        private ButtonBase          buttonRecruiting;
        [UnityEngine.SerializeField]
        private ButtonBase          buttonNotRecruiting;

        [UnityEngine.SerializeField]
        private SelectButtonGroup   styleButtonGroup;
        [UnityEngine.SerializeField]
        private ButtonBase[]        styleButtons;
        
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject          emblemRoot;// チームエンブレムルート
        [UnityEngine.SerializeField]
        private UnityEngine.GameObject          emblemPrefab; //emblemprefab
        private TeamEmblem               emblem;
        
        [UnityEngine.SerializeField]
        private UnityEngine.Animator animator;
        private static readonly int AnimationNameHash_In = UnityEngine.Animator.StringToHash("Base Layer.In");
        private static readonly int AnimationNameHash_Out = UnityEngine.Animator.StringToHash("Base Layer.Out");


        void Awake()
		{
            UnityEngine.GameObject emble;
            
            emble =EngineBehaviour.InstantiatePrefab(emblemPrefab,emblemRoot,false);
			// The new emblem is centred in emblemRoot.
			emble.GetComponent<UnityEngine.RectTransform>().anchoredPosition = UnityEngine.Vector2.zero;
            emblem = emble.GetComponent<TeamEmblem>();
        }

		private void Initialize()
		{
			// The input limit is ten times the configured maximum; the real limit is applied by
			// ToLimitNumText in GetDatas.
			InputTeamName.characterLimit    = Machikoro.MachikoroClient.GameConfig.TeamNameLengthMax * 10;	// 日本語と英語の長さが大きく違う
			InputTeamName.text      = string.Empty;
			InputTeamComment.characterLimit = Machikoro.MachikoroClient.GameConfig.TeamCommentLengthMax * 10; // 日本語と英語の長さが大きく違う
			InputTeamComment.text   = string.Empty;

            buttonRecruiting.gameObject.SetActive(true);
            buttonNotRecruiting.gameObject.SetActive(false);

            buttonDecide.interactable = true;

            // Style 0 is selected by default in both the group and the button.
            styleButtonGroup.UpdateSelected(styleButtons[0], false);
            styleButtons[0].SetSelected(true, false, false);
		}
		
        /// <summary>
        /// 表示
        /// </summary>
        public void ShowMenu()
        {
            gameObject.SetActive(true);
            
            Initialize();
            
            AudioManager.PlaySystemSound(1);
        }
        /// <summary>
        /// 徴募・非徴募の切り替えボタン
        /// </summary>
        public void ChangeRecruitingButton()
        {
            // Initialize leaves the two buttons in opposite states and they flip together, so one
            // stays active. The recruiting button being active means recruiting.
            buttonRecruiting.gameObject.SetActive(!buttonRecruiting.gameObject.activeSelf);
            buttonNotRecruiting.gameObject.SetActive(!buttonNotRecruiting.gameObject.activeSelf);
        }
        public void HideMenu(bool soundOff = false)
        {
            // Hiding deactivates the object at once without the Out animation; CloseAnimation
            // plays that separately.
            gameObject.SetActive(false);

            if(!soundOff)
            {
                AudioManager.PlaySystemSound(2);
            }
        }
        
        public void StartAnimation() {
            if( animator != null ) {
                animator.Play(AnimationNameHash_In);
            }
        }
        
        public void CloseAnimation() {
            if( animator != null ) {
                animator.Play(AnimationNameHash_Out);
            }
        }

        public bool IsPlayingAnimation()
        {
            if(animator != null)
            {
                return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
            }
            // Without an animator this reports no animation playing.
            return false;
        }

        /// <summary>
        /// テキスト群のデータを変数に移しかえる
        /// </summary>
		public void GetDatas(ref UiScene.TeamCreateMenuViewModel model)
		{
			string tmpName = InputTeamName.text;
			tmpName = InputTextChecker.ToLimitText(tmpName);
			tmpName = InputTextChecker.ToLimitNumText(tmpName, Machikoro.MachikoroClient.GameConfig.TeamNameLengthMax);
			// Trimmed text is written back to the field so it shows what will be submitted.
			InputTeamName.text      = tmpName;
			model.TeamName   = tmpName;
			string tmpComent = InputTeamComment.text;
			tmpComent = InputTextChecker.ToLimitText(tmpComent);
			tmpComent = InputTextChecker.ToLimitNumText(tmpComent, Machikoro.MachikoroClient.GameConfig.TeamCommentLengthMax);
			InputTeamComment.text   = tmpComent;
			model.TeamComment= tmpComent;
            model.IsRecruting = buttonRecruiting.gameObject.activeSelf;
		    // The style is the index of the selected style button, matching TeamStyle values by
		    // position. With several selected the last one wins, and with none TeamStyle keeps its
		    // earlier value.
		    for (int i = 0; i < styleButtons.Length; i++)
		    {
		        if (styleButtons[i].IsSelected)
		        {
		            model.TeamStyle = (Machikoro.TeamStyle)i;
		        }
		    }
		}
        
        public void UpdateEmblem(int iconId,int bgId, int frameId) {
            if(emblem != null) {
                // Ignored until Awake has created the emblem.
                emblem.UpdateData(iconId,bgId,frameId);
            }
        }
	} 
}
