/*
 * Turns the first touch into swipe and tap events. A gesture starts on TouchPhase.Began, and each
 * Moved, Ended or Canceled phase measures the path so far. The first time the path reaches a
 * direction, OnSwipe fires and the gesture is dropped, so one touch yields at most one swipe. A
 * touch that ends without a swipe is a tap, which HandleTap reports as single, double or delayed
 * single. While AcceptInput is false, any gesture in progress is discarded.
 */
using System;
using UnityEngine;

public class TouchInput : MonoBehaviour
{
	public enum SwipeDirection
	{
		Up,
		Down,
		Left,
		Right,
		None
	}

	class Swipe
	{
		public Vector3 start;
		public float startTime;
		public Vector3 end;
		public float endTime;
	}

	[Serializable]
	public class InputInfo
	{
		public float minDistance = 0.1f;
		public float doubleTapDuration = 0.3f;
	}

	public InputInfo swipeInfo;

	public float swipeDownwardsWeight;
	public float swipeHorizontalWeight;
	public float swipeUpwardsWeight;

	Swipe currentSwipe;
	float lastTapTime;
	/// <summary>
	/// Keeps a third quick tap from reporting a second double tap.
	/// </summary>
	bool wasDoubleTapped;

	public event Action OnDelayedSingleTap;

	public event Action OnDoubleTap;

	public event Action OnSingleTap;

	public event Action<SwipeDirection> OnSwipe;

	public event Action<Vector3> OnTap;

	public bool AcceptInput { get; set; }

	void Awake()
	{
		AcceptInput = true;
	}

	void Update()
	{
		if (!AcceptInput)
		{
			if (currentSwipe != null || wasDoubleTapped)
			{
				currentSwipe = null;
				wasDoubleTapped = false;
			}
		}
		else
		{
			HandleControls();
		}
	}

	void HandleControls()
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.touches[0];

			if (OnTap != null)
			{
				OnTap(touch.position);
			}

			if (touch.phase == TouchPhase.Began)
			{
				currentSwipe = new Swipe();
				currentSwipe.start = touch.position;
				currentSwipe.startTime = Time.realtimeSinceStartup;
			}

			if (touch.phase == TouchPhase.Moved
				|| touch.phase == TouchPhase.Ended
				|| touch.phase == TouchPhase.Canceled)
			{
				if (currentSwipe != null)
				{
					currentSwipe.endTime = Time.realtimeSinceStartup;
					currentSwipe.end = touch.position;

					SwipeDirection direction = AnalyzeSwipe(currentSwipe);

					if (direction != SwipeDirection.None)
					{
						if (OnSwipe != null)
						{
							OnSwipe(direction);
						}
						currentSwipe = null;
					}
				}
			}

			// currentSwipe is still set here only when no swipe fired during this touch.
			if (touch.phase == TouchPhase.Ended && currentSwipe != null)
			{
				currentSwipe.endTime = Time.realtimeSinceStartup;
				currentSwipe.end = touch.position;

				var direction = AnalyzeSwipe(currentSwipe);

				if (direction == SwipeDirection.None)
				{
					HandleTap();
				}
			}
		}
	}

	void HandleTap()
	{
		if (OnSingleTap != null)
		{
			OnSingleTap();
		}

		// With doubleTapDuration 0.3, taps at 1.0 s and 1.2 s give a double tap on the second. A
		// third tap at 1.4 s only clears wasDoubleTapped, and a fourth at 1.6 s gives a double tap
		// again. A tap outside the window raises OnDelayedSingleTap.
		if (Time.realtimeSinceStartup < lastTapTime + swipeInfo.doubleTapDuration)
		{
			if (!wasDoubleTapped)
			{
				if (OnDoubleTap != null)
				{
					OnDoubleTap();
				}

				wasDoubleTapped = true;
			}
			else
			{
				wasDoubleTapped = false;
			}
		}
		else
		{
			wasDoubleTapped = false;

			if (OnDelayedSingleTap != null)
			{
				OnDelayedSingleTap();
			}
		}

		lastTapTime = Time.realtimeSinceStartup;
	}

	SwipeDirection AnalyzeSwipe(Swipe swipe)
	{
		float dpi = Screen.dpi;

		// An unknown DPI falls back to 96, and the distance is measured in inches: minDistance 0.1
		// equals 9.6 pixels at that density.
		if (dpi <= 1)
			dpi = 96;

		float distance = Vector2.Distance(swipe.start, swipe.end) / dpi;

		if (distance < swipeInfo.minDistance)
			return SwipeDirection.None;

		Vector3 direction = swipe.end - swipe.start;
		SwipeDirection swipeDirection = SwipeDirection.None;

		float dotProduct = 0;
		// Weights are percentages added to 1, so a weight of 20 scales that axis by 1.2. The
		// largest positive weighted dot product wins: with swipeUpwardsWeight 20, a drag of (10,
		// 9) scores 10 rightwards but 9 × 1.2 = 10.8 upwards, so it reads as Up. Ties keep the
		// earlier of Up, Down, Left and Right.
		float upWeight = 1 + (swipeUpwardsWeight * 0.01f);
		float downWeight = 1 + (swipeDownwardsWeight * 0.01f);
		float horizWeight = 1 + (swipeHorizontalWeight * 0.01f);

		float currentDot;

		// Cardinals
		currentDot = Vector3.Dot(direction, Vector3.up * upWeight);
		if (currentDot > dotProduct)
		{
			dotProduct = currentDot;
			swipeDirection = SwipeDirection.Up;
		}
		currentDot = Vector3.Dot(direction, Vector3.down * downWeight);
		if (currentDot > dotProduct)
		{
			dotProduct = currentDot;
			swipeDirection = SwipeDirection.Down;
		}
		currentDot = Vector3.Dot(direction, Vector3.left * horizWeight);
		if (currentDot > dotProduct)
		{
			dotProduct = currentDot;
			swipeDirection = SwipeDirection.Left;
		}
		currentDot = Vector3.Dot(direction, Vector3.right * horizWeight);
		if (currentDot > dotProduct)
		{
			dotProduct = currentDot;
			swipeDirection = SwipeDirection.Right;
		}

		return swipeDirection;
	}
}
