/*
 * Checks the runner's motion control: moving on the ring, falling and landing, gestures, the
 * animator state table, match alignment, jumps, climbs, terrain patterns and trick records. Start
 * builds a quiet level past the tutorial and drops pieces given as triples. It keeps the
 * MotionControl and its Animator in fields the tests share, so Start must run before they are
 * used. Place moves the runner to a ring angle and height, and Gesture sends a code as the menu
 * does. Watch collects typed events into a list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Beldera.JSONBase;
using Beldera.Terrain;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RunnerTests : GameTest
    {
        const int I = 0, O = 1;

        /// <summary>
        /// Set by Start, and null until it runs.
        /// </summary>
        MotionControl mc;
        Animator animator;

        /// <summary>A game after the tutorial with a quiet terrain, and pieces dropped and landed where given (piece, rotation, step).</summary>
        Level Start(params int[] drops)
        {
            var level = LevelTests.Start();
            mc = level.Mc;
            animator = mc.animator;
            // Drops are read as (piece, rotation, step): Start(O, 0, 1) drops piece 1 with
            // rotation 0 at step 1.
            for (int i = 0; i < drops.Length; i += 3) LevelTests.Drop(drops[i], drops[i + 1], drops[i + 2]);
            // Three seconds let the dropped pieces land; with no drops there is nothing to wait
            // for.
            if (drops.Length > 0) EngineLoop.Run(3);
            return level;
        }

        void Place(float angle, float height)
        {
            // toWorldPos turns a ring angle and a height into a world position, and the frame lets
            // the runner react to it.
            mc.transform.position = CollisionResolver.toWorldPos(angle, height);
            EngineLoop.Frame();
        }

        /// <summary>A gesture drawn on the gesture menu, as the menu hands it on.</summary>
        static void Gesture(int code)
        {
            // The code is stored on the gesturator and also sent as a Newgesture event; the frame
            // lets the handlers act.
            Level.Instance.gesturator.gestureInt = code;
            LevelOperations.Instance.call(new Newgesture(code));
            EngineLoop.Frame();
        }

        static void Watch<T>(List<T> into) where T : class, IBelderaEvent
        {
            LevelOperations.Instance.subscribe<T>(e => into.Add(e));
        }

        [Fact]
        public void RunnerKeepsToTheRingRunsKineticallyFallsIntoAHoleLandsAndTurns()
        {
            // The runner starts at step 0, at the ring's radius, with an O block at step 1.
            var level = Start(O, 0, 1);
            var start = mc.transform.position;
            Assert.Equal(level.radius, new Vector2(start.x, start.z).magnitude, 2);
            Assert.Equal(0, mc.stepCorrected);

            // At angle -12 and height 2 the runner stands on the block, on floor 2.
            Place(-12f, 2f);
            EngineLoop.Run(0.5f);
            Assert.Equal(2, mc.floor);
            Assert.Equal(2f, mc.transform.position.y, 2);
            var moves = new List<PlayerPosChanged>();
            Watch(moves);
            // At a forced kinetic speed of 3 the runner runs off the block and falls to the
            // ground.
            mc.setForceKinetic(1);
            mc.setRealSpeed(3f);
            bool fell = false;
            for (int frame = 0; frame < 150; frame++)
            {
                EngineLoop.Frame();
                float y = mc.transform.position.y;
                // fell becomes true if any frame finds the runner mid-air, between heights 0.1 and
                // 1.9, with the smoothed fall on and the fall flag set.
                fell |= y > 0.1f && y < 1.9f && mc.inFallSmoothed && animator.GetBool("fall");
            }
            Assert.True(fell);
            Assert.Equal(0f, mc.transform.position.y, 2);
            Assert.Equal(0, mc.floor);
            Assert.Equal(0f, mc.distanceToGround, 2);
            Assert.InRange(mc.stepCorrected, 25, 29);
            Assert.True(moves.Count >= 2);
            var at = mc.transform.position;
            Assert.Equal(level.radius, new Vector2(at.x, at.z).magnitude, 2);
            // The runner's step position is passed to the animator, matching to one decimal.
            Assert.Equal(mc.stepPosition, animator.GetFloat("stepPosition"), 1);
            float speed = animator.GetFloat("speed");
            // A speed change of 0.005 does not reach the animator, but a change of 0.5 does.
            mc.mp.SetFloat(mc.mp.speed, speed + 0.005f);
            Assert.Equal(speed, animator.GetFloat("speed"));
            mc.mp.SetFloat(mc.mp.speed, speed + 0.5f);
            Assert.Equal(speed + 0.5f, animator.GetFloat("speed"));

            Assert.Equal(MotionControl.Direction.Right, mc.direction);
            // setAngle(0) from here turns the runner left and sets correctAngle.
            mc.setAngle(0);
            EngineLoop.Frame();
            Assert.Equal(MotionControl.Direction.Left, mc.direction);
            Assert.True(mc.correctAngle);
        }

        [Fact]
        public void GesturesBecomeRunBoostStopJumpOrATrick()
        {
            Start();
            int used = 0, canceled = 0;
            LevelOperations.Instance.subscribe<GestureUsed>(() => used++);
            LevelOperations.Instance.subscribe<GestureCanceled>(() => canceled++);
            // Code 3 starts the run, reaching maxSpeed within a second; a second 3 boosts to
            // maxBoostSpeed; code 0 stops both, and speed falls to 0 within 2 s.
            Gesture(3);
            Assert.True(mc.isRunning);
            Assert.True(used > 0);
            EngineLoop.Run(1);
            Assert.Equal(mc.maxSpeed, mc.speed, 2);
            Assert.Equal(mc.maxSpeed, animator.GetFloat("speed"), 1);
            Gesture(3);
            Assert.True(mc.speedBoost);
            EngineLoop.Run(1);
            Assert.Equal(mc.maxBoostSpeed, mc.speed, 1);
            Gesture(0);
            Assert.False(mc.isRunning);
            Assert.False(mc.speedBoost);
            EngineLoop.Run(2);
            Assert.Equal(0f, mc.speed, 2);

            // Code 1 is a jump with a length of one.
            Gesture(1);
            Assert.True(animator.GetBool("jump"));
            Assert.Equal(1f, animator.GetFloat("jumpLength"));

            canceled = 0;
            // Code 21 is a trick: the animator gets it with newgesture set, and after 2 s both are
            // reset and one GestureCanceled is raised.
            Gesture(21);
            Assert.Equal(21, animator.GetInteger("gesture"));
            Assert.True(animator.GetBool("newgesture"));
            EngineLoop.Run(2);
            Assert.Equal(-1, animator.GetInteger("gesture"));
            Assert.False(animator.GetBool("newgesture"));
            Assert.Equal(1, canceled);
        }

        [Fact]
        public void StateTableAppliesEachStatesSettingsAndReportsStatesAndTransitions()
        {
            var level = Start();
            var changes = new List<PlayerStateChange>();
            var transitions = new List<PlayerStartTransition>();
            Watch(changes);
            Watch(transitions);
            // Playing universal jump reports its hash and applies its settings: no gravity, forced
            // kinetic movement with kinetic speed, and no foot snapping.
            animator.Play("universal jump");
            EngineLoop.Frame();
            Assert.Equal(Animator.StringToHash("universal jump"), changes.Last().hash);
            Assert.False(mc.gravity);
            Assert.True(mc.forceKinetic);
            Assert.True(mc.kineticSpeed);
            Assert.False(mc.snapFoots);

            // A cross fade reports the transition at once, turns on hand snapping and alignment,
            // and reports the state change when the 0.25 s fade is over.
            animator.CrossFade("climb", 0.25f);
            EngineLoop.Frame();
            Assert.Equal(Animator.StringToHash("climb"), transitions.Single().hash);
            Assert.True(mc.snapHands);
            Assert.True(mc.controller.alignHand);
            EngineLoop.Run(0.3f);
            Assert.Equal(Animator.StringToHash("climb"), changes.Last().hash);

            animator.Play("WalkRun");
            EngineLoop.Frame();
            Assert.Equal(MotionControl.walkRunState, mc.actualState);
            Assert.True(mc.gravity);
            Assert.False(mc.forceKinetic);
            Assert.True(mc.snapFoots);
            Assert.False(mc.snapHands);
            Assert.True(mc.syncSpeed);
        }

        [Fact]
        public void MatcherAlignsTheRunnerToTheStepThatFitsAndRefusesMisfitsAndMalformedStrings()
        {
            Start(I, 0, 25);
            var matcher = mc.GetComponent<Matcher>();
            animator.Play("speedvault");
            EngineLoop.Frame();
            // The event's numbers read the same on a device whose decimal separator is a comma.
            var culture = CultureInfo.CurrentCulture;
            // CurrentCulture is restored in finally, so later tests never run with a comma decimal
            // separator.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Fields split by semicolons: a target, a number, a terrain pattern, a number and
                // a mode. LF becomes AvatarTarget.LeftFoot and VERT an up-only weight mask.
                matcher.match("LF;0.2;=0=1;1.5;VERT");
                EngineLoop.Frame();
            }
            finally { CultureInfo.CurrentCulture = culture; }
            var align = mc.alignData;
            Assert.NotNull(align);
            // A successful match disables the matcher and puts the target at ring angle 24, height
            // 1. The foot lands there once the alignment has run.
            Assert.False(matcher.enabled);
            Assert.Equal(AvatarTarget.LeftFoot, align.avatarTarget);
            Assert.Equal(Vector3.up, align.weightMask);
            Assert.True((CollisionResolver.toWorldPos(24f, 1f) - align.target).magnitude < 0.01f);
            EngineLoop.Run(0.3f);
            Assert.True(align.invoked);
            Assert.Equal(1f, animator.GetBoneTransform(HumanBodyBones.LeftFoot).position.y, 2);

            // Each of these fails: the terrain =0=3 doesn't fit, the second has too few fields,
            // and XX is not a known target. None replaces alignData, and each leaves
            // actualMatch.result at zero.
            foreach (var wrong in new[] { "LF;0.2;=0=3;1.5;VERT", "LF;0.2", "XX;0.2;=0=1;1" })
            {
                matcher.match(wrong);
                EngineLoop.Frame();
                Assert.Same(align, mc.alignData);
                Assert.Equal(Vector3.zero, matcher.actualMatch.result);
            }
            Assert.Contains(Log, line => line.Contains("Wrong number of args"));
            Assert.Contains(Log, line => line.Contains("1st arg must be one of"));

            // universal jump has a stored offset of 0.1, while speedvault has none yet and reads
            // 0.
            Assert.Equal(0.1f, MatcherOffsetCache.getOffset(Animator.StringToHash("universal jump"), ""), 3);
            int vault = Animator.StringToHash("speedvault");
            Assert.Equal(0f, MatcherOffsetCache.getOffset(vault, ""));
            // With the waiting fields set by hand, getWaitingPosition stores a MatchOffset record
            // for speedvault and clears waitingForResolve, and getOffset then returns the stored
            // offset.
            MatcherOffsetCache.waitingHash = vault;
            MatcherOffsetCache.waitingMatch = "LF;0.2;=0=1;1.5;VERT";
            MatcherOffsetCache.waitingForResolve = true;
            MatcherOffsetCache.getWaitingPosition();
            var stored = JSONBaseManager.getDatabase<MatchOffset>().data.Values.Single(m => m.state == "speedvault");
            Assert.Equal("LF;0.2;=0=1;1.5;VERT", stored.match);
            Assert.Equal(stored.offset, MatcherOffsetCache.getOffset(vault, ""));
            Assert.False(MatcherOffsetCache.waitingForResolve);
        }

        [Fact]
        public void JumpOverAHoleIsPlannedFiredLandedAndGivesTheAirTimeBonus()
        {
            // O blocks at steps 1 and 27; the runner starts on the first at height 2 and runs
            // toward the second.
            Start(O, 0, 1, O, 0, 27);
            Place(-12f, 2f);
            var scores = new List<ScoreAdded>();
            Watch(scores);
            mc.setForceKinetic(1);
            mc.setRealSpeed(3f);
            // The jump is first planned as waiting with a length of 2, then fired when the jump
            // flag is set, with jumpLength 2.
            Gesture(1);
            var jumps = mc.GetComponent<JumpResolver>();
            Assert.Equal(JumpResolver.JumpType.waiting, jumps.jump.jumpType);
            Assert.Equal(2, jumps.jump.length);
            // Stops after at most 60 frames, or as soon as the jump flag is set.
            for (int frame = 0; frame < 60 && !animator.GetBool("jump"); frame++) EngineLoop.Frame();
            Assert.True(animator.GetBool("jump"));
            Assert.Equal(2f, animator.GetFloat("jumpLength"));
            Assert.True(jumps.jump.fired);

            // Forcing the jump state lets the alignment run; afterwards the runner is on floor 2
            // near step 27 with a Jump bonus of 40.
            animator.Play("universal jump");
            EngineLoop.Run(1f);
            Assert.True(mc.alignData.invoked);
            animator.Play("WalkRun");
            EngineLoop.Run(2f);
            Assert.Equal(2, mc.floor);
            Assert.InRange(mc.stepCorrected, 26, 28);
            var bonus = scores.Single(s => s.name == "Jump bonus");
            Assert.Equal(40, bonus.bonus);
        }

        [Fact]
        public void RunnerGrabsOrClimbsAFallingPieceAndItsHandsAreLaidOnAnEdge()
        {
            // A block at step 28; while climbing, the left hand's IK is enabled on a point at
            // height 2, the block's top.
            var level = Start(O, 0, 28);
            Place(4f, 0f);
            animator.Play("climb");
            EngineLoop.Run(0.2f);
            var hand = mc.GetComponent<IKControl>().leftHand;
            Assert.True(hand.enable);
            Assert.NotNull(hand.point);
            Assert.Equal(2f, hand.lastPosition.y, 2);

            animator.Play("stay");
            Place(28f, 2f);
            // The triggers are reset so that only the piece grabbed next decides which of
            // universal1 and universal2 gets set.
            mc.mp.ResetTrigger(mc.mp.universal1);
            mc.mp.ResetTrigger(mc.mp.universal2);
            var grabbed = LevelTests.Drop(O, 0, 26);
            while (grabbed.transform.position.y > 0.8f) EngineLoop.Frame();
            Assert.Same(grabbed, level.terrain.activeColumns.get(27));
            animator.Play("WalkRun");
            EngineLoop.Frame();
            // Running with the piece beside the runner sets universal1 only.
            Assert.True(animator.GetBool("universal1"));
            Assert.False(animator.GetBool("universal2"));

            EngineLoop.Run(1.5f);
            // After the turn to the left, a piece dropped at step 0 sets universal2 instead,
            // within 180 frames.
            mc.setAngle(0);
            EngineLoop.Frame();
            Assert.Equal(MotionControl.Direction.Left, mc.direction);
            Place(8f, 2f);
            mc.mp.ResetTrigger(mc.mp.universal1);
            LevelTests.Drop(O, 0, 0);
            for (int frame = 0; frame < 180 && !animator.GetBool("universal2"); frame++) EngineLoop.Frame();
            Assert.True(animator.GetBool("universal2"));
            Assert.False(animator.GetBool("universal1"));
        }

        [Fact]
        public void TerrainPatternsParseAndMatchThePredictedTerrainAndMacros()
        {
            // Each condition is a sign and a threshold: = Equals, > Greater, < Less, ? Ignore. The
            // x at the end adds no condition, and a sign with no number gives null.
            var conditions = TerrainMatcher.parseTerrain("=0>1<2?3x");
            Assert.Equal(new[] { "Equals", "Greater", "Less", "Ignore" }, conditions.Select(c => c.mode.ToString()));
            Assert.Equal(new[] { 0, 1, 2, 3 }, conditions.Select(c => c.treshold));
            Assert.Null(TerrainMatcher.parseTerrain("="));

            Start(I, 0, 25);
            var matcher = new TerrainMatcher(mc.terrain, UnityEngine.Object.FindObjectOfType<CollisionResolver>(), mc);
            // The direction's integer value is the stepping direction for testTerrain, and -ahead
            // tests in the other direction.
            int ahead = (int)mc.direction;
            // Going ahead from step 29 at reference height 0, heights 0, 1, 1 fit and 0, 2 don't,
            // while ? accepts any height.
            Assert.True(matcher.testTerrain(29, 0, TerrainMatcher.parseTerrain("=0=1=1"), ahead));
            Assert.False(matcher.testTerrain(29, 0, TerrainMatcher.parseTerrain("=0=2"), ahead));
            Assert.True(matcher.testTerrain(29, 0, TerrainMatcher.parseTerrain("=0>0?9"), ahead));
            // refHeight of ?0=1 is 1, the threshold of the condition after the ignored one.
            Assert.Equal(1, matcher.refHeight(TerrainMatcher.parseTerrain("?0=1")));
            Assert.True(matcher.testTerrain(24, 1, TerrainMatcher.parseTerrain("?0=1=1"), -ahead));

            var macros = TerrainMacroManager.Instance.macros;
            // fits tests a named macro from the given step at the macro's own reference height.
            Func<string, int, bool> fits = (name, start) =>
            {
                var terrain = macros.Single(m => m.name == name).parsedTerrain;
                return matcher.testTerrain(start, matcher.refHeight(terrain), terrain, ahead);
            };
            Assert.True(fits("step up", 29));
            Assert.True(fits("step down", 25));
            Assert.False(fits("wall", 29));
            Assert.False(fits("flat", 29));
        }

        [Fact]
        public void TrickRecordsAreFoundByNameAndIdAndAnOwnershipChangeIsAnnounced()
        {
            Boot();
            var flip = TrickInfo.GetByName("Front Flip");
            // Front Flip has id 2, and GetByNameAll also finds id 3, a variant whose similarToName
            // is Front Flip.
            Assert.Equal(2, flip.id);
            Assert.Equal(new[] { 2, 3 }, TrickInfo.GetByNameAll("Front Flip").Select(t => t.id));
            var variant = TrickInfo.GetById(3);
            Assert.Equal("Front Flip", variant.similarToName);
            Assert.Equal(Animator.StringToHash("frontflip run"), variant.stateHash);
            Assert.Equal(3, flip.terrain.Length);
            // An unknown name or id gives null.
            Assert.Null(TrickInfo.GetByName("No Such Trick"));
            Assert.Null(TrickInfo.GetById(999));

            int updates = 0;
            // Setting a trick's userData fires the trick database's onUpdated.
            JSONBaseManager.getDatabase<TrickInfo>().onUpdated.AddListener(() => updates++);
            Assert.Equal(0, flip.userData);
            flip.userData = 1;
            Assert.True(updates > 0);
        }
    }
}
