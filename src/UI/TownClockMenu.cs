/*
 * Draws an analog clock for the town view. UpdateTime turns the hour and minute hands and swaps a
 * noon or evening icon using the day and evening start hours of the environment's TownLight.
 * SetViewType moves the clock root vertically for the home, other-town or town-creation view, and
 * ShowMenu reapplies the stored view. SetButtonType plays the fast-forward loop or off animation
 * and records the choice in IsSpeedNormal; Awake starts at normal speed.
 */
using UnityEngine;
using UnityEngine.UI;
using Mk.View;
using Machikoro;

namespace UI
{
	public class TownClockMenu : EngineBehaviour
	{
		public enum ViewScene
		{
			Home = 0,
			AnotherTown,
			CreateTown,
		}
		static readonly int AnimationNameHash_ClockFastForwardOff = Animator.StringToHash ("Base Layer.ClockFastForwardOff");
		static readonly int AnimationNameHash_ClockFastForwardLoop = Animator.StringToHash ("Base Layer.ClockFastForwardLoop");

		private enum TimeSlot
		{
			None = 0,
			Noon,		// 昼
			Evening,	// 夕
		}

		public bool IsSpeedNormal { get; private set; }

		public Animator Animator;
		public GameObject HourHand;		// 時針
		public GameObject MinutHand;	// 分針

		public Image TimeSlotObject;
		public Sprite[] TimeSlotTexture;

		public RectTransform PositionRoot;

		private TimeSlot timeSlot = TimeSlot.None;

		private ViewScene curretnScene;
		private TownLight townLight;

		public void ShowMenu()
		{
			gameObject.SetActive(true);
			SetViewType(curretnScene);
		}

		public void HideMenu()
		{
			gameObject.SetActive(false);

		}
		/// <summary>
		/// 基準点の位置をかえる
		/// </summary>
		/// <param name="posY">Y座標</param>
		public void  SetPosition( float posY )
		{
			if(PositionRoot != null) {
				Vector2 temp = PositionRoot.anchoredPosition;
				temp.y = posY;
				PositionRoot.anchoredPosition = temp;
			}
		}
		/// <summary>
		/// 見ているやつで、ポジションを変更
		/// </summary>
		/// <param name="sceneType">Scene type.</param>
		public void SetViewType(ViewScene sceneType)
		{
			// Home and CreateTown share the same height, and AnotherTown sits lower.
			curretnScene = sceneType;
			switch(sceneType) {
			case ViewScene.Home:
				SetPosition(-106.0f);
				break;
			case ViewScene.AnotherTown:
				SetPosition(-194.0f);
				break;
			case ViewScene.CreateTown:
				SetPosition(-106.0f);
				break;
			default:
				break;
			}
		}
		/// <summary>
		///ボタンのタイプをかえる
		/// </summary>
		/// <param name="speedNormal">Speed normal.</param>
		public void SetButtonType(bool speedNormal)
		{
			IsSpeedNormal = speedNormal;

			if(Animator != null) {
				if(speedNormal) {
					Animator.Play(AnimationNameHash_ClockFastForwardOff);

				} else {
					Animator.Play(AnimationNameHash_ClockFastForwardLoop);
				
				}
			}
		}
		/// <summary>
		/// Updates the time.
		/// </summary>
		/// <param name="hour">Hour.</param>
		/// <param name="minut">Minute.</param>
		/// <param name="second">Second.</param>
		public void UpdateTime(int hour, int minut, int second)
		{
			if(HourHand == null || MinutHand == null) {
				return;
			}
			float minutSecond = 6.0f;			// 1分あたりは6度です
			float secondSum = minutSecond * (second / 60.0f);	// 秒は何度です？
			float hourSecond = 30.0f;			// 1時間あたりは30度です
			float hourSum = hourSecond * ((float)minut / 60.0f);	// 短針の足され具合

			// Angles are subtracted from 360 so the hands turn clockwise. At 3:30:00 the minute
			// hand gets 360 - 180 = 180 and the hour hand gets 360 - (90 + 15) = 255. Hour 15
			// gives -105, the same angle, so 24-hour values also work.
			float minutCalc = 360.0f - ((minutSecond * (float)minut) + secondSum);
			float hourCalc = 360.0f - ((hourSecond * (float)hour) + hourSum);

			HourHand.transform.rotation = Quaternion.Euler(0.0f, 0.0f, hourCalc);
			MinutHand.transform.rotation = Quaternion.Euler(0.0f, 0.0f, minutCalc );

			// いまの時間によって画像を更新
			UpdateTexure( hour, false );
		}
		/// <summary>
		/// テクスチャを更新する
		/// </summary>
		public void UpdateTexure( int hour, bool force )
		{
			// TownLight is fetched lazily; while it is null nothing changes, and the lookup is
			// retried on the next call.
			if( townLight == null )	{ townLight = Engine.EnvController.TownLight; }
			if( townLight == null ) 	return;

			TimeSlot newTimeSlot = TimeSlot.None;
			// Evening covers hours at or after EveningStart and before DayStart. For example, with
			// DayStart 6 and EveningStart 17, hours 18 and 5 are Evening and hour 12 is Noon.
			if( townLight.EveningStart <= hour || townLight.DayStart > hour) {
				newTimeSlot = TimeSlot.Evening;
			} else {
				newTimeSlot = TimeSlot.Noon;
			}
			// The sprite is swapped only when the slot changes, unless force is set.
			if( force || newTimeSlot != timeSlot ) {
				timeSlot = newTimeSlot;
				if( TimeSlotObject != null ) {
					// Noon maps to index 0 and Evening to index 1, so TimeSlotTexture needs at
					// least two sprites in that order.
					int index = (int)timeSlot - 1;
					TimeSlotObject.overrideSprite = TimeSlotTexture[index];
				}
			}
		}

		void Awake()
		{
			SetButtonType(true);
		}
		void Update()
		{}
	}
}
