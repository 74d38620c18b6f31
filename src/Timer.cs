using UnityEngine;

/// <summary>
/// A countdown kept by its owner: Update adds the frame's time (or a given step) to Elapsed until
/// Duration is reached. A timer on unscaled time keeps running while the game is paused.
/// </summary>
public struct Timer
{
    public float Duration;
    private float elapsed;
    private bool unscaledTime;

    public Timer(float duration) : this(duration, false)
    {
    }

    public Timer(float duration, bool unscaledTime)
    {
        Duration = duration;
        elapsed = 0f;
        this.unscaledTime = unscaledTime;
    }

    public float Elapsed
    {
        get { return elapsed; }
    }

    public bool IsEnd
    {
        get { return elapsed >= Duration; }
    }

    /// <summary>
    /// Elapsed as a share of Duration, from 0 to 1.
    /// </summary>
    public float NormalizedTime
    {
        get { return Duration > 0f ? Mathf.Clamp01(elapsed / Duration) : 1f; }
    }

    /// <summary>
    /// Whether Elapsed has reached the given time.
    /// </summary>
    public bool Exceed(float time)
    {
        return elapsed >= time;
    }

    public void Update()
    {
        Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
    }

    public void Update(float deltaTime)
    {
        elapsed += deltaTime;
    }

    public void Reset()
    {
        elapsed = 0f;
    }
}
