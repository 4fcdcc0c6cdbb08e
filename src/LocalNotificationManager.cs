using UnityEngine;
using Machikoro;

/// <summary>
/// ローカル通知
/// </summary>
public class LocalNotificationManager {

    public LocalNotificationManager()
	{

	}
	
	/// <summary>
	/// This is the Java plugin class name and must match the Android side. Each call creates a new
	/// Java object, which only works on Android.
	/// </summary>
	private static string javaclass = "com.aiming.machikoro.LocalNotification";
	
	/// <summary>
	/// 通知登録
	/// </summary>
	/// <param name="id">通知ID</param>
	/// <param name="sec">通知するまでの秒数</param>
	/// <param name="text">表示テキスト</param>
	public static void Send(NotifyId id, int sec, string text)
	{
		AndroidJavaObject plugin = new AndroidJavaObject(javaclass);
		if(plugin != null)
		{
			// The id is passed as an int, so the Java side sees the enum's number value.
			plugin.Call("sendNotification", (int)id, sec, text);
		}
	}
	
	/// <summary>
	/// ローカル通知登録全取消
	/// </summary>
	public static void Cancel()
	{
		// This assumes NotifyId values run from 0 to count-1 with no gaps. Ids outside that range
		// are never cancelled.
		int num = Utils.EnumLength<NotifyId>();
		for(int id = 0; id < num; id++)
		{
			Cancel((NotifyId)id);
		}
	}
	
	/// <summary>
	/// ローカル通知登録取消
	/// </summary>
	/// <param name="id">通知ID</param>
	public static void Cancel(NotifyId id)
	{
		AndroidJavaObject plugin = new AndroidJavaObject(javaclass);
		if(plugin != null)
		{
			plugin.Call("cancelNotification", (int)id);
		}
	}
}
