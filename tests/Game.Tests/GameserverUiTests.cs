/*
 * Drives the server-backed screens through the user interface. Each test signs in on the menu
 * scene, changes data on the server or on the local user, and clicks named buttons through
 * Host.Program.Click. It then lets frames run and reads the texts of objects it finds by name.
 * Covered here are the leaderboard and its empty case, the profile and achievement list, and cloud
 * save with its conflict dialog. Also covered are a request that needs a sign-in, Facebook and
 * game-service sign-in, the friend list, and reminders with push registration. Answers come from
 * the live servers that ServerTest starts, so waits use RunFor or RunUntil rather than single
 * frames.
 */
using System.Collections.Generic;
using System.Linq;
using Beldera.Gameserver;
using PlayFab;
using Beldera.Persist;
using Beldera.UI;
using Facebook.Unity;
using Popup;
using TMPro;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

namespace Game.Tests
{
    public class GameserverUiTests : ServerTest
    {
        /// <summary>
        /// Reads the TextMeshPro text of the object with the given name or path. The object must
        /// exist, since the result of GameObject.Find is used without a check.
        /// </summary>
        static string Text(string name)
        {
            var go = GameObject.Find(name);
            return go.GetComponent<TMP_Text>().text;
        }

        [Fact]
        public void LeaderboardListsRanksAndOpensAPlayersStats()
        {
            SignIn("menu");
            // The local score is 4500 and the rival's is 9000, so the rival must rank first.
            GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", 4500 } });
            RunFor(0.2f);
            OtherPlayer("rival-device", "Rival", 9000);
            Assert.True(Host.Program.Click("Leaderboard"));
            // Two seconds let the leaderboard load from the server before the rows are read.
            RunFor(2);
            var rows = Object.FindObjectsOfType<UIListItem>();
            // Each row keeps the name in texts[0], the score in texts[1] and the rank in texts[2].
            Assert.Equal(new[] { "Rival", "1" }, new[] { rows[0].texts[0].text, rows[0].texts[2].text });
            // The local player's own row shows its name in bold.
            Assert.StartsWith("<b>", rows[1].texts[0].text);
            Assert.Equal("4500", rows[1].texts[1].text);

            // Pressing the rival's row opens a Stats popup titled with that player's name.
            rows[0].buttons[0].onClick.Invoke();
            RunUntil(() => GameObject.Find("Stats(Clone)") != null);
            Assert.Equal("Rival", Text("Title"));
        }

        [Fact]
        public void AnEmptyLeaderboardSaysSo()
        {
            SignIn("menu");
            var board = Object.FindObjectOfType<LeaderboardViewer>();
            Assert.Null(board);
            Host.Program.Click("Leaderboard");
            // With no scores on the server, the leaderboard shows a NoResults object with a
            // message.
            RunUntil(() => GameObject.Find("NoResults") != null);
            Assert.Equal("No results yet.", Text("NoResults/Message"));
        }

        [Fact]
        public void ProfileShowsStatisticsLevelAndAchievements()
        {
            SignIn("menu");
            // A total score of 2500 and a fully reached level_2 feed the profile.
            GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int> { { "TOTAL_SCORE", 2500 } });
            GameserverManager.LocalUser.UpdateAchievement("level_2", 1f);
            Host.Program.Click("Profile");
            RunFor(1.5f);
            // The profile shows the score, level 2, progress against 8000, and one of three
            // achievements done.
            Assert.Equal("2500", Text("TotalScore"));
            Assert.Equal("2", Text("Level"));
            Assert.Equal("2500 / 8000", Text("Stats(Clone)/Progress"));
            Assert.Equal("1/3", Text("AchievementCount"));

            // The profile popup is hidden first so that the achievement list can open.
            PopupWindow.instance.Hide();
            RunFor(1.5f);
            Host.Program.Click("AchievementList");
            RunFor(1.5f);
            var rows = Object.FindObjectsOfType<UIListItem>();
            // The list shows three achievement titles in this order, and the first row's second
            // text reads "done".
            Assert.Equal(new[] { "Climber", "Mountaineer", "Trickster" }, rows.Select(r => r.texts[0].text));
            Assert.Equal("done", rows[0].texts[1].text);
        }

        [Fact]
        public void CloudSaveUploadsAndAsksOnAConflictInTheMenu()
        {
            SignIn("menu");
            PersistData.Instance.Set("coins", 10);
            // Save(true) also uploads. After 0.5 s the server copy holds the JSON with coins at 10
            // under dataKey.
            PersistData.Instance.Save(true);
            RunFor(0.5f);
            PlayFab.ClientModels.GetUserDataResult data = null;
            API.GetData(PlayFabConnector.dataKey, result => data = result);
            RunUntil(() => data != null);
            Assert.Contains("\"coins\":10", data.Data[PlayFabConnector.dataKey].Value);

            // Another device saves a newer version, while this one changed its data too.
            API.SetData(new Dictionary<string, string> { { PlayFabConnector.dataKey, data.Data[PlayFabConnector.dataKey].Value.Replace("\"coins\":10", "\"coins\":99") },
                { PlayFabConnector.versionKey, "50" }, { PlayFabConnector.deviceKey, "1" } });
            // The server now holds coins 99 with version 50 from device 1, while the local copy
            // changes to 11 and is saved. The two copies then disagree.
            RunFor(0.3f);
            PersistData.Instance.Set("coins", 11);
            PersistData.Instance.Save(true);
            // The upload must find the server copy and show the conflict dialog with this header.
            RunUntil(() => GameObject.Find("Header") != null && Text("Header") == "Progress not synchronised");
            // Answering No takes the server copy, so coins become 99 and the local 11 is dropped.
            Assert.True(Host.Program.Click("No"));
            RunFor(0.5f);
            Assert.Equal(99, PersistData.Instance.Get<int>("coins"));
        }

        [Fact]
        public void CustomRequestAsksToSignInAndCancelsWhenDeclined()
        {
            // With the server stopped before the menu loads, nobody is signed in.
            Server.Stop();
            GoTo("menu");
            Assert.False(GameserverManager.IsAuthenticated);
            Host.Program.Click("PromoCode");
            RunFor(1.5f);
            var promo = Object.FindObjectOfType<PromoCodeWindow>();
            promo.input.text = "FREE100";
            // Sending a promo code without a sign-in opens the login window.
            promo.Send();
            RunFor(0.5f);
            Assert.True(LoginWindowManager.loginInstance.isActive);
            // Declining the login ends the request with an error popup carrying the cancel
            // message.
            Assert.True(Host.Program.Click("NotNow"));
            RunFor(1);
            Assert.Equal("Error", Text("Header"));
            Assert.Equal("Authentification canceled.", Text("Text"));

            // A second send opens the login window again at once, and no coroutine start error may
            // appear in the log.
            promo.Send();
            Assert.True(LoginWindowManager.loginInstance.gameObject.activeSelf);
            Assert.DoesNotContain(Log, line => line.Contains("Coroutine couldn't be started"));
        }

        [Fact]
        public void FacebookSignsInAndOutAndAFailedLoginRaisesNothing()
        {
            SignIn("menu");
            var signedIn = new List<Platform>();
            GameserverManager.OnSignedIn += p => signedIn.Add(p);
            var signedOut = new List<Platform>();
            GameserverManager.OnSignedOut += p => signedOut.Add(p);
            // The hooks make the first click cancel and the second fail, and neither may raise
            // OnSignedIn.
            FacebookTestHooks.NextLoginCancelled = true;
            Assert.True(Host.Program.Click("Facebook"));
            FacebookTestHooks.NextLoginFails = true;
            Assert.True(Host.Program.Click("Facebook"));
            Assert.Empty(signedIn);

            // The third click succeeds: exactly one Facebook sign-in, and the Facebook button is
            // gone.
            Assert.True(Host.Program.Click("Facebook"));
            RunFor(0.3f);
            Assert.Equal(new[] { Platform.Facebook }, signedIn.ToArray());
            Assert.False(GameObject.Find("Facebook") != null);
            Assert.True(Host.Program.Click("Share"));
            // Sharing records exactly one link in the hooks.
            Assert.Single(FacebookTestHooks.SharedLinks);

            // Signing out raises OnSignedOut once for Facebook and brings the button back.
            Assert.True(Host.Program.Click("FacebookSignOut"));
            Assert.Equal(new[] { Platform.Facebook }, signedOut.ToArray());
            Assert.NotNull(GameObject.Find("Facebook"));
        }

        [Fact]
        public void FriendsAreListedAndGameServicesReportScores()
        {
            SignIn("menu");
            var rival = OtherPlayer("rival-device", "Rival", 100);
            Assert.True(Host.Program.Click("Friends"));
            RunFor(0.5f);
            Assert.True(GameObject.Find("NoFriends") != null);
            // The rival becomes a friend on the server only after the empty list is shown, so
            // Reload must fetch again to list it.
            PlayFabServer.AddFriend(GameserverManager.LocalUser.id, rival);
            Object.FindObjectOfType<FriendlistViewer>().Reload();
            RunFor(0.5f);
            Assert.Equal("Rival", Object.FindObjectsOfType<UIListItem>().Single().texts[0].text);

            Assert.True(Host.Program.Click("GameServices"));
            RunFor(0.5f);
            // Clicking GameServices signs that platform in and removes its button.
            Assert.True(GameserverManager.platform[Platform.GameService].IsSigned);
            Assert.Null(GameObject.Find("GameServices"));
            // Reaching level_5 reports progress to game services under the identifier
            // achievement_mountaineer.
            GameserverManager.LocalUser.UpdateAchievement("level_5", 1f);
            Assert.Equal("achievement_mountaineer", GameServicesTestHooks.ReportedAchievementProgress.Single().GlobalIdentifier);
            // The login window is shown with null arguments and frames then run. This passes only
            // if nothing throws.
            LoginWindowManager.loginInstance.ShowLogin(null, null);
            RunFor(0.3f);
        }

        [Fact]
        public void RemindersPushTokenAndAnalyticsFollowTheSignIn()
        {
            SignIn("menu");
            var reminders = NotificationTestHooks.ScheduledNotifications;
            // Signing in schedules two reminders, and the first carries gameReminder "3" in its
            // user info.
            Assert.Equal(2, reminders.Count);
            Assert.Equal("3", reminders[0].UserInfo["gameReminder"]);
            Assert.True(NotificationTestHooks.RemoteRegistrationRequested);
            // When the push token arrives, the server stores it for the user, and analytics uses
            // the user's id.
            NotificationTestHooks.RaiseDidFinishRegisterForRemoteNotification("device-token", null);
            RunFor(0.3f);
            Assert.Equal("device-token", PlayFab.PlayFabServer.GetPushDeviceToken(GameserverManager.LocalUser.id));
            Assert.Equal(GameserverManager.LocalUser.id, UnityEngine.Analytics.Analytics.userId);

            int clicked = 0;
            var manager = Object.FindObjectOfType<NotificationManager>();
            // A single action answers notifications whose user info has the gameReminder key.
            manager.notificationActions = new[] { new NotificationManager.NotificationAction { respondForDictionaryKey = "gameReminder",
                onNotificationClicked = new NotificationManager.UnityEventString(), onNotificationReceived = new NotificationManager.UnityEventString() } };
            manager.notificationActions[0].onNotificationClicked.AddListener(value => clicked++);
            // Launching from the reminder counts one click, while a notification with empty user
            // info matches no action.
            NotificationTestHooks.RaiseDidLaunchWithLocalNotification(reminders[0]);
            NotificationTestHooks.RaiseDidLaunchWithLocalNotification(new CrossPlatformNotification { UserInfo = new Dictionary<string, string>() });
            Assert.Equal(1, clicked);

            // Disabling and enabling the manager schedules no extra reminders; the list still
            // holds two.
            manager.enabled = false;
            manager.enabled = true;
            Assert.Equal(2, reminders.Count);
        }
    }
}
