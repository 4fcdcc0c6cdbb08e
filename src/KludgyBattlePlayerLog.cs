/*
 * One log window. Print sets the text, starts the loop animation and grows the window height.
 * Update counts down two timers with game delta time: one unlocks skipping and the other stops the
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class KludgyBattlePlayerLog : EngineBehaviour
{
	public int PlayerIndex;
	public string PlayerName;

	public Image TargetWindowImage;
	public Text TargetLogText;
	public Text TargetLogImageText;
	public RectTransform RectTransform;

	public LoopAnimController LoopAnimController;

	public bool IsPlaying
	{
		get { return LoopAnimController.IsPlaying; }
	}

	Vector2 defaultWindowSize;

	/// <summary>
	/// A close time of zero or less never counts down, so the animation runs until Close is called.
	/// </summary>
	float unskippableTime;
	float unskippableTimer;
	float closeTime;
	float closeTimer;
	bool canSkip;

	public void Print(float unskippableTime, float closeTime, string text)
	{
		this.unskippableTimer = this.unskippableTime = unskippableTime;
		this.closeTimer = this.closeTime = closeTime;
		// With no unskippable time, skipping is allowed at once.
		this.canSkip = unskippableTime <= 0.0f;

		TargetLogText.alignment = TextAnchor.MiddleLeft;
		TargetLogText.text = text;

		TargetLogImageText.alignment = TextAnchor.MiddleLeft;
		TargetLogImageText.text = text;

		LoopAnimController.Play();

		// Grows the window only by the height beyond 23 units. Example: a preferred height of 40
		// adds 17.
		Vector2 windowSize = defaultWindowSize;
		float defaultHeight = 23.0f;
		if (TargetLogText.preferredHeight > defaultHeight)
		{
			windowSize.y += TargetLogText.preferredHeight - defaultHeight;
		}
		TargetWindowImage.rectTransform.sizeDelta = windowSize;
	}

	public void Skip()
	{
		if (canSkip)
		{
			Close();
		}
	}

	public void Close()
	{
		// A tiny timer lets the next Update stop the animation through the normal path, even when
		// no close time was set.
		closeTimer = 0.001f;
	}

	void Start()
	{
		// Captured once here; Print grows the window from this size each time.
		defaultWindowSize = TargetWindowImage.rectTransform.sizeDelta;
	}

	public void Update()
	{
		if (unskippableTimer > 0.0f)
		{
			// Counts down by the frame time, or clamps to zero on the last frame and unlocks
			// skipping.
			if (unskippableTimer > Engine.GameDeltaTime)
			{
				unskippableTimer -= Engine.GameDeltaTime;
			}
			else
			{
				unskippableTimer = 0.0f;
				canSkip = true;
			}
		}

		if (closeTimer > 0.0f)
		{
			if (closeTimer > Engine.GameDeltaTime)
			{
				closeTimer -= Engine.GameDeltaTime;
			}
			else
			{
				closeTimer = 0.0f;
				LoopAnimController.Stop();
			}
		}
	}
}
