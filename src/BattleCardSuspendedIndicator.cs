/*
 * A looping indicator overlay that shows one of two textures. Play runs the "in" clip and queues
 * "loop". Stop plays "out" and then polls until it ends before deactivating the object. IsShowing
 * guards both calls, so a repeat call does not restart the animations.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 貸し・停止状態を示すインジケーター.
/// </summary>
public class BattleCardSuspendedIndicator : EngineBehaviour
{
	public Animation Animation;
	public Texture SuspendTexture;
	public Texture CrossTexture;
	
	
	/// <summary>
	/// 表示状態かどうか.
	/// </summary>
	public bool IsShowing
	{
		get;
		private set;
	}

	/// <summary>
	/// 貸し・停止の表示に設定.
	/// </summary>
    public void SetSuspendTexture() {
        // Swaps the texture on the first MeshRenderer found in children.
        var render = GetComponentInChildren<MeshRenderer>();
		render.material.mainTexture = this.SuspendTexture;
	}
	
	/// <summary>
	/// ×印を表示に設定.
	/// </summary>
	public void SetCrossTexture()
    {
        var render = GetComponentInChildren<MeshRenderer>();
		render.material.mainTexture = this.CrossTexture;
	}
	
	/// <summary>
	/// アニメーションを再生.
	/// </summary>
	public void Play()
	{
		// The object is activated even when already showing. The named StopCoroutine cancels a
		// pending hide from an earlier Stop.
		this.gameObject.SetActive( true);
		if ( false == IsShowing) {
			IsShowing = true;
			
			// アニメーションを再生.
			Animation.PlayQueued( "in", QueueMode.PlayNow);
			Animation.PlayQueued( "loop", QueueMode.CompleteOthers);
			
			// 終了チェックのコルーチンを止める.
			StopCoroutine( "CheckCloseRoutine");
		}
	}
	
	/// <summary>
	/// アニメーションを停止.
	/// </summary>
	public void Stop()
	{
		if ( IsShowing) {
			IsShowing = false;

			// アニメーションを再生.
			Animation.PlayQueued( "out", QueueMode.PlayNow);
			
			// 終了チェックのコルーチンを開始.
			StartCoroutine( "CheckCloseRoutine");
		}
	}

	/// <summary>
	/// 終了チェックのコルーチン.
	/// </summary>
	private IEnumerator CheckCloseRoutine()
	{
		// 1フレームほど待つ.
		yield return new WaitForSeconds( 0.01f);
		
		// 終了したらオブジェクトを消す.
		while ( Animation.IsPlaying( "out")) {
			// Polls every 0.01 seconds until the "out" clip finishes.
			yield return new WaitForSeconds( 0.01f);
		}
		
		this.gameObject.SetActive( false);
	}
}
