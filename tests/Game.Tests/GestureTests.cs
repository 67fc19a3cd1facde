/*
 * Exercises the in-game gesture menu end to end. Play boots the program, marks the tutorial done
 * and starts a run with terrain generation off, and NewRun records every Newgesture event the
 * level raises, with its time, in the sent list. Tests draw strokes on the menu with Draw and
 * compare the codes sent. They also change gesture conditions or trick purchases and read the
 * menu's state: check positions, colours, scale and the waiting gesture. Gesture objects from
 * Gesture.GetByCode are shared between runs, so tests that change their conditions restore them in
 * a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Beldera.Gameserver;
using Beldera.InApp;
using Beldera.JSONBase;
using Beldera.Persist;
using Gesturator;
using Levels;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The gesture menu in the game: drawing codes, the rules that allow them, feedback, size, trick mapping, locks,
    /// replay, the tutorial finger and the unlocked-gesture popup.</summary>
    public class GestureTests : GameTest
    {
        /// <summary>The codes the menu has sent, with the time each was sent.</summary>
        readonly List<KeyValuePair<int, float>> sent = new List<KeyValuePair<int, float>>();
        /// <summary>
        /// Set by NewRun to the current level's gesture menu and runner, and replaced at each new
        /// run.
        /// </summary>
        GesturatorRoot menu;
        MotionControl runner;

        /// <summary>
        /// Only the codes, in the order they were sent.
        /// </summary>
        int[] Sent { get { return sent.Select(s => s.Key).ToArray(); } }

        /// <summary>A player who has done the tutorial starts a run.</summary>
        void Play()
        {
            Boot();
            EngineLoop.Run(3);
            PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
            NewRun();
        }

        /// <summary>A run on a ring where no pieces fall but one, far behind the runner, which gives the menu the runner's
        /// first predicted positions.</summary>
        void NewRun()
        {
            // Runs on each scene load, and turning generation off keeps the ring free of random
            // pieces.
            SceneManager.sceneLoaded += (scene, mode) => { if (Level.Exists) Level.Instance.terrain.generate = false; };
            LevelLoader.Instance.loadLevel("game");
            EngineLoop.Run(3);
            menu = Level.Instance.gesturator;
            runner = Level.Instance.Mc;
            Level.Instance.terrain.spawn(new GeneratorStrategy.Drop { part = 1, position = 15 });
            // Waits at most 120 frames for the first check position to get a runner state, which
            // must then be the walk-run state.
            for (int i = 0; i < 120 && menu.checkPositions[0].stateHash == 0; i++) EngineLoop.Frame();
            Assert.Equal(MotionControl.walkRunState, menu.checkPositions[0].stateHash);
            // Cleared before subscribing so that no earlier code is counted.
            sent.Clear();
            LevelOperations.Instance.subscribe<Newgesture>(e => sent.Add(new KeyValuePair<int, float>(e.gesture, Time.time)));
        }

        /// <summary>The player has bought the trick with coins.</summary>
        static void Buy(int trick)
        {
            // Setting userData to 1 marks the trick as owned, and the next frame lets the menu
            // take it in.
            JSONBaseManager.getDatabase<TrickInfo>().data[trick].userData = 1;
            EngineLoop.Frame();
        }

        static Gesture Code(int code) { return Gesture.GetByCode(code); }

        [Fact]
        public void DrawingGivesTheCodeAndTheRunnerActsMirroredWhenFacingLeft()
        {
            Play();
            // A tap in the dead zone chooses no segment: code 0, which stops the runner.
            Draw(0f, -30f);
            // Code 0 is sent, but no leaf stays in gestureLeafs.
            Assert.Equal(new[] { 0 }, Sent);
            Assert.Empty(menu.gestureLeafs);
            Draw(150f, 0f);
            Assert.True(runner.isRunning);
            // A diagonal sends 2. A drag left that goes on further left reaches a sub-leaf and
            // sends 72 once.
            Draw(100f, 100f);
            Draw(-100f, 0f, -250f, 0f);
            Assert.Equal(new[] { 0, 3, 2, 72 }, Sent);
            Assert.Equal(new[] { 7, 72 }, menu.gestureLeafs.Select(l => l.getGesture()));

            // Facing left mirrors the codes: a right drag now sends 7 and a left drag sends 3. The
            // two-part drag must go right to send 72.
            runner.direction = MotionControl.Direction.Left;
            EngineLoop.Frame();
            sent.Clear();
            Draw(150f, 0f);
            Draw(-150f, 0f);
            Draw(100f, 0f, 250f, 0f);
            Assert.Equal(new[] { 7, 3, 72 }, Sent);
        }

        [Fact]
        public void RulesAllowGesturesAtTheRunnersPositionsAndQueueOneForTheNext()
        {
            Play();
            // On the ground gesture 1 is allowed and the vault, 32, is not.
            Assert.True(menu.IsGestureAllowed(1));
            Assert.False(menu.IsGestureAllowed(32));
            // In the air the jumps are refused, and a drag up chooses nothing.
            runner.transform.position += Vector3.up * 3f;
            // 0.1 s lets the menu see the runner in the air.
            EngineLoop.Run(0.1f);
            Assert.False(menu.IsGestureAllowed(1));
            Assert.False(menu.IsGestureAllowed(2));
            Draw(0f, 150f);
            Assert.Empty(Sent);
            // Three seconds let the runner land, so jumps are allowed again.
            EngineLoop.Run(3);
            Assert.True(menu.IsGestureAllowed(1));
            // No block ahead: the vault's sub-leaf is refused and the run segment stays.
            Draw(100f, 0f, 250f, 0f);
            Assert.Equal(new[] { 3 }, Sent);

            // A vault right after a front flip, once the flip is done: allowed only where the flip ends.
            Buy(2);
            var vault = Code(32);
            // The extra condition lets the vault follow a front flip and sends it under alias 33.
            var rules = vault.conditions;
            vault.conditions = rules.Concat(new[] { new GestureCondition { result = true, fromState = "frontflip", rules = new Rule[0], alias = 33 } }).ToArray();
            try
            {
                EngineLoop.Run(2.5f);
                sent.Clear();
                // Draws the front flip, 21: up-right, then turning up-left.
                Draw(100f, 100f, 56f, 168f);
                // While the flip is under way the menu holds three check positions.
                Assert.Equal(3, menu.checkPositions.Length);
                EngineLoop.Run(0.1f);
                Assert.True(menu.IsGestureAllowed(32));
                // The vault is allowed only at check position 2, where the flip ends.
                Assert.Equal(2, vault.allowedByCheckPosition);
                // Drawing the vault during the flip sends nothing new. The vault waits as the very
                // object returned by GetByCode.
                Draw(100f, 0f, 250f, 0f);
                Assert.Equal(new[] { 21 }, Sent);
                Assert.Same(vault, menu.waitingGesture);
                // Once the flip is done, the waiting vault is sent under its alias 33 and the slot
                // is cleared.
                EngineLoop.Run(2);
                Assert.Equal(new[] { 21, 33 }, Sent);
                Assert.Null(menu.waitingGesture);
            }
            finally
            {
                vault.conditions = rules;
            }
        }

        [Fact]
        public void AnEmptyRuleSlotIsSkippedAndAnUnknownOtherGestureIsNotAllowed()
        {
            Play();
            var vault = Code(32);
            var rules = vault.conditions;
            var other = new OtherIsAllowed { gesture = 1 };
            // The added condition's rules begin with a null slot, which must be skipped, and then
            // require gesture 1 to be allowed.
            vault.conditions = rules.Concat(new[] { new GestureCondition { result = true, rules = new Rule[] { null, other } } }).ToArray();
            try
            {
                EngineLoop.Run(0.5f);
                Assert.True(menu.IsGestureAllowed(32));
                // Pointing the rule at 99 makes it fail, so the vault is refused.
                other.gesture = 99;
                EngineLoop.Run(0.5f);
                Assert.False(menu.IsGestureAllowed(32));
            }
            finally
            {
                vault.conditions = rules;
            }
        }

        [Fact]
        public void LandingPredictionFollowsTheGroundDownEachStep()
        {
            Play();
            // The runner is on floor 3 and the ground ahead steps down to 2, 1 and 0: the fall ends past the last step.
            int step = runner.stepCorrected, d = menu.direction;
            // For i from 0 to 7 the heights are 3, 2, 1, 0, 0, 0, 0, 0. The local table holds them
            // relative to floor 3: 0, -1, -2, -3 and so on. normalizeStep wraps the indices around
            // the ring.
            for (int i = 0; i < 8; i++)
            {
                int height = Mathf.Max(0, 3 - i);
                runner.terrain.predictedTerrain[CollisionResolver.normalizeStep(step + d * i)] = height;
                runner.terrain.localPredictedTerrain[i] = height - 3;
            }
            runner.floor = 3;
            menu.updatePlayerPosition();
            // The ground first reaches 0 at i = 3, and the landing check position is expected one
            // step beyond it, at step + 4 × direction.
            Assert.Equal(CollisionResolver.normalizeStep(step + 4 * d), menu.checkPositions[1].step);
        }

        /// <summary>A prefab holding one leaf, numbered 1, whose own leaves are made from the next prefab.</summary>
        static GameObject Tier(GameObject next)
        {
            var tier = EngineLoop.NewPrefab("Tier");
            var go = new GameObject("Leaf", typeof(RectTransform));
            go.transform.SetParent(tier.transform);
            var leaf = go.AddComponent<GesturatorLeaf>();
            leaf.generateLeafFromPrefab = next;
            // Left empty so that setParent fills it from generateLeafFromPrefab.
            leaf.leafs = new GesturatorLeaf[0];
            return tier;
        }

        [Fact]
        public void LeavesThatSubLeavesGenerateStayTheirsAndExtendTheirCode()
        {
            Play();
            // Three nested tiers are used. The innermost generated leaf reads 111, so each level
            // appends a 1 to its parent's code.
            var top = Object.Instantiate(Tier(Tier(Tier(null)))).GetComponentInChildren<GesturatorLeaf>();
            top.setParent(menu);
            var sub = Assert.Single(top.leafs);
            Assert.Equal(111, Assert.Single(sub.leafs).getGesture());
        }

        [Fact]
        public void UsedAndCancelledGesturesColourAndShrinkTheMenu()
        {
            Play();
            // A used gesture colours both its leaf and the menu in usedColor, and 0.5 s later the
            // menu has shrunk to scale 0.4.
            Draw(150f, 0f);
            var leaf = menu.gestureLeafs[0];
            Assert.Equal(menu.usedColor, leaf.image.color);
            Assert.Equal(menu.usedColor, menu.image.color);
            EngineLoop.Run(0.5f);
            Assert.Equal(0.4f, menu.transform.localScale.x, 2);

            // The turn-and-run is cancelled when the runner has not used it in 1.8 s.
            Draw(-100f, 0f, -250f, 0f);
            // The menu returns to defaultColor while the turn-and-run waits to be used.
            Assert.Equal(menu.defaultColor, menu.image.color);
            // After 2.5 s, past the limit, the menu is at scale 0.45, and both the menu and the
            // second leaf are fully transparent.
            EngineLoop.Run(2.5f);
            Assert.Equal(0.45f, menu.transform.localScale.x, 2);
            Assert.Equal(0f, menu.image.color.a, 2);
            Assert.Equal(0f, menu.gestureLeafs[1].image.color.a, 2);
        }

        [Fact]
        public void MenuSizeIsStoredAndRescalesTheMenu()
        {
            Play();
            var scaler = GameObject.Find("GestureMenu").GetComponent<GesturatorScaler>();
            // The stored size starts at 1.2 and gives a big point radius of 144, which is 120 per
            // unit of size.
            Assert.Equal(1.2f, SyleMex.DataStore.Instance.GetFloat(GesturatorScaler.GesutatorSizeKey));
            Assert.Equal(144f, menu.bigPointRadius, 1);
            // Set twice at once: the menu rescales at each, and the tutorial menu follows the store.
            scaler.SetSize(1.4f);
            // The last call wins: scale 1.5 and radius 1.5 × 120 = 180.
            scaler.SetSize(1.5f);
            Assert.Equal(new Vector3(1.5f, 1.5f, 1f), scaler.transform.localScale);
            Assert.Equal(180f, menu.bigPointRadius, 1);
            // After one second the tutorial menu has taken the stored size too.
            EngineLoop.Run(1);
            Assert.Equal(new Vector3(1.5f, 1.5f, 1f), GameObject.Find("TutorialGestureMenu").transform.localScale);
            // The new run reads the stored size and keeps the radius at 180.
            NewRun();
            Assert.Equal(180f, menu.bigPointRadius, 1);
            Draw(100f, 100f, 250f, 250f);
            Assert.Equal(new[] { 2 }, Sent);
            // A size of 0 is stored as 1, so the radius drops to 1 × 120 = 120.
            GameObject.Find("GestureMenu").GetComponent<GesturatorScaler>().SetSize(0f);
            Assert.Equal(1f, SyleMex.DataStore.Instance.GetFloat(GesturatorScaler.GesutatorSizeKey));
            Assert.Equal(120f, menu.bigPointRadius, 1);
        }

        [Fact]
        public void OwnedTricksMapToGesturesAndAPurchaseOpensTheGesture()
        {
            Play();
            // Code 21 maps to two Front Flip tricks. Before any purchase its allowance list holds
            // -1, the vault's list is empty, and 21 is unavailable.
            Assert.Equal(new[] { "Front Flip", "Front Flip" }, Code(21).tricks.Select(t => t.name));
            Assert.Equal(new[] { -1 }, GestureTrickMapper.trickAllow[21]);
            Assert.Empty(GestureTrickMapper.trickAllow[32]);
            Assert.Equal(Gesture.Availability.False, Code(21).availability);

            // After trick 2 is bought, 21's allowance list holds 2, the gesture becomes available,
            // and its automatic condition reports it as purchased.
            Buy(2);
            Assert.Equal(new[] { 2 }, GestureTrickMapper.trickAllow[21]);
            Assert.Equal(Gesture.Availability.True, Code(21).availability);
            Assert.True(((AutoGestureCondition)Code(21).conditions[0]).gesture.purchased);
            Draw(100f, 100f, 56f, 168f);
            Assert.Equal(new[] { 21 }, Sent);
        }

        [Fact]
        public void DragTurningBackPastTheRejectionAngleLeavesTheSubLeaf()
        {
            Play();
            Buy(2);
            // Up-right, then back 120° from it: the front flip's sub-leaf is left and the nearest segment, up, is chosen.
            Draw(100f, 100f, 25f, 123f);
            // The first stroke points at 45°. The second, from (100, 100) to (25, 123), points at
            // about 163°, some 118° away, so the sub-leaf is left and up (1) is sent. The front
            // flip's turn to (56, 168) is only about 78°.
            Assert.Equal(new[] { 1 }, Sent);
            Assert.True(Mathf.Abs(menu.debugAngle) > 100f);
        }

        [Fact]
        public void GesturesUnlockByLevelWhileTheInAppProductAnswersUnpaid()
        {
            Play();
            // Owning tricks 4 and 5 is not enough: 22 stays unavailable, and the diagonal drag
            // sends 2.
            Buy(4);
            Buy(5);
            Assert.Equal(Gesture.Availability.False, Code(22).availability);
            Draw(100f, 100f, 250f, 250f);
            Assert.Equal(new[] { 2 }, Sent);

            // A total score of 2000 makes 22 available in the next run while 23 stays locked, so
            // the same drag now sends 22.
            GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", 2000 } });
            NewRun();
            Assert.Equal(Gesture.Availability.True, Code(22).availability);
            Assert.True(Code(23).resolveLocked());
            Assert.Equal(Gesture.Availability.False, Code(23).availability);
            Draw(100f, 100f, 250f, 250f);
            Assert.Equal(new[] { 22 }, Sent);
        }

        [Fact]
        public void RecordedGesturesPlayBackAtTheirTimes()
        {
            Play();
            var replay = GlobalReplay.Instance;
            EngineLoop.Run(0.5f);
            // Recording is already on after 0.5 s of the run.
            Assert.Equal(GlobalReplay.State.Recording, replay.state);
            Draw(150f, 0f);
            EngineLoop.Run(1);
            Draw(-100f, 0f, -250f, 0f);
            var records = GesturatorRecorder.get();
            Assert.Equal(new[] { 3, 72 }, records.Select(r => r.gesture));
            // The real gap between the two sends, which the replay must reproduce.
            float gap = sent[1].Value - sent[0].Value;

            sent.Clear();
            // The runner is stopped so that the replay can show it starts it again.
            runner.isRunning = false;
            float start = Time.time;
            replay.Replay();
            // Replay swaps the runner's gesture source for the playback component.
            Assert.Same(Object.FindObjectOfType<GesturatorPlayback>(), runner.gesture);
            EngineLoop.Run(records[1].time + 0.5f);
            Assert.Equal(new[] { 3, 72 }, Sent);
            // Each code is re-sent at its recorded time after the replay starts, and the gap
            // matches, both to one decimal place.
            Assert.Equal(records[0].time, sent[0].Value - start, 1);
            Assert.Equal(gap, sent[1].Value - sent[0].Value, 1);
            Assert.True(runner.isRunning);
        }

        [Fact]
        public void TutorialFingerDrawsTheGestureOnTheTutorialMenuUntilThePlayerDoesIt()
        {
            Play();
            var finger = GuiTutorialFinger.Instance;
            var tutorial = Object.FindObjectOfType<GesturatorTutorialRoot>();
            // Showing gesture 21 pauses the game with timeScale 0, and the tutorial menu shows the
            // 2 leaf and its 21 sub-leaf.
            finger.showGesture(21, 0.3f);
            EngineLoop.Run(1);
            Assert.True(finger.finger.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(new[] { 2, 21 }, tutorial.gestureLeafs.Select(l => l.getGesture()));

            // A different drag sends nothing while the finger waits, and the finger stays.
            Draw(150f, 0f);
            Assert.Empty(Sent);
            EngineLoop.Run(1.5f);
            Assert.True(finger.finger.gameObject.activeSelf);
            Assert.Equal(new[] { 2, 21 }, tutorial.gestureLeafs.Select(l => l.getGesture()));

            // The right gesture sends 21, resets waitingGesture to -1 and hides the finger. After
            // a second, time runs at 1 again.
            Draw(100f, 100f, 56f, 168f);
            Assert.Equal(new[] { 21 }, Sent);
            Assert.Equal(-1, finger.waitingGesture);
            Assert.False(finger.finger.gameObject.activeSelf);
            EngineLoop.Run(1);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void UnlockedGesturePopupShowsOncePerPurchase()
        {
            GoTo("menu");
            // The purchase succeeds in the menu, but no popup appears right away.
            BillingTestHooks.NextPurchaseSucceeds("com.tetrun.gesutre23");
            IAPStoreManager.Instance.InitiatePurchase("com.tetrun.gesutre23");
            EngineLoop.Run(1);
            Assert.True(IAPStoreManager.Instance.IsPurchased("com.tetrun.gesutre23"));
            Assert.Null(GameObject.Find("GestureUnlocked"));
            EndRun();

            // After a restart, loading the menu must show the popup.
            Restart(false);
            int thread = Thread.CurrentThread.ManagedThreadId, shownOn = 0;
            // Notes the thread that logs the popup's message, which must be the test's own thread.
            Application.logMessageReceived += (message, stack, type) => { if (message == "In app data goes here!!!") shownOn = Thread.CurrentThread.ManagedThreadId; };
            GoTo("menu");
            Assert.Equal(thread, shownOn);
            var popup = GameObject.Find("GestureUnlocked");
            Assert.NotNull(popup);
            Assert.Equal("Gesture 23 unlocked", popup.GetComponent<InAppGui>().description.text);
            // Closing hides the popup object without destroying it.
            Assert.True(Host.Program.Click("CloseUnlocked"));
            Assert.False(popup.activeSelf);

            LevelLoader.Instance.loadLevel("game");
            EngineLoop.Run(3);
            // In the game, the bought gesture 23 is no longer locked.
            Assert.False(Code(23).resolveLocked());
            // Ending the game must not bring the popup back, since it shows once per purchase.
            LevelOperations.Instance.call(new EndGame());
            EngineLoop.Run(1);
            Assert.Null(GameObject.Find("GestureUnlocked"));
        }
    }
}
