/*
 * Collects error and exception log messages into a queue and draws the oldest one on screen
 * together with build details. Holding the primary mouse button discards entries, one per frame.
 * Messages starting with any listed prefix are not queued.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 例外ログを表示するマネージャー＊デバッグ用
/// </summary>
public class ExceptionManager : EngineSingleton<ExceptionManager>{


	/// <summary>
	/// IgnroesStrings　スタートが指定のStringのログは無視する
	/// </summary>
	public string[] IgnroesStringsStartWith = {
		"CRC Mismatch. Provided",
	};

	/// <summary>
	/// 例外データ構造体
	/// </summary>
	private struct LogData {
		public string Condition;
		public string StackTrace;
		public LogType	Type;
		
		public LogData( string condition ,string stackTrace  ,LogType type )  {
			this.Condition = condition;
			this.StackTrace = stackTrace;
			this.Type = type;
		}
		
	}//end struct

	//ログキュー
	private Queue<LogData> logQueue= new Queue<LogData>();
		
	/// <summary>
	/// Subscribing in OnEnable and unsubscribing in OnDisable keeps the handler from firing while
	/// the component is disabled or after it is gone.
	/// </summary>
	void OnEnable() {
		Application.logMessageReceived += HandleLog;
	}//end OnEnable
	
	void OnDisable() {
		Application.logMessageReceived -= HandleLog;
	}//end OnDisable
	
	/// <summary>
	/// ログ受け取りイベント
	/// </summary>
	/// <param name="condition">Condition.</param>
	/// <param name="stackTrace">Stack trace.</param>
	/// <param name="type">Type.</param>
	void HandleLog( string condition, string stackTrace, LogType type)
	{
		switch( type )
		{
		case LogType.Error:
		case LogType.Exception:
			// Here isSkip true means the message is kept; a matching prefix sets it false, and the
			// message is dropped.
			bool  isSkip = true;

			for(int i = 0; i < Utils.SafeLength(this.IgnroesStringsStartWith); i++)
			{
				if(condition.StartsWith(this.IgnroesStringsStartWith[i]))
				{
					isSkip = false;
					break;
				}
			}
			if(isSkip)
			{
				logQueue.Enqueue( new LogData(condition , stackTrace , type) );
			}
			break;
		}
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	void Update(){
		// GetMouseButton is true on every frame the button is held, so a long press clears several
		// entries.
		if (Input.GetMouseButton(0)) {
			
			//クリックでログ消去
			if (logQueue.Count > 0) {
				logQueue.Dequeue ();
			}
			
		}
	}//end Update
	
	/// <summary>
	/// GUI表示
	/// </summary>
	void OnGUI()
	{
		// Only the head of the queue is shown, so the next message appears once the current one is
		// dequeued.
		if( logQueue.Count > 0){
			LogData data = logQueue.Peek();
			
			GUIStyle style = GUI.skin.box;
			style.alignment = TextAnchor.UpperLeft;
			GUILayout.Label( "BuildTag: "+ BuildConfig.BuildTag +"\nVersionName: " + BuildConfig.VersionName +  "\ntype : "+data.Type+  "\ncondition : "+data.Condition+"\nstackTrace : "+data.StackTrace , style );
		}
	}//end OnGUI
}
