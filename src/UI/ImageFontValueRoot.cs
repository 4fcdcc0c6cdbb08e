/*
 * Draws an integer as a row of digit objects, where DigitList[0] is the ones place and each later
 * slot is one place higher; the first slot past the number's highest digit can show a minus sign,
 * or a plus sign when ShowsPlusSign is set. SetValue clamps the value to what the slots can hold.
 * It then either redraws at once or starts a coroutine that steps the shown value toward the
 * target, redrawing each frame. A value set before Start is only stored, and Start applies it.
 * Other calls pass color, sprite, alpha and scale to each non-null digit, and a coroutine moves
 * and fades the whole object.
 */
namespace UI
{
	using UnityEngine;
	using System.Collections;

	public class ImageFontValueRoot : EngineBehaviour {

		public ImageFontValueDigit[] DigitList;

		/// <summary>
		/// currentValue is what is drawn and targetValue is where it is heading; GetValue returns
		/// the target.
		/// </summary>
		private int currentValue;
		private int targetValue;
		private int maxValue;
		private int minValue;
		private float transferTime;
		public Vector3 BaseLocation;

		public bool HideOnZero;
		public bool CenterAlignment;
		public float DigitSpace;
		
		public bool ShowsPlusSign { get; set; }
		//先頭に＋をつける

		private Vector3 animTargetLoc;
		private float animTime;
		private float elapsedTime;

		private RectTransform rectTransform;
		private bool hasStarted = false;

		void Awake(){

			//最小値と最大値を決める
			minValue = -1;
			maxValue = 1;
			// Each non-null slot adds a place. With three slots min becomes -1000 and max 1000,
			// then min drops a place for the sign slot, giving -99 to 999. With no slots the range
			// is 0 to 0.
			for(int i = 0 ; i < DigitList.Length ; i ++){
				if( DigitList[i] != null ){
					minValue *= 10;
					maxValue *= 10;
				}
			}
			//minをひとつ減らす
			if( minValue < -1 )minValue /= 10;
			minValue ++;
			maxValue --;

			rectTransform = gameObject.GetComponent<RectTransform>();
			// BatchUpdate below forwards to each non-null digit.
			BatchUpdateManager.Register(this);
		}

		void Start() {
			hasStarted = true;
			SetValue(targetValue, transferTime);
		}

		public int GetValue(){
			return targetValue;
		}

		public void SetValue( int value , float time = 0.0f ){

			transferTime = time;

			// Before Start the value is stored unclamped, and the clamp, redraw and animation
			// happen when Start replays it with the saved time.
			if(!hasStarted){
				targetValue = value;
				return;
			}

			value = Mathf.Clamp( value , minValue, maxValue );

			targetValue = value;

			// 時間0（即時切り替え）の場合
			if( transferTime <= 0.0f ){
				// 動作中の滑らか動作コルーチンを強制終了
				StopCoroutine("UpdateValuesRoutine");
				currentValue = targetValue;
			}
			// 非0（時間をかける）場合
			else{
				// While inactive no coroutine starts; OnEnable starts it later if current and
				// target still differ.
				if( gameObject.activeInHierarchy ){
					StopCoroutine("UpdateValuesRoutine");
					StartCoroutine("UpdateValuesRoutine", transferTime);
				}
			}

			// Redraws currentValue, so with a time set this still shows the old value and the
			// coroutine does the stepping.
			UpdateValue();
		}

		IEnumerator UpdateValuesRoutine( float time ){

			float elapsTime = 0.033333335f;	//一応30fpsで計算はしておくものとする
			int diff = Mathf.Abs(targetValue - currentValue);
			// The step assumes 30 fps and ignores real frame time: a difference of 300 over 1
			// second gives 10 per frame, about 30 frames, and the step is at least 1.
			int rate = (int)(diff * (elapsTime/time));
			rate = Mathf.Clamp( rate, 1, diff );

			while( currentValue != targetValue ){
				// Each step is clamped so the value never passes the target.
				if( currentValue < targetValue ){
					//目的値よりも低い場合、増加させる
					currentValue = Mathf.Clamp( currentValue + rate , currentValue, targetValue );
				}else{
					//目的値よりも大きい場合、減少させる
					currentValue = Mathf.Clamp( currentValue - rate , targetValue, currentValue );
				}
				
				UpdateValue();

				yield return null;
			}
			
		}

		void UpdateValue(){

			if( null == DigitList || DigitList.Length == 0 ) return;
			
			//0の時の処理
			if( currentValue == 0 ){
				// Zero shows only slot 0 with a 0, or nothing when HideOnZero is set, and no sign
				// is drawn.
				DigitList[0].gameObject.SetActive(!HideOnZero);
				DigitList[0].SetValue(0);
				//残りのゲームオブジェクトを全部消す
				for(int i = 1 ; i < DigitList.Length ; i ++){
					if( DigitList[i] != null ){
						DigitList[i].gameObject.SetActive(false);
					}
				}
				if(CenterAlignment){
					UpdateAlignement();
				}
				return;
			}

			int base_value = 1;
			int base_value_count = 10;
			bool minusFlag = currentValue < 0;
			bool plusFlag = currentValue > 0 && ShowsPlusSign;

			for( int i = 0 ; i < DigitList.Length ; i ++ ){

				//表示する桁の値のみ・・・桁表現の表示上 % digits
				int value = Mathf.Abs(currentValue/base_value)%base_value_count;
				// base_value grows before the null check, so each slot index stays tied to its
				// decimal place even when a slot is null.
				base_value *= 10;
				
				if( DigitList[i] == null )continue;
				
				// True once this place is above the number: for -42 with four slots, slots 0 and 1
				// show 2 and 4, slot 2 shows the minus and slot 3 is hidden.
				if( (base_value/10) > Mathf.Abs(currentValue) ){
					//ここを超えたら minus と plus と非表示
					
					//マイナスが残っていたフラグがあればマイナスを設定して表示
					if(minusFlag){
						DigitList[i].gameObject.SetActive(true);
						DigitList[i].SetMinus();
						minusFlag = false;
					}
					//プラスが残っていたフラグがあればプラスを設定して表示
					else if(plusFlag){
						DigitList[i].gameObject.SetActive(true);
						DigitList[i].SetPlus();
						plusFlag = false;
					}
					//マイナスとプラスがどちらも空のフラグであれば、オブジェクトを隠す
					else{
						DigitList[i].gameObject.SetActive(false);
					}
				}else{
					//同じ場合はとりあえずアサインして強制表示
					DigitList[i].gameObject.SetActive(true);
					DigitList[i].SetValue(value);
				}
			}

			if(CenterAlignment){
				UpdateAlignement();
			}
		}
		
		void UpdateAlignement(){
			//移動量を決める
			int activeNum = 0;

			//[1] 表示されている数値をカウントする
			for(int i = 0 ; i < DigitList.Length ; i++ ){
				if(DigitList[i]==null)continue;
				if(DigitList[i].gameObject.activeSelf){
					activeNum ++;
				}
			}

			float move = 0f;
			if(activeNum>1){
				// move is the x of the first visible slot, and each later one sits DigitSpace
				// further left, centering the row on zero: three slots at space 20 land at 20, 0
				// and -20; four land at 30, 10, -10 and -30.
				if( activeNum%2 == 0 ){
					//偶数の場合
					move = (activeNum/2) * DigitSpace - (DigitSpace/2);
				}else{
					//奇数の場合
					move = (activeNum/2) * DigitSpace;
				}
			}

			//[2] ちゃんとそれぞれの位置に移動する処理、表示されていないものは動かす必要がないのでスキップ
			for(int i = 0 ; i < DigitList.Length ; i++){
				if(DigitList[i]==null)continue;
				if(!DigitList[i].gameObject.activeSelf)continue;
				
				Vector3 loc = DigitList[i].transform.localPosition;
				loc.x = move;
				DigitList[i].transform.localPosition = loc;

				move -= DigitSpace;
			}
		}
	
		/// <summary>
		/// 色の切り替え
		/// </summary>
		public void SetColor( EFontValueColor color ){

			for( int i = 0 ; i < DigitList.Length ; i ++)
			if( DigitList[i] != null ){
				DigitList[i].SetColor(color);
			}
		}



		public void SetSpriteList(string name){

			for( int i = 0 ; i < DigitList.Length ; i ++)
			if( DigitList[i] != null ){
				DigitList[i].SetBaseSpriteList(name);
			}
		}

		/// <summary>
		/// Resumes an unfinished transfer, since Unity stops coroutines when the object is
		/// deactivated.
		/// </summary>
		void OnEnable() {
			if(currentValue != targetValue){
				StartCoroutine("UpdateValuesRoutine", transferTime);
			}
		}


		/// <summary>
		/// Scale Animation
		/// </summary>
		public void PlayScaleAnim(float scale, float time, float delay=0.0f){
			for(int i = 0 ; i < DigitList.Length ; i ++){
				if( DigitList[i] != null ){
					DigitList[i].PlayScaleAnim(scale, time, delay);
				}
			}
		}

		public void PlayWaveScaleAnim(float scale, float time, float delay, float waveDelay){
			for(int i = 0 ; i < DigitList.Length ; i ++){
				if( DigitList[i] != null ){
					// Each slot starts waveDelay after the one before, beginning with the ones
					// place.
					float digitDelay = delay + (waveDelay * i);
					DigitList[i].PlayScaleAnim(scale, time, digitDelay);
				}
			}
		}

		public void SetPosition( Vector3 position ){

			if(rectTransform == null){
				rectTransform = gameObject.GetComponent<RectTransform>();
			}
			rectTransform.localPosition = position;
			// Stops any move animation so it can't overwrite the position just set.
			StopCoroutine("UpdateTransAnim");

		}

		public void SetTransAnim( Vector3 newLocation , float time ){

			animTargetLoc = newLocation;
			animTime = time;
			elapsedTime = 0.0f;
			StopCoroutine("UpdateTransAnim");
			StartCoroutine("UpdateTransAnim");
		}

		IEnumerator UpdateTransAnim(){

			while( elapsedTime < animTime ){

				Vector3 loc = rectTransform.localPosition;
				
				//今の時点での割合
				float rate = elapsedTime / animTime;

				// Lerps from the current position rather than the start, so each frame covers a
				// growing share of what is left.
				loc = Vector3.Lerp( loc, animTargetLoc , rate );
				elapsedTime += Engine.GameDeltaTime;

				rectTransform.localPosition = loc;

				
				// Alpha stays 1 until 40% of the time, drops to 0.3 there and reaches 0 at 80%; at
				// rate 0.6 it is 1 - (0.45 + 0.4) = 0.15.
				if(rate >= 0.4f){
					rate *= 0.75f;
					
					SetAlpha( 1.0f - (rate + 0.4f));
				}else{
					SetAlpha(1.0f);
				}

				yield return null;
			}
			// Snaps to the target and leaves the digits fully transparent.
			rectTransform.localPosition = animTargetLoc;
			SetAlpha( 0.0f );
		}

		public void SetAlpha(float target){
			target = Mathf.Clamp(target, 0.0f, 1.0f);
			for(int i = 0 ; i < DigitList.Length ; i ++){
				if( DigitList[i] != null ){
					DigitList[i].SetAlpha(target);
				}
			}
		}

		public bool IsAnimationDone(){
			// Also true before any SetTransAnim, since both fields start at zero.
			return elapsedTime >= animTime;
		}

		public override void BatchUpdate()
		{
			for(int i = 0 ; i < DigitList.Length ; i ++){
				if( DigitList[i] != null ){
					DigitList[i].BatchUpdate();
				}
			}
		}
	}
}
