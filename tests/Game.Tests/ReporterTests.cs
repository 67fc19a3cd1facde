/*
 * Runs a tester's build against a test game server. The constructor switches on the tester scene,
 * so every boot to the menu passes through the bug reporter. Tests decide whether the device is a
 * registered tester and wait on server state with RunUntil. They then drive the reporter's
 * interface to log in, upload a screenshot, send a report and vote on it. The last test loads
 * remote images through Connection's cache.
 */
using System.Linq;
using Beldera.Gameserver;
using Beldera.Gameserver.Debugger;
using Beldera.UI;
using Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A tester's build: the boot scene holds the bug reporter.</summary>
    public class ReporterTests : ServerTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts in the tester build.
        /// </summary>
        public ReporterTests() { Host.Scenes.Tester = true; }

        [Fact]
        public void AnUnknownDeviceIsRefusedAndTheProgramQuits()
        {
            GoTo("menu");
            // With the device not registered, the program asks to quit.
            RunUntil(() => EngineLoop.QuitRequested);
        }

        [Fact]
        public void ATesterLogsInAndKeepsTheSessionAlive()
        {
            Server.RegisterTester(SystemInfo.deviceUniqueIdentifier);
            GoTo("menu");
            RunUntil(() => Server.GetTester(SystemInfo.deviceUniqueIdentifier).LoggedIn);
            var seen = Server.GetTester(SystemInfo.deviceUniqueIdentifier).LastSeen;
            // Ten and a half seconds later LastSeen must have moved forward, showing the session
            // is still being kept alive.
            EngineLoop.Run(10.5f);
            RunUntil(() => Server.GetTester(SystemInfo.deviceUniqueIdentifier).LastSeen > seen);
            Assert.False(EngineLoop.QuitRequested);
        }

        [Fact]
        public void ReportsWithScreenshotsAreSentListedAndVotedOn()
        {
            Server.RegisterTester(SystemInfo.deviceUniqueIdentifier);
            GoTo("menu");
            RunUntil(() => GameserverManager.IsAuthenticated);
            API.UpdateName("Tester");
            RunUntil(() => GameserverManager.LocalUser.name == "Tester");
            Host.Scenes.Tester = false;
            Assert.True(Host.Program.Click("Screenshot"));
            // The count shows 1 once the upload is done, and the server holds the shot as id 1.
            RunUntil(() => GameObject.Find("ScreenshotCount").GetComponent<TMP_Text>().text == "1");
            var shot = Server.GetScreenshot(1);
            // Only the first four bytes of the stored data are compared, against a fixed header.
            Assert.Equal(new byte[] { 137, 80, 78, 71 }, shot.Data.Take(4));

            // A warning logged now must turn up in the report's data.
            Debug.LogWarning("the runner fell through the floor");
            Assert.True(Host.Program.Click("Reports"));
            // Three categories are listed; the first is Gameplay, and opening it leads to the
            // NewReport button.
            RunUntil(() => Object.FindObjectsOfType<UIListItem>().Length == 3);
            Assert.Equal("Gameplay", Object.FindObjectsOfType<UIListItem>()[0].texts[0].text);
            Object.FindObjectsOfType<UIListItem>()[0].buttons[0].onClick.Invoke();
            RunFor(1);
            Assert.True(Host.Program.Click("NewReport"));
            RunFor(1);
            var add = Object.FindObjectOfType<UIReportAdd>();
            add.nameField.text = "Falling through";
            add.descritpionField.text = "On the third floor";
            add.Send();
            RunUntil(() => Server.GetReports().Length == 1);
            var report = Server.GetReports()[0];
            Assert.Equal("Falling through", report.Name);
            Assert.Contains("the runner fell through the floor", report.Data);
            // The report is linked to screenshot 1, the one uploaded above.
            Assert.Equal(new[] { 1 }, report.Screenshots);

            RunFor(1);
            var list = Object.FindObjectOfType<Beldera.Gameserver.Debugger.UIReportCategory>();
            // ShowReports(1) lists that category's reports; the row's third text holds the vote
            // count.
            list.ShowReports(1);
            RunUntil(() => list.buglist.GetItemContains("Falling through", 0) != null);
            var row = list.buglist.GetItemContains("Falling through", 0);
            Assert.Equal("0", row.texts[2].text);
            // The second button toggles the vote: one press adds this tester as a voter and the
            // count reads 1, a second press removes the vote again.
            row.buttons[1].onClick.Invoke();
            RunUntil(() => Server.GetReport(report.Id).Voters.Count == 1);
            RunUntil(() => list.buglist.GetItemContains("Falling through", 0) != null && list.buglist.GetItemContains("Falling through", 0).texts[2].text == "1");
            list.buglist.GetItemContains("Falling through", 0).buttons[1].onClick.Invoke();
            RunUntil(() => Server.GetReport(report.Id).Voters.Count == 0);
        }

        [Fact]
        public void RemoteImagesLoadIntoAnImageAndComeFromTheCacheAfterAFailedLoad()
        {
            // A load while the server is stopped caches nothing. After a load succeeds, a later
            // load with the server down gets the same sprite from the cache.
            SignIn();
            var url = Server.Address + "/debug/ping";
            Server.Stop();
            Connection.Instance.LoadImage(url, new GameObject("Failed").AddComponent<Image>());
            RunFor(1);
            Assert.False(Connection.Instance.cache.ContainsKey(url));
            StartServer();
            var image = new GameObject("Picture").AddComponent<Image>();
            Connection.Instance.LoadImage(url, image);
            RunUntil(() => image.sprite != null);
            var other = new GameObject("Again").AddComponent<Image>();
            Server.Stop();
            Connection.Instance.LoadImage(url, other);
            RunUntil(() => other.sprite != null);
            Assert.Same(image.sprite, other.sprite);
            // The server is started again so it is running when the test ends.
            StartServer();
        }
    }
}
