/*
 * Drives the game scene. Start boots the game, marks the tutorial done and, through a sceneLoaded
 * hook, gives the terrain a scripted strategy with no drops. Each test then places pieces itself
 * with Drop and reads settled column heights with Heights. Tests cover ring geometry, the level
 * event hub, pause and restart, falling and landing pieces, line completion, scenery helpers and
 * effects. Time passes only through EngineLoop, so each assertion follows a run long enough for
 * the motion it checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldera;
using Beldera.Persist;
using Levels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LevelTests : GameTest
    {
        /// <summary>A game after the tutorial whose terrain drops nothing until the test gives it pieces.</summary>
        internal static Level Start()
        {
            Boot();
            // The flag is written before the game scene is requested, so the scene finds it
            // already set.
            PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
            // This handler is never removed and runs on every later scene load, including
            // restarts. It replaces the strategy only when the loaded scene holds a terrain
            // generator.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                var terrain = UnityEngine.Object.FindObjectOfType<TerrainGenerator>();
                if (terrain != null) terrain.strategy = ScriptableObject.CreateInstance<PrescriptedStrategy>();
            };
            // Three seconds cover the boot, and then the load transition, before Level.Instance is
            // read.
            EngineLoop.Run(3);
            LevelLoader.Instance.loadLevel("game");
            EngineLoop.Run(3);
            return Level.Instance;
        }

        internal static PartHandler Drop(int part, int rotation, int position)
        {
            // Spawns a piece at once through the terrain rather than waiting on the strategy.
            // Part, rotation and position go straight into a Drop record.
            return Level.Instance.terrain.spawn(new GeneratorStrategy.Drop { part = part, rotation = rotation, position = position });
        }

        internal static int[] Heights(int from, int count)
        {
            // Returns up to count settled heights starting at column from. Near the end of the
            // ring the result is shorter.
            return Level.Instance.terrain.stayTerrain.Skip(from).Take(count).ToArray();
        }

        static void Click(string name)
        {
            GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
            // One frame lets the click take effect before the next assertion runs.
            EngineLoop.Frame();
        }

        const int I = 0, O = 1, T = 2, S = 3;

        [Fact]
        public void LevelSetupSizesTheRingAndLinksItsParts()
        {
            // Set to 1 beforehand, so the assertion below shows that level setup resets it to 0.
            PlayerPrefs.SetInt("resurrectAdOnEnd", 1);
            var level = Start();
            // A ring of 30 columns: the radius is the circumference 30 over 2π, about 4.775, and
            // each column spans 360/30 = 12 degrees.
            Assert.Equal(30f / (2f * Mathf.PI), level.radius, 3);
            Assert.Equal(12f, level.angleStep, 3);
            // stayCubes is a mask with only the staycubes layer's bit set.
            Assert.Equal(1 << LayerMask.NameToLayer("staycubes"), (int)level.stayCubes);
            Assert.Same(level.player.GetComponent<MotionControl>(), level.Mc);
            Assert.Same(level.player.transform, level.playerTr);
            // The motion control and the gesture handler reference each other both ways.
            Assert.Same(level.Mc, level.gesturator.mc);
            Assert.Same(level.gesturator, level.Mc.gesture);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(0, PlayerPrefs.GetInt("resurrectAdOnEnd"));
            var position = level.playerTr.position;
            // The player stands on the ring, so its horizontal distance from the axis equals the
            // radius.
            Assert.Equal(level.radius, new Vector2(position.x, position.z).magnitude, 2);
        }

        [Fact]
        public void EventHubCallsEachHandlerOnceEvenPastAThrowingOneAndDefersUnsubscribing()
        {
            Start();
            var hub = LevelOperations.Instance;
            var calls = new List<string>();
            Action<TerrainChanged> first = null;
            // The handler unsubscribes itself during the first call. It does not run on the second
            // call, and "last" still runs on the first, so the removal does not disturb a dispatch
            // that is already under way.
            first = e => { calls.Add("first"); LevelOperations.Unsubscribe(first); };
            hub.subscribe(first);
            // The throwing handler is logged and skipped, and the handler after it still runs on
            // both calls.
            hub.subscribe<TerrainChanged>(e => { throw new InvalidOperationException("broken handler"); });
            hub.subscribe<TerrainChanged>(e => calls.Add("last"));
            hub.call(new TerrainChanged());
            hub.call(new TerrainChanged());
            Assert.Equal(new[] { "first", "last", "last" }, calls);
            Assert.Contains(Log, line => line.Contains("broken handler"));

            // The Pause object carries several listeners. Single picks the one bound to PauseEnd
            // and fails if there are none or more than one.
            var listener = GameObject.Find("Pause").GetComponents<LevelOperationsListener>().Single(l => l.eventName.SystemType == typeof(PauseEnd));
            int heard = 0;
            listener.action.AddListener(() => heard++);
            // The helper raises PauseEnd through the hub, and the listener's action hears it
            // exactly once.
            UnityEngine.Object.FindObjectOfType<LevelOperationsHelper>().pauseEnd();
            Assert.Equal(1, heard);
        }

        [Fact]
        public void PauseStopsTimeResumeBringsItBackRestartReloadsAndExitGoesToMenu()
        {
            var level = Start();
            var piece = Drop(O, 0, 10);
            EngineLoop.Run(0.2f);
            Click("Pause");
            // Pausing sets the time scale to zero, so the piece keeps its height through a further
            // second of frames.
            Assert.Equal(0f, Time.timeScale);
            Assert.NotNull(GameObject.Find("PauseMenu"));
            float height = piece.transform.position.y;
            EngineLoop.Run(1);
            Assert.Equal(height, piece.transform.position.y);

            Click("Resume");
            Assert.Null(GameObject.Find("PauseMenu"));
            // After 2.5 seconds the time scale is back at 1 and the piece has moved below its
            // paused height.
            EngineLoop.Run(2.5f);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(piece.transform.position.y < height);

            Click("Pause");
            // Restart reloads the game scene. This gives a new Level instance and a time scale of
            // 1, even though pause had set it to 0.
            Click("Restart");
            EngineLoop.Run(3);
            Assert.Equal("game", ActiveScene);
            Assert.NotSame(level, Level.Instance);
            Assert.Equal(1f, Time.timeScale);

            Click("Pause");
            Click("Exit");
            EngineLoop.Run(3);
            Assert.Equal("menu", ActiveScene);
        }

        [Fact]
        public void PiecesFallLandOnTheHighestCubeRestAndCanBeTouchedOrDeleted()
        {
            var level = Start();
            var terrain = level.terrain;
            var drops = ScriptableObject.CreateInstance<PrescriptedStrategy>();
            // Positions count from column 0 rather than from the player, so the columns below are
            // absolute.
            drops.relativeToPlayer = false;
            drops.drops = new[] { new GeneratorStrategy.Drop { part = O, position = 10 }, new GeneratorStrategy.Drop { part = I, position = 9 } };
            terrain.strategy = drops;
            // After 2.1 seconds only the first piece exists and is still falling. activeCubeCount
            // counts pieces that have not settled, which is one here.
            EngineLoop.Run(2.1f);
            var first = terrain.GetComponentInChildren<PartHandler>();
            Assert.False(first.stay);
            Assert.Equal(1, terrain.activeCubeCount);
            float height = first.transform.position.y;
            EngineLoop.Run(0.5f);
            Assert.True(first.transform.position.y < height);

            EngineLoop.Run(5);
            Assert.Equal(new[] { 0, 3, 3, 3, 3, 0 }, Heights(8, 6));
            Assert.Equal(0, terrain.activeCubeCount);
            var pieces = terrain.GetComponentsInChildren<PartHandler>();
            Assert.Equal(2, pieces.Length);
            Assert.All(pieces, piece => Assert.True(piece.stay));
            Assert.Equal(2, pieces.Single(piece => piece.part.id == I).destinationY);
            // Settled pieces move to the staycubes layer.
            Assert.Equal(LayerMask.NameToLayer("staycubes"), first.gameObject.layer);

            var touched = new List<PartHandler>();
            LevelOperations.Instance.subscribe<PartTouched>(e => touched.Add(e.part));
            var tapped = Drop(T, 0, 20);
            // Touching raises PartTouched with that piece and speeds it up tenfold.
            tapped.touch();
            Assert.Equal(new[] { tapped }, touched);
            Assert.Equal(10f, tapped.speedMultiplicator);

            var deleted = Drop(S, 0, 24);
            Assert.Equal(2, terrain.activeCubeCount);
            // Deleting destroys the piece, which compares equal to null after a frame, and leaves
            // a CubeParticles effect.
            deleted.delete();
            EngineLoop.Frame();
            Assert.True(deleted == null);
            Assert.NotNull(GameObject.Find("CubeParticles(Clone)"));
            EngineLoop.Run(3);
            // The T at column 20 settles as heights 1, 2, 1 over columns 20–22, while the deleted
            // S leaves columns 24–26 empty.
            Assert.Equal(new[] { 1, 2, 1 }, Heights(20, 3));
            Assert.Equal(new[] { 0, 0, 0 }, Heights(24, 3));
            Assert.Equal(0, terrain.activeCubeCount);
        }

        [Fact]
        public void AFullRingBecomesALineAndTheGroundSinksButOneCubeShortDoesNot()
        {
            var level = Start();
            var floors = new List<int>();
            LevelOperations.Instance.subscribe<TerrainFloorCompleted>(e => floors.Add(e.floor));
            for (int position = 0; position < 28; position += 4) Drop(I, 0, position);
            Drop(I, 1, 28);
            EngineLoop.Run(4);
            Assert.Equal(0, level.terrain.fakeFloorCount);
            Assert.Empty(floors);
            Assert.Equal(new[] { 4, 0 }, Heights(28, 2));

            Drop(I, 1, 29);
            EngineLoop.Run(6);
            Assert.Equal(new[] { 1 }, floors);
            Assert.Equal(1, level.terrain.fakeFloorCount);
            Assert.Equal(Enumerable.Repeat(0, 28).Concat(new[] { 3, 3 }), level.terrain.stayTerrain);
            Assert.Equal(2, level.terrain.GetComponentsInChildren<PartHandler>().Length);
            Assert.Equal(-1f, GameObject.Find("Ground").transform.position.y, 3);
            Assert.NotNull(PartToLineConvertor.Instance.lines[0]);
            Assert.NotNull(GameObject.Find("Line(Clone)"));
        }

        [Fact]
        public void ARingOfWiderPreloadBlocksIsBuiltToItsEnd()
        {
            var level = Start();
            var lines = LineAdder.Instance;
            lines.meshSize = 3;
            // meshSize must be set before the non-public buildPreload is called through
            // reflection, so the preload is built from 3-wide blocks. If the method is renamed,
            // GetMethod returns null and Invoke throws.
            typeof(LineAdder).GetMethod("buildPreload", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(lines, null);
            var floors = new List<int>();
            LevelOperations.Instance.subscribe<TerrainFloorCompleted>(e => floors.Add(e.floor));
            // Moving the terrain up past the preloaded ring completes floor 1.
            level.terrain.moveTerrainUp();
            EngineLoop.Run(4);
            Assert.Equal(new[] { 1 }, floors);
        }

        [Fact]
        public void RingVisualsAndHelpersDoTheirWork()
        {
            var level = Start();
            var mesh = GameObject.Find("Ring").GetComponent<MeshFilter>().sharedMesh;
            // The vertex count follows from the 30 columns: (30·2+2)·4 = 248.
            Assert.Equal((30 * 2 + 2) * 4, mesh.vertexCount);
            // Colouring over the alpha range 0 to 1 leaves vertices at both alpha ends.
            MeshUtils.SetVertexColor(mesh, Color.red, true, new Vector2(0f, 1f));
            Assert.Contains(mesh.colors, c => c.a == 0f);
            Assert.Contains(mesh.colors, c => c.a == 1f);

            // The backdrop follows the camera's yaw of 75 degrees around y.
            level.cam.transform.rotation = Quaternion.Euler(10f, 75f, 0f);
            var clouds = GameObject.Find("Clouds").transform;
            var start = clouds.position;
            EngineLoop.Run(1);
            Assert.Equal(level.cam.transform.eulerAngles.y, GameObject.Find("Backdrop").transform.localEulerAngles.y, 1);
            // The clouds move 0.2 units in one second.
            Assert.Equal(0.2f, (clouds.position - start).magnitude, 2);
            var bird = GameObject.Find("Bird").GetComponent<RandomLocalMove>();
            var from = bird.transform.localPosition;
            EngineLoop.Run(3);
            var at = bird.transform.localPosition;
            Assert.NotEqual(from, at);
            // The bird's wandering stays inside its min and max bounds on x and z.
            Assert.InRange(at.x, bird.minMovement.x, bird.maxMovement.x);
            Assert.InRange(at.z, bird.minMovement.z, bird.maxMovement.z);
            Assert.True(GameObject.Find("Light").GetComponent<GradientShading>().enabled, "shading");

            var zone = new GameObject("Zone").AddComponent<BoxCollider>();
            zone.isTrigger = true;
            zone.gameObject.AddComponent<DestroyOnCubeEnter>();
            var piece = Drop(O, 0, 15);
            // The trigger entry is raised directly rather than through physics. The zone then
            // destroys the piece and leaves particles behind.
            PhysicsEvents.TriggerEnter(zone, piece.GetComponent<MeshCollider>());
            EngineLoop.Frame();
            Assert.True(piece == null, "zone");
            var particles = GameObject.Find("CubeParticles(Clone)").GetComponent<ParticleSystem>();
            // With game time scaled to 0, the particles still advance 0.5 seconds in 0.5 seconds,
            // so they run on unscaled time. resetToGameTime restores normal time afterwards.
            TimeScaler.Instance.setTime(0f, 0f);
            float time = particles.time;
            EngineLoop.Run(0.5f);
            Assert.Equal(time + 0.5f, particles.time, 2);
            TimeScaler.resetToGameTime(0f);

            var plane = new GameObject("BlurPlane");
            var material = new Material(Shader.Find("Futile/Blur"));
            plane.AddComponent<MeshRenderer>().material = material;
            plane.AddComponent<BlurControl>();
            EngineLoop.Frame();
            // Holding the up arrow makes BlurControl raise the material's blur size above zero.
            Input.PressKey(KeyCode.UpArrow);
            EngineLoop.Frame();
            Assert.True(plane.GetComponent<Renderer>().material.GetFloat("_blurSizeXY") > 0f);
            var blur = new FBlurShader(2f);
            blur.Apply(material);
            Assert.Equal(2f, material.GetFloat("_BlurForce"));
            // Changing blurAmount marks the shader as needing apply again, even after needsApply
            // was cleared.
            blur.needsApply = false;
            blur.blurAmount = 3f;
            Assert.True(blur.needsApply);
        }
    }
}
