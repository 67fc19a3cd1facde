using Gesturator;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Records the gestures of each run of a level and plays them back on Replay. It lives across
/// scene loads; a copy brought in by a later scene is removed. time counts from the start of the
/// recording or of the replay.
/// </summary>
public class GlobalReplay : Singleton<GlobalReplay, DontDestroyOnLoad>
{
    public enum State
    {
        Stopped,
        Recording,
        Replaying
    }

    public State state = State.Stopped;

    public static float time;

    private static GlobalReplay unique;
    private float startTime;

    protected override void Awake()
    {
        if (unique != null && unique != this)
        {
            Destroy(gameObject);
            return;
        }
        unique = this;
        base.Awake();
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += LevelLoaded;
    }

    protected override void OnDestroy()
    {
        if (unique == this)
        {
            unique = null;
            SceneManager.sceneLoaded -= LevelLoaded;
        }
        base.OnDestroy();
    }

    private void Start()
    {
        StartRecording();
    }

    private void LevelLoaded(Scene scene, LoadSceneMode mode)
    {
        StartRecording();
    }

    /// <summary>
    /// Starts a new recording when a level is loaded; elsewhere nothing is recorded.
    /// </summary>
    public void StartRecording()
    {
        if (!Level.Exists)
        {
            state = State.Stopped;
            return;
        }
        state = State.Recording;
        ResetTime();
        GesturatorRecorder.start();
    }

    /// <summary>
    /// Hands the recorded gestures to the scene's GesturatorPlayback, which steers the player with
    /// them at their recorded times.
    /// </summary>
    public void Replay()
    {
        state = State.Replaying;
        ResetTime();
        GesturatorPlayback playback = FindObjectOfType<GesturatorPlayback>();
        if (playback == null)
        {
            Debug.LogWarning("No GesturatorPlayback in the scene to replay the gestures.");
            return;
        }
        Level.Instance.Mc.gesture = playback;
        playback.setData(GesturatorRecorder.get());
    }

    private void ResetTime()
    {
        startTime = Time.timeSinceLevelLoad;
        time = 0;
    }

    private void Update()
    {
        time = Time.timeSinceLevelLoad - startTime;
    }
}
