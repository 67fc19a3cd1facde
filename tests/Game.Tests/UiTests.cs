/*
 * Drive the popup window, the confirmation queue, translation and the on-screen text widgets
 * through the running game and check what the player would see. Popups either stack, so that
 * Escape returns to the one below, or wait until the open one closes. Confirmations queue and are
 * shown one at a time. Translated texts redraw when the language changes, and that choice persists
 * across a level load. Message slots queue or drop text by priority.
 */
using Beldera.Persist;
using Confirmator;
using Popup;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UiTests : GameTest
    {
        static TMP_Text Text(string name) { return GameObject.Find(name).GetComponent<TMP_Text>(); }

        [Fact]
        public void PopupsStackAndBackClosesTheTopOne()
        {
            // PopupWindow.isActive is static, so it is cleared first to keep state from an earlier
            // test from carrying into this one.
            PopupWindow.isActive = false;
            GoTo("menu");
            var popup = PopupWindow.instance;
            Assert.True(Host.Program.Click("Settings"));
            EngineLoop.Run(1.5f);
            Assert.True(PopupWindow.isActive);
            Assert.Equal("Language", Text("Title").text);
            Assert.NotNull(GameObject.Find("Content/Languages(Clone)"));

            var page = EngineLoop.NewPrefab("About");
            page.AddComponent<RectTransform>();
            // The last argument stacks the new page on top of Language, so its Back button shows
            // and the first Escape returns to Language rather than closing the window.
            popup.ShowPopup(page, "settings", true, null, true);
            EngineLoop.Run(0.5f);
            Assert.Equal("Settings", Text("Title").text);
            Assert.True(GameObject.Find("Back").activeInHierarchy);

            Press(KeyCode.Escape);
            EngineLoop.Run(1.5f);
            Assert.Equal("Language", Text("Title").text);
            Assert.True(PopupWindow.isActive);

            // With no page left under Language, the second Escape closes the window and
            // deactivates it.
            Press(KeyCode.Escape);
            EngineLoop.Run(1.5f);
            Assert.False(PopupWindow.isActive);
            Assert.False(popup.window.gameObject.activeSelf);
        }

        [Fact]
        public void APopupAskedForWhileAnotherIsOpenShowsWhenItCloses()
        {
            PopupWindow.isActive = false;
            GoTo("menu");
            Assert.True(Host.Program.Click("Settings"));
            EngineLoop.Run(1.5f);
            var page = EngineLoop.NewPrefab("About");
            page.AddComponent<RectTransform>();
            // Asked for without stacking while Settings is open, the about page is not shown at
            // once, but only after Escape closes the current page.
            PopupWindow.instance.ShowPopup(page, "about");
            Press(KeyCode.Escape);
            EngineLoop.Run(1.5f);
            Assert.True(PopupWindow.isActive);
            Assert.Equal("about", Text("Title").text);
            Assert.NotNull(GameObject.Find("Content/About(Clone)"));
        }

        [Fact]
        public void ConfirmationsQueueAndRunTheChosenAction()
        {
            GoTo("menu");
            var manager = ConfirmationManager.instance;
            string chosen = string.Empty;
            manager.Confirm("First", "Sure?", "no", "yes", () => chosen += "first-yes ", () => chosen += "first-no ");
            manager.Confirm("Second", "Really?", "no", "yes", () => chosen += "second-yes ", () => chosen += "second-no ");
            manager.Info("Third", "Done", "ok");
            EngineLoop.Run(0.5f);
            Assert.Equal("First", Text("Header").text);
            // Yes and No are clicked in the same frame, yet only the first click counts: the final
            // record has first-yes and no first-no.
            Assert.True(Host.Program.Click("Yes"));
            Assert.True(Host.Program.Click("No"));
            EngineLoop.Run(1);
            Assert.Equal("Second", Text("Header").text);
            Assert.True(Host.Program.Click("No"));
            EngineLoop.Run(1);
            Assert.Equal("Third", Text("Header").text);
            // The third request is an info box, so the object held in cofirm with two choices is
            // hidden and only Ok is offered.
            Assert.False(manager.cofirm.gameObject.activeSelf);
            Assert.True(Host.Program.Click("Ok"));
            EngineLoop.Run(1);
            Assert.Equal("first-yes second-no ", chosen);
            Assert.False(manager.isActive);
        }

        [Fact]
        public void LanguageSwitchRedrawsTranslatedTexts()
        {
            GoTo("menu");
            var score = new GameObject("Score").AddComponent<TextMeshProUGUI>();
            // The part after the bar is a format argument, so the key "score {0}" is translated
            // and then filled with 42, while an object with DisableTranslate keeps the raw string
            // unchanged.
            score.SetTranslatedText("score {0}|42");
            var raw = new GameObject("Raw").AddComponent<TextMeshProUGUI>();
            raw.gameObject.AddComponent<DisableTranslate>();
            raw.SetTranslatedText("score {0}|42");
            Assert.Equal("Score 42", score.text);
            Assert.Equal("score {0}|42", raw.text);
            // A key missing from the table comes back as itself.
            Assert.Equal("Unknown key", LanguageManager.Instance.Translated("Unknown key"));
            var shield = new GameObject("Shield").AddComponent<TextMeshProUGUI>();
            shield.SetTranslatedText("Shield");
            Assert.Equal("Shield", shield.text);

            Host.Program.Click("Settings");
            EngineLoop.Run(1.5f);
            Assert.True(Host.Program.Click("Čeština"));
            // Choosing Čeština redraws texts that were already set, including the open popup's
            // title, and stores "cs" under "language".
            Assert.Equal("Skóre 42", score.text);
            Assert.Equal("Jazyk", Text("Title").text);
            Assert.Equal("cs", PlayerPrefs.GetString("language"));
            // A row of the table with no Czech cell shows its key.
            LanguageManager.Instance.data.Add("about", new System.Collections.Generic.Dictionary<string, string> { { "en", "About" } });
            var about = new GameObject("About").AddComponent<TranslatedText>();
            about.text = "about";
            Assert.Equal("about", about.text);

            // After a level load there is still exactly one LanguageManager, and new texts are
            // still translated to Czech.
            Levels.LevelLoader.Instance.loadLevel("game");
            EngineLoop.Run(3);
            Assert.Single(Object.FindObjectsOfType<LanguageManager>());
            var label = new GameObject("Label").AddComponent<TextMeshProUGUI>();
            label.SetTranslatedText("close");
            Assert.Equal("Zavřít", label.text);
        }

        [Fact]
        public void MessageSlotShowsQueuesAndDropsByPriority()
        {
            PlayPastTutorial();
            var slot = GuiUpdatableText.getById("universal");
            // Overwrite shows at once, Wait queues behind it, and Ignore is dropped because the
            // slot is busy.
            slot.showText("first", MessagePriority.Overwrite);
            slot.showText("second", MessagePriority.Wait);
            slot.showText("dropped", MessagePriority.Ignore);
            EngineLoop.Run(1);
            Assert.Equal("first", Text("Message").text);
            slot.hideText(false);
            EngineLoop.Run(1);
            Assert.Equal("second", Text("Message").text);
            // Hiding with nothing left in the queue makes the slot inactive but leaves the last
            // text in place.
            slot.hideText(false);
            EngineLoop.Run(2);
            Assert.False(slot.active);
            Assert.Equal("second", Text("Message").text);

            slot.hideText(true);
            EngineLoop.Run(0.3f);
            // Showing text while the forced hide is still in progress restarts the animation.
            slot.showText("third", MessagePriority.Overwrite);
            EngineLoop.Run(0.3f);
            Assert.True(((GuiUpdatableTextAnimated)slot).animating);
        }

        [Fact]
        public void TextWidgetsShowTheirValues()
        {
            PlayPastTutorial();
            var counter = new GameObject("Counter").AddComponent<GuiTextNumberIncreasing>();
            counter.speed = 10;
            EngineLoop.Frame();
            counter.setText("50");
            // Starting from its initial value, the counter must have reached 50 within two seconds
            // at speed 10.
            EngineLoop.Run(2);
            Assert.Equal("50", counter.text.text);

            var countdown = new GameObject("Countdown").AddComponent<GuiCountdown>();
            countdown.text = countdown.GetComponent<Text>();
            countdown.gameObject.AddComponent<Animator>();
            countdown.animator = countdown.gameObject.AddComponent<GuiTextUpdateRoll>();
            bool finished = false;
            // Its callback must not fire after one second of a two second countdown, and must fire
            // by 2.2 seconds.
            countdown.startCountdown(2, "go", () => finished = true);
            EngineLoop.Run(1);
            Assert.False(finished);
            EngineLoop.Run(1.2f);
            Assert.True(finished);
            // Starting a new countdown from inside the finish callback must leave the new text
            // showing.
            countdown.startCountdown(1, "first", () => countdown.startCountdown(2, "second", null));
            EngineLoop.Run(1.2f);
            Assert.Equal("second", countdown.text.text);

            PersistData.Instance.Set("money", 12);
            var viewer = new GameObject("Coins").AddComponent<GuiStoredIntViewer>();
            viewer.text = viewer.gameObject.AddComponent<TextMeshProUGUI>();
            viewer.intToView = "money";
            viewer.postfix = " coins";
            EngineLoop.Frame();
            Assert.Equal("12 coins", viewer.text.text);
            // The viewer shows the new value right after Set, with no frame in between, followed
            // by the postfix.
            PersistData.Instance.Set("money", 15);
            Assert.Equal("15 coins", viewer.text.text);
        }
    }
}
