/*
 * Drives the program against live servers. ServerTest starts the report server in its constructor
 * on the port from the debugger settings' address, and stops it on disposal. Its helpers pump
 * engine frames with short sleeps so that network callbacks can arrive, and SignIn and OtherPlayer
 * are built on RunUntil, which fails the test if its condition is still false at the deadline.
 * GameserverTests checks sign-in with the server up and down, that statistics keep their maximum
 * and reach the leaderboard, that user data and names are stored, that achievements only rise
 * across a restart, and that encryption round-trips text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldera;
using Beldera.Gameserver;
using Beldera.Gameserver.Debugger;
using Beldera.Persist;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tests that talk to the program's servers: the report server is started on the settings' address.</summary>
    public abstract class ServerTest : GameTest, IDisposable
    {
        protected ReportServer.Server Server;

        protected ServerTest()
        {
            StartServer();
        }

        protected void StartServer()
        {
            // Only the port of the configured address is used.
            Server = ReportServer.Server.Start(new Uri(SingletonScriptable<DebuggerSettings>.Instance.serverAddress).Port);
        }

        void IDisposable.Dispose()
        {
            Server.Stop();
            // Stops the report server first, then calls Dispose for the rest of the teardown.
            Dispose();
        }

        /// <summary>Runs frames until the condition holds, giving the servers real time to answer.</summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 10)
        {
            // Wall-clock time, not game time, bounds the wait because the answers come from real
            // servers. With the default 10 s and 2 ms sleeps between frames, that is a few
            // thousand frames at most.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                EngineLoop.Frame();
                System.Threading.Thread.Sleep(2);
            }
            // The condition is checked once more after the loop, so a timeout fails the test
            // instead of returning quietly.
            Assert.True(condition());
        }

        protected static void RunFor(float seconds)
        {
            // Unlike RunUntil this never asserts. It only lets a fixed span of real time and
            // frames pass so that queued requests can finish.
            var end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                EngineLoop.Frame();
                System.Threading.Thread.Sleep(2);
            }
        }

        /// <summary>Starts the program, goes on to the scene, and then waits until the device has signed in.</summary>
        protected void SignIn(string scene = null)
        {
            bool signed = false;
            // Subscribed before booting so that a sign-in raised during the boot is not missed.
            GameserverManager.OnSignedIn += platform => signed = true;
            // The server is down while the program boots or loads the scene and starts again only
            // afterwards. The sign-in can therefore complete only once the server is back, and
            // RunUntil waits up to 10 s for it.
            Server.Stop();
            if (scene == null) Boot();
            else GoTo(scene);
            StartServer();
            RunUntil(() => signed);
        }

        /// <summary>Another player on the server, with a name and a score; then the device's player is signed in again.</summary>
        protected static string OtherPlayer(string device, string name, int score)
        {
            string id = null;
            bool back = false;
            // Logging in with another device id and CreateAccount gives a separate account. Its
            // name and score updates are sent from the login callback, and their results are
            // ignored.
            PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = device, CreateAccount = true }, login =>
            {
                id = login.PlayFabId;
                PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, r => { }, e => { });
                PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
                {
                    Statistics = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "TOTAL_SCORE", Value = score } }
                }, r => { }, e => { });
            }, e => { });
            // Getting the id only proves the login answered. The extra 0.1 s lets the name and
            // statistic updates go out before the session is switched.
            RunUntil(() => id != null);
            RunFor(0.1f);
            // Logs in again with this device's own id so that later calls act for the local
            // player. The caller gets the other player's PlayFab id.
            PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, CreateAccount = true },
                login => back = true, e => { });
            RunUntil(() => back);
            return id;
        }
    }

    public class GameserverTests : ServerTest
    {
        [Fact]
        public void TheDeviceSignsInAtStart()
        {
            // Nullable so that "no event yet" can be told apart from an event with any platform
            // value.
            Platform? signedIn = null;
            GameserverManager.OnSignedIn += platform => signedIn = platform;
            Boot();
            RunUntil(() => signedIn != null);
            Assert.Equal(Status.Connected, Connection.Instance.status);
            Assert.True(GameserverManager.IsAuthenticated);
            // A plain device sign-in reports Platform.NoPlatform, not a named platform.
            Assert.Equal(Platform.NoPlatform, signedIn);
            // The signed-in user's id must match the id held in the persisted player data cache.
            Assert.Equal(PlayerDataCache.PlayerData.PlayFabId, GameserverManager.LocalUser.id);
        }

        [Fact]
        public void WithTheServerDownNobodySignsIn()
        {
            // Stopped before Boot, so no sign-in can succeed. The 1.5 s gives an attempt time to
            // fail.
            Server.Stop();
            Boot();
            RunFor(1.5f);
            Assert.Equal(Status.Disconnected, Connection.Instance.status);
            Assert.False(GameserverManager.IsAuthenticated);
        }

        [Fact]
        public void StatisticsKeepTheMaximumAndReachTheLeaderboard()
        {
            SignIn();
            OtherPlayer("other-device", "Rival", 500);
            var user = GameserverManager.LocalUser;
            // Sending 800 and then 300 leaves 800, so a statistic only rises. Reading it back as
            // "total_score" shows that the lookup ignores case.
            user.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", 800 } });
            user.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", 300 } });
            Assert.Equal(800, user.GetStatistic("total_score"));
            GetLeaderboardResult board = null;
            // Gives the update time to reach the server before the leaderboard is read.
            RunFor(0.2f);
            API.GetLeaderboard("TOTAL_SCORE", true, result => board = result);
            RunUntil(() => board != null);
            // Entries come back highest first: the local 800, then the rival's 500.
            Assert.Equal(new[] { 800, 500 }, board.Leaderboard.Select(e => e.StatValue));
            Assert.Equal("Rival", board.Leaderboard[1].DisplayName);
            // The level helpers are checked with fixed numbers: a score of 2400 gives level 2, and
            // level 2's score limit is 2000.
            Assert.Equal(2, Beldera.Tetrun.Info.CalculateLevel(800 * 3));
            Assert.Equal(2000, Beldera.Tetrun.Info.GetLevelScoreLimit(2));
        }

        [Fact]
        public void UserDataIsKeptOnTheDeviceAndOnTheServer()
        {
            SignIn();
            // An int is stored, but the server keeps it as the string "7", while GetInt reads it
            // back as 7.
            GameserverManager.LocalUser.UpdateUserData("tricks", 7);
            RunFor(0.2f);
            GetUserDataResult stored = null;
            API.GetData("tricks", result => stored = result);
            RunUntil(() => stored != null);
            Assert.Equal("7", stored.Data["tricks"].Value);
            Assert.Equal(7, GameserverManager.LocalUser.GetInt("tricks"));

            API.UpdateName("Speedy");
            RunUntil(() => GameserverManager.LocalUser.name == "Speedy");
            bool renamed = false;
            // The name is already set, so this callback must not run. RunFor is used rather than
            // RunUntil because nothing should arrive.
            API.UpdateNameIfEmpty("Other", () => renamed = true);
            RunFor(0.2f);
            Assert.False(renamed);
            // With both arguments empty, ValidateUsername returns the placeholder name.
            Assert.Equal("Mr. Incognito", Beldera.Gameserver.Model.User.ValidateUsername("", ""));

            bool iconStored = false;
            API.UpdateIcon("icon.png", () => iconStored = true);
            // Only 2 s are allowed for the icon callback. The icon is then kept under the user
            // data key avatarUrl.
            RunUntil(() => iconStored, 2);
            Assert.Equal("icon.png", GameserverManager.LocalUser.GetUserData("avatarUrl"));
        }

        [Fact]
        public void AchievementsOnlyRiseAndSurviveARestart()
        {
            SignIn();
            var invoker = new GameObject("Invoker").AddComponent<AchievementInvoker>();
            // The invoker counts tricks_10 in 10 steps, so a count of 4 is progress 0.4.
            invoker.key = "tricks_10";
            invoker.steps = 10;
            invoker.SetCount(4);
            // The lower count of 2 does not lower the progress, which stays at 0.4.
            invoker.SetCount(2);
            invoker.Unlock("level_2");
            var achievements = GameserverManager.LocalUser.achievements;
            Assert.Equal(0.4f, achievements["tricks_10"], 3);
            // Only the unlocked level_2 counts as achieved; the partial tricks_10 does not.
            Assert.Equal(1, GameserverManager.LocalUser.GetAchievementCount());
            // The same values must still hold after the run ends and the program restarts.
            EndRun();
            Restart();
            Assert.Equal(0.4f, GameserverManager.LocalUser.achievements["tricks_10"], 3);
            Assert.True(GameserverManager.LocalUser.IsAchieved("level_2"));
        }

        [Fact]
        public void EncryptionRoundTrips()
        {
            string key, iv;
            // A fresh key and IV are made for each run, and the same pair must be passed to both
            // Encrypt and Decrypt.
            Encryption.GenerateKeyIV(out key, out iv);
            var secret = Encryption.Encrypt("coins=500", key, iv);
            Assert.NotEqual("coins=500", secret);
            Assert.Equal("coins=500", Encryption.Decrypt(secret, key, iv));
            // A character outside ASCII checks that multi-byte text survives the round trip.
            Assert.Equal("Zoë", Encryption.Decrypt(Encryption.Encrypt("Zoë", key, iv), key, iv));
        }
    }
}
