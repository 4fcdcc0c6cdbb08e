/*
 * Scrolls a vertical list by moving ListContainer, driven by a Scrollbar whose 0..1 value is
 * mapped to a pixel offset. Each frame, Update recomputes maxScroll from how far the lowest entry
 * of ObjectList reaches below transRect. UpdateScroll then turns a drag that began inside
 * transRect into scrollbar changes, and lets the speed decay after release. The scrollbar's value
 * change is expected to call OnScrollValueChanged, which writes the offset to the container.
 * inputCount and scrollCount are set on touch and drag, and count down on idle frames.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI {
	/// <summary>
	/// 汎用スクロールリストの表示を担うクラス
	/// </summary>
	public class CmnScrollList : EngineInitializeBehaviour {
		/// <summary>
		/// 会話欄に表示するオブジェクトのリスト
		/// </summary>
		public GameObject[] ObjectList;

		/// <summary>
		/// 会話欄のスクロールバー
		/// </summary>
		public GameObject ListScrollBar;

		/// <summary>
		/// 会話欄のリスト内に表示される内容を含むオブジェクト
		/// </summary>
		public GameObject ListContainer;

		/// <summary>
		/// スクロールバーのコンポーネント
		/// </summary>
		protected Scrollbar scrollBarComponent;

		/// <summary>
		/// 最大スクロール量
		/// </summary>
		protected float maxScroll;

		/// <summary>
		/// 現在値
		/// </summary>
		protected float currentScroll;

		/// <summary>
		/// 現在のスクロール速度
		/// </summary>
		protected float currentScrollSpeed;

		/// <summary>
		/// [スクロール]スクロールバー上昇
		/// </summary>
		protected bool scrollUp;

		/// <summary>
		/// [内部使用]スクロール中かどうか
		/// </summary>
		protected bool updateTouchScroll;

		/// <summary>
		/// 一番下に表示しているインデックス
		/// </summary>
		protected int lastVisibleIndex;

		/// <summary>
		/// リストスクロールエリアのつかみ領域
		/// </summary>
		protected RectTransform transRect;

		/// <summary>
		/// 入力中かどうか
		/// </summary>
		protected int inputCount;

		/// <summary>
		/// スクロール中かどうか
		/// </summary>
		protected int scrollCount;

		/// <summary>
		/// リストのオブジェクト数
		/// </summary>
		/// <value>The object list number.</value>
		protected int ObjectListNum
		{
			get
			{
				return ObjectList.Length;
			}
		}
		/// <summary>
		/// 入力を受け入れるかどうか
		/// </summary>
		/// <value><c>true</c> if allow input; otherwise, <c>false</c>.</value>
		public bool AllowInput {
			get;
			set;
		}

		/// <summary>
		/// 入力中かどうか判定する
		/// </summary>
		/// <value><c>true</c> if is inputing; otherwise, <c>false</c>.</value>
		public bool IsInputing {
			get {
				return inputCount > 0;
			}
		}

		/// <summary>
		/// スクロール中かどうか判定する
		/// </summary>
		/// <value><c>true</c> if is scrolling; otherwise, <c>false</c>.</value>
		public bool IsScrolling {
			get {
				return scrollCount > 0;
			}
		}

		/// <summary>
		/// 現在位置の取得
		/// </summary>
		public float GetCurrentScrollLoc() {
			return currentScroll;
		}

		/// <summary>
		/// スクロールレートの取得
		/// </summary>
		public float GetScrollRate() {
			if( scrollBarComponent == null ) {
				return 0.0f;
			}
			return scrollBarComponent.value;
		}

		/// <summary>
		/// スクロールレートの設定
		/// </summary>
		public void SetScrollRate( float rate ) {
			if( scrollBarComponent == null ) {
				return;
			}
			scrollBarComponent.value = Mathf.Clamp(rate, 0f, 1f);
		}

		/// <summary>
		/// スクロールレートの設定
		/// </summary>
		public void SetScrollWidthRate( float rate ) {
			if( scrollBarComponent == null ) {
				return;
			}
			scrollBarComponent.size = rate;
		}
		
		/// <summary>
		/// リストを再設定
		/// </summary>
		public void ResetList() {
			var listCount = this.ObjectList.Length; 
			this.currentScrollSpeed = 0.0f;
			this.scrollUp = false;
			this.updateTouchScroll = false;
			this.lastVisibleIndex = 0;
			this.scrollCount = 0;

			if( transRect == null ) {
				// Falls back to the first RectTransform found, which is this object's own when it
				// has one; Awake normally sets it.
				transRect = this.GetComponentsInChildren<RectTransform>( true )[0];
			}

			float objheight = 0.0f;
			float toth = transRect.rect.height;
			for( var i = 0 ; i < this.ObjectList.Length ; i++ ) {
				var obj = this.ObjectList[i];
				var rectTrans = obj.GetComponent<RectTransform>();
				objheight += rectTrans.rect.height;
			}
			// The handle size is viewport height over total object height: a 300-high viewport
			// over 1200 of content gives 0.25, and 20000 of content gives 0.015, which is raised
			// to the 0.025 floor below.
			var scrollWidthRate = toth / objheight;
			var minscrollWidthRate = 0.025f;

			// An empty list, a non-positive ratio, or a ratio of 1 or more all give a handle that
			// fills the whole track.
			if( listCount <= 0 || scrollWidthRate <= 0.0f ) {
				scrollWidthRate = 1.0f;
			} else if( scrollWidthRate >= 1.0f ) {
				scrollWidthRate = 1.0f;
			} else if( scrollWidthRate <= minscrollWidthRate ) {
				scrollWidthRate = minscrollWidthRate;
			}
			this.SetScrollWidthRate( scrollWidthRate );

			this.currentScroll = 0;
			this.SetScrollRate( 0.0f );
			this.UpdateMaxScroll();
		}

		/// <summary>
		/// リストにデータを追加時に表示位置を更新する処理。
		/// </summary>
		/// <param name="topIndex">Top index.</param>
		protected virtual void UpdateObjects( int topIndex ) {
		}

		#region Mono

		protected virtual void Awake() {
			this.transRect = this.GetComponentsInChildren<RectTransform>( true )[0];
			this.UpdateMaxScroll();

			if( ListScrollBar != null ) {
				scrollBarComponent = ListScrollBar.GetComponent<Scrollbar>();
			}
			this.AllowInput = true;
		}

		protected virtual void Start() {
		}
	
		protected override void Update() {
			base.Update();
			if( !this.IsInitialized() ) {
				return;
			}

			// Both counters start at 2, so IsInputing and IsScrolling turn false two frames after
			// the touch ends.
			if (InputManager.IsInputNone(0, true)) {
				if (this.inputCount > 0) {
					this.inputCount--;
				}
				if (this.scrollCount > 0) {
					this.scrollCount--;
				}
			}

			// maxScroll is refreshed before input is applied, so entries resized or moved since
			// the last frame are taken into account.
			this.UpdateMaxScroll();
			this.UpdateScroll();
		}

		#endregion // Mono

		#region -

		/// <summary>
		/// スクロールの状態を更新する
		/// </summary>
		void UpdateScroll() {
			if( scrollBarComponent == null && this.ListScrollBar != null ) {
				scrollBarComponent = this.ListScrollBar.GetComponent<Scrollbar>();
			}

			// When the content fits, the scrollbar is forced back to 0 and input is ignored; this
			// also means UpdateScrollInput, which divides by maxScroll, only runs when maxScroll
			// is above zero.
			if( maxScroll <= 0f )
			{
				maxScroll = 0;

				if( scrollBarComponent != null && scrollBarComponent.value > 0f ) {
					scrollBarComponent.value = 0.0f;
				}

				return;
			}

			if( AllowInput == false ) {
				return;
			}

			if( InputManager.IsInputBegan(0, true) ) {
				updateTouchScroll = false;

				var vec = Engine.UiCamera.ScreenToWorldPoint( InputManager.GetPosition(0) );

				if( transRect.rect.Contains( vec - transRect.position ) )
				{
					// リスト範囲外の場合はスクロールさせない

					updateTouchScroll = true;
					this.inputCount = 2;
				}
			}

			// A drag scrolls only when the same touch began inside the list; a drag that began
			// outside leaves updateTouchScroll false.
			if( InputManager.IsInputMoved(0, true) && updateTouchScroll) {
				Vector2 delta = InputManager.GetDeltaPosition(0);
				this.UpdateScrollInput( delta );
			} else if( InputManager.IsInputNone(0, true) ) {
				updateTouchScroll = false;
				if( scrollBarComponent != null && currentScrollSpeed > 0.0001f ) {
					// Inertia after release: each frame, the speed moves 25% toward zero in the
					// last drag direction, for example 0.1, then 0.075, then about 0.056, until it
					// is at most 0.0001.
					currentScrollSpeed = Mathf.Lerp( currentScrollSpeed, 0f, 0.25f );

					if( scrollUp ) {
						scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value + currentScrollSpeed, 0f, 1f);
					} else {
						scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value - currentScrollSpeed, 0f, 1f);
					}
				}
			}
		}

		/// <summary>
		/// スクロール制御入力の処理に相当するメソッド
		/// </summary>
		/// <param name="delta">Delta.</param>
		protected virtual void UpdateScrollInput( Vector2 delta ) {
			this.scrollCount = 2;
			delta.x = 0;
			// The speed is the vertical drag distance as a fraction of the range; a 50-pixel drag
			// with maxScroll 500 moves the scrollbar by 0.1.
			currentScrollSpeed = delta.magnitude / maxScroll;

			if( scrollBarComponent != null ) {
				if( delta.y > 0 ) {
					scrollUp = true;
					scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value + currentScrollSpeed, 0f, 1f);
				} else {
					scrollUp = false;
					scrollBarComponent.value = Mathf.Clamp(scrollBarComponent.value - currentScrollSpeed, 0f, 1f);
				}
			}
		}

		/// <summary>
		/// スクロールバーの値が変わったとき検出して呼び出されるメソッド
		/// </summary>
		/// <param name="scroll">Scroll.</param>
		public virtual void OnScrollValueChanged(float scroll) {
			// For example, maxScroll 500 and a value of 0.4 put the container's local y at 200, so
			// higher values raise the content.
			var scrollY = maxScroll * scroll;

			Vector3 pos = ListContainer.transform.localPosition;
			pos.y = scrollY;
			ListContainer.transform.localPosition = pos;	
		}

		/// <summary>
		/// 最大スクロール量を更新する
		/// </summary>
		protected virtual void UpdateMaxScroll() {
			if( transRect == null ) {
				return;
			}
			var maxPos = transRect.rect.height;

			var pos = 0.0f;
			for( var i = 0 ; i < this.ObjectList.Length ; i++ ) {
				var obj = this.ObjectList[i];
				if( obj == null ) {
					// An unset entry stops the update and leaves the previous maxScroll in place.
					return;
				}
				var rectTrans = obj.GetComponent<RectTransform>();
				// offsetMin.y is each entry's bottom edge relative to its anchors; the most
				// negative one, negated, is the content depth, so a lowest bottom of -800 with a
				// 300-high viewport gives maxScroll 500.
				var y = rectTrans.offsetMin.y;
				if( pos > y ) {
					pos = y;
				}
			}
			pos *= -1f;

			maxScroll = pos - maxPos;

			if( maxScroll <= 0f )
			{
				// 負数、0の場合は、動かないように0にしておく
				maxScroll = 0f;
			}
		}
		#endregion // -
	}
}
