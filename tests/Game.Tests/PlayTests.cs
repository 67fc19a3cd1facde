/*
 * Plays the game past the tutorial and checks tricks, combos, hazards and bonuses by driving the
 * engine loop. Each test starts through PlayGame, which marks the tutorial done and sets owned
 * store product counts before the game level loads. The test then plays states on the runner's
 * Animator or sends simulated physics contacts, and moves time on with EngineLoop. Record and
 * Count keep game events as names in the events list, so most checks compare counts of each event
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using Beldera.JSONBase;
using Beldera.Persist;
using Bonusator;
using Levels;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tricks, hazards and bonuses in a game after the tutorial.</summary>
    public class PlayTests : GameTest
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the list is empty when each test starts.
        /// </summary>
        readonly List<string> events = new List<string>();

        /// <summary>Starts a game past the tutorial, with the given owned counts of store products.</summary>
        static void PlayGame(params int[] owned)
        {
            Boot();
            // A few frames let the boot scene finish before the tutorial flag is set and the game
            // level is loaded past the tutorial.
            EngineLoop.Run(3);
            PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
            // owned is read in pairs of product id and count: PlayGame(19, 1, 21, 2) gives product
            // 19 a count of 1 and product 21 a count of 2.
            for (int i = 0; i < owned.Length; i += 2) StoreManager.Instance.getProduct(owned[i]).storedCount = owned[i + 1];
            LevelLoader.Instance.loadLevel("game");
            // Three more frames let the loaded level start before the test acts.
            EngineLoop.Run(3);
        }

        void Record<T>() where T : class, IBelderaEvent
        {
            // Stores the event type's short name, so Count("ScoreAdded") counts every ScoreAdded
            // raised after this call.
            LevelOperations.Instance.subscribe<T>(() => events.Add(typeof(T).Name));
        }

        int Count(string name) { return events.Count(e => e == name); }

        /// <summary>
        /// Playing a state on this Animator is how the tests make the runner do a trick, fall or
        /// run.
        /// </summary>
        static Animator Runner { get { return Level.Instance.player.GetComponent<Animator>(); } }

        /// <summary>
        /// The LifeListener's collider is the runner body that hazard tests touch with falling
        /// pieces.
        /// </summary>
        static Collider Body { get { return Object.FindObjectOfType<LifeListener>().GetComponent<Collider>(); } }

        /// <summary>A square piece dropped onto the runner's column, falling by its first frame.</summary>
        static PartHandler DropOnRunner()
        {
            // Part 1 is placed at the runner's current corrected step, and the frame after
            // spawning starts its fall before the caller reports any contacts.
            var piece = Level.Instance.terrain.spawn(new GeneratorStrategy.Drop { part = 1, position = Level.Instance.Mc.stepCorrected });
            EngineLoop.Frame();
            return piece;
        }

        static string Text(string name) { return GameObject.Find(name).GetComponent<TMP_Text>().text; }

        [Fact]
        public void TricksChainIntoAComboThatScoresWhenItEnds()
        {
            PlayGame();
            Record<ScoreAdded>();
            Record<TrickDone>();
            var vault = TrickInfo.GetByName("Speed Vault");
            // userData counts uses of the trick and is read first, so a rise of exactly one can be
            // checked after the vault.
            int used = vault.userData;
            var tricks = Level.Instance.player.GetComponent<TrickManager>();

            // Each trick state runs 0.6 s, then WalkRun ends the chain of moves while the combo
            // stays open.
            Runner.Play("speedvault");
            EngineLoop.Run(0.6f);
            Runner.Play("sideflip");
            EngineLoop.Run(0.6f);
            Runner.Play("WalkRun");
            EngineLoop.Run(1f);
            Assert.Equal(2, Count("ScoreAdded"));
            Assert.Equal(2, Count("TrickDone"));
            Assert.Equal(used + 1, vault.userData);
            // combo holds the newest trick first, and its index sets the multiplier when the combo
            // ends: 350 × 2 + 200 × 1 = 900.
            Assert.Equal(new[] { "Side Flip", "Speed Vault" }, tricks.combo.Select(c => c.name));
            Assert.Equal(new[] { 350, 200 }, tricks.combo.Select(c => c.score));
            Assert.Equal("<b>2x", Text("ComboCount"));
            // Only labels with text are compared, sorted, because FindObjectsOfType returns
            // objects in no fixed order.
            var labels = Object.FindObjectsOfType<TrickLabel>().Where(l => l.trick.text != "").ToArray();
            Assert.Equal(new[] { "Side Flip", "Speed Vault" }, labels.Select(l => l.trick.text).OrderBy(t => t));

            // Four seconds after the last trick the combo ends: the newer trick counts twice.
            EngineLoop.Run(4.5f);
            Assert.False(tricks.inCombo);
            // BestCombo counts the tricks in the combo, here two.
            Assert.Equal(2, LevelStats.Instance.BestCombo);
            Assert.Equal(2 * 350 + 200, LevelStats.Instance.score);
        }

        [Fact]
        public void TricksQueuedBehindAShownLabelStillScoreWhenTheComboEnds()
        {
            PlayGame();
            var tricks = Level.Instance.player.GetComponent<TrickManager>();
            // A label shown before any trick makes the following tricks queue behind it until hide
            // is called.
            var label = new GameObject("Label").AddComponent<TrickLabel>();
            label.show();
            // The empty string stands for hiding the label mid-run; the sequence makes three
            // tricks: a vault, a flip, and a second vault after the hide.
            foreach (var state in new[] { "speedvault", "sideflip", "WalkRun", "", "speedvault", "WalkRun" })
            {
                if (state == "") label.hide();
                else Runner.Play(state);
                EngineLoop.Run(0.6f);
            }
            Assert.Equal(3, tricks.combo.Count);
            // Index i in combo counts i + 1 times, so scores a, b, c give a + 2b + 3c, the total
            // the score must reach once the combo ends.
            int total = tricks.combo.Select((c, i) => c.score * (i + 1)).Sum();
            EngineLoop.Run(5f);
            Assert.Equal(total, LevelStats.Instance.score);
            Assert.DoesNotContain(Log, line => line.Contains("GuiComboHandler"));
        }

        [Fact]
        public void FallBreaksAChainOfFlipsIntoOneScoredTrick()
        {
            PlayGame();
            var scored = new List<ScoreAdded>();
            // The events themselves are kept here so the scored trick's name can be read.
            LevelOperations.Instance.subscribe<ScoreAdded>(s => scored.Add(s));
            var tricks = Level.Instance.player.GetComponent<TrickManager>();

            Runner.Play("frontflip");
            EngineLoop.Run(0.8f);
            Runner.Play("frontflip run");
            EngineLoop.Run(0.8f);
            // Two flips in a row score nothing yet, because the chain of flips stays open.
            Assert.Empty(scored);
            Runner.Play("fall");
            EngineLoop.Run(0.3f);
            Runner.Play("WalkRun");
            EngineLoop.Run(0.3f);
            // The fall closes the flip chain and scores it once, named with its count, worth 600
            // for the two front flips.
            Assert.Equal("2x Front Flip", Assert.Single(scored).name);
            Assert.Equal(600, Assert.Single(tricks.combo).score);

            EngineLoop.Run(5f);
            // One combined trick makes a combo of one, with no multiplier, so the score stays 600.
            Assert.Equal(1, LevelStats.Instance.BestCombo);
            Assert.Equal(600, LevelStats.Instance.score);
        }

        [Fact]
        public void TrickPreviewRaisesItsTerrainAndPlaysTheTrick()
        {
            GoTo("menu");
            var preview = Object.FindObjectOfType<TrickPreview>();
            bool ended = false;
            preview.onPreviewEnd.AddListener(() => ended = true);
            // Opens the preview of gesture code 23, named Webster, from the menu.
            MenuTests.PreviewTrick(23, "Webster");

            var character = preview.characterAnimator;
            // While previewing, the character runs on the preview's own controller and gets the
            // trick's bool set.
            Assert.Same(preview.trickPreviewController, character.runtimeAnimatorController);
            Assert.True(character.GetBool("Webster"));
            Assert.Equal(new Vector3(0f, 1f, 0f), character.transform.localPosition);
            // The trick's previewTerrain text becomes six positions; each must match a cube's
            // local x and y. The Vector2 cast drops z, and the strings are sorted so order doesn't
            // matter.
            var terrain = preview.getTerrainFromString(TrickInfo.GetByName("Webster").previewTerrain);
            Assert.Equal(6, terrain.Length);
            Assert.Equal(terrain.Select(p => p.ToString()).OrderBy(p => p), Cubes(preview).Select(c => ((Vector2)c.localPosition).ToString()).OrderBy(p => p));

            // The clip carries the runner forward; past the end of the preview the cubes sink away.
            character.transform.localPosition = new Vector3(0f, 1f, preview.previewEndZ + 1f);
            // With the character past previewEndZ, 2 s are enough for the end event and for every
            // cube to go.
            EngineLoop.Run(2f);
            Assert.True(ended);
            Assert.Empty(Cubes(preview));
        }

        static Transform[] Cubes(TrickPreview preview)
        {
            // GetComponentsInChildren also returns the preview's own transform, but only children
            // named with the -Cube ending are kept.
            return preview.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("-Cube")).ToArray();
        }

        [Fact]
        public void PieceClosePastTheRunnerIsANearMissInSlowMotion()
        {
            PlayGame();
            Record<NearMissStart>();
            Record<NearMissEnd>();
            var piece = DropOnRunner();
            var nearMiss = Object.FindObjectOfType<NearMiss>();
            var zone = nearMiss.GetComponent<Collider>();

            // A simulated trigger enter of the piece into the near-miss zone starts the slow
            // motion at half time scale, checked to two decimals.
            PhysicsEvents.TriggerEnter(zone, piece.collider);
            EngineLoop.Run(0.5f);
            Assert.Equal(1, Count("NearMissStart"));
            Assert.True(nearMiss.IsMissing());
            Assert.Equal(0.5f, Time.timeScale, 2);

            // Leaving the zone ends the near miss, and within a second time runs at full speed
            // again.
            PhysicsEvents.TriggerExit(zone, piece.collider);
            EngineLoop.Run(1f);
            Assert.Equal(1, Count("NearMissEnd"));
            Assert.False(nearMiss.IsMissing());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void FallingPieceKillsTheRunnerOnceAndReviveBringsItBack()
        {
            PlayGame();
            Record<DieStart>();
            Record<EndGame>();
            var piece = DropOnRunner();
            // The hit deactivates the piece and starts the death: motion control is disabled and
            // time is slowed.
            PhysicsEvents.TriggerEnter(Body, piece.collider);
            EngineLoop.Frame();
            Assert.False(piece.gameObject.activeSelf);
            Assert.Equal(1, Count("DieStart"));
            Assert.False(Level.Instance.Mc.enabled);
            Assert.True(Time.timeScale < 1f);
            // A second piece on the dying runner ends nothing more.
            PhysicsEvents.CollisionEnter(Body, DropOnRunner().collider);
            Assert.Equal(1, Count("DieStart"));

            // A second later the game has ended once, and time scale is back to 1.
            EngineLoop.Run(1f);
            Assert.Equal(1, Count("EndGame"));
            Assert.Equal(GamePhases.EndGame, LevelStats.Instance.gamePhase);
            Assert.Equal(1f, Time.timeScale);

            // resurrect brings back motion control, the WalkRun state and the Playing phase.
            Object.FindObjectOfType<LevelOperationsHelper>().resurrect();
            EngineLoop.Run(0.5f);
            Assert.True(Level.Instance.Mc.enabled);
            Assert.Equal(Animator.StringToHash("WalkRun"), Runner.GetCurrentAnimatorStateInfo(0).shortNameHash);
            Assert.Equal(GamePhases.Playing, LevelStats.Instance.gamePhase);

            // Right after a revive a hit only takes the piece away.
            var next = DropOnRunner();
            PhysicsEvents.TriggerEnter(Body, next.collider);
            EngineLoop.Frame();
            Assert.False(next.gameObject.activeSelf);
            // DieStart is still one, so the hit right after the revive killed nothing.
            Assert.Equal(1, Count("DieStart"));
        }

        [Fact]
        public void ShieldAndFlashTakeHitsForTheRunner()
        {
            PlayGame();
            Record<PlayerHitted>();
            Record<DieStart>();
            var bonuses = BonusManager.Instance.bonuses;
            var shieldBonus = bonuses.First(b => b.name == "Shield");
            var shield = Level.Instance.player.GetComponent<ShieldField>();

            // Calling the handler's action runs the bonus effect directly, as if it had been
            // picked up.
            shieldBonus.handler.action(shieldBonus, false);
            Assert.True(shield.field.activeSelf);
            // The first contact turns the body from a trigger into a collider, so the next one is a collision.
            PhysicsEvents.TriggerEnter(Body, DropOnRunner().collider);
            PhysicsEvents.CollisionEnter(Body, DropOnRunner().collider);
            // The shield takes both hits: two PlayerHitted, no DieStart, and it stays up.
            Assert.Equal(2, Count("PlayerHitted"));
            Assert.Equal(0, Count("DieStart"));
            Assert.True(shield.isShieldActive);
            // After 10.5 s the shield has run out.
            EngineLoop.Run(10.5f);
            Assert.False(shield.isShieldActive);

            // The flash shields one hit for its time.
            var flashBonus = bonuses.First(b => b.name == "Flash");
            flashBonus.handler.action(flashBonus, false);
            var flash = Level.Instance.player.GetComponent<FlashMode>();
            Assert.True(flash.effect.activeSelf);
            PhysicsEvents.CollisionEnter(Body, DropOnRunner().collider);
            // The third hit is counted without a death while the shield is off, because the flash
            // takes it.
            Assert.Equal(3, Count("PlayerHitted"));
            Assert.False(shield.isShieldActive);
            // After 5.5 s both the flash and its effect object are gone.
            EngineLoop.Run(5.5f);
            Assert.False(flash.isActive);
            Assert.False(flash.effect.activeSelf);
        }

        [Fact]
        public void RandomPickupRunsTheEffectOfAnotherPickup()
        {
            PlayGame();
            var random = BonusManager.Instance.bonuses.First(b => b.name == "Random");
            int floors = Level.Instance.terrain.fakeFloorCount;
            random.handler.action(random, false);
            // XOR requires exactly one effect to have run: a shield or an extra fake floor, not
            // both and not neither.
            Assert.True(Level.Instance.player.GetComponent<ShieldField>().isShieldActive ^ Level.Instance.terrain.fakeFloorCount > floors);
        }

        [Fact]
        public void WarningShowsOverTheRunnersColumnForASecond()
        {
            PlayGame();
            int step = Level.Instance.Mc.stepCorrected;
            // With generation off, the wait only lets pieces already in play settle before the
            // test drops its own.
            Level.Instance.terrain.generate = false;
            EngineLoop.Run(4f);
            DropOnRunner();
            // warnings is indexed by step; while the piece falls, that step's warning sits at the
            // column's terrain height times blockHeight.
            var warning = WarningControl.warnings[step];
            Assert.Equal(Level.Instance.terrain.terrain[step] * Level.Instance.blockHeight, warning.transform.position.y);
            EngineLoop.Run(1.2f);
            // After 1.2 s the warning is moved up to y 100.
            Assert.Equal(100f, warning.transform.position.y);
        }

        [Fact]
        public void PickupsSpawnUpToTheLimitAndAreUsedOrDestroyed()
        {
            PlayGame();
            // With no more pieces falling the terrain stays level, so a pickup comes every 8 s; no more than 2 wait at once.
            Level.Instance.terrain.generate = false;
            // At one pickup per 8 s, 26 s would give three, but the limit holds them at 2.
            EngineLoop.Run(26f);
            var points = Object.FindObjectsOfType<AbstractBonusPoint>();
            Assert.Equal(2, points.Length);
            Assert.All(points, p => Assert.Equal(BonusState.Waiting, p.state));
            // The distance is measured both ways around the ring and the shorter one is kept; a
            // gap of 50 on a 60-step ring is 10 steps.
            int gap = Mathf.Abs(points[0].position.step - points[1].position.step);
            Assert.True(Mathf.Min(gap, Level.Instance.circleSteps - gap) > BonusSpawner.Instance.minDistance);
            // Each pickup stands at the world point of its step position.
            Assert.All(points, p => Assert.Equal(p.position.GetVector(), p.transform.position));

            // The runner's touch uses one, running its effect; a falling cube destroys the other.
            var shield = Level.Instance.player.GetComponent<ShieldField>();
            int floors = Level.Instance.terrain.fakeFloorCount;
            // The pickup's trigger is entered by the runner's body, which uses it.
            PhysicsEvents.TriggerEnter(points[0].GetComponent<Collider>(), Body);
            EngineLoop.Frame();
            Assert.Equal(BonusState.Used, points[0].state);
            // Either effect counts, since the pickup's kind is not fixed.
            Assert.True(shield.isShieldActive || Level.Instance.terrain.fakeFloorCount > floors);
            var piece = DropOnRunner();
            // The cube's first collider entering the pickup destroys it and sets its animator's
            // destroy flag.
            PhysicsEvents.TriggerEnter(points[1].GetComponent<Collider>(), piece.Colliders[0]);
            Assert.Equal(BonusState.Destroyed, points[1].state);
            Assert.True(points[1].GetComponent<Animator>().GetBool("destroy"));
        }

        [Fact]
        public void BonusButtonsCountWithFewerButtonsOrABonusLeftOut()
        {
            PlayGame(19, 1, 21, 2);
            var buttons = Object.FindObjectOfType<BonusButtonConnector>().buttons;
            // The original connector keeps only its first two buttons, and the array the test
            // holds still has all of them.
            Object.FindObjectOfType<BonusButtonConnector>().buttons = buttons.Take(2).ToArray();
            Assert.True(Host.Program.Click("BonusPause"));
            // Using the one owned pause brings the second button's count to 0, even with the
            // connector cut to two buttons.
            Assert.Equal("0<size=30>X</size>", buttons[1].count.text);

            // With Pause left out of the bonus list and product 21 at 3, a new connector over the
            // full button array still fills the third button's count.
            BonusManager.Instance.bonuses = BonusManager.Instance.bonuses.Where(b => b.name != "Pause").ToArray();
            StoreManager.Instance.getProduct(21).storedCount = 3;
            new GameObject("MoreButtons").AddComponent<BonusButtonConnector>().buttons = buttons;
            // One frame lets the new connector fill in its buttons.
            EngineLoop.Frame();
            Assert.Equal("3<size=30>X</size>", buttons[2].count.text);
        }

        [Fact]
        public void OwnedBonusesPauseFallingRaiseLevelsAndDestroyATappedPiece()
        {
            // The pairs give one of product 17, one of 19 and two of 21.
            PlayGame(17, 1, 19, 1, 21, 2);
            var terrain = Level.Instance.terrain;
            // The levels button shows the two owned of product 21.
            Assert.Equal("2<size=30>X</size>", GameObject.Find("BonusLevels/Count").GetComponent<Text>().text);

            // Pause turns generation off for about a second; after 1.1 s it is back on.
            Assert.True(Host.Program.Click("BonusPause"));
            Assert.False(terrain.generate);
            Assert.Equal("FALLING PAUSED", GameObject.Find("BonusCountdown").GetComponent<Text>().text);
            EngineLoop.Run(1.1f);
            Assert.True(terrain.generate);

            int floors = terrain.fakeFloorCount;
            // Levels adds three fake floors and uses one of product 21, leaving 1.
            Assert.True(Host.Program.Click("BonusLevels"));
            Assert.Equal(floors + 3, terrain.fakeFloorCount);
            Assert.Equal(1, StoreManager.Instance.getProduct(21).storedCount);

            var piece = DropOnRunner();
            // Destroy nearly stops time, at 0.002, and waits for the piece to be tapped.
            Assert.True(Host.Program.Click("BonusDestroy"));
            EngineLoop.Run(0.3f);
            Assert.Equal(0.002f, Time.timeScale);
            Assert.Equal("TAP ON POLYOMINO TO DESTROY", GameObject.Find("BonusCountdown").GetComponent<Text>().text);
            // The screen point of the piece's first collider center, moved from local to world
            // space before projection.
            var point = Camera.main.WorldToScreenPoint(piece.Colliders[0].transform.TransformPoint(piece.Colliders[0].center));
            // Pointer down, two frames, then pointer up makes a tap on the piece.
            Input.PointerDown(point);
            EngineLoop.Frame();
            EngineLoop.Frame();
            Input.PointerUp();
            EngineLoop.Frame();
            Assert.False(piece.gameObject.activeSelf);
            EngineLoop.Run(0.5f);
            Assert.Equal(1f, Time.timeScale);

            // None left of the destroy and the pause: their buttons are greyed and do nothing.
            Assert.Equal(0, StoreManager.Instance.getProduct(17).storedCount);
            Assert.Equal(0, StoreManager.Instance.getProduct(19).storedCount);
            Assert.False(GameObject.Find("BonusDestroy").GetComponent<Button>().interactable);
            // Click returns false on the spent pause button, and generation stays on.
            Assert.False(Host.Program.Click("BonusPause"));
            Assert.True(terrain.generate);
        }
    }
}
