// The scenes of the game: each builder makes the GameObjects and components that the scene holds and sets
// the values that the scene file carries. Registered with the engine stand-in's SceneManager.
using Beldera.Common;
using Beldera.Persist;
using Confirmator;
using Levels;
using Popup;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ValueAnimator;

namespace Host
{
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.RegisterBuilder("boot", Boot);
            SceneManager.RegisterBuilder("menu", Menu);
            SceneManager.RegisterBuilder("game", Game);
        }

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        public static void Boot()
        {
            var persist = new GameObject("PersistData");
            var local = persist.AddComponent<Beldera.Persist.DataStoreConnector>();
            persist.AddComponent<PersistData>().connectors = new Connector[] { local };

            var loaderObject = new GameObject("LevelLoader");
            var loader = loaderObject.AddComponent<LevelLoader>();
            loader.black = Child(loaderObject, "Black").AddComponent<Image>();
            loader.black.color = Color.black;
            var progress = Child(loaderObject, "Progress");
            loader.fillProgress = progress.AddComponent<Image>();
            loader.loading = progress.AddComponent<Animation>();

            new GameObject("Test").AddComponent<Test>();

            var initializer = new GameObject("GameInitializer").AddComponent<GameInitializer>();
            initializer.firstLoadScene = "game";
            initializer.normalScene = "menu";
        }

        public static void Menu()
        {
            new GameObject("LevelMessages").AddComponent<LevelMessageProccessor>().proccesses = new[]
            {
                new MessageProccess { message = "BONUS_UPDATE" }
            };
            ValAnimator animator;
            var canvas = Canvas("Menu canvas", out animator);
            var home = Ui(canvas, "Home");
            Ui(home, "menu canvas");
            Ui(home, "no backup message");
            var coins = Ui(home, "Coins").AddComponent<GuiStoredIntViewer>();
            coins.text = coins.gameObject.AddComponent<TextMeshProUGUI>();
            coins.intToView = Beldera.Money.MoneyManager.moneyKey;
            coins.postfix = " coins";
            var store = StoreWindow(canvas);
            ButtonObject(home, "Store", "store").GetComponent<Button>().onClick.AddListener(store.showStore);
            var operations = new GameObject("MenuOperations").AddComponent<MenuOperations>();
            operations.operations = new[]
            {
                new MenuOperations.Operation { name = MenuOperation.HomeShow, actions = new UnityEvent() },
                new MenuOperations.Operation { name = MenuOperation.GetMoreCoinsPopup, actions = new UnityEvent() },
            };
            operations.operations[1].actions.AddListener(() => store.showStore(2));
            store.menuOperations = operations;
            var settings = ButtonObject(home, "Settings", "settings");
            var invoker = settings.AddComponent<PopupWindowInvoker>();
            invoker.content = LanguagePopup();
            invoker.header = "language";
            settings.GetComponent<Button>().onClick.AddListener(invoker.Invoke);
            Overlays(canvas, animator);
            new GameObject("Exit").AddComponent<ExitOnDoubleBack>();
        }

        public static void Game()
        {
            new GameObject("LevelMessages").AddComponent<LevelMessageProccessor>().proccesses = new MessageProccess[0];
            ValAnimator animator;
            var canvas = Canvas("Game canvas", out animator);
            var message = Ui(canvas, "Message");
            message.AddComponent<TextMeshProUGUI>();
            message.AddComponent<GuiUpdatableTextAnimated>().id = "universal";
            Overlays(canvas, animator);
        }

        static GameObject Ui(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        static TMP_Text Label(GameObject parent, string name, string text = "")
        {
            var label = Ui(parent, name).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        static GameObject ButtonObject(GameObject parent, string name, string text, bool active = true)
        {
            var go = Ui(parent, name, active);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            Label(go, "Label", text);
            return go;
        }

        /// <summary>The root of a scene's UI, scaled to the screen, with the language manager beside it.</summary>
        static GameObject Canvas(string name, out ValAnimator animator)
        {
            new GameObject("LanguageManager").AddComponent<LanguageManager>();
            animator = new GameObject("GuiAnimator").AddComponent<ValAnimator>();
            animator.id = "gui";
            var canvas = Ui(null, name);
            canvas.AddComponent<CanvasScaler>();
            canvas.AddComponent<GuiScaler>();
            return canvas;
        }

        /// <summary>The popup window and the confirmation dialog, over the rest of the UI.</summary>
        static void Overlays(GameObject canvas, ValAnimator animator)
        {
            var layer = Ui(canvas, "Popup");
            var popup = layer.AddComponent<PopupWindow>();
            popup.animator = animator;
            popup.overlay = Ui(layer, "Overlay", false).AddComponent<CanvasGroup>();
            var window = Ui(layer, "Window", false);
            popup.window = window.transform;
            var header = Ui(window, "Header");
            popup.header = header.transform;
            popup.headerText = Label(header, "Title");
            var back = ButtonObject(header, "Back", "back", false);
            back.GetComponent<Button>().onClick.AddListener(popup.Back);
            popup.backButton = back;
            popup.closeButtons = new[] { ButtonObject(header, "Close", "close").GetComponent<Button>() };
            var scroll = Ui(window, "Scroll");
            scroll.AddComponent<Image>();
            popup.mask = scroll.AddComponent<Mask>();
            popup.scrollingArea = scroll.AddComponent<ScrollRect>();
            var content = Ui(scroll, "Content");
            popup.scrollingArea.content = (RectTransform)content.transform;
            popup.content = content.transform;
            popup.loader = Ui(window, "Loader", false);

            var dialog = Ui(canvas, "Confirm");
            var manager = dialog.AddComponent<ConfirmationManager>();
            var connector = dialog.AddComponent<ConfirmationConnector>();
            manager.animationSpeed = 10f;
            manager.overlay = Ui(dialog, "Overlay", false).AddComponent<CanvasGroup>();
            var frame = Ui(dialog, "Dialog");
            manager.window = (RectTransform)frame.transform;
            manager.header = Label(frame, "Header");
            manager.text = Label(frame, "Text");
            manager.cofirm = DialogButton(frame, "Yes", connector.Confirm, out manager.confirmText);
            manager.cancel = DialogButton(frame, "No", connector.Cancel, out manager.cancelText);
            manager.ok = DialogButton(frame, "Ok", connector.Confirm, out manager.okText);
        }

        static RectTransform DialogButton(GameObject parent, string name, UnityAction action, out TMP_Text label)
        {
            var button = Ui(parent, name);
            button.AddComponent<Image>();
            button.AddComponent<Button>().onClick.AddListener(action);
            label = Label(button, "Label");
            return (RectTransform)button.transform;
        }

        /// <summary>The store window, hidden until it is opened, with the prefabs its items are made from.</summary>
        static StoreGui StoreWindow(GameObject canvas)
        {
            var window = Ui(canvas, "Store", false);
            var gui = window.AddComponent<StoreGui>();
            var icons = new[] { "bonuses", "coins", "clothes", "destroy", "pause", "levels", "cap" };
            canvas.AddComponent<StoreIcons>().icons = System.Array.ConvertAll(icons, icon => new Icon(icon, new Sprite { name = icon }));
            window.AddComponent<Animation>().clip = new AnimationClip { name = "storeShow", length = 0.5f };
            var back = ButtonObject(window, "StoreBack", "back");
            var scroll = Ui(window, "StoreScroll");
            var container = Ui(scroll, "Lists");
            gui.storeRenderrer = new StoreRenderer
            {
                back = back.GetComponent<Button>(),
                header = Ui(window, "StoreHeader").AddComponent<Text>(),
                scrollRect = scroll.AddComponent<ScrollRect>(),
                scrollableContainer = (RectTransform)container.transform,
                verticalSc = Ui(window, "VerticalBar").AddComponent<Scrollbar>(),
                horizonatlSc = Ui(window, "HorizontalBar").AddComponent<Scrollbar>(),
            };
            gui.itemRenderrer = new ItemRenderer { name = "Name", icon = "Icon", nextPointer = "Next", actionButton = "Action" };
            var list = EngineLoop.NewPrefab("List");
            list.AddComponent<RectTransform>();
            var bonus = StoreItem("BonusProduct");
            var bonusType = bonus.AddComponent<BonusProduct>();
            bonusType.price = Ui(bonus, "Price").AddComponent<Text>();
            bonusType.unit = Ui(bonus, "Unit").AddComponent<Text>();
            bonusType.count = Ui(bonus, "Count").AddComponent<Text>();
            var coins = StoreItem("AddCoinsProduct");
            coins.AddComponent<AddCoinsProduct>();
            var wearable = StoreItem("WearableProduct");
            var wearableType = wearable.AddComponent<WearableProduct>();
            wearableType.price = Ui(wearable, "Price").AddComponent<Text>();
            wearableType.background = wearable.AddComponent<Image>();
            gui.prefabs = new Prefabs
            {
                category = StoreItem("Category"),
                listContainer = list,
                products = new[]
                {
                    new ProductPrefab { name = "BonusProduct", prefab = bonus },
                    new ProductPrefab { name = "AddCoinsProduct", prefab = coins },
                    new ProductPrefab { name = "WearableProduct", prefab = wearable },
                },
            };
            return gui;
        }

        /// <summary>A store entry: an action button showing the name and icon, and the point where the next entry goes.</summary>
        static GameObject StoreItem(string name)
        {
            var item = EngineLoop.NewPrefab(name);
            item.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 100f);
            var action = Ui(item, "Action");
            action.AddComponent<Button>();
            Ui(action, "Name").AddComponent<Text>();
            Ui(action, "Icon").AddComponent<Image>();
            var next = (RectTransform)Ui(item, "Next").transform;
            next.sizeDelta = Vector2.zero;
            next.anchoredPosition = new Vector2(0f, -100f);
            return item;
        }

        /// <summary>The language choice shown in a popup: one button a language.</summary>
        static GameObject LanguagePopup()
        {
            var content = EngineLoop.NewPrefab("Languages");
            content.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 300f);
            var connector = content.AddComponent<LanguageManagerSelectConnector>();
            connector.languages = new[]
            {
                new LanguageManagerSelectConnector.LangSetup { name = "English", code = "en" },
                new LanguageManagerSelectConnector.LangSetup { name = "Čeština", code = "cs" },
            };
            foreach (var language in connector.languages)
            {
                var button = Ui(content, language.name);
                button.AddComponent<Image>();
                var name = language.name;
                button.AddComponent<Button>().onClick.AddListener(() => connector.setLanguage(name));
                Label(button, "Label", name);
            }
            return content;
        }
    }
}
