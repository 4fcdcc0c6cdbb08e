/*
 * Shows a player's ready state as exactly one of five child objects. Each enum value turns its own
 * object on and the other four off, and the last value set is kept in CurrentState.
 */
using UnityEngine;

namespace UI
{
	//----------------------------------------------------------------------------------------------
	/**
	 *	@brief	準備状態アイコン.
	 */
	//----------------------------------------------------------------------------------------------
	public class BattleMenuReadyStateIcon : EngineBehaviour
	{
		//---------------------------------------------
		// 定数
		//---------------------------------------------
		public enum EState
		{
			Ok,
			Prepare,
			Host,
			/// <summary>
			/// Exlude drives the Exclude object.
			/// </summary>
			Exlude,
			Add,
		}

		//---------------------------------------------
		// パブリックメンバ変数
		//---------------------------------------------
		public GameObject	OK;
		public GameObject	Prepare;
		public GameObject	Host;
		public GameObject	Exclude;
		public GameObject	Add;

		//---------------------------------------------
		// プロパティ
		//---------------------------------------------
		public EState	CurrentState { get; private set; }

		//---------------------------------------------
		// Awake
		//---------------------------------------------
		private void Awake()
		{
		}

		//---------------------------------------------
		// 状態設定
		//---------------------------------------------
		public void SetState( EState state )
		{
			// None of the five objects is null-checked, so all of them must be assigned before
			// SetState is called. A value outside the enum's five members matches no case:
			// CurrentState is updated but no object changes.
			CurrentState = state;

			switch( CurrentState )
			{
				// Each case sets all five objects explicitly, so the result does not depend on
				// which state was shown before.
				case EState.Ok:
				{
					OK.SetActive( true );
					Prepare.SetActive( false );
					Host.SetActive( false );
					Exclude.SetActive( false );
					Add.SetActive( false );
					break;
				}

				case EState.Prepare:
				{
					OK.SetActive( false );
					Prepare.SetActive( true );
					Host.SetActive( false );
					Exclude.SetActive( false );
					Add.SetActive( false );
					break;
				}

				case EState.Host:
				{
					OK.SetActive( false );
					Prepare.SetActive( false );
					Host.SetActive( true );
					Exclude.SetActive( false );
					Add.SetActive( false );
					break;
				}

				case EState.Exlude:
				{
					OK.SetActive( false );
					Prepare.SetActive( false );
					Host.SetActive( false );
					Exclude.SetActive( true );
					Add.SetActive( false );
					break;
				}

				case EState.Add:
				{
					OK.SetActive( false );
					Prepare.SetActive( false );
					Host.SetActive( false );
					Exclude.SetActive( false );
					Add.SetActive( true );
					break;
				}
			}
		}
	}
}
