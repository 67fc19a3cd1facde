// The scenes of the game: each builder makes the GameObjects and components that the scene holds and sets
// the values that the scene file carries. Registered with the engine stand-in's SceneManager.
using Beldera;
using Beldera.Common;
using Beldera.Gameserver;
using Beldera.Gameserver.Debugger;
using Beldera.Persist;
using Beldera.UI;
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
    public static partial class Scenes
    {
        /// <summary>A tester's build: the boot scene holds the bug reporter, and the menu its windows.</summary>
        public static bool Tester;

        /// <summary>
        /// Maps each scene name to the builder that fills it, so the names used elsewhere have to
        /// match these keys: GameInitializer is given "game" and "menu" in Boot. Tester is read
        /// inside Boot and Menu, so it has to be set before those builders run.
        /// </summary>
        public static void Register()
        {
            SceneManager.RegisterBuilder("boot", Boot);
            SceneManager.RegisterBuilder("menu", Menu);
            SceneManager.RegisterBuilder("game", Game);
            SceneManager.RegisterBuilder("permanent", Permanent);
        }

        /// <summary>
        /// Like Ui, this sets worldPositionStays to false so the child keeps its own local values.
        /// Unlike Ui, it adds only a plain Transform and never changes the active state.
        /// LevelLoader's parts are made with it.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Builds objects that have no parent: persistence, the level loader, the test object, the
        /// initializer and, in a tester's build, the debugger. It then calls PlayBoot last, once
        /// everything else exists.
        /// </summary>
        public static void Boot()
        {
            var persist = new GameObject("PersistData");
            var local = persist.AddComponent<Beldera.Persist.DataStoreConnector>();
            var cloud = persist.AddComponent<PlayFabConnector>();
            // Both connectors sit on the same object as PersistData, and it receives them in this
            // order: the DataStoreConnector first, then PlayFabConnector.
            persist.AddComponent<PersistData>().connectors = new Connector[] { local, cloud };
            persist.AddComponent<Quality.QualityManager>();

            var loaderObject = new GameObject("LevelLoader");
            var loader = loaderObject.AddComponent<LevelLoader>();
            // "Black" gets a full black Image. It is a child of LevelLoader, so moving or hiding
            // the loader also moves or hides this image.
            loader.black = Child(loaderObject, "Black").AddComponent<Image>();
            loader.black.color = Color.black;
            // The fill Image and the Animation are on the same "LoadingProgress" child, so the
            // loader drives the fill and the animation through one object.
            var progress = Child(loaderObject, "LoadingProgress");
            loader.fillProgress = progress.AddComponent<Image>();
            loader.loading = progress.AddComponent<Animation>();

            new GameObject("Test").AddComponent<Test>();

            // The scene names here must equal keys given to SceneManager in Register. A name that
            // doesn't match would point the initializer at a scene that has no builder.
            var initializer = new GameObject("GameInitializer").AddComponent<GameInitializer>();
            initializer.firstLoadScene = "game";
            initializer.normalScene = "menu";
            // Both listeners go onto the "always" event, in this order: GameserverManager.init
            // first, then RegisterNotification on a new root "PushRegistration" object.
            initializer.always.AddListener(GameserverManager.init);
            initializer.always.AddListener(new GameObject("PushRegistration").AddComponent<NotificationRegistrationConnector>().RegisterNotification);
            if (Tester)
            {
                var debugger = new GameObject("Debugger").AddComponent<Debugger>();
                debugger.settings = SingletonScriptable<DebuggerSettings>.Instance;
                // Ui with a null parent makes a root "Debug canvas". The LastError label is its
                // only child, and the debugger is given that label to write into.
                debugger.lastError = Label(Ui(null, "Debug canvas"), "LastError");
            }
            PlayBoot();
        }

        /// <summary>
        /// The order of steps matters. The canvas must exist before Home. The store is built before
        /// MenuOperations and is linked back to it afterwards. Overlays comes before Gameserver,
        /// Reports and MenuViews, which all run after it. MenuViews receives every piece gathered
        /// here in one MenuScene.
        /// </summary>
        public static void Menu()
        {
            // A single process is registered, for the "BONUS_UPDATE" message.
            new GameObject("LevelMessages").AddComponent<LevelMessageProccessor>().proccesses = new[]
            {
                new MessageProccess { message = "BONUS_UPDATE" }
            };
            ValAnimator animator;
            var canvas = Canvas("Menu canvas", out animator);
            var home = Ui(canvas, "Home");
            Ui(home, "menu canvas");
            Ui(home, "no backup message");
            var logo = Logo(home, animator);
            // The GuiStoredIntViewer and the TextMeshProUGUI it writes to are on the same "Coins"
            // object. It shows the int stored under MoneyManager.moneyKey, with the postfix "
            // coins".
            var coins = Ui(home, "Coins").AddComponent<GuiStoredIntViewer>();
            coins.text = coins.gameObject.AddComponent<TextMeshProUGUI>();
            coins.intToView = Beldera.Money.MoneyManager.moneyKey;
            coins.postfix = " coins";
            // The store is built before `operations` exists. Its menuOperations link is filled in
            // a few lines below, once the operations array is in place.
            var store = StoreWindow(canvas);
            var operations = new GameObject("MenuOperations").AddComponent<MenuOperations>();
            ButtonObject(home, "Store", "store").GetComponent<Button>().onClick.AddListener(() => operations.InvokeOperation(MenuOperation.StoreShow));
            // Index matters: the listener added below uses operations[1], which is the
            // GetMoreCoinsPopup entry. Reordering or inserting entries before it would attach
            // store.showStore(2) to a different operation.
            operations.operations = new[]
            {
                new MenuOperations.Operation { name = MenuOperation.HomeShow, actions = new UnityEvent() },
                new MenuOperations.Operation { name = MenuOperation.GetMoreCoinsPopup, actions = new UnityEvent() },
            };
            operations.operations[1].actions.AddListener(() => store.showStore(2));
            // This closes the loop: the operations object can open the store, and the store holds
            // the same operations object.
            store.menuOperations = operations;
            var settings = ButtonObject(home, "Settings", "settings");
            // The settings button carries two things. A PopupWindowInvoker holds the language list
            // and the "language" header, and the button's click invokes SettingsShow through the
            // operations object.
            var invoker = settings.AddComponent<PopupWindowInvoker>();
            invoker.content = LanguagePopup();
            invoker.header = "language";
            settings.GetComponent<Button>().onClick.AddListener(() => operations.InvokeOperation(MenuOperation.SettingsShow));
            // Popup and Confirm are added to the canvas after Home and Store. Because of that,
            // PopupWindow.instance already exists by the time the buttons built in Gameserver can
            // be clicked.
            Overlays(canvas, animator);
            new GameObject("Exit").AddComponent<ExitOnDoubleBack>();
            // Gameserver places the leaderboard page on home's parent. Home was made with
            // Ui(canvas, ...), so that parent is the canvas itself.
            Gameserver(home, operations);
            MenuGestures(canvas, home);
            MenuFlow(canvas, home);
            if (Tester) Reports(home);
            MenuViews(new MenuScene { canvas = canvas, home = home, animator = animator, operations = operations, store = store, languages = invoker, logo = logo });
        }

        /// <summary>
        /// Default nicknames for NicknameGenerator, given as one string with the five names
        /// separated by semicolons.
        /// </summary>
        const string Nicknames = "Runner;Jumper;Climber;Dasher;Sprinter";

        /// <summary>
        /// Makes a button that shows `content` in the popup, under `header`. The header text is
        /// also used as the button's label.
        /// </summary>
        static Button Opens(GameObject parent, string name, GameObject content, string header)
        {
            var button = ButtonObject(parent, name, header).GetComponent<Button>();
            // PopupWindow.instance is read when the button is clicked, not when it is built. So
            // this only needs Overlays to have run before the player clicks.
            button.onClick.AddListener(() => PopupWindow.instance.ShowPopup(content, header));
            return button;
        }

        /// <summary>The player's profile, leaderboard, achievements, sign-in and promo code in the menu.</summary>
        static void Gameserver(GameObject home, MenuOperations operations)
        {
            // The nickname generator and the analytics object are new root objects. They are not
            // placed under the menu canvas.
            new GameObject("Nicknames").AddComponent<NicknameGenerator>().defaultNames = Nicknames;
            new GameObject("Analytics").AddComponent<UserAnalytics>();
            var achievements = new GameObject("Achievements");
            // Both achievement components are on one "Achievements" object. checkOnStart is set on
            // each, and each has its own setup list.
            var byLevel = achievements.AddComponent<LevelAchievements>();
            byLevel.checkOnStart = true;
            byLevel.achievements = new[]
            {
                new LevelAchievements.LevelAchievementSetup { key = "level_2", level = 2 },
                new LevelAchievements.LevelAchievementSetup { key = "level_5", level = 5 },
            };
            // "skill_100" is checked against the user data under "skill". It is reached at the
            // value 100 and is reported as progress, so the count goes toward 100 rather than
            // being a single on/off check.
            var byData = achievements.AddComponent<AchievementsByUserData>();
            byData.checkOnStart = true;
            byData.userDataKey = "skill";
            byData.achievements = new[] { new AchievementsByUserData.AchievementSetup { key = "skill_100", value = 100, asProgress = true } };

            // One stats window serves two roles: it is the popup content for Profile, and it is
            // the detail prefab the leaderboard opens for a row.
            var stats = StatsWindow();
            Opens(home, "Profile", stats.gameObject, "profile");
            LeaderboardPage(home.transform.parent.gameObject, stats, operations);
            // The friends page starts inactive. Only the Friends button turns it on and only
            // CloseFriends turns it off; nothing else here changes it.
            var friends = Ui(home, "FriendsPage", false);
            ButtonObject(friends, "CloseFriends", "close").GetComponent<Button>().onClick.AddListener(() => friends.SetActive(false));
            var friendList = Ui(friends, "FriendList").AddComponent<FriendlistViewer>();
            friendList.content = (RectTransform)Ui(friends, "FriendRows").transform;
            friendList.viewer = List(friendList.content.gameObject, "Friends");
            friendList.noResultsSlide = (RectTransform)Ui(friends, "NoFriends", false).transform;
            Label(friendList.noResultsSlide.gameObject, "Message", "No friends yet.");
            ButtonObject(home, "Friends", "friends").GetComponent<Button>().onClick.AddListener(() => friends.SetActive(true));
            // This button and the Facebook button below have showIfSigned set to false. Each one's
            // PlatformStatusEnabler is tied to its own platform, and its click calls SignIn for
            // that platform.
            var games = ButtonObject(home, "GameServices", "game services");
            games.AddComponent<PlatformStatusEnabler>().platform = Platform.GameService;
            games.GetComponent<PlatformStatusEnabler>().showIfSigned = false;
            games.GetComponent<Button>().onClick.AddListener(() => GameserverManager.SignIn(Platform.GameService));
            ButtonObject(home, "Leaderboard", "leaderboard").GetComponent<Button>().onClick.AddListener(() => operations.InvokeOperation(MenuOperation.LeaderboardShow));
            Opens(home, "AchievementList", AchievementsWindow(), "achievements");
            Opens(home, "PromoCode", PromoWindow(), "promo code");
            var facebook = ButtonObject(home, "Facebook", "facebook");
            facebook.AddComponent<PlatformStatusEnabler>().platform = Platform.Facebook;
            facebook.GetComponent<PlatformStatusEnabler>().showIfSigned = false;
            facebook.GetComponent<Button>().onClick.AddListener(() => GameserverManager.SignIn(Platform.Facebook));
            // The sign-out button keeps the default showIfSigned. The Share button is its child,
            // so when the sign-out object is inactive, Share is hidden with it.
            var signOut = ButtonObject(home, "FacebookSignOut", "sign out");
            signOut.AddComponent<PlatformStatusEnabler>().platform = Platform.Facebook;
            signOut.GetComponent<Button>().onClick.AddListener(() => GameserverManager.SignOut(Platform.Facebook));
            // The onSuccess and onError events are created here with no listeners, so they exist
            // but do nothing.
            var share = signOut.AddComponent<FacebookShare>();
            share.shareLink = "https://example.com/game";
            share.shareTitle = "Run with me";
            share.onSuccess = new UnityEvent();
            share.onError = new UnityEvent();
            ButtonObject(signOut, "Share", "share").GetComponent<Button>().onClick.AddListener(share.Share);

            // The rate window is a prefab with no parent, shown through the popup. CheckUserRate
            // on home opens it with the header "rate".
            var rate = EngineLoop.NewPrefab("Rate");
            rate.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 200f);
            var rateWindow = rate.AddComponent<RateWindow>();
            for (int stars = 1; stars <= 5; stars++)
            {
                // The copy is needed. A C# for loop shares one variable across all iterations, so
                // without it every star's lambda would read stars after the loop ends, which is 6.
                // With the copy, Star3 calls Rate(3).
                int count = stars;
                Ui(rate, "Star" + stars).AddComponent<Button>().onClick.AddListener(() => rateWindow.Rate(count));
            }
            var ask = home.AddComponent<CheckUserRate>();
            ask.action.AddListener(() => PopupWindow.instance.ShowPopup(rate, "rate"));

            LoginWindow(home);
        }

        /// <summary>A list of rows, each with three texts, an image, two buttons and a background.</summary>
        static UIListViewer List(GameObject parent, string name)
        {
            // Every list shares this layout. The Text1 to Text3 labels, Picture, Icon, and the
            // Open and Vote buttons are children of the row template, which is a prefab with no
            // parent.
            var list = Ui(parent, name).AddComponent<UIListViewer>();
            var row = EngineLoop.NewPrefab("Row");
            row.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 80f);
            var item = row.AddComponent<UIListItem>();
            item.background = row.AddComponent<Image>();
            item.texts = new[] { Label(row, "Text1"), Label(row, "Text2"), Label(row, "Text3") };
            item.images = new[] { Ui(row, "Picture").AddComponent<Image>() };
            item.svgImages = new[] { Ui(row, "Icon").AddComponent<SVGImporter.SVGImage>() };
            // The colors array holds the row's background Image. It is the same object that was
            // assigned to item.background.
            item.colors = new[] { item.background };
            item.buttons = new[] { Ui(row, "Open").AddComponent<Button>(), Ui(row, "Vote").AddComponent<Button>() };
            list.itemTemplate = item;
            return list;
        }

        /// <summary>
        /// The profile window. TOTAL_SCORE is both totalScoreKey and the key of the first stat, and
        /// the leaderboard reads the same key.
        /// </summary>
        static UIStatsWindow StatsWindow()
        {
            var window = EngineLoop.NewPrefab("Stats");
            window.AddComponent<RectTransform>().sizeDelta = new Vector2(650f, 600f);
            var stats = window.AddComponent<UIStatsWindow>();
            stats.onLoadAction = UIStatsWindow.OnLoadAction.LocalUser;
            // PlayTime is the only stat with isTime set. BEST_COMBO is shown just as TotalScore
            // is.
            stats.totalScoreKey = "TOTAL_SCORE";
            stats.stats = new[]
            {
                new UIStatsWindow.Stat { value = Label(window, "TotalScore"), key = "TOTAL_SCORE" },
                new UIStatsWindow.Stat { value = Label(window, "BestCombo"), key = "BEST_COMBO" },
                new UIStatsWindow.Stat { value = Label(window, "PlayTime"), key = "TOTAL_PLAYTIME", isTime = true },
            };
            // userData, showInLocalUser and showInUser are set to empty arrays rather than left
            // unset.
            stats.userData = new UIStatsWindow.UserData[0];
            // A single wheel, for "skill". It uses max 100 and the postfix "%". The SkillWheel
            // Image is its mask.
            stats.wheelData = new[]
            {
                new UIStatsWindow.WheelData { value = Label(window, "SkillShare"), key = "skill", postfix = "%", mask = Ui(window, "SkillWheel").AddComponent<Image>(), max = 100f },
            };
            stats.achievementsCountText = Label(window, "AchievementCount");
            stats.achievementsMask = Ui(window, "AchievementBar").AddComponent<Image>();
            stats.progressCounter = Label(window, "Progress");
            stats.currentLevel = Label(window, "Level");
            stats.nextLevel = Label(window, "NextLevel");
            stats.progressLoader = (RectTransform)Ui(window, "ProgressBar").transform;
            stats.profileImage = Ui(window, "Avatar").AddComponent<Image>();
            stats.showInLocalUser = new GameObject[0];
            stats.showInUser = new GameObject[0];
            return stats;
        }

        /// <summary>The leaderboard view of the menu, hidden until it is opened; a row opens that player's stats.</summary>
        static GameObject LeaderboardPage(GameObject canvas, UIStatsWindow stats, MenuOperations operations)
        {
            // The page starts inactive. CloseLeaderboard leaves it by invoking HomeShow on the
            // menu operations; it does not deactivate the page itself.
            var page = Ui(canvas, "LeaderboardPage", false);
            ButtonObject(page, "CloseLeaderboard", "close").GetComponent<Button>().onClick.AddListener(() => operations.InvokeOperation(MenuOperation.HomeShow));
            var board = Ui(page, "Board").AddComponent<LeaderboardViewer>();
            // The board is global and limited to the top 10. enableUserDetail together with
            // userDetailPrefab is what lets a row open the stats window.
            board.leaderboardKey = "TOTAL_SCORE";
            board.global = true;
            board.topLimit = 10;
            board.enableUserDetail = true;
            board.userDetailPrefab = stats;
            board.content = (RectTransform)Ui(page, "Rows").transform;
            board.viewer = List(board.content.gameObject, "Entries");
            board.spinner = (RectTransform)Ui(page, "Spinner").transform;
            // The Error and NoResults objects start inactive, each holding a fixed message. The
            // Spinner starts active.
            board.error = (RectTransform)Ui(page, "Error", false).transform;
            Label(board.error.gameObject, "Message", "The leaderboard can't be loaded.");
            board.noResultsSlide = (RectTransform)Ui(page, "NoResults", false).transform;
            Label(board.noResultsSlide.gameObject, "Message", "No results yet.");
            // The divider is a separate UIListItem prefab, 20 high, placed in the same list as the
            // 80-high rows.
            var divider = EngineLoop.NewPrefab("Divider");
            divider.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 20f);
            board.divider = divider.AddComponent<UIListItem>();
            // Four colors by position, the last one white.
            board.colorByPosition = new[] { new Color(1f, 0.84f, 0f), new Color(0.75f, 0.75f, 0.75f), new Color(0.8f, 0.5f, 0.2f), Color.white };
            return page;
        }

        /// <summary>
        /// The achievements popup content. Its list uses the shared row layout from List. Achieved
        /// entries get the text "done" and a green color; all others get white.
        /// </summary>
        static GameObject AchievementsWindow()
        {
            var window = EngineLoop.NewPrefab("Achievements");
            window.AddComponent<RectTransform>().sizeDelta = new Vector2(650f, 600f);
            var viewer = window.AddComponent<AchievementsViewer>();
            viewer.viewer = List(window, "List");
            viewer.achievedText = "done";
            viewer.achievedColor = new Color(0.3f, 0.8f, 0.3f);
            viewer.basicColor = Color.white;
            return window;
        }

        static GameObject PromoWindow()
        {
            var window = EngineLoop.NewPrefab("Promo");
            window.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 200f);
            var promo = window.AddComponent<PromoCodeWindow>();
            promo.input = Ui(window, "Code").AddComponent<TMP_InputField>();
            // "Sending" starts hidden. Redeem calls Send, and the code is taken from the
            // TMP_InputField on "Code".
            promo.loader = Ui(window, "Sending", false);
            promo.button = ButtonObject(window, "Redeem", "redeem").GetComponent<Button>();
            promo.button.onClick.AddListener(promo.Send);
            return window;
        }

        /// <summary>The sign-in dialog that custom server requests show to a player who is not signed in.</summary>
        static void LoginWindow(GameObject home)
        {
            // The GameserverConnector and LoginWindowManager are on the same "Login" object under
            // home. The overlay and the spinner start inactive.
            var window = Ui(home, "Login");
            window.AddComponent<GameserverConnector>();
            var login = window.AddComponent<LoginWindowManager>();
            login.animationSpeed = 10f;
            login.overlay = Ui(window, "LoginOverlay", false).AddComponent<CanvasGroup>();
            var frame = Ui(window, "LoginDialog");
            login.window = (RectTransform)frame.transform;
            // The dialog starts at scale zero, so it is invisible until the manager scales it up.
            // The manager's animationSpeed is 10.
            login.window.localScale = Vector3.zero;
            login.header = Label(frame, "LoginHeader", "Sign in");
            login.text = Label(frame, "LoginText", "Sign in to use this.");
            login.spinner = Ui(frame, "LoginSpinner", false);
            login.content = Ui(frame, "LoginContent", false);
            // Both SignIn and LoginOk call login.confirmHitted. Only the SignIn and NotNow labels
            // are given text below, so the LoginOk label stays empty.
            login.cofirm = DialogButton(frame, "SignIn", login.confirmHitted, out login.confirmText);
            login.cancel = DialogButton(frame, "NotNow", login.cancelHitted, out login.cancelText);
            login.ok = DialogButton(frame, "LoginOk", login.confirmHitted, out login.okText);
            login.confirmText.text = "Sign in";
            login.cancelText.text = "Not now";
        }

        /// <summary>The bug reporter's page of categories, and its windows: a category's reports, one report and a new report.</summary>
        static void Reports(GameObject home)
        {
            // The screenshot controls sit directly on home. The send button calls MakeScreenshot
            // and the clear button calls ClearCache.
            var screenshots = home.AddComponent<ScreenhotManager>();
            screenshots.screenshotCount = Label(home, "ScreenshotCount");
            screenshots.resetButton = ButtonObject(home, "ClearScreenshots", "clear").GetComponent<Button>();
            screenshots.sendButton = ButtonObject(home, "Screenshot", "screenshot").GetComponent<Button>();
            screenshots.sendButton.onClick.AddListener(screenshots.MakeScreenshot);
            screenshots.resetButton.onClick.AddListener(screenshots.ClearCache);

            // The windows are built from the bottom up, because each higher level holds a
            // reference to the one below it: add and viewer first, then the report detail, then
            // the category, then the categories page. One UIReportAdd is shared by the detail
            // window and the category window.
            var add = EngineLoop.NewPrefab("AddReport");
            add.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 400f);
            var adding = add.AddComponent<UIReportAdd>();
            adding.nameField = Ui(add, "ReportName").AddComponent<TMP_InputField>();
            adding.descritpionField = Ui(add, "ReportText").AddComponent<TMP_InputField>();
            adding.btn = ButtonObject(add, "SendReport", "send").GetComponent<Button>();
            adding.btn.onClick.AddListener(adding.Send);

            // The screenshot viewer draws into an Image on its own prefab object, and the report
            // detail opens it.
            var viewer = EngineLoop.NewPrefab("ScreenshotView");
            viewer.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 400f);
            var screenshotViewer = viewer.AddComponent<ScreenshotViewer>();
            screenshotViewer.destination = viewer.AddComponent<Image>();

            var detail = EngineLoop.NewPrefab("Report");
            detail.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 600f);
            var report = detail.AddComponent<UIReportDetail>();
            report.description = Label(detail, "Description");
            report.author = Label(detail, "Author");
            report.status = Label(detail, "Status");
            report.comments = List(detail, "Comments");
            report.screenshots = List(detail, "Screenshots");
            report.addWindow = adding;
            report.screenshotViewer = screenshotViewer;
            ButtonObject(detail, "Comment", "comment").GetComponent<Button>().onClick.AddListener(report.ShowAdd);

            // UIReportCategory is written with its full namespace here.
            var category = EngineLoop.NewPrefab("ReportList");
            category.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 600f);
            var reports = category.AddComponent<Beldera.Gameserver.Debugger.UIReportCategory>();
            reports.buglist = List(category, "Reports");
            reports.reportDetail = report;
            reports.addWindow = adding;
            ButtonObject(category, "NewReport", "new report").GetComponent<Button>().onClick.AddListener(reports.ShowAdd);

            // The categories page starts inactive. The Reports button turns it on and CloseReports
            // turns it off.
            var categories = Ui(home, "ReportsPage", false);
            ButtonObject(categories, "CloseReports", "close").GetComponent<Button>().onClick.AddListener(() => categories.SetActive(false));
            var list = categories.AddComponent<UIReportCategories>();
            list.categoriesList = List(categories, "Categories");
            list.categoryDetail = reports;
            ButtonObject(home, "Reports", "reports").GetComponent<Button>().onClick.AddListener(() => categories.SetActive(true));
        }

        /// <summary>
        /// Every UI object is made with a RectTransform. With a null parent it stays a root.
        /// worldPositionStays set to false keeps the child's local values rather than its world
        /// position.
        /// </summary>
        static GameObject Ui(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            // When `active` is false, the object and all its children stay hidden until something
            // activates it.
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// The label is always active. When no text is given it starts with an empty string.
        /// </summary>
        static TMP_Text Label(GameObject parent, string name, string text = "")
        {
            var label = Ui(parent, name).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// Image, Button and a child TextMeshProUGUI named "Label", whose text is `text`. `active`
        /// applies to the whole button, children included.
        /// </summary>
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
            // Each call creates a new LanguageManager and a "GuiAnimator" root with id "gui". The
            // animator is returned through `animator`, so Menu can pass the same one to Overlays
            // and Logo.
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
            // Popup is added to the canvas before Confirm. In Unity UI a later sibling draws over
            // an earlier one, so the confirmation dialog draws over the popup.
            var layer = Ui(canvas, "Popup");
            var popup = layer.AddComponent<PopupWindow>();
            popup.animator = animator;
            popup.overlay = Ui(layer, "Overlay", false).AddComponent<CanvasGroup>();
            var window = Ui(layer, "Window", false);
            popup.window = window.transform;
            var header = Ui(window, "PopupHeader");
            popup.header = header.transform;
            popup.headerText = Label(header, "Title");
            // Back starts hidden. It calls popup.Back and is handed to the popup as backButton.
            var back = ButtonObject(header, "Back", "back", false);
            back.GetComponent<Button>().onClick.AddListener(popup.Back);
            popup.backButton = back;
            popup.closeButtons = new[] { ButtonObject(header, "Close", "close").GetComponent<Button>() };
            var scroll = Ui(window, "Scroll");
            scroll.AddComponent<Image>();
            popup.mask = scroll.AddComponent<Mask>();
            popup.scrollingArea = scroll.AddComponent<ScrollRect>();
            // One Content transform is both the ScrollRect's content and the popup's content.
            // Content put into the popup therefore scrolls inside the masked Scroll area.
            var content = Ui(scroll, "Content");
            popup.scrollingArea.content = (RectTransform)content.transform;
            popup.content = content.transform;
            popup.loader = Ui(window, "Loader", false);

            // The manager and the connector are on the same "Confirm" object. The dialog buttons
            // call the connector, not the manager.
            var dialog = Ui(canvas, "Confirm");
            var manager = dialog.AddComponent<ConfirmationManager>();
            var connector = dialog.AddComponent<ConfirmationConnector>();
            manager.animationSpeed = 10f;
            manager.overlay = Ui(dialog, "Overlay", false).AddComponent<CanvasGroup>();
            // The dialog frame is a child of the overlay. While the overlay is inactive, which is
            // how it starts, the frame is hidden too.
            var frame = Ui(manager.overlay.gameObject, "Dialog");
            manager.window = (RectTransform)frame.transform;
            manager.header = Label(frame, "Header");
            manager.text = Label(frame, "Text");
            // Yes and Ok both call connector.Confirm, and No calls connector.Cancel. The manager
            // is given each label through its out field, so it can set the text later.
            manager.cofirm = DialogButton(frame, "Yes", connector.Confirm, out manager.confirmText);
            manager.cancel = DialogButton(frame, "No", connector.Cancel, out manager.cancelText);
            manager.ok = DialogButton(frame, "Ok", connector.Confirm, out manager.okText);
        }

        /// <summary>
        /// Returns the button's RectTransform and hands back its empty label through `label`.
        /// Callers keep both: LoginWindow and Overlays store them in the manager's fields.
        /// </summary>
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
            // The hidden Store window and its StoreIcons entry. The StoreIcons component is placed
            // on the canvas, not on the window.
            var window = Ui(canvas, "Store", false);
            var gui = window.AddComponent<StoreGui>();
            var icons = new[] { "bonuses", "coins", "clothes", "destroy", "pause", "levels", "cap" };
            // Each icon name becomes an Icon paired with a new Sprite given the same name. For
            // example, "coins" becomes an Icon named "coins" with a sprite named "coins".
            canvas.AddComponent<StoreIcons>().icons = System.Array.ConvertAll(icons, icon => new Icon(icon, new Sprite { name = icon }));
            // A 0.5-long clip named "storeShow" is attached to the window's Animation.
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
            // These strings must equal the child names that StoreItem creates: Name, Icon, Next
            // and Action. Renaming a child there without changing it here would leave the renderer
            // unable to find that child.
            gui.itemRenderrer = new ItemRenderer { name = "Name", icon = "Icon", nextPointer = "Next", actionButton = "Action" };
            var list = EngineLoop.NewPrefab("List");
            list.AddComponent<RectTransform>();
            // Each product prefab starts from StoreItem. Bonus and wearable products then add
            // their own price text (and other fields), while AddCoinsProduct adds only its
            // component.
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
            // Each ProductPrefab name equals the name its prefab was created with. The category
            // prefab is a plain StoreItem with no product component.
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
            // Each entry is 600 by 100. The Name and Icon are children of Action, so they sit
            // inside the button.
            var item = EngineLoop.NewPrefab(name);
            item.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 100f);
            var action = Ui(item, "Action");
            action.AddComponent<Button>();
            Ui(action, "Name").AddComponent<Text>();
            Ui(action, "Icon").AddComponent<Image>();
            // "Next" has zero size and sits 100 below the entry, which equals the entry's height.
            // That is the spot where the following entry begins.
            var next = (RectTransform)Ui(item, "Next").transform;
            next.sizeDelta = Vector2.zero;
            next.anchoredPosition = new Vector2(0f, -100f);
            return item;
        }

        /// <summary>The language choice shown in a popup: one button a language.</summary>
        static GameObject LanguagePopup()
        {
            // Two languages are listed. Each button is named and labelled with its language's
            // name.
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
                // Each button's lambda captures its own name. For example, the "Čeština" button
                // calls setLanguage("Čeština"), passing the name rather than the "cs" code.
                var name = language.name;
                button.AddComponent<Button>().onClick.AddListener(() => connector.setLanguage(name));
                Label(button, "Label", name);
            }
            return content;
        }
    }
}
