/*
 * Wraps a chat button, resizes its rect to fit the message, and hides its contents while it lies
 * off screen. Awake records the prefab size. SetInformationInfo fills the button and sets the
 * height to that default plus the extra the text needs, which GetButtonHeight then reports.
 */
namespace UI
{
    public class TeamChatListButtonRoot : EngineBehaviour
    {
        public UnityEngine.GameObject   ButtonRoot;
        public TeamChatListButton       ButtonScript;   

        private UnityEngine.RectTransform                trans;
        private UnityEngine.RectTransform                rectButton;
		
		public UnityEngine.Vector2 defaultButtonSize { get; private set; }

        void Awake()
        {
            rectButton      = GetComponent<UnityEngine.RectTransform>();
            
            defaultButtonSize    = rectButton.rect.size;
        }

       
		
        private void Update()
        {
            // ボタンのポジション取得
            if (trans == null)
            {
                trans = GetComponent<UnityEngine.RectTransform>();
            }
            float screenHeight = Engine.ScreenManager.VirtualGameHeight * 0.5f;
            float height = trans.rect.height;

            // Treats position.y as the top edge. Content is hidden when that edge is below minus
            // half the virtual screen height, or when the edge minus the height is above plus
            // half.
            bool tooLower   = trans.position.y < -screenHeight;
            bool tooHigher  = (trans.position.y - height) > screenHeight;
            if (tooLower || tooHigher)
            {
                ButtonRoot.SetActive(false);
            }
            else if (!tooLower && !tooHigher)
            {
                ButtonRoot.SetActive(true);
            }
        }

		/// <summary>
        /// チャット情報設定
        /// </summary>
        public void SetInformationInfo(Machikoro.TeamChatData data)
        {
			ButtonScript.SetInformationInfo(data);
			
			//テキストエリアの描画領域による高さを参照
			var rectSize =  defaultButtonSize;
			// Example: a default height of 120 plus 60 of extra text gives a row 180 high.
			rectSize.y += ButtonScript.GetTextDrawHeightAdd();
			rectButton.sizeDelta    = rectSize;
		}
		

		
        /// <summary>
        /// ボタンサイズ取得
        /// </summary>
        public float GetButtonHeight()
        {
            return rectButton.rect.height;
        }

		/// <summary>
        /// ボタン取得
        /// </summary>
        public TeamChatListButton GetButton()
        {
            return ButtonScript;
        }
    }
}
