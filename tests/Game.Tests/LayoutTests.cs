/*
 * Exercises small menu helpers: a group rule that keeps one member active, a key binding, a
 * number-to-text convertor, a snapping wheel selector, the canvas scaler's chosen reference
 * resolution, and quitting on a double back press. Each test first loads the menu with GoTo so the
 * scene's own objects exist. It then builds or finds components and advances time with EngineLoop
 * before asserting.
 */
using Beldera.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LayoutTests : GameTest
    {
        [Fact]
        public void OnlyOneObjectOfAGroupStaysActive()
        {
            GoTo("menu");
            // Builds the member while its object is inactive, so Unity holds back the component's
            // enable callbacks until the group name and mode are set. Activating the object
            // afterwards makes the member join the group with those values.
            OnlyOneActive Member(string name, bool aggressive)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                var member = go.AddComponent<OnlyOneActive>();
                member.groupName = "panel";
                member.agresiveMode = aggressive;
                go.SetActive(true);
                return member;
            }
            // Between two non-aggressive members the earlier one stays on and the later one is
            // switched off.
            var first = Member("first", false);
            var second = Member("second", false);
            Assert.True(first.gameObject.activeSelf);
            Assert.False(second.gameObject.activeSelf);
            // An aggressive member takes over instead: it switches the current member off and
            // becomes the group's registered entry.
            var third = Member("third", true);
            Assert.False(first.gameObject.activeSelf);
            Assert.True(third.gameObject.activeSelf);
            // activeGroups maps a group name to the member that currently holds it.
            Assert.Same(third, OnlyOneActive.activeGroups["panel"]);
        }

        [Fact]
        public void KeysAndNumbersInvokeTheirActions()
        {
            GoTo("menu");
            var go = new GameObject("Keys");
            var key = go.AddComponent<KeyAction>();
            key.key = KeyCode.Space;
            int pressed = 0;
            key.action.AddListener(() => pressed++);
            var convertor = go.AddComponent<IntToStringInvokeConvertor>();
            // Both pairs use the number 2, and the test expects "two", so the lookup ends at the
            // first matching entry.
            convertor.convertTable = new[] { new IntToStringInvokeConvertor.Pair { number = 2, text = "two" }, new IntToStringInvokeConvertor.Pair { number = 2, text = "again" } };
            string said = null;
            convertor.onInvoke.AddListener(text => said = text);
            // A frame runs before the simulated press, so the new components have started by the
            // time input is read.
            EngineLoop.Frame();
            Press(KeyCode.Space);
            EngineLoop.Run(0.5f);
            convertor.Invoke(2);
            // One press gives exactly one call, even though half a second of frames runs after it.
            Assert.Equal(1, pressed);
            Assert.Equal("two", said);
        }

        [Fact]
        public void WheelSnapsToTheChosenScreenAndReportsIt()
        {
            GoTo("menu");
            var scroll = new GameObject("Wheel", typeof(RectTransform));
            var rect = scroll.AddComponent<ScrollRect>();
            rect.content = (RectTransform)new GameObject("Items", typeof(RectTransform)).transform;
            for (int i = 0; i < 4; i++) new GameObject("Item" + i, typeof(RectTransform)).transform.SetParent(rect.content, false);
            scroll.AddComponent<ScrollRectSnapHelper>();
            var wheel = scroll.AddComponent<UIWheelSelector>();
            wheel.moveSource = rect;
            wheel.rotationCenter = new GameObject("Center").transform;
            wheel.rotationRange = 90;
            // An empty icons array lets the wheel run with nothing to rotate but the centre.
            wheel.icons = new SVGImporter.SVGImage[0];
            int chosen = -1;
            wheel.OnChange = new OnWheelChange();
            wheel.OnChange.AddListener(index => chosen = index);
            EngineLoop.Run(0.2f);
            // Choosing index 2 and then running two seconds lets the snap finish before the
            // reported index is checked.
            wheel.validatePosition(2);
            EngineLoop.Run(2);
            Assert.Equal(2, chosen);
            // The scroll position is expected at a third and the centre's z rotation at 30
            // degrees, which is a third of the 90 degree range.
            Assert.Equal(1f / 3f, rect.horizontalNormalizedPosition, 2);
            Assert.Equal(30f, wheel.rotationCenter.eulerAngles.z, 0);
        }

        [Fact]
        public void ScalerPicksTheReferenceResolutionForTheScreenSize()
        {
            GoTo("menu");
            var scaler = GameObject.Find("Menu canvas").GetComponent<CanvasScaler>();
            // 1080x1920 at 420 dpi is a 5.25 inch screen: 41.5% of the way from 4 to 7 inches.
            Assert.Equal(869.4f, scaler.referenceResolution.x, 1);
            Assert.Equal(1130.6f, scaler.referenceResolution.y, 1);
        }

        [Fact]
        public void SecondBackWithinASecondSavesAndQuits()
        {
            GoTo("menu");
            // A coin value is stored first, so the test can check that the quit path saves it to
            // player prefs.
            PersistData().Set("coins", 3);
            Press(KeyCode.Escape);
            // The 1.5 second wait is longer than the one-second window, so the next press opens a
            // new window instead of quitting.
            EngineLoop.Run(1.5f);
            Press(KeyCode.Escape);
            EngineLoop.Run(0.5f);
            Assert.False(EngineLoop.QuitRequested);
            // This third press comes within a second of the second press, but the quit request
            // appears only once frames have run, not during Press itself.
            Press(KeyCode.Escape);
            Assert.False(EngineLoop.QuitRequested);
            EngineLoop.Run(0.5f);
            Assert.True(EngineLoop.QuitRequested);
            // The persisted data is saved as JSON text under the connector's player prefs key.
            Assert.Contains("\"coins\":3", PlayerPrefs.GetString(Beldera.Persist.DataStoreConnector.key));
        }

        static Beldera.Persist.PersistData PersistData() { return Beldera.Persist.PersistData.Instance; }
    }
}
