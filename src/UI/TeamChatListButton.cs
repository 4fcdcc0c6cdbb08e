/*
 * Fills one chat row with the sender's name, time, message, role label and avatar. It also reports
 * how much taller the message text needs to be than its default size. Awake caches the child Text
 * components and the message text's starting height, and GetTextData finds texts by name among
 * them. GetTextDrawHeightAdd needs SetInformationInfo to have set the message first.
 */
using System;


namespace UI
{
    /// <summary>
    /// チャットボタン
    /// </summary>
	public class TeamChatListButton : EngineBehaviour
	{
		//========================================================
		// public 
		//========================================================
		public UnityEngine.UI.Image ImangeObj;
		public  UnityEngine.GameObject    DeleteButton;

		//========================================================
		// private
		//========================================================
		private int 			informationIndex;

		private UnityEngine.UI.Text[]    	textList;       	// テキスト群
		/// <summary>
		/// Height of the message text as laid out at Awake, used as the baseline for
		/// GetTextDrawHeightAdd.
		/// </summary>
		private float   					defaultTextHeight;  // デフォルトテキストの高さ

		//========================================================
		// public
		//========================================================
        
        private void Awake()
		{
			// テキスト群取得
			textList = gameObject.GetComponentsInChildren<UnityEngine.UI.Text>();

			var text    = GetTextData("text");
			if( text != null) {
				// デフォルトの高さ取得
				defaultTextHeight = text.rectTransform.rect.height;
			}

			// 削除ボタンを表示しない
			SetDeleteButton(false);
		}

		/// <summary>
        /// チームチャット情報入力
        /// </summary>
        public void SetInformationInfo(Machikoro.TeamChatData data)
        {
			//当てはめに必要な変数
            informationIndex = data.index;

			//名前を取得
			var titleText    = GetTextData("TitleText");
			if(titleText != null) {
				titleText.text = data.name;
			}

			//時間を取得
			var dateText    = GetTextData("DateText");
			if(dateText != null) {
				var stringTime    = Machikoro.MachikoroClient.GetLastUpdateTimeString(data.time);
				dateText.text = stringTime;
			}
			
			//メッセージを取得
			var messageText    = GetTextData("text");
		    if(messageText != null) {
				messageText.text = data.message;
			}
            
			//役職を取得
			var postText    = GetTextData("PostText");
		    if(postText != null) {
		        // Statuses other than these three leave the label's previous text.
		        switch (data.MemberStatus)
		        {
		            case Machikoro.TeamMemberStatus.Leader:
		                postText.text = ResourceManager.CommonTextTable.GetText("TeamLeader");
		                break;
		            case Machikoro.TeamMemberStatus.SubLeader:
		                postText.text = ResourceManager.CommonTextTable.GetText("TeamSubLeader");
		                break;
		            case Machikoro.TeamMemberStatus.Member:
		                postText.text = ResourceManager.CommonTextTable.GetText("TeamMember");
		                break;
		        }
		    }
		    
		    // アバターイメージの設定
		    if (ImangeObj != null)
		    {
		        // overrideSprite is set, so the image's own sprite stays underneath.
		        ImangeObj.overrideSprite = ResourceManager.GetAvatarBustImage(ResourceManager.CardDatabase.GetAvatarId(data.avatarId));
		    }
        }

        /// <summary>
        /// 一覧番号取得
        /// </summary>
        public int GetInformationIndex()
        {
            return informationIndex;
        }

		/// <summary>
		/// テキストの描画範囲の現状と標準サイズ画像から、差分を取得する
		/// </summary>
		/// <returns></returns>
		public float GetTextDrawHeightAdd()
		{
			// Example: a default height of 40 and a preferred height of 100 give 60. Text that
			// fits returns 0, as does a row with no message text.
			var messageText    = GetTextData("text");
			if( messageText != null) {
				// 描画サイズを算出
				float drawHeight = messageText.preferredHeight;
				// デフォルトより数値が小さい場合は修正不要
				if( drawHeight <= defaultTextHeight ) {
					return 0f;
				}
			
				return drawHeight - defaultTextHeight;
			}
			
			return 0f;
		}
		

		/// <summary>
		/// 削除ボタン表示設定
		/// </summary>
		public void SetDeleteButton(bool visible)
		{
			if( DeleteButton != null ) {
				DeleteButton.SetActive(visible);
			}
		}

        /// <summary>
        /// 文字情報取得
        /// </summary>
        /// <param name="objName"></param>
        /// <returns></returns>
        private UnityEngine.UI.Text GetTextData( string objName )
        {
            // Returns null before Awake has cached the texts.
            if( textList == null ) {
                return null;
			}
			
            for( int i = 0; i < textList.Length; ++ i) {
                // Matches the first child whose object name contains objName, case-sensitively, in
                // the order GetComponentsInChildren returned them. Another object whose name also
                // contains the string can be returned instead if it comes first.
                if( textList[i].gameObject.name.Contains(objName)) {
                    return textList[i];
				}
            }
			
            return null;
        }
	}
}
