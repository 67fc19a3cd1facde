using UnityEngine;

/// <summary>
/// Owns the game's time scale: slow motion, pauses and the way back to normal pace, each reached
/// through a timed blend.
/// </summary>
public class TimeScaler : Singleton<TimeScaler, DestroyOnLoad>
{
    /// <summary>
    /// The time scale of normal play, which resetToGameTime returns to.
    /// </summary>
    public float gameTime = 1f;

    /// <summary>
    /// Blend length used when a caller passes a negative duration.
    /// </summary>
    public float defaultDuration = 0.3f;

    private float from = 1f;
    private float to = 1f;
    private float duration;
    private float elapsed;
    private bool blending;
    private bool blendInGameTime;

    /// <summary>
    /// Time step of the falling pieces this frame: game time, so pieces slow down, pause and
    /// resume with the game.
    /// </summary>
    public static float terrainDeltaTime
    {
        get { return Time.deltaTime; }
    }

    /// <summary>
    /// Blends the time scale to value over duration seconds, a negative duration meaning
    /// defaultDuration and zero meaning at once. The blend runs in real time unless inGameTime is
    /// set, in which case it advances with the scaled time itself.
    /// </summary>
    public void setTime(float value, float duration = -1f, bool inGameTime = false)
    {
        if (duration < 0f)
        {
            duration = defaultDuration;
        }

        from = Time.timeScale;
        to = value;
        this.duration = duration;
        elapsed = 0f;
        blendInGameTime = inGameTime;
        blending = duration > 0f;
        if (!blending)
        {
            Time.timeScale = value;
        }
    }

    /// <summary>
    /// Blends back to gameTime, as setTime does.
    /// </summary>
    public static void resetToGameTime(float duration = -1f, bool inGameTime = false)
    {
        Instance.setTime(Instance.gameTime, duration, inGameTime);
    }

    private void Update()
    {
        if (!blending)
        {
            return;
        }

        elapsed += blendInGameTime ? Time.deltaTime : Time.unscaledDeltaTime;
        if (elapsed >= duration)
        {
            blending = false;
            Time.timeScale = to;
        }
        else
        {
            Time.timeScale = Mathf.Lerp(from, to, elapsed / duration);
        }
    }

    /// <summary>
    /// Leaving the level gives time its normal pace back, so a scene loaded from a paused game
    /// runs.
    /// </summary>
    protected override void OnDestroy()
    {
        Time.timeScale = 1f;
        base.OnDestroy();
    }
}
