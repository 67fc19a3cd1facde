/*
 * Scene-wide singleton holding a level's tunable settings and its links to the player, terrain,
 * camera and gesture input. Awake derives the tower geometry from circleSteps and blockHeight. It
 * also wires MotionControl and GesturatorRoot to each other and caps the frame rate at 60. Losing
 * focus or pausing during play clicks the pause button.
 */
using UnityEngine;
using UnityEngine.UI;
using PridaVia;
using Gesturator;

public class Level : Singleton<Level, DestroyOnLoad>
{
    public string levelName = "Default Level name";
    public int levelNumber = 1;
    public int circleSteps = 30;
    public float blockHeight = 1f;
    public float blockTickness = 1;
    public float blockDrag = 5;
    public float startBlockSpeed = 8;
    public float spawnSpeed = 2;
    public int flatFrequency = 2;
    public int maxComplexity = 3;
    /// <summary>
    /// Awake overwrites this with the derived value.
    /// </summary>
    public float radius = 4.7f;

    public GlobalSettings settings;
    public Button pauseButton;
    
    public GameObject cube;
    public GameObject cubeParticlePrefab;

    public GesturatorRoot gesturator;

    public GameObject player;
    private MotionControl mc;
    
    [HideInInspector] public MotionControl Mc 
    {
        get {
            // Looks up and wires the controller on first use, and returns null when no player is
            // set.
            if (mc == null && player != null)
            {
                mc = player.GetComponent<MotionControl>();
                mc.gesture = gesturator;
            }

            return mc;
            
        }
        set { mc = value; }
    }
    
    public Transform playerTr;

    public TerrainGenerator terrain;
    
    public GameObject cam;
    public LayerMask stayCubes;
    public float angleStep;

    public void Awake()
    {
        if (settings == null)
        {
            CLogger.LogError<Level>("Missing global settings!");
            // Debug.Break pauses play in the editor so the missing settings are noticed.
            Debug.Break();
        }
        
        ContinueController.DisableWaitingAd();
        
        // The circumference equals circleSteps blocks of blockHeight: 30 steps at 1 give a radius
        // of 30/(2π) ≈ 4.77 and an angleStep of 12 degrees.
        radius = circleSteps * blockHeight / (Mathf.PI * 2);
        angleStep = (360f / circleSteps);

        stayCubes = LayerMask.GetMask("staycubes");

        if (player  != null)
        {
            playerTr = player.transform;
            Mc = player.GetComponent<MotionControl>();
            Mc.gesture = gesturator;
        }

        if (gesturator != null)
        {
            gesturator.mc = Mc;
        }
        Application.targetFrameRate = 60;
    }

    public void Start()
    {
    }

    public void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus && !Application.isEditor)
        {
            // Invoking the button's onClick runs the same pause flow as a tap.
            if (LevelStats.Instance.gamePhase == GamePhases.Playing) pauseButton.onClick.Invoke();
        }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && !Application.isEditor)
        {
            if (LevelStats.Instance.gamePhase == GamePhases.Playing) pauseButton.onClick.Invoke();
        }
    }
}
