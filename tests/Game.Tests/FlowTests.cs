/*
 * Plays whole runs through the test host and checks what the player sees and what is saved. Most
 * tests boot past the tutorial into the game scene, then force deaths, money and scores, and click
 * named buttons. They check the continue popup, end screen, HUD, saved statistics, challenges,
 * pools, guide, ad reward, floor banner, tutorial and trick hints. The helpers share one pattern:
 * act, advance frames with EngineLoop, then find objects by name and read their text, active state
 * or interactability. A second class signs another player in on the game server, so a marker for
 * that player's best floor appears during a run.
 */
using System.Linq;
using Beldera.Challenges;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Persist;
using Levels;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game flow: the run's statistics, continue and end screen, tutorial, challenges, friends' markers, guide and ads.</summary>
    public class FlowTests : GameTest
    {
        /// <summary>
        /// Throws if no active object has that name, because GameObject.Find returns only active
        /// objects.
        /// </summary>
        static string Text(string name) { return GameObject.Find(name).GetComponent<TMP_Text>().text; }

        /// <summary>
        /// False when no active object with that name exists.
        /// </summary>
        static bool Shown(string name)
        {
            var go = GameObject.Find(name);
            return go != null && go.activeInHierarchy;
        }

        static int Coins { get { return MoneyManager.GetMoneyAmount(); } }

        /// <summary>Starts the program after its tutorial, with the challenge saved as the current one, and goes on to a run.</summary>
        static void Run(int challenge = 1)
        {
            // Boot and 3 s reach the first scene. The two keys set afterwards make the game scene
            // loaded next a normal run with the given challenge.
            Boot();
            EngineLoop.Run(3);
            PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
            PersistData.Instance.Set(ChallengeManager.actualChallengeKey, challenge);
            LevelLoader.Instance.loadLevel("game");
            EngineLoop.Run(3);
        }

        /// <summary>The runs that follow drop no pieces, so nothing but the test moves the ground.</summary>
        internal static void Quiet()
        {
            // The handler stays attached for the rest of the test. It replaces the terrain's
            // strategy on every later scene load that has a TerrainGenerator.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                var terrain = Object.FindObjectOfType<TerrainGenerator>();
                if (terrain != null) terrain.strategy = ScriptableObject.CreateInstance<PrescriptedStrategy>();
            };
        }

        /// <summary>The ring rises a floor under the runner, as the floors bonus makes it, and the runner, run kinetically as
        /// its running animation's events set it, goes on to the next step.</summary>
        internal static void RiseAndRun(int floors)
        {
            var mc = Level.Instance.Mc;
            for (int i = 0; i < floors; i++)
            {
                Level.Instance.terrain.moveTerrainUp();
                int step = mc.terrain.playerPos;
                // For each floor, waits up to 120 frames for the runner's playerPos to change,
                // forcing kinetic mode and speed 3 before every frame. If the step never changes,
                // the loop simply ends after 120 frames.
                for (int f = 0; f < 120 && mc.terrain.playerPos == step; f++)
                {
                    mc.setForceKinetic(1);
                    mc.setRealSpeed(3f);
                    EngineLoop.Frame();
                }
            }
        }

        /// <summary>The runner is hit; the slow motion after it ends the game.</summary>
        static void Die()
        {
            Object.FindObjectOfType<LifeControl>().hit();
            // One second lets the slow motion after the hit run out, so the death has been
            // handled.
            EngineLoop.Run(1);
        }

        static bool Interactable(string name) { return GameObject.Find(name).GetComponent<UnityEngine.UI.Button>().interactable; }

        /// <summary>Runs frames until the condition holds, the runner moved on as its running animation would move it.</summary>
        static void RunOn(System.Func<bool> until, float seconds = 10f)
        {
            var mc = Level.Instance.Mc;
            // At most seconds × 60 frames are run, which is 600 for the default of 10 s. The final
            // assert fails the test if the condition never held.
            for (int f = 0; f < seconds * 60 && !until(); f++)
            {
                // Only a running runner is pushed on, so other states are left as they are.
                if (mc.isRunning)
                {
                    mc.setForceKinetic(1);
                    mc.setRealSpeed(3f);
                }
                EngineLoop.Frame();
            }
            Assert.True(until());
        }

        [Fact]
        public void ARevivePaidInCoinsComesOnceAndASecondDeathEndsTheRunWhenTheCountdownRunsOut()
        {
            Run();
            // 500 coins and a score of 1200 are expected to bring the continue popup with a coin
            // revive priced at 100.
            MoneyManager.SetForceMoney(500);
            var stats = LevelStats.Instance;
            stats.AddScore(1200);
            Die();
            Assert.True(Shown("Continue(Clone)"));
            Assert.Equal("^ 100", Text("ContinueCoins/Label"));
            Assert.True(Host.Program.Click("ContinueCoins"));
            EngineLoop.Run(1);
            // Paying leaves 500 − 100 = 400 coins, counts one revive and returns to playing with
            // the popup closed.
            Assert.Equal(400, Coins);
            Assert.Equal(1, stats.resurectedCounter);
            Assert.Equal(GamePhases.Playing, stats.gamePhase);
            Assert.False(Popup.PopupWindow.isActive);
            // Game time must run on again after the revive.
            float time = stats.time;
            EngineLoop.Run(1);
            Assert.True(stats.time > time);

            // On the second death the coin revive is no longer available but the ad revive is, and
            // the phase is already EndGame.
            Die();
            Assert.False(Interactable("ContinueCoins"));
            Assert.True(Interactable("ContinueAd"));
            Assert.Equal(GamePhases.EndGame, stats.gamePhase);
            // The end menu is not shown after 3 s but is after 7 s, once the countdown has run
            // out.
            EngineLoop.Run(3);
            Assert.False(Shown("EndMenu"));
            EngineLoop.Run(4);
            Assert.True(Shown("EndMenu"));
            // The run's money is added to the 400 coins left after the revive.
            Assert.Equal(400 + stats.CountTotalMoney(), Coins);
        }

        [Fact]
        public void ABoughtReviveAndThenAnAdReviveTheRunner()
        {
            Run();
            var stats = LevelStats.Instance;
            MoneyManager.SetForceMoney(0);
            // No coins and one bought revive in the store: the coin button is off and the count
            // label reads 1x.
            PersistData.Instance.Set(ContinueController.resurrectCountKey, 1);
            int ads = Beldera.Advertisements.Advertisement.unityAdsStats.DailyPlayed;
            stats.AddScore(1500);
            Die();
            Assert.Equal("1x", Text("Amount"));
            Assert.False(Interactable("ContinueCoins"));
            Assert.True(Host.Program.Click("ContinueBought"));
            EngineLoop.Run(1);
            // Using the bought revive brings the stored count down to 0.
            Assert.Equal(0, PersistData.Instance.Get<int>(ContinueController.resurrectCountKey));
            Assert.Equal(GamePhases.Playing, stats.gamePhase);

            // On the second death the bought option is gone. The ad revive still works and adds
            // one to the played-ads counter in the prefs.
            Die();
            Assert.False(Shown("ContinueBought"));
            Assert.True(Host.Program.Click("ContinueAd"));
            EngineLoop.Run(1);
            Assert.Equal(ads + 1, PlayerPrefs.GetInt("beldera.ads.unity.counter"));
            Assert.Equal(GamePhases.Playing, stats.gamePhase);
            Assert.False(Shown("EndMenu"));
        }

        [Fact]
        public void ALowScoreGetsNoReviveAndTheEndScreenShowsTheRunWithDoubleCoinsPlayAgainAndMenu()
        {
            Run();
            MoneyManager.SetForceMoney(500);
            PersistData.Instance.Set(ContinueController.resurrectCountKey, 1);
            var stats = LevelStats.Instance;
            // A score of 300 brings no continue popup, even with coins and a bought revive in
            // store.
            stats.AddScore(300);
            Die();
            Assert.False(Popup.PopupWindow.isActive);
            EngineLoop.Run(2);
            Assert.True(Shown("EndMenu"));
            Assert.Equal("300", Text("EndScore"));
            Assert.Equal(Mathf.RoundToInt(stats.time).ToString(), Text("EndTime"));
            Assert.Equal("0", Text("EndFloor"));
            Assert.Equal(stats.GetTotal().ToString(), Text("EndTotal"));
            // The run pays 30 coins, so 500 + 30 = 530.
            Assert.Equal("30", Text("EndCoins"));
            Assert.Equal(530, Coins);
            Assert.Equal("30", Object.FindObjectOfType<EndGameController>().gameHighlights.GetItemContains("Trick bonus", 0).texts[1].text);

            // Doubling adds another 30 for 560, shows 60 on the end screen and hides the button.
            Assert.True(Host.Program.Click("DoubleCoins"));
            Assert.Equal(560, Coins);
            Assert.Equal("60", Text("EndCoins"));
            Assert.False(Shown("DoubleCoins"));

            // Play again loads a new game with a score of 0 and one more counted game.
            int games = PersistData.Instance.Get<int>(LevelStats.gameCountKey);
            Assert.True(Host.Program.Click("PlayAgain"));
            EngineLoop.Run(3);
            Assert.Equal("game", ActiveScene);
            Assert.Equal(0, LevelStats.Instance.score);
            Assert.Equal(games + 1, PersistData.Instance.Get<int>(LevelStats.gameCountKey));
            Die();
            EngineLoop.Run(2);
            Assert.True(Host.Program.Click("ToMenu"));
            EngineLoop.Run(3);
            Assert.Equal("menu", ActiveScene);
        }

        [Fact]
        public void TheRunsStatisticsShowOnTheHudAndAreSavedOnceWhenItEnds()
        {
            // Quiet keeps the ground still, so only RiseAndRun(2) changes the floor count shown.
            Quiet();
            Run();
            var stats = LevelStats.Instance;
            stats.AddScore(250);
            RiseAndRun(2);
            EngineLoop.Run(2.5f);
            Assert.Equal("250", Text("Score"));
            // The time label has a two-character prefix before the seconds, and its number may lag
            // stats.time by up to one.
            Assert.InRange(int.Parse(Text("Time").Substring(2)), (int)stats.time - 1, (int)stats.time);
            Assert.Equal("2", Text("Floor"));
            // With the Floor label destroyed, a max floor event must not log any line mentioning
            // GuiMaxLevel.
            Object.Destroy(GameObject.Find("Floor"));
            EngineLoop.Frame();
            LevelOperations.Instance.call(new MaxFloorIncreased { floor = 3 });
            Assert.DoesNotContain(Log, line => line.Contains("GuiMaxLevel"));
            Die();
            EngineLoop.Run(2);
            int total = stats.GetTotal();
            var user = Beldera.Gameserver.GameserverManager.LocalUser;
            // The total goes to both server statistics and the stored last score, and the run pays
            // 25 coins.
            Assert.Equal(total, user.GetStatistic("TOTAL_SCORE"));
            Assert.Equal(total, user.GetStatistic("TETRUN_SCORE"));
            Assert.Equal(total, PersistData.Instance.Get<int>(LevelStats.lastGameScoreKey));
            Assert.Equal(2, user.GetStatistic("TETRUN_MAXFLOOR"));
            Assert.Equal(25, Coins);
            // Calling SaveStats again changes neither the coins nor the server total, so each run
            // is saved only once.
            stats.SaveStats();
            Assert.Equal(25, Coins);
            Assert.Equal(total, user.GetStatistic("TOTAL_SCORE"));

            Assert.True(Host.Program.Click("ToMenu"));
            EngineLoop.Run(3);
            // The menu shows the player level computed from this total.
            Assert.Equal("level " + Beldera.Tetrun.Info.CalculateLevel(total), Text("PlayerLevel"));
        }

        [Fact]
        public void AChallengeNotDoneBeforeTheRunEndsIsNotPaidAndStaysTheCurrentOne()
        {
            // Challenge 1 enables the RunChecker and leaves the StayChecker off.
            Run(1);
            var checker = Object.FindObjectOfType<RunChecker>();
            Assert.True(checker.enabled);
            Assert.False(Object.FindObjectOfType<StayChecker>().enabled);
            EngineLoop.Run(2);
            Die();
            EngineLoop.Run(2);
            // Once the run ends the checker is off and no bonus money is paid. Challenge 1 stays
            // current with no progress, and the end screen lists no Run row.
            Assert.False(checker.enabled);
            Assert.Equal(0, LevelStats.Instance.bonusMoney);
            Assert.Equal(1, ChallengeManager.ActualChallengeId);
            Assert.Equal(0, JSONBaseManager.getDatabase<Challenge>().data[1].userData);
            Assert.Null(Object.FindObjectOfType<EndGameController>().gameHighlights.GetItemContains("Run", 0));
        }

        [Fact]
        public void PoolsHandOutTheirObjectsInTurn()
        {
            Run();
            var pool = Object.FindObjectOfType<LeaderboardMarkManager>();
            // Four gets from this pool: the names cycle i0, i1, i2 and then i0 again. Each object
            // comes back inactive, under the pool's transform.
            var marks = Enumerable.Range(0, 4).Select(i => pool.get()).ToArray();
            Assert.Equal(new[] { "i0-LeaderboardMark", "i1-LeaderboardMark", "i2-LeaderboardMark", "i0-LeaderboardMark" }, marks.Select(m => m.name));
            Assert.All(marks, m => Assert.False(m.gameObject.activeSelf));
            Assert.Same(pool.transform, marks[0].transform.parent);
        }

        [Fact]
        public void StandingStillCompletesTheChallengeWithItsReward()
        {
            Quiet();
            // Challenge 2 is met by standing still, and with Quiet nothing but the test moves the
            // ground.
            Run(2);
            var stats = LevelStats.Instance;
            var progress = GameObject.Find("ChallengeProgress").GetComponent<UnityEngine.UI.Image>();
            EngineLoop.Run(4);
            // After 4 s the progress bar is partly filled.
            Assert.InRange(progress.fillAmount, 0.2f, 0.9f);
            EngineLoop.Run(8);
            // After 12 s in all, the challenge has paid 50, is marked done and another challenge
            // is current. Its reward shows as a row on the end screen.
            Assert.Equal(50, stats.bonusMoney);
            Assert.Equal(1, JSONBaseManager.getDatabase<Challenge>().data[2].userData);
            Assert.NotEqual(2, ChallengeManager.ActualChallengeId);
            var row = Object.FindObjectOfType<EndGameController>().gameHighlights.GetItemContains("50", 1);
            Assert.NotNull(row);
        }

        [Fact]
        public void TheGuideShowsItsStepsWhenTheirConditionsHoldAndKeepsItsPlace()
        {
            // The first guide step shows on the menu. Once it is confirmed, its place survives a
            // restart, so the welcome does not come back.
            GoTo("menu");
            Assert.True(Shown("GuideWelcome"));
            Assert.True(Host.Program.Click("GuideOk"));
            EngineLoop.Run(0.5f);
            Assert.False(Shown("GuideWelcome"));
            Assert.False(Shown("GuideTrick"));
            EndRun();
            Restart(false);
            GoTo("menu");
            Assert.False(Shown("GuideWelcome"));
            Assert.False(Shown("GuideTrick"));
            // Having 300 coins meets the trick step's condition, and the step shows after one
            // frame. Confirming it saves guide_step as 2.
            MoneyManager.SetForceMoney(300);
            EngineLoop.Frame();
            Assert.True(Shown("GuideTrick"));
            Assert.True(Host.Program.Click("GuideTrickOk"));
            Assert.False(Shown("GuideTrick"));
            Assert.Equal(2, PersistData.Instance.Get<int>("guide_step"));
        }

        [Fact]
        public void AnAdButtonRewardsTheFinishedAd()
        {
            GoTo("menu");
            Assert.True(UnityEngine.Advertisements.Advertisement.isInitialized);
            int coins = Coins;
            // The 50-coin reward is paid within the click itself, with no frames run.
            Assert.True(Host.Program.Click("FreeCoins"));
            Assert.Equal(coins + 50, Coins);
        }

        [Fact]
        public void EachCompletedFloorRaisesTheBannerAFloorHigher()
        {
            Quiet();
            Run();
            var banner = Object.FindObjectOfType<NextLevelReached>().transform;
            var terrain = Level.Instance.terrain;
            // Two floors completed in a row: after 2.3 s the banner sits one blockHeight up, and
            // 1.5 s later it sits two blockHeights up.
            terrain.moveTerrainUp();
            terrain.moveTerrainUp();
            EngineLoop.Run(2.3f);
            Assert.Equal(Level.Instance.blockHeight, banner.localPosition.y, 3);
            EngineLoop.Run(1.5f);
            Assert.Equal(2 * Level.Instance.blockHeight, banner.localPosition.y, 3);
        }

        [Fact]
        public void AFirstStartPlaysTheTutorialToItsEnd()
        {
            // With no tutorial key, boot goes straight to the game scene and the tutorial starts.
            Boot();
            EngineLoop.Run(3);
            Assert.Equal("game", ActiveScene);
            var tutorial = TutorialManager.instance;
            var camera = CircleCamera.Instance;
            // The tutorial's intro cameras are the circle camera's first two setups.
            Assert.Same(tutorial.intro.initIntroCamera, camera.setup.camera[0]);
            Assert.Same(tutorial.intro.introCamera, camera.setup.camera[1]);
            Assert.Equal("Swipe to run", Text("Message"));
            Assert.True(Shown("Finger"));
            // Time is frozen and tricks are off while the first prompt waits for a swipe.
            Assert.Equal(0f, Time.timeScale);
            Assert.False(tutorial.trickManager.enabled);

            // A horizontal swipe of 250 ends the intro. The runner is then moved on until the
            // tutorial reaches step 1, where time freezes again for the jump prompt.
            Draw(250, 0);
            Assert.False(tutorial.intro.introActive);
            RunOn(() => tutorial.actual == 1);
            EngineLoop.Run(0.5f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Swipe up to jump onto the block", Text("Message"));
            // A swipe up finishes the tutorial: the done key is saved, the score is 1000 and
            // tricks are enabled. Eight seconds later the cameras have reached distances 12 and 8.
            Draw(0, 250);
            EngineLoop.Run(2);
            Assert.Equal(1, PersistData.Instance.Get<int>(TutorialManager.tutorialDoneKey));
            Assert.Equal(1000, LevelStats.Instance.score);
            Assert.True(tutorial.trickManager.enabled);
            EngineLoop.Run(8);
            Assert.Equal(12f, camera.setup.camera[0].distance);
            Assert.Equal(8f, camera.setup.camera[1].distance);
        }

        [Fact]
        public void ABoughtTrickIsSuggestedWhereItFitsUntilThePlayerDoesIt()
        {
            // Marks the trick with id 2 as bought before the run, so its hint can come up.
            JSONBaseManager.getDatabase<TrickInfo>().data[2].userData = 1;
            Quiet();
            Run();
            var hud = GameObject.Find("Hud").GetComponent<CanvasGroup>();
            Draw(250f, 0f);
            RunOn(() => Text("Message") == "Swipe up and right to do a front flip");
            EngineLoop.Run(0.5f);
            // While the hint waits, the finger expects gesture 21 and the HUD is hidden.
            Assert.Equal(21, GuiTutorialFinger.Instance.waitingGesture);
            Assert.Equal(0f, hud.alpha, 2);
            // Drawing this path performs the trick, which records id 2 in tutorialShowed and
            // brings back the HUD and normal time.
            Draw(100f, 100f, 100f, 250f);
            EngineLoop.Run(1);
            Assert.Contains(2, PersistData.Instance.Get<int[]>("tutorialShowed"));
            Assert.Equal(1f, hud.alpha, 2);
            Assert.Equal(1f, Time.timeScale);
        }
    }

    /// <summary>Friends' best floors in a run, from the game server.</summary>
    public class FriendsMarkerTests : ServerTest
    {
        /// <summary>Another player on the server whose best floor on the level is given; then the device's player signs in again.</summary>
        static void Player(string device, string name, int floor)
        {
            // Errors from any of these calls are ignored. Only the statistic update's success sets
            // done, so the display name update is not waited for.
            bool done = false;
            PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = device, CreateAccount = true }, login =>
            {
                PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, r => { }, e => { });
                PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
                {
                    Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "TETRUN_MAXFLOOR", Value = floor } }
                }, r => done = true, e => { });
            }, e => { });
            RunUntil(() => done);
            done = false;
            // Logging the device's own id back in makes the calls that follow act as the device's
            // player again.
            PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true },
                login => done = true, e => { });
            RunUntil(() => done);
        }

        [Fact]
        public void AFriendsBestFloorShowsAsAMarkerAndPassingItPaysABonus()
        {
            // The friend Rival's best floor is 1. After rising one floor their marker shows with
            // no bonus yet. The next floor passes it, which hides the marker, pays 50, shows the
            // message and adds Rival to the end screen.
            FlowTests.Quiet();
            SignIn();
            Player("friend-device", "Rival", 1);
            RunFor(3);
            PersistData.Instance.Set(TutorialManager.tutorialDoneKey, 1);
            LevelLoader.Instance.loadLevel("game");
            // Waits until the in-game leaderboard is active before the rises, so the friend's
            // marker can appear.
            RunUntil(() => InGameLeaderboard.instance != null && InGameLeaderboard.instance.gameObject.activeInHierarchy);
            RunFor(1);
            FlowTests.RiseAndRun(1);
            var mark = Object.FindObjectsOfType<LeaderboardMark>().Single(m => m.gameObject.activeSelf);
            Assert.Equal("Rival", mark.nameLabel.text);
            Assert.Equal(0, LevelStats.Instance.bonusMoney);
            FlowTests.RiseAndRun(1);
            RunFor(1);
            Assert.False(mark.gameObject.activeSelf);
            Assert.Equal(50, LevelStats.Instance.bonusMoney);
            Assert.Equal("Rival was overcame", GameObject.Find("Message").GetComponent<TMP_Text>().text);
            Assert.NotNull(Object.FindObjectOfType<EndGameController>().gameHighlights.GetItemContains("Rival", 0));
        }
    }
}
