/*
 * Scrolls a list of team chat messages of varying height using a fixed pool of row objects. Reset
 * measures every message on a hidden extra row and stores its height on the chat data.
 * UpdateMaxScroll, CalcScrollBarWidthRate and OnScrollValueChanged work from those stored heights.
 * On scroll, the top visible message is found by summing heights, the pooled rows are refilled
 * from that index, and the container is shifted by the offset inside the top row.
 */
namespace UI
{
    /// <summary>
    /// チームチャットリスト
    /// </summary>
    public class TeamChatList : BasicList
    {
        /// <summary>
        /// One entry per pooled row, in objectList order; UpdateObjects and SetSelectButton index
        /// it alongside objectList.
        /// </summary>
        TeamChatListButtonRoot[]    buttonScriptList;                   // ボタンスクリプト配列

        /// <summary>
        /// Extra row never shown in the list, used only to measure a message's height.
        /// </summary>
        TeamChatListButtonRoot      objectCalc;

        System.Collections.Generic.List<Machikoro.TeamChatData> chatData;

        /// <summary>
        /// チャットのボタン選択
        /// </summary>
        /// <param name="selectButton"></param>
        public void SetSelectButton( TeamChatListButton selectButton )
        {
            // Passing a button that is not among the rows hides every delete button.
            if( buttonScriptList == null ) {
                return;
            }
            
            // 選択中のボタンだけ削除ボタンを表示する 
            for( int i = 0; i < buttonScriptList.Length; ++i ) {
                if( buttonScriptList[i] == null ) {
                    continue;
                }
                
                var chatButtonScript  = buttonScriptList[i].GetButton();
                var isSelect             = chatButtonScript == selectButton;
                chatButtonScript.SetDeleteButton( isSelect );
            }
        }

       
		/// <summary>
        /// リセット
        /// </summary>
        public void Reset(System.Collections.Generic.List<Machikoro.TeamChatData> data)
        {
            // The list is copied, so adding or removing entries in the caller's list later does
            // not change this one.
            chatData = new System.Collections.Generic.List<Machikoro.TeamChatData>(data);

            for(int i = 0; i < chatData.Count; i++)
            {
                Machikoro.TeamChatData chat = this.chatData[i];

                objectCalc.SetInformationInfo(chat);
                chat.buttonHeight = objectCalc.GetButtonHeight();
            }

            int num = chatData.Count;
            // Scroll position and rate are saved before ResetList and restored after it, so they
            // survive the refresh.
            var scroll = currentScroll;
            var rate = GetScrollRate();

            ResetList(num);

            UpdateObjects(0);

            currentScroll = scroll;
            SetScrollRate(rate);
        }

        /// <summary>
        /// リスト作成
        /// </summary>
        /// <returns></returns>
        protected override bool CreateObjectList()
        {
            var ret = base.CreateObjectList();

            //ボタン群を参照
            RegisterButtons(gameObject);

            return ret;
        }


        /// <summary>
        /// スクロールバーの横幅の率算出
        /// </summary>
        public override void CalcScrollBarWidthRate()
        {
            float frameHeight = transRect.rect.height;

            // リストコンテンツの高さ
            float heihgt = 0;
            for (int i = 0; i < chatData.Count; ++i)
            {
                Machikoro.TeamChatData chat = this.chatData[i];
                heihgt += chat.buttonHeight;
            }

            // Ratio of frame to content height, kept between 0.025 and 1. For example, a 600-high
            // frame over 3000 of content gives 0.2, and content shorter than the frame gives 1.
            float scrollBarSize = frameHeight/heihgt;
            float range = 0.025f; // 0.025未満にはしない
            if (ObjectListNum <= 0 || scrollBarSize <= 0)
            {
                scrollBarSize = 1.0f;
            }
            else if (scrollBarSize >= 1)
            {
                scrollBarSize = 1.0f;
            }
            else if (scrollBarSize <= range)
            {
                scrollBarSize = range;
            }
            SetScrollWidthRate(scrollBarSize);
        }

        /// <summary>
        /// スクロールバー最大スクロール値の更新
        /// </summary>
        public override void UpdateMaxScroll()
        {
            if (objectRect == null)
            {
                return;
            }
            if(chatData == null)
            {
                return;
            }
            // フレームサイズ
            float frameHeight = transRect.rect.height;

            // リストコンテンツの高さ
            float listheight = 0;
            for (int i = 0; i < chatData.Count; ++i)
            {
                listheight += chatData[i].buttonHeight;
            }
            // Example: 2000 of content in an 800-high frame gives 2000 - 600 = 1400, and content
            // up to 600 gives 0.
            float space = frameHeight * 0.75f; // リストが〇〇だけ上に行くと下の方に一番上が来る余白分を最大スクロール値に入れておく
            // スクロールバーの最大スクロール値は[リストコンテンツの高さ - 余白]
            maxScroll = listheight - space;

            // 最大スクロール値が０以下なら補正
            if (maxScroll <= 0)
            {
                maxScroll = 0;
            }
        }
        
        
        protected override void Awake()
        {
            base.Awake();
            
            // Each pooled row is registered with the team menu UI and starts hidden until
            // UpdateObjects fills it.
            for(int i = 0; i < ObjectListNum; ++i) {
                EngineSingleton<UIManager>.Instance.GetTeamMenuUi().RegisterButtons( objectList[i] );
                
                objectList[i].SetActive(false);
            }

            
            var ob             = EngineBehaviour.InstantiatePrefab(ObjectPrefab, ListContainer, true);
            objectCalc      = ob.GetComponent<TeamChatListButtonRoot>();
            ob.SetActive(false);

			
            // Built after the base Awake so objectList exists; index i holds the row root found
            // under objectList[i].
            buttonScriptList    = new TeamChatListButtonRoot[objectList.Length];
            for( int i = 0; i < buttonScriptList.Length; ++i ) {
                buttonScriptList[i]    = objectList[i].GetComponentInChildren<TeamChatListButtonRoot>();
			}

            UpdateObjects(0);
        }


        protected override void  Update()
        {
            base.Update();
        }

        protected override void UpdateScrollInput(UnityEngine.Vector2 delta)
        {
            base.UpdateScrollInput(delta);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
        
        public override void OnScrollValueChanged(float scroll)
        {
            if (objectRect == null)
            {
                return;
            }
            PlayScrollSound();

            inputCount = 2;
            scrollCount = 2;

            // scroll is a 0 to 1 rate, and s is the matching offset into the content.
            float s = maxScroll * scroll;

            int prevTopObjectIndex = topObjectIndex;
            float y = 0.0f;
            // Finds the first message whose bottom reaches s, with y left at its top. Example:
            // heights 100, 150, 200 and s = 180 give topObjectIndex 1 and y = 100, so
            // currentScroll becomes 80. If s lies past every bottom, the last message is chosen
            // and y is the full content height.
            for(int i = 0; i < chatData.Count; ++i) {
                float h = chatData[i].buttonHeight;
                topObjectIndex = i;

                if(y + h >= s) {
                    break;
                }
                y += h;
            }
			
            if (topObjectIndex != prevTopObjectIndex)
            {
                // 先頭が表示オブジェクト数以上であれば何もしない
                if (topObjectIndex >= ObjectListNum) {
                    return;
                }
                UpdateObjects(topObjectIndex);
                
                if (buttonGroup != null) {
                    buttonGroup.UpdateSelected(null, false); // 一覧が更新されるとき、一回呼んでおくとスケールが正常な値になる
                }
            }
            currentScroll = s - y; // リストがフレームにはまるだけ下がっているので、その分差し引いておく

            var pos = ListContainer.transform.localPosition;
            pos.y = currentScroll;
            ListContainer.transform.localPosition = pos;
        }
        
        /// <summary>
        /// オブジェクトの表示を設定する
        /// </summary>
        /// <param name="topIndex">1番上(0番目)にあるオブジェクトの番号</param>
        protected override void UpdateObjects(int topIndex)
        {
            int index = 0;
            // Rows are placed from y = 0 downward, each one lowered by the heights of the messages
            // before it, so the container offset from OnScrollValueChanged lines them up.
            int endIndex = topIndex + objectList.Length;
            float y = 0.0f;
            for(int i = topIndex; i < endIndex; ++i) {
                if(chatData == null || i >= chatData.Count) {
                    objectList[index].SetActive(false);
                    ++index;
                    continue;
                }
			
                // 最大表示数を越えていたら消す
                if (i >= ObjectListNum) {
                    objectList[index].SetActive(false);
                    ++index;
                    continue;
                }
                objectList[index].SetActive(true);
                objectList[index].transform.localPosition = new UnityEngine.Vector3(0, -y, 0);

                // 情報に沿った設定
                var infoButtonScript = buttonScriptList[index];

                infoButtonScript.SetInformationInfo(chatData[i]);
                // ボタンの削除ボタンを閉じる
                infoButtonScript.GetButton().SetDeleteButton( false );
                y += chatData[i].buttonHeight;
                ++index;
            }
        }

    }
}
