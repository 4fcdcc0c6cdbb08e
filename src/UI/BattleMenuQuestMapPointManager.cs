/*
 * Scrolls a horizontal quest map. Setup spawns one button per map point, SetupMap fills the
 * buttons from a quest list and counts the opened map sections, and drag input plus inertia move
 * MapRoot inside limits that grow with that count. Update runs in a fixed order each frame: the
 * inertia step, then drag handling or one step of the unlock-event state machine, then placing the
 * player icon on its point. Moves made by UpdateMove refresh which backgrounds and buttons overlap
 * MapBasePoint's rect. Setup must run before SetupMap or StartUnlockEvent, because both index
 * buttonList without a check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UiScene;
using Machikoro;

namespace UI
{
	public class BattleMenuQuestMapPointManager : EngineBehaviour
	{
		public GameObject[] MapBGList = null;
		public RectTransform MapBasePoint = null;
		public GameObject MapIconPrefab = null;
		public GameObject[] MapPointRoot = null;
		public GameObject[] MapNameRoot = null;
		public Text[] MapNameText = null;
		public BattleMenuQuestMapLockIcon[] MapLockIcon = null;
		public RectTransform BaseMapTransform;
		public RectTransform MapRoot;
		public BattleMenuQuestMapPlayerIcon PlayerIcon = null;

		/// <summary>
		/// These are the list indices that start a new map section; SetupMap counts how many of
		/// them the quest list reaches and how many of those are unlocked.
		/// </summary>
		static readonly int[] MapSeparation = new int[] { 11, 21, 31, 41, 51 };
		private GameObject[] objectList = null;
		private BattleMenuQuestMapButton[] buttonList = null;
		private Rect[] mapBgRect = null;

		List<BattleMenuQuestData> questList;
		int unlockButtonIndex = 0;
		int openedMapPoint = 0;

		public bool IsEnableInput { get; set; }

		State currentState = State.None;
		Vector2 oldInputPos = Vector2.zero;
		float totalMoveLength = 0f;
		/// <summary>
		/// Drag distance is added only for unclamped moves and is reset on release, so this reports
		/// whether the current touch has moved at least 0.5 units.
		/// </summary>
		public bool IsInputing { get { return totalMoveLength >= 0.5f;} }
		bool isInputBegin = false;
		bool isInputed = false;
		ChatRoot chatRoot = null;
		Vector3 mapPos;

		enum State
		{
			None,
			StartUnlockEvent,
			Unlocking,
		}

		public void Setup()
		{
			if ((MapIconPrefab != null) && (MapPointRoot != null))
			{
				if( objectList != null )
				{
					for( int i=0; i<objectList.Length; ++i )
					{
						buttonList[ i ] = null;
						DestroyObject( objectList[ i ] );
						objectList[ i ] = null;
					}
					objectList = null;
					buttonList = null;
				}

				objectList = new GameObject[ MapPointRoot.Length ];
				buttonList = new BattleMenuQuestMapButton[ MapPointRoot.Length ];

				for (int i = 0; i < buttonList.Length; i++)
				{
					objectList[ i ] = InstantiatePrefab( MapIconPrefab, MapPointRoot[ i ], true );
					buttonList[ i ] = objectList[ i ].GetComponent< BattleMenuQuestMapButton >();

					objectList[ i ].transform.localPosition = new Vector3( 0f, 0f, 0f );
				}
			}
		}

		public void SetupMap( List<BattleMenuQuestData> list, int difficulty )
		{
			questList = list;
			if( list == null )
			{
				return;
			}

			int st = 0;
			openedMapPoint = 0;
			// Button i shows quest i, the button just after the last quest is shown with null
			// info, and any later buttons are hidden. Example: with 12 quests, buttons 0 to 11
			// show quests, button 12 gets null and the rest are hidden. Map names appear only for
			// unlocked quests.
			for ( int i = 0; i< buttonList.Length; ++i )
			{
				if( i >= list.Count )
				{
					if ( i == list.Count )
					{
						buttonList[ i ].SetActive( true );
						buttonList[ i ].SetInfo( null, difficulty );
					}
					else
					{
						buttonList[ i ].SetActive( false );
					}

					MapNameRoot[ i ].SetActive( false );
				}
				else
				{
					buttonList[ i ].SetActive( true );
					buttonList[ i ].SetInfo( list[ i ], difficulty );

					bool unlock = list[ i ].IsUnlock;

					if( MapNameRoot[ i ].activeSelf != unlock )
					{
						MapNameRoot[ i ].SetActive( unlock );
					}

					if( unlock == true )
					{
						MapNameText[ i ].text = list[ i ].Title;
					}

					// Example: with 25 quests, indices 11 and 21 are reached, so st becomes 2 and
					// lock icons 0 and 1 are hidden while 2 onward stay visible; if only quest 11
					// is unlocked, openedMapPoint becomes 1.
					for( int j=0; j<MapSeparation.Length; ++j )
					{
						if ( i == MapSeparation[ j ] )
						{
							if( unlock == true )
							{
								++openedMapPoint;
							}

							++st;
						}
					}
				}
			}

			if( MapLockIcon != null )
			{
				for( int i=0; i<MapLockIcon.Length; ++i )
				{
					MapLockIcon[ i ].SetActive( i >= st );
				}
			}
		}

		public void SetupPlayer( int avatarId )
		{
			if (PlayerIcon != null)
			{
				PlayerIcon.SetAvatar(avatarId);
			}
		}

		public void StartUnlockEvent()
		{
			unlockButtonIndex = -1;

			// Walks the buttons from the first, skipping hidden ones and stopping at the first
			// locked quest or the end of the list. The choice is therefore the last unlocked quest
			// before any locked one; for example, quests 0 to 4 unlocked and 5 locked picks index
			// 4.
			for (int i = 0; i < buttonList.Length; i++)
			{
				if( i >= questList.Count )
				{
					break;
				}

				if ( buttonList[ i ].IsActive() == false )
				{
					continue;
				}

				if( questList[ i ].IsUnlock == false )
				{
					break;
				}

				unlockButtonIndex = i;
			}

			if ( unlockButtonIndex >= 0 )
			{
				buttonList[ unlockButtonIndex ].StartUnclokEvent();

				// On the next frame Update moves this state to Unlocking, and drag input is
				// blocked until the button's event ends.
				currentState = State.StartUnlockEvent;
			}
		}

		public bool IsUnlockEvent()
		{
			return currentState != State.None;
		}

		public Vector3 GetIconPosition( int iconIndex )
		{
			if (objectList == null || iconIndex >= objectList.Length || objectList[iconIndex] == null)
			{
				return Vector3.zero;
			}

			return objectList[iconIndex].transform.position;
		}

		int playerIconIndex = 0;
		public void SetPlayerPosition(int iconIndex)
		{
			if (PlayerIcon != null)
			{
				// Update re-applies the stored index every frame, so the player icon follows the
				// scrolling map.
				playerIconIndex = iconIndex;
				PlayerIcon.SetPosition(GetIconPosition(iconIndex));
			}
		}

		public int GetPlayerPositionIconIndex()
		{
			return playerIconIndex;
		}

		public void ResetScrollPos( int iconIndex )
		{
			if( MapRoot == null )
			{
				return;
			}

			Vector3 iconPos = GetIconPosition( iconIndex );
			Vector3 rootPos = MapRoot.position;
			// Places the root from the icon's world x so the chosen point moves toward the
			// horizontal origin. The drag state reset and UpdateMove(0, 0) below then clamp the
			// result into the scroll range with no margin and refresh what is visible.
			rootPos.x = -iconPos.x + MapRoot.localPosition.x;
			MapRoot.position = rootPos;

			currentPosX = MapRoot.localPosition.x;
			totalMoveLength = 0f;
			isInputed = false;
			isInputBegin = false;
			moveState = MoveState.None;

			UpdateMove( 0f, 0f );
		}

		public float GetCurrentScrollPosX()
		{
			return MapRoot.localPosition.x;
		}

		public bool IsScrollPosInEnableRange( float posX )
		{
			float lockWidth = MapLockIcon == null ? 0f : MapLockIcon[ 0 ].GetWidth();
			float mapWidth = BaseMapTransform.rect.width;
			// These are the same limits as in UpdateMove, but with kMoveMargine and a right edge
			// of 0. Example: a map width of 1000, two opened points and a lock width of 100 give a
			// left edge of -2100 minus the margin.
			float minPosX = -(mapWidth * openedMapPoint + lockWidth + kMoveMargine);
			float maxPosX = 0f;

			if( posX < minPosX )
			{
				return false;
			}

			if( posX > maxPosX )
			{
				return false;
			}

			return true;
		}

		void Awake()
		{
			if( MapBGList != null )
			{
				mapBgRect = new Rect[ MapBGList.Length ];
				for( int i=0; i<MapBGList.Length; ++i )
				{
					mapBgRect[ i ] = MapBGList[ i ].GetComponent< RectTransform >().rect;
				}
			}
		}

		void Update()
		{
			// The inertia step runs before the state switch, so a fling keeps moving even while an
			// unlock event blocks input.
			UpdateMoveState();

			switch( currentState )
			{
			case State.None:
				// 入力処理
				UpdateInput();
				break;

			case State.StartUnlockEvent:
				// Unlockイベント開始
				if( unlockButtonIndex < 0 )
				{
					currentState = State.None;
				}
				else
				{
					currentState = State.Unlocking;
				}

				break;

			case State.Unlocking:
				// Unlock中
				if( buttonList[ unlockButtonIndex ].IsUnclokEvent() )
				{
					// 中
				}
				else
				{
					// 完了
					MapNameRoot[ unlockButtonIndex ].SetActive( true );

					currentState = State.None;
				}

				break;
			}

			// プレイヤーアイコン位置更新
			UpdatePlayerPosition();
		}

		void UpdateInput()
		{
			if (InputManager.IsInputNone(0))
			{
				// Releasing after a drag passes the last frame's delta to the inertia step, and
				// all drag tracking is cleared.
				if (isInputed)
				{
					currentMoveMargine = kMoveMargine;
					moveState = MoveState.Move;
				}
				totalMoveLength = 0f;
				isInputed = false;
				isInputBegin = false;
				return;
			}
			if (IsEnableInput == true)
			{
				return;
			}
			
			isInputed = true;

			Vector2 inputMovedPos = InputManager.GetPosition(0);

			// チャット窓中はスワイプ無効にする.
			if (IsContainsChatWindow(inputMovedPos))
			{
				return;
			}

			// The first touched frame only records the start point and cancels inertia; from the
			// next frame the map moves by per-frame deltas, and the latest delta is kept as the
			// fling speed.
			if( isInputBegin == false )
			{
				oldInputPos = inputMovedPos;
				currentPosX = MapRoot.localPosition.x;

				isInputBegin = true;

				moveState = MoveState.None;

			}
			else
			{
				float movementX = inputMovedPos.x - oldInputPos.x;

				moveSpeed = movementX;

				oldInputPos = inputMovedPos;

				UpdateMove( movementX, kMoveMargine );
			}
		}

		/// <summary>
		/// 指定した座標がChatルートを含む場合はtrue.
		/// </summary>
		/// <param name="inputPos"></param>
		/// <returns></returns>
		private bool IsContainsChatWindow(Vector2 inputPos)
		{
			if (chatRoot == null)
			{
				GlobalMenuUi globalMenuUi = EngineSingleton<UIManager>.Instance.GetGlobalMenuUi();
				chatRoot = globalMenuUi == null ? null : globalMenuUi.Chat;
			}
			if (chatRoot == null)
			{
				return false;
			}

			return chatRoot.IsContainChatWindow(inputPos);
		}

		void UpdateMove( float movementX, float margine = 0f )
		{
			if( MapRoot == null )
			{
				return;
			}

			// Positions are relative to currentPosX, which advances only on unclamped moves, so
			// dragging past an edge pins the map there. Example: a currentPosX of -500 and a delta
			// of -30 give -530; if that is inside the range, the map moves there and 30 is added
			// to totalMoveLength.
			float posX = currentPosX + movementX;

			Vector3 mapPos = MapRoot.localPosition;

			float lockWidth = MapLockIcon == null ? 0f : MapLockIcon[ 0 ].GetWidth();
			float mapWidth = BaseMapTransform.rect.width;
			float minPosX = -(mapWidth * openedMapPoint + lockWidth + margine);
			// スクロール調整用
			float maxPosX = -2;

			if( posX <= minPosX )
			{
				mapPos.x = minPosX;

				UpdateMapRootPosition(mapPos);
			}
			else if( posX >= maxPosX )
			{
				mapPos.x = maxPosX;

				UpdateMapRootPosition(mapPos);
			}
			else
			{
				totalMoveLength += Mathf.Abs(movementX);

				currentPosX = posX;
				mapPos.x = currentPosX;

				UpdateMapRootPosition(mapPos);
			}
		}

		void UpdateMapRootPosition(Vector3 pos)
		{
			MapRoot.localPosition = pos;

			UpdateMapViewInfo();
		}

		#region 移動慣性
		enum MoveState
		{
			None,
			Move,
		}
		MoveState moveState = MoveState.None;
		float currentPosX;
		float moveSpeed;
		readonly float kMoveMargine;
		float currentMoveMargine = 0.0f;
		void UpdateMoveState()
		{
			if (moveState == MoveState.None)
			{
				return;
			}
			float speedRatio = 0.25f;
			// Each frame keeps 75 percent of the speed (for example 20, then 15, then 11.25) and
			// moves the map by it using the margin set on release.
			moveSpeed = Mathf.Lerp(moveSpeed, 0f, speedRatio);

			UpdateMove(moveSpeed, currentMoveMargine);

			if (Mathf.Abs(moveSpeed) <= 0f)
			{
				// Once the speed reaches zero, one last zero move re-clamps the position with no
				// margin before inertia stops.
				UpdateMove(moveSpeed, 0f);
				moveState = MoveState.None;
			}
		}
		#endregion

		void UpdatePlayerPosition()
		{
			SetPlayerPosition(playerIconIndex);
		}

		void UpdateMapViewInfo()
		{
			if( MapBasePoint == null )
			{
				return;
			}

			// 背景を表示しているかどうか
			if( mapBgRect != null && MapBGList != null )
			{
				for( int i=0; i<MapBGList.Length; ++i )
				{
					Vector3 mapBgPos = MapBGList[ i ].transform.position;
					// Treats the background's world position as its centre and turns it into the
					// rect's lower-left corner before testing overlap with MapBasePoint's rect.
					mapBgPos.x -= mapBgRect[ i ].width * 0.5f;
					mapBgPos.y -= mapBgRect[ i ].height * 0.5f;
					mapBgRect[ i ].Set( mapBgPos.x, mapBgPos.y, mapBgRect[ i ].width, mapBgRect[ i ].height );

					bool isOverlap = MapBasePoint.rect.Overlaps( mapBgRect[ i ] );
					if( MapBGList[ i ].activeSelf != isOverlap )
					{
						MapBGList[ i ].SetActive( isOverlap );
					}
				}
			}

			// ボタンを表示しているかどうか
			if( buttonList != null )
			{
				for( int i=0; i<buttonList.Length; ++i )
				{
					buttonList[ i ].UpdateViewInRect( MapBasePoint.rect );
				}
			}
		}
	}
}
