// The game scene: the level with its ring, terrain and runner, and the parts that play on it, each built by its own builder.
using System.Reflection;
using Beldera;
using Beldera.Gameserver;
using Levels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValueAnimator;

namespace Host
{
    /// <summary>The objects of the game scene that the builders of its parts join to.</summary>
    /// <remarks>
    /// Game() makes the level first: its commands, the level with its settings, the terrain, the ground with
    /// its lines, the camera and the runner, then the pause menu on the canvas; then Gestures, Play and Flow
    /// add theirs; the event hub (<see cref="operations"/>) comes last, so it outlives the others when the
    /// scene unloads. The builders put a component that the level finds on its holder by GetComponent on the
    /// object named here (the tutorial on <see cref="level"/>'s object, the runner's own parts on
    /// <see cref="player"/>), the rest under <see cref="root"/> or <see cref="canvas"/>, and set the level's
    /// links to them (<c>level.gesturator</c>). Nothing wakes while the scene is built: once Game() returns,
    /// every object wakes root by root in the order made, the level's first, and a component added to an
    /// object of the level wakes with it, after the object's own.
    /// </remarks>
    public partial class GameScene
    {
        public GameObject canvas;
        public ValAnimator animator;

        /// <summary>The parent of the scene's objects that have no holder of their own.</summary>
        public Transform root;
        public LevelOperations operations;
        /// <summary>Raises the level's commands (restart, exit, pause, resume, end game, revive) from buttons.</summary>
        public LevelOperationsHelper commands;
        public Level level;
        public LevelStats stats;
        public SceneSet sceneSet;
        public TimeScaler timeScaler;
        public TerrainGenerator terrain;
        public CollisionResolver collision;
        public GroundMover ground;
        public LineAdder lines;
        public CircleCamera camera;
        public GameObject cam;
        public GameObject player;
        public Animator playerAnimator;
        public MotionControl motion;
        public PredictionCircleTerrainScanner scanner;
        public JumpResolver jumps;
        /// <summary>The runner's body points: the root at its feet, then the left and right foot and hand.</summary>
        public PointCollisionController body;
        public GameObject pauseMenu;
    }

    public static partial class Scenes
    {
        /// <summary>The 7 tetrominoes as cells of (column, floor).</summary>
        static readonly Vector2[][] Tetrominoes =
        {
            new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(3, 0) },
            new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
            new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(1, 1) },
            new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(2, 1) },
            new[] { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(2, 0) },
            new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(0, 1) },
            new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(2, 1) },
        };

        public static void Game()
        {
            var scene = new GameScene();
            scene.commands = new GameObject("LevelCommands").AddComponent<LevelOperationsHelper>();
            new GameObject("LevelMessages").AddComponent<LevelMessageProccessor>().proccesses = new MessageProccess[0];
            scene.root = new GameObject("Scene").transform;
            LevelObjects(scene);
            scene.canvas = Canvas("Game canvas", out scene.animator);
            var message = Ui(scene.canvas, "Message");
            message.AddComponent<TextMeshProUGUI>();
            message.AddComponent<GuiUpdatableTextAnimated>().id = "universal";
            LevelPauseMenu(scene);
            Gestures(scene);
            Play(scene);
            Flow(scene);
            Overlays(scene.canvas, scene.animator);
            new GameObject("Nicknames").AddComponent<NicknameGenerator>().defaultNames = Nicknames;
            new GameObject("Analytics").AddComponent<UserAnalytics>();
            // Made last, so that the hub is the last to go when the scene unloads: the others unsubscribe on their way out.
            scene.operations = new GameObject("LevelOperations").AddComponent<LevelOperations>();
        }

        /// <summary>The level and what it is made of: settings, time, terrain, ground and lines, camera, runner, decoration.</summary>
        static void LevelObjects(GameScene scene)
        {
            var material = new Material(Shader.Find("Tetrun/Level")) { name = "level" };
            scene.sceneSet = new GameObject("SceneSet").AddComponent<SceneSet>();
            scene.sceneSet.defMaterial = new[] { material };
            scene.sceneSet.actualScene = new LevelInfo { name = "Tetrun", levelName = "game", mainColor = Color.white, resurrectPrice = 100 };
            scene.timeScaler = new GameObject("TimeScaler").AddComponent<TimeScaler>();
            scene.stats = new GameObject("LevelStats").AddComponent<LevelStats>();
            new GameObject("AnimatorStateSniffer").AddComponent<AnimatorStateSniffer>();

            var levelObject = new GameObject("Level");
            var level = scene.level = levelObject.AddComponent<Level>();
            level.levelName = "Tetrun";
            level.settings = Resources.Load<GlobalSettings>("GlobalSettings");
            level.cube = EngineLoop.NewPrefab("Cube");
            level.cube.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "cube" };
            level.cube.AddComponent<MeshRenderer>().sharedMaterial = material;
            level.cubeParticlePrefab = EngineLoop.NewPrefab("CubeParticles");
            level.cubeParticlePrefab.AddComponent<ParticleSystem>();
            level.cubeParticlePrefab.AddComponent<UnscalledParticle>();
            float radius = level.circleSteps * level.blockHeight / (Mathf.PI * 2f);

            LevelTerrain(scene);
            LevelGround(scene, radius);
            LevelCamera(scene);
            LevelRunner(scene, radius);
            LevelDecoration(scene, material);
            level.terrain = scene.terrain;
            level.cam = scene.cam;
            level.player = scene.player;
        }

        static void LevelTerrain(GameScene scene)
        {
            var holder = new GameObject("Terrain");
            holder.transform.SetParent(scene.root, false);
            scene.collision = holder.AddComponent<CollisionResolver>();
            var terrain = scene.terrain = holder.AddComponent<TerrainGenerator>();
            for (int id = 0; id < Tetrominoes.Length; id++)
            {
                var meshes = new Mesh[4];
                for (int i = 0; i < meshes.Length; i++) meshes[i] = new Mesh { name = "part " + id };
                terrain.parts.Add(id, new Part
                {
                    id = id,
                    defaultVectors = Tetrominoes[id],
                    meshes = meshes,
                    parts = new PartMesh[0],
                    allowedRotations = id == 1 ? new[] { true, false, false, false } : new[] { true, true, true, true },
                });
            }
            terrain.strategy = ScriptableObject.CreateInstance<GeneratorStrategy>();
            new GameObject("CubeToParticles").AddComponent<CubeToParticles>().transform.SetParent(scene.root, false);
            var trail = new GameObject("PartTrail");
            trail.transform.SetParent(scene.root, false);
            trail.AddComponent<PartTrail>().trail = Child(trail, "Trail");
            trail.GetComponent<PartTrail>().trail.AddComponent<ParticleSystem>();
            trail.GetComponent<PartTrail>().trail.SetActive(false);
        }

        /// <summary>The ground ring under the terrain, and the lines that completed floors become, which sink with it.</summary>
        static void LevelGround(GameScene scene, float radius)
        {
            var ground = new GameObject("Ground");
            ground.transform.SetParent(scene.root, false);
            scene.ground = ground.AddComponent<GroundMover>();
            var ring = Child(ground, "Ring");
            ring.transform.localPosition = new Vector3(0f, -1f, 0f);
            ring.AddComponent<MeshFilter>();
            ring.AddComponent<MeshRenderer>().sharedMaterial = scene.sceneSet.defMaterial[0];
            var tube = ring.AddComponent<TubeGenerator>();
            tube.nbSides = scene.level.circleSteps;
            tube.bottomRadius1 = tube.topRadius1 = radius;
            tube.bottomRadius2 = tube.topRadius2 = scene.level.blockTickness;
            tube.TestGenerate();

            var lineHolder = Child(ground, "Lines");
            lineHolder.transform.localPosition = new Vector3(0f, -1f, 0f);
            lineHolder.AddComponent<PartToLineConvertor>();
            var lines = scene.lines = lineHolder.AddComponent<LineAdder>();
            lines.front = new Mesh { name = "line front" };
            lines.top = new Mesh { name = "line top" };
            lines.rear = new Mesh { name = "line rear" };
            lines.preload = new TripleSideComponent[0];
            var line = EngineLoop.NewPrefab("Line");
            var sides = line.AddComponent<TripleSideComponent>();
            sides.front = line.transform;
            sides.top = Child(line, "top").transform;
            sides.rear = Child(line, "back").transform;
            foreach (var side in new[] { sides.front, sides.top, sides.rear })
            {
                side.gameObject.AddComponent<MeshFilter>();
                side.gameObject.AddComponent<MeshRenderer>().sharedMaterial = scene.sceneSet.defMaterial[0];
            }
            lines.completeLinePrefab = line;
            lines.buildCompleteLine();
            typeof(LineAdder).GetMethod("buildPreload", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(lines, null);
        }

        static void LevelCamera(GameScene scene)
        {
            var cam = scene.cam = new GameObject("Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<UnityEngine.Camera>();
            scene.camera = cam.AddComponent<CircleCamera>();
            scene.camera.setup.camera = new[]
            {
                new CameraSetup { distance = 12f, height = 3f, lookHeight = 1f, fieldOfView = 60f },
                new CameraSetup { distance = 8f, height = 1.5f, lookHeight = 1f, angleOffset = 10f, fieldOfView = 50f },
            };
        }

        /// <summary>The runner on the ring at step 0, with the body points it touches the terrain with.</summary>
        static void LevelRunner(GameScene scene, float radius)
        {
            var player = scene.player = new GameObject("Player");
            player.layer = LayerMask.NameToLayer("player");
            player.transform.position = new Vector3(radius, 0f, 0f);
            var controller = new RuntimeAnimatorController { name = "Runner", defaultState = "WalkRun" };
            controller.behaviours["WalkRun"] = new StateMachineBehaviour[] { ScriptableObject.CreateInstance<StopByFalling>() };
            var animator = scene.playerAnimator = player.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;

            RunnerBone(player, "Hips", new Vector3(0f, 1f, 0f));
            var head = RunnerBone(player, "Head", new Vector3(0f, 1.7f, 0f));
            var feet = new[] { RunnerBone(player, "LeftFoot", new Vector3(-0.15f, 0f, 0f)), RunnerBone(player, "RightFoot", new Vector3(0.15f, 0f, 0f)) };
            var hands = new[] { RunnerBone(player, "LeftHand", new Vector3(-0.25f, 1.3f, 0.2f)), RunnerBone(player, "RightHand", new Vector3(0.25f, 1.3f, 0.2f)) };
            scene.body = player.AddComponent<PointCollisionController>();
            scene.body.parts = new[]
            {
                new PointCollisionController.Point { point = RunnerBone(player, "Root", Vector3.zero), root = true, ik = PointCollisionController.IKGoal.Root },
                new PointCollisionController.Point { point = feet[0], foot = true, ik = PointCollisionController.IKGoal.LeftFoot },
                new PointCollisionController.Point { point = feet[1], foot = true, ik = PointCollisionController.IKGoal.RightFoot },
                new PointCollisionController.Point { point = hands[0], hand = true, ik = PointCollisionController.IKGoal.LeftHand },
                new PointCollisionController.Point { point = hands[1], hand = true, ik = PointCollisionController.IKGoal.RightHand },
            };

            var motion = scene.motion = player.AddComponent<MotionControl>();
            motion.animator = animator;
            motion.data = new MotionControlData();
            motion.foots = feet;
            motion.head = head;
            motion.reference = RunnerBone(player, "Reference", Vector3.zero);
            scene.scanner = player.AddComponent<PredictionCircleTerrainScanner>();
            scene.jumps = player.AddComponent<JumpResolver>();
            player.AddComponent<Matcher>();
            player.AddComponent<MotionModeManager>();
            player.AddComponent<IKControl>().ikActive = true;
        }

        static Transform RunnerBone(GameObject player, string name, Vector3 position)
        {
            var bone = Child(player, name).transform;
            bone.localPosition = position;
            return bone;
        }

        /// <summary>What moves around the ring for show: a backdrop turning with the camera, drifting clouds, the light.</summary>
        static void LevelDecoration(GameScene scene, Material material)
        {
            var backdrop = new GameObject("Backdrop");
            backdrop.transform.SetParent(scene.root, false);
            backdrop.AddComponent<GroundRotation>();
            var fog = Child(backdrop, "Fog");
            var fogMaterial = new Material(Shader.Find("Tetrun/Fog")) { name = "fog" };
            fogMaterial.SetColor("_Color1", new Color(0.2f, 0.3f, 0.5f));
            fogMaterial.SetColor("_Color2", new Color(0.8f, 0.8f, 0.9f));
            fog.AddComponent<MeshRenderer>().sharedMaterial = fogMaterial;
            fog.AddComponent<EditFogUpdater>();
            var decoration = fog.AddComponent<LevelShaderAnimatedDecoration>();
            decoration.material = fogMaterial;
            decoration.FloatToAnimate = "_Amount";
            var clouds = Child(backdrop, "Clouds");
            clouds.transform.localPosition = new Vector3(0f, 15f, 30f);
            clouds.AddComponent<MoveLocalAxis>().moveSpeed = new Vector3(0.2f, 0f, 0f);
            var bird = Child(backdrop, "Bird");
            bird.transform.localPosition = new Vector3(0f, 10f, 20f);
            var flight = bird.AddComponent<RandomLocalMove>();
            flight.minMovement = new Vector3(-3f, 8f, 18f);
            flight.maxMovement = new Vector3(3f, 12f, 22f);
            flight.minTimeToChange = 1f;
            flight.maxTimeToChange = 3f;
            flight.speed = 1f;

            var light = new GameObject("Light");
            light.transform.SetParent(scene.root, false);
            light.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
            var shading = light.AddComponent<GradientShading>();
            shading.lightSource = light.AddComponent<Light>();
            shading.mat = new[] { material };
            shading.pivot = scene.player.transform;
            shading.pivotOffset = Vector3.up;
            shading.distance = 10f;
            shading.overwriteGloabalFog = true;
            shading.globalFog = new Color(0.6f, 0.7f, 0.8f);
        }

        /// <summary>The pause button, and the pause menu it opens: resume, restart and exit.</summary>
        static void LevelPauseMenu(GameScene scene)
        {
            var commands = scene.commands;
            var pause = ButtonObject(scene.canvas, "Pause", "pause");
            pause.GetComponent<Button>().onClick.AddListener(commands.pauseStart);
            scene.level.pauseButton = pause.GetComponent<Button>();
            var menu = scene.pauseMenu = Ui(scene.canvas, "PauseMenu", false);
            ButtonObject(menu, "Resume", "resume").GetComponent<Button>().onClick.AddListener(commands.pauseEnd);
            ButtonObject(menu, "Restart", "restart").GetComponent<Button>().onClick.AddListener(commands.restart);
            ButtonObject(menu, "Exit", "exit").GetComponent<Button>().onClick.AddListener(commands.exit);
            LevelListener(pause, typeof(PauseStart), () => menu.SetActive(true));
            LevelListener(pause, typeof(PauseEnd), () => menu.SetActive(false));
        }

        static void LevelListener(GameObject holder, System.Type type, UnityAction action)
        {
            var listener = holder.AddComponent<LevelOperationsListener>();
            listener.eventName = new SerializableSystemType(type);
            listener.action.AddListener(action);
        }
    }
}
