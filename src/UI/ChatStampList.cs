/*
 * Shows chat stamps in a scrolling list that reuses a fixed set of pooled button objects from the
 * base list. Reset stores the stamp array and rebuilds the list while keeping the scroll position.
 * UpdateObjects fills each reused button from the data, starting at the top index. The selected
 * stamp is read back through the base class's button group.
 */
using UnityEngine;
using UnityEngine.UI;
using Machikoro;

namespace UI{
public class ChatStampList : BasicList
{
	private ChatStampListButtonRoot[] buttons;
	private ChatStampData[] stampDatas;

	public void Reset( ChatStampData[] datas )
	{
		// A null array becomes an empty one, so the Length and indexing below still work.
		if( datas == null )
		{
			this.stampDatas = new ChatStampData[0];
		}
		else
		{
			this.stampDatas = datas;
		}

		// リストへの適用とオブジェクトへの適用
		int  count              = this.stampDatas.Length;
		// The scroll offset and rate are read before ResetList and put back afterwards, so
		// refilling the list does not jump the view to the top.
		float currentScroll     = base.currentScroll;
		float rate              = this.GetScrollRate();
		this.ResetList( count );
		this.UpdateObjects( 0 );
		base.currentScroll = currentScroll;
		this.SetScrollRate( rate );
	}

		// Use this for initialization
		protected override void Awake ()
		{
			base.Awake ();

			// 初期化して非表示
			for (int i = 0; i < this.ObjectListNum; i++)
			{
				this.objectList[i].SetActive(false);
			}

			// リストを取っておく
			this.buttons = new ChatStampListButtonRoot[this.objectList.Length] ;
			// One ChatStampListButtonRoot is cached per pooled object, so buttons[i] lines up with
			// objectList[i].
			for( int i = 0; i < this.buttons.Length ; i++ ) {
				this.buttons[i] = this.objectList[i].GetComponentInChildren<ChatStampListButtonRoot>();
			}

			this.UpdateObjects( 0 );

			// ボタンを登録
			this.RegisterButtons(this.gameObject);
		}

		// Update is called once per frame
		protected override void Update ()
		{
			base.Update ();
		}

		// ドラッグ中の処理
		protected override void UpdateScrollInput (Vector2 delta)
		{
			base.UpdateScrollInput (delta);
		}

		/// <summary>
		/// リストの初期化
		/// </summary>
		protected override void Initialize()
		{
			// 基底
			base.Initialize();
		}

		// override 
		protected override void UpdateObjects( int topIndex )
		{
			for( int i = 0; i < this.buttons.Length ; i++ ) {
				// Button i shows stamp topIndex + i. With 10 stamps, 6 buttons and topIndex 7,
				// buttons 0 to 2 show stamps 7 to 9, and buttons 3 to 5 are hidden.
				int index = topIndex + i;
				if( this.stampDatas == null  || this.stampDatas.Length <= index || this.stampDatas[ index ] == null ){
					this.buttons[i].gameObject.SetActive(false);
				}
				else
				{
					this.buttons[i].gameObject.SetActive(true);
					this.buttons[i].SetDispData( this.stampDatas[ index ] );
				}
			}
		}

		// 選択状態無くす
		public void ResetSelectedDisp()
		{
			this.ResetSelectButton();
		}
        
        // 選択中スタンプ取得
        public ChatStampData GetSelectedStampData()
        {
        	ChatStampListButton button = this.buttonGroup.GetSelectedButton().GetComponent<ChatStampListButton>();
        	return button.GetStampData();
        }
	}
}
