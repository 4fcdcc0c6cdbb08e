/*
 * Shows a debug overlay of frame rate, screen and camera sizes, memory use, URL scheme and quality
 * level. CalculateFPS accumulates per-frame values and refreshes the FPS text once per
 * updateInterval seconds, and UpdateText rebuilds the whole overlay string every frame. Enabling
 * or disabling the component toggles the target Canvas.
 */
using UnityEngine;
using Machikoro;
using UnityEngine.UI;
using UnityEngine.Profiling;

/// <summary>
/// fps, 画面サイズ, メモリ使用量等の表示を行います.
/// </summary>
public class StatsViewer : EngineBehaviour {
	public Canvas Canvas;
    public Text Text;

	public float updateInterval = 0.5f;

	private float accum = 0;
	private int frames = 0;
	private float timeleft;
	private float avgDelta = 0.0f;
	private string fpsText;

	private void CalculateFPS()
	{
		timeleft -= Time.deltaTime;
		// Each frame adds its instantaneous rate scaled by timeScale; at timeScale 1 and deltaTime
		// 0.02, each frame adds 50.
		accum += Time.timeScale / Time.deltaTime;
		avgDelta += Time.deltaTime;
		++frames;

		// 任意の秒数毎に指定の内容を算出.
		if (timeleft <= 0)
		{
			// Averages over the interval: 25 frames at 0.02 s each give accum 1250, so 50 FPS, and
			// avgDelta 0.5 gives 20 ms/frame.
			float fps = accum / frames;
			float msec = (avgDelta / frames)*1000.0f;

			string formatBase = "{0:F2} FPS, {1:F2} ms/frame";

			string format = string.Format(formatBase, fps, msec);;

			fpsText = format;

			// 次回のために変数を初期化.
			timeleft = updateInterval;
			avgDelta = 0.0f;
			accum = 0;
			frames = 0;
		}

	}

	private void Start()
	{
		this.timeleft = this.updateInterval;
	}

	private void Update()
	{
		CalculateFPS();
        this.UpdateText();
	}

    private void OnEnable()
    {
        if( this.Canvas != null )
        {
			this.Canvas.enabled = true;
		}
    }

    private void OnDisable()
    {
        if( this.Canvas != null )
        {
			this.Canvas.enabled = false;
		}
    }

    /// <summary>
    /// UIのTextコンポーネント用.
    /// </summary>
    private void UpdateText ()
    {
        if( this.Text == null ) { return; }

		// Byte counts are divided by 1048576 to get whole mebibytes with integer division, while
		// percentages use float division of the raw counts.
		uint totalMem = Profiler.GetTotalAllocatedMemory ();
		uint totalReservedMem = Profiler.GetTotalReservedMemory ();
		uint monoMem = Profiler.GetMonoUsedSize ();
		uint monoHeap = Profiler.GetMonoHeapSize ();
		uint unused = Profiler.GetTotalUnusedReservedMemory ();

		// Until the first interval elapses fpsText is null, and concatenation treats it as an
		// empty string.
		string str =
			"=== Stats View ===\n\n" +
			fpsText +
			"\nScreen: " + Screen.width + ", " + Screen.height +
			"\nInitial: " + Engine.InitialScreenWidth + ", " + Engine.InitialScreenHeight +
			"\nVirtualSize: " + Engine.ScreenManager.VirtualGameWidth + ", " + Engine.ScreenManager.VirtualGameHeight +
			"\nOrientation: " + Screen.orientation.ToString() +
			"\nPixel: " + Engine.UiCamera.pixelWidth + ", " + Engine.UiCamera.pixelHeight +
			"\n" + string.Format("Memory Usage: {0}/{1}MB ({2:f1}%)\n", totalMem / 1048576, totalReservedMem / 1048576, 100.0f * (float)totalMem / (float)totalReservedMem) +
			string.Format("Mono Usage: {0}/{1}MB ({2:f1}%)\n", monoMem / 1048576, monoHeap / 1048576, 100.0f * (float)monoMem / (float)monoHeap) +
			string.Format("Unused memory: {0}MB ({1:f1}%)\n", unused / 1048576, 100.0f * (float)unused / (float)totalReservedMem) +
			// 'URLScheme'(iOS/Android)
			string.Format("URLScheme: [{0}]\n", MachikoroClient.GetUrlScheme().OriginalString) +
			string.Format("QualtityLevel: {0}\n", UnityEngine.QualitySettings.GetQualityLevel());

        this.Text.text = str;
	}
}
