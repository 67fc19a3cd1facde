// The menu's views and the world behind them: the camera that moves between views, the tinted background,
// the runner in its clothes, the logo, the level select, the skill tree with its trick preview, the wardrobe,
// the settings page, the quality reactors, and the "permanent" scene that the menu adds.
using Beldera.InApp;
using Beldera.UI;
using Beldera.Wearable2;
using Gesturator;
using Popup;
using Quality;
using SkillVisualiser;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValueAnimator;

namespace Host
{
    /// <summary>The objects of the menu scene that its views join to.</summary>
    public class MenuScene
    {
        /// <summary>
        /// MenuViews searches the canvas for a direct child named "LeaderboardPage", so that page
        /// must already be under it.
        /// </summary>
        public GameObject canvas;
        public GameObject home;
        public ValAnimator animator;
        public MenuOperations operations;
        public StoreGui store;
        public PopupWindowInvoker languages;
        public LogoAnimationManager logo;
        /// <summary>
        /// Set by MenuWorld. Its cameras array is indexed by the camera constants below.
        /// </summary>
        public MenuCameraPositioner camera;
        public MenuBackground background;
        public WearableComponent wearable;
        /// <summary>
        /// Set by MenuWorld. TricksView wires the skill tree to its onPreviewStart and onPreviewEnd
        /// events.
        /// </summary>
        public TrickPreview preview;
    }

    public static partial class Scenes
    {
        /// <summary>The views of the menu, by camera position: home, play, store, tricks, clothes, settings, leaderboard.</summary>
        const int HomeCamera = 0, PlayCamera = 1, StoreCamera = 2, TricksCamera = 3, ClothesCamera = 4, SettingsCamera = 5, LeaderboardCamera = 6;

        /// <summary>The menu's world and views, and one operation a view: each shows its page, moves the camera there and
        /// names itself, and all but the store window hide the home page; Home hides the pages again.</summary>
        static void MenuViews(MenuScene menu)
        {
            // The menu's own SceneSet uses scene "menu" with one Standard material. The name
            // "menu" is the one SceneBasedMesh matches in MenuWorld.
            var sceneSet = new GameObject("SceneSet").AddComponent<SceneSet>();
            sceneSet.actualScene = new LevelInfo { name = "menu", levelName = "menu", mainColor = new Color(0.95f, 0.55f, 0.2f) };
            sceneSet.defMaterial = new[] { new Material(Shader.Find("Standard")) { name = "Blocks" } };
            new GameObject("PermanentLoader").AddComponent<PermanentLoader>();

            // MenuWorld must run before anything below. It sets menu.camera, menu.background,
            // menu.wearable and menu.preview, which the operations and the views read.
            MenuWorld(menu);
            // menu.operations must already be set when this runs. MenuViews adds to it but does
            // not create it.
            var operations = menu.operations;
            operations.home = menu.home;
            operations.cameraPositioner = menu.camera;
            // When a game starts, the menu is put back in the home state.
            operations.onGameStart.AddListener(() => operations.InvokeOperation(MenuOperation.HomeShow));

            var levelSelect = LevelSelectView(menu);
            var tricks = TricksView(menu);
            var clothes = ClothesView(menu);
            var settings = SettingsPage(menu);
            // Transform.Find with a plain name looks only at direct children and returns null if
            // none matches. Reading .gameObject would then throw.
            var leaderboard = menu.canvas.transform.Find("LeaderboardPage").gameObject;
            operations.levelSelect = levelSelect.gameObject;
            operations.about = settings;

            // Quick play calls operations.play directly. Its child image is handed over as
            // fillProgress.
            var quick = ButtonObject(menu.home, "QuickPlay", "quick play");
            quick.GetComponent<Button>().onClick.AddListener(operations.play);
            operations.fillProgress = Ui(quick, "QuickPlayProgress").AddComponent<Image>();
            var play = ButtonObject(menu.home, "Play", "play");
            play.AddComponent<GuiSetColorByScene>().overrrideA = 230;
            // The home buttons run operations by name: "PlayShow", "TricksShow" and "ClothesShow",
            // matching the MenuOperation entries registered below.
            play.GetComponent<Button>().onClick.AddListener(() => operations.InvokeOperation("PlayShow"));
            ButtonObject(menu.home, "Tricks", "tricks").GetComponent<Button>().onClick.AddListener(() => operations.InvokeOperation("TricksShow"));
            ButtonObject(menu.home, "Wardrobe", "clothes").GetComponent<Button>().onClick.AddListener(() => operations.InvokeOperation("ClothesShow"));

            var home = Operation(operations, MenuOperation.HomeShow);
            // disableAll runs first, and only then is the home page turned back on, so home ends
            // up visible whatever disableAll switched off. Tricks, clothes and the leaderboard are
            // also hidden by explicit listeners.
            home.AddListener(operations.disableAll);
            home.AddListener(() => menu.home.SetActive(true));
            home.AddListener(() => tricks.SetActive(false));
            home.AddListener(() => clothes.gameObject.SetActive(false));
            home.AddListener(() => leaderboard.SetActive(false));
            // Home moves the camera to view 0 and makes itself the back target.
            home.AddListener(() => menu.camera.setCamera(HomeCamera));
            home.AddListener(() => operations.SetViewName("home"));
            home.AddListener(() => operations.SetBackOperation("HomeShow"));
            home.AddListener(menu.background.resetBackground);
            home.AddListener(menu.logo.fadeIn);

            var show = Operation(operations, MenuOperation.PlayShow);
            // The level select is activated before show() and its Animation play, because an
            // Animation on an inactive GameObject does not play. Home is hidden last.
            show.AddListener(() => levelSelect.gameObject.SetActive(true));
            show.AddListener(levelSelect.show);
            show.AddListener(() => operations.playAnim(levelSelect.GetComponent<Animation>()));
            ViewActions(show, menu, PlayCamera, "play");
            show.AddListener(() => menu.home.SetActive(false));

            var store = Operation(operations, MenuOperation.StoreShow);
            // Unlike the other views, the store adds no listener that hides the home page.
            store.AddListener(menu.store.showStore);
            ViewActions(store, menu, StoreCamera, "store");

            var skills = Operation(operations, MenuOperation.TricksShow);
            skills.AddListener(() => tricks.SetActive(true));
            ViewActions(skills, menu, TricksCamera, "tricks");
            skills.AddListener(() => menu.home.SetActive(false));

            var wardrobe = Operation(operations, MenuOperation.ClothesShow);
            wardrobe.AddListener(() => clothes.gameObject.SetActive(true));
            // The wardrobe opens by calling setSelector(0, true) on the clothes selector. Its
            // camera move comes from the category, as ViewActions skips ClothesCamera.
            wardrobe.AddListener(() => clothes.setSelector(0, true));
            ViewActions(wardrobe, menu, ClothesCamera, "clothes");
            wardrobe.AddListener(() => menu.home.SetActive(false));

            var options = Operation(operations, MenuOperation.SettingsShow);
            // Settings also opens the language popup through menu.languages.Invoke.
            options.AddListener(menu.languages.Invoke);
            options.AddListener(() => settings.SetActive(true));
            ViewActions(options, menu, SettingsCamera, "settings");
            options.AddListener(() => menu.home.SetActive(false));

            var board = Operation(operations, MenuOperation.LeaderboardShow);
            board.AddListener(() => leaderboard.SetActive(true));
            ViewActions(board, menu, LeaderboardCamera, "leaderboard");
            board.AddListener(() => menu.home.SetActive(false));
        }

        /// <summary>
        /// Searches the operations by name and returns the matching actions, so new listeners add
        /// to whatever is already there, and with duplicate names the first match wins. If none
        /// matches, the array is copied into a list, a new entry is appended and the array is
        /// replaced, so two operations become three. operations.operations must not be null, or the
        /// foreach throws.
        /// </summary>
        static UnityEvent Operation(MenuOperations operations, MenuOperation name)
        {
            foreach (var operation in operations.operations)
                if (operation.name == name) return operation.actions;
            var added = new MenuOperations.Operation { name = name, actions = new UnityEvent() };
            var list = new System.Collections.Generic.List<MenuOperations.Operation>(operations.operations) { added };
            operations.operations = list.ToArray();
            return added.actions;
        }

        /// <summary>What every view but Home does on showing: the camera moves to it (the wardrobe's camera follows its
        /// category), it names itself, Back returns home and the logo leaves.</summary>
        static void ViewActions(UnityEvent actions, MenuScene menu, int camera, string view)
        {
            // The wardrobe's only category, set in ClothesView, names ClothesCamera as its
            // cameraPositionId, so no fixed setCamera listener is added for it.
            if (camera != ClothesCamera) actions.AddListener(() => menu.camera.setCamera(camera));
            actions.AddListener(() => menu.operations.SetViewName(view));
            // Back from any view returns to HomeShow.
            actions.AddListener(() => menu.operations.SetBackOperation("HomeShow"));
            actions.AddListener(menu.logo.fadeOut);
        }

        /// <summary>A view's button that runs the menu's back operation.</summary>
        static Button BackButton(GameObject view, string name, MenuOperations operations)
        {
            var button = ButtonObject(view, name, "back").GetComponent<Button>();
            // backOperation is read when the button is clicked, not when it is built, so the
            // button follows whatever SetBackOperation last stored.
            button.onClick.AddListener(() => operations.InvokeOperation(operations.backOperation));
            return button;
        }

        /// <summary>The logo over the home view: pieces that fly in from above, the run text and its backdrop.</summary>
        static LogoAnimationManager Logo(GameObject home, ValAnimator animator)
        {
            var logo = Ui(home, "Logo");
            var manager = logo.AddComponent<LogoAnimationManager>();
            // The logo starts in the fadeIn state. The home operation calls fadeIn again, and
            // every other view calls fadeOut through ViewActions.
            manager.initState = LogoAnimationManager.State.fadeIn;
            manager.animator = animator;
            manager.runAnimTime = 0.5f;
            manager.runAnimDelay = 0.4f;
            manager.tetColorTime = 0.5f;
            manager.tetColorDelay = 0.2f;
            manager.tetBackground = Ui(logo, "LogoBackdrop").AddComponent<Image>();
            manager.runText = (RectTransform)Label(logo, "LogoRun", "RUN").transform;
            // Only the string's length is used, which makes three pieces named LogoPiece0 to
            // LogoPiece2.
            var letters = "TET";
            for (int i = 0; i < letters.Length; i++)
            {
                var piece = Ui(logo, "LogoPiece" + i);
                piece.AddComponent<Image>();
                // The pieces sit 120 apart at height 200, at x = −120, 0 and 120 for i = 0, 1 and
                // 2, with offsets 0, 5 and 10.
                piece.transform.localPosition = new Vector3(-120f + 120f * i, 200f, 0f);
                var animation = piece.AddComponent<LogoAnimation>();
                animation.offset = 5f * i;
                animation.smooth = 0.15f;
            }
            return manager;
        }

        /// <summary>The world behind the menu: camera views, background, the runner with his clothes and the trick
        /// preview rig, and the decorations that follow the quality level.</summary>
        static void MenuWorld(MenuScene menu)
        {
            // MenuWorld is a top-level object, not under the canvas. MenuPoint holds the runner
            // and is handed to TrickPreview as menuPoint.
            var world = new GameObject("MenuWorld");
            var menuPoint = Child(world, "MenuPoint");
            var runner = Child(menuPoint, "Runner");
            // There are two controllers. The runner starts on menuController, while
            // previewController is only handed to TrickPreview, together with menuController.
            var menuController = new RuntimeAnimatorController { name = "Menu runner", defaultState = "idle" };
            var previewController = new RuntimeAnimatorController { name = "Trick preview", defaultState = "run" };
            var characterAnimator = runner.AddComponent<Animator>();
            characterAnimator.runtimeAnimatorController = menuController;
            var parameters = runner.AddComponent<MenuAnimatorParameterProvider>();
            parameters.controllerToProvide = menuController;
            // The parameter provider is the one component listed for EnableComponentsOnQuality, at
            // quality 1 with visibleOnHigher set.
            var idleQuality = runner.AddComponent<EnableComponentsOnQuality>();
            idleQuality.quality = 1;
            idleQuality.visibleOnHigher = true;
            idleQuality.components = new MonoBehaviour[] { parameters };

            var body = Child(runner, "Body");
            var skin = body.AddComponent<SkinnedMeshRenderer>();
            // The wearable's materialToOverwrite, set below, is this same sharedMaterial.
            skin.sharedMaterial = new Material(Shader.Find("Runner/Skin")) { name = "Runner skin" };
            // There are meshes for quality 0 and 2 and no entry for 1. The ground below is set up
            // the same way.
            body.AddComponent<SkinnedMeshByQuality>().meshes = new[]
            {
                new QualityMesh { quality = 0, mesh = new Mesh { name = "Runner low" } },
                new QualityMesh { quality = 2, mesh = new Mesh { name = "Runner high" } },
            };
            var skeleton = Child(runner, "Skeleton");
            // The skeleton's Head child has the name that the cap's SpawnablePart refers to in
            // Clothes().
            Child(skeleton, "Head");
            menu.wearable = runner.AddComponent<WearableComponent>();
            menu.wearable.cloth = Clothes();
            menu.wearable.materialToOverwrite = skin.sharedMaterial;
            menu.wearable.processingMaterial = new Material(Shader.Find("Wearable/Layer")) { name = "Cloth layer" };
            menu.wearable.root = skeleton.transform;
            menu.wearable.TEXTURE_SIZE = 256;

            var ground = Child(world, "Ground");
            ground.AddComponent<MeshRenderer>();
            ground.AddComponent<MeshByQuality>().meshes = new[]
            {
                new QualityMesh { quality = 0, mesh = new Mesh { name = "Ground low" } },
                new QualityMesh { quality = 2, mesh = new Mesh { name = "Ground high" } },
            };
            var backdrop = Child(world, "Backdrop");
            backdrop.AddComponent<MeshRenderer>();
            // The backdrop uses "City" for the scene named "menu", which the SceneSet above sets
            // as its actual scene, and "Plain" otherwise.
            var byScene = backdrop.AddComponent<SceneBasedMesh>();
            byScene.meshes = new[] { new SceneMesh { sceneName = "menu", mesh = new Mesh { name = "City" } } };
            byScene.defaultMesh = new Mesh { name = "Plain" };
            var trees = Child(world, "Trees");
            trees.AddComponent<ObjectByQuality>().meshes = new[]
            {
                new ObjectByQuality.QualityObject { quality = 0, gameObject = Child(trees, "FlatTrees") },
                new ObjectByQuality.QualityObject { quality = 2, gameObject = Child(trees, "LeafyTrees") },
            };
            // Dust is tied to quality 2 and the clouds' animation to quality 1, both with
            // visibleOnHigher set.
            var dust = Child(world, "Dust");
            dust.AddComponent<ParticleSystem>();
            var dustQuality = dust.AddComponent<EnableOnQuality>();
            dustQuality.quality = 2;
            dustQuality.visibleOnHigher = true;
            var clouds = Child(world, "Clouds");
            clouds.AddComponent<ValAnimator>().id = "clouds";
            var cloudQuality = clouds.AddComponent<AnimationDisableByQuality>();
            cloudQuality.quality = 1;
            cloudQuality.visibleOnHigher = true;

            var backgroundObject = Child(world, "Background");
            menu.background = backgroundObject.AddComponent<MenuBackground>();
            menu.background.backMat = new Material(Shader.Find("Menu/Background")) { name = "Menu background" };
            // These are the two base colours, with smoothAmount 0.5 and colorSpeed 4. The home
            // operation calls resetBackground on this component.
            menu.background.originalColor1 = new Color(0.95f, 0.6f, 0.3f);
            menu.background.originalColor2 = new Color(0.3f, 0.2f, 0.5f);
            menu.background.smoothAmount = 0.5f;
            menu.background.colorSpeed = 4f;

            var rig = Child(world, "TrickPreview");
            // The rig is switched off while its components are added and switched on again at the
            // end. AddComponent on an inactive GameObject defers Awake until activation, so
            // TrickPreview and the instance manager wake with every field already set.
            rig.SetActive(false);
            rig.transform.position = new Vector3(0f, 0f, 10f);
            var cubes = rig.AddComponent<GameObjectInstanceManager>();
            // Forty cubes are made from one prefab, with disableAfterInit set.
            cubes.count = 40;
            cubes.disableAfterInit = true;
            cubes.prefab = EngineLoop.NewPrefab("Cube");
            cubes.prefab.AddComponent<MeshRenderer>();
            menu.preview = rig.AddComponent<TrickPreview>();
            menu.preview.characterAnimator = characterAnimator;
            menu.preview.menuController = menuController;
            menu.preview.trickPreviewController = previewController;
            menu.preview.menuPoint = menuPoint.transform;
            menu.preview.previewStartPoint = Child(rig, "PreviewStart").transform;
            // An empty array is given for debugTerrain rather than null.
            menu.preview.debugTerrain = new Vector2[0];
            var previewAnimator = Child(rig, "PreviewAnimator").AddComponent<ValAnimator>();
            previewAnimator.id = "preview";
            menu.preview.animator = previewAnimator;
            rig.SetActive(true);

            var cameraObject = new GameObject("Menu camera");
            // Tagging the camera MainCamera makes Camera.main return it.
            cameraObject.tag = "MainCamera";
            cameraObject.AddComponent<Camera>();
            // The start position equals view 0's position, the home view.
            cameraObject.transform.position = new Vector3(0f, 1.5f, -6f);
            menu.camera = cameraObject.AddComponent<MenuCameraPositioner>();
            menu.camera.smoothing = 0.3f;
            var lookAt = Child(world, "LookAt").transform;
            lookAt.position = new Vector3(0f, 1f, 0f);
            // The index order must match the camera constants: 0 home, 1 play, 2 store, 3 tricks
            // (looking at the preview rig), 4 clothes (anchored to the runner), 5 settings and 6
            // leaderboard.
            menu.camera.cameras = new[]
            {
                View(lookAt, null, new Vector3(0f, 1.5f, -6f)),
                View(lookAt, null, new Vector3(3f, 2f, -6f)),
                View(lookAt, null, new Vector3(-3f, 2f, -6f)),
                View(rig.transform, null, new Vector3(0f, 3f, 2f)),
                View(runner.transform, runner.transform, new Vector3(0f, 1.8f, -2f)),
                View(lookAt, null, new Vector3(0f, 4f, -6f)),
                View(lookAt, null, new Vector3(-2f, 1f, -5f)),
            };
        }

        /// <summary>A camera view looking at a point; with an anchor, the position is kept relative to it.</summary>
        static CameraTranform View(Transform lookAt, Transform anchor, Vector3 position)
        {
            // Every view looks 0.5 above its target.
            var view = new CameraTranform { lookAt = lookAt, anchor = anchor, lookAtOffset = new Vector3(0f, 0.5f, 0f), position = position };
            // With an anchor, the vector given becomes localPosition and position is derived by
            // plain addition. A runner at (0, 0, 0) with (0, 1.8, −2) gives (0, 1.8, −2), and a
            // runner at (1, 0, 0) gives (1, 1.8, −2). The anchor's position is read once, at this
            // moment.
            if (anchor != null)
            {
                view.localPosition = position;
                view.position = anchor.position + position;
            }
            return view;
        }

        /// <summary>The runner's cloth setup, with the blank textures of its items and the cap's mesh on the head.</summary>
        static ClothSetup Clothes()
        {
            // Resources.Load returns null when the asset is missing, and the foreach would then
            // throw NullReferenceException.
            var cloth = Resources.Load<ClothSetup>("Wearable/clothSetup");
            foreach (var item in cloth.items)
            {
                // Items without a texture get a blank 16 × 16 one named after the item, while
                // items that have one keep it.
                if (item.texture == null) item.texture = new Texture2D(16, 16) { name = item.name };
                // Only the item named "Cap" gets a physics part: a prefab with a Part carrying the
                // item's id, spawned under the structure item "Head".
                if (item.name != "Cap") continue;
                var cap = EngineLoop.NewPrefab("CapMesh");
                cap.AddComponent<MeshRenderer>();
                var part = cap.AddComponent<Beldera.Wearable2.Part>();
                part.itemId = item.id;
                item.hasPhysicsPart = true;
                item.physicsObject = new[] { new SpawnablePart { parentId = new StructureItem("Head", "Head"), prefab = part } };
            }
            return cloth;
        }

        /// <summary>The level select: a carousel of level pages, the bonus list and the slots the chosen bonuses go to.</summary>
        static LevelSelect LevelSelectView(MenuScene menu)
        {
            var view = Ui(menu.canvas, "PlayView", false);
            var select = view.AddComponent<LevelSelect>();
            view.AddComponent<MenuConsitenceCheck>();
            var animation = view.AddComponent<Animation>();
            animation.clip = new AnimationClip { name = "menuLevelSelectShow", length = 0.5f };
            // The default clip is also added under its own name, so it can be played by name just
            // like menuLevelSelectBonus.
            animation.AddClip(animation.clip, "menuLevelSelectShow");
            animation.AddClip(new AnimationClip { name = "menuLevelSelectBonus", length = 0.5f }, "menuLevelSelectBonus");
            // There are three levels, all loading the "game" scene, with resurrectPrice 100, 150
            // and 200.
            select.levels = new[]
            {
                new LevelInfo { name = "City run", levelName = "game", background1 = new Color(0.2f, 0.5f, 0.9f), background2 = new Color(0.8f, 0.9f, 1f), mainColor = new Color(0.2f, 0.5f, 0.9f), resurrectPrice = 100 },
                new LevelInfo { name = "Desert run", levelName = "game", background1 = new Color(0.9f, 0.7f, 0.3f), background2 = new Color(1f, 0.9f, 0.6f), mainColor = new Color(0.9f, 0.6f, 0.2f), resurrectPrice = 150 },
                new LevelInfo { name = "Night run", levelName = "game", background1 = new Color(0.1f, 0.1f, 0.3f), background2 = new Color(0.3f, 0.2f, 0.5f), mainColor = new Color(0.4f, 0.3f, 0.9f), resurrectPrice = 200 },
            };
            var scroll = Ui(view, "LevelScroll");
            select.levelScroll = scroll.AddComponent<ScrollRect>();
            scroll.AddComponent<LevelSelectDraggingHandler>();
            select.levelContainer = (RectTransform)Ui(scroll, "LevelPages").transform;
            // The page container is both levelContainer and the scroll's content.
            select.levelScroll.content = select.levelContainer;
            select.bonusContainer = (RectTransform)Ui(view, "BonusList").transform;
            select.buttonsRoot = Ui(view, "BonusSlots").transform;
            select.buttonAdd = Ui(view, "MoreSlots").transform;
            select.prev = ButtonObject(view, "PrevLevel", "<").GetComponent<Button>();
            select.prev.onClick.AddListener(select.showPrev);
            select.next = ButtonObject(view, "NextLevel", ">").GetComponent<Button>();
            select.next.onClick.AddListener(select.showNext);
            ButtonObject(view, "StartRun", "run").GetComponent<Button>().onClick.AddListener(select.play);
            var back = ButtonObject(view, "PlayBack", "back").GetComponent<Button>();
            // Closing the level select plays its show animation backwards, which ends in the menu's back operation.
            back.onClick.AddListener(() =>
            {
                // The state is read before back() because back() can change it. Only a back taken
                // while in the level state also runs the menu's back operation.
                bool closing = select.state == LevelSelectState.level;
                select.back();
                if (closing) menu.operations.InvokeOperation(menu.operations.backOperation);
            });

            var page = EngineLoop.NewPrefab("LevelPage");
            page.AddComponent<RectTransform>().sizeDelta = new Vector2(500f, 400f);
            var picture = Ui(page, "LevelPicture");
            picture.AddComponent<Image>();
            picture.AddComponent<Button>();
            Ui(page, "LevelName").AddComponent<Text>();
            select.levelPrefab = page;
            // Each level's sprite is named after the level, and this runs after the levels array
            // is filled.
            for (int i = 0; i < select.levels.Length; i++) select.levels[i].image = new Sprite { name = select.levels[i].name };

            // The bonus row template has a name text, an image, a hover image, a count, an add
            // button and a plus marker.
            var bonus = EngineLoop.NewPrefab("BonusRow");
            bonus.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 80f);
            bonus.AddComponent<Button>();
            var row = bonus.AddComponent<LevelSelectBonus>();
            row.levelName = Ui(bonus, "BonusName").AddComponent<Text>();
            Ui(bonus, "Image").AddComponent<Image>();
            row.hover = Ui(bonus, "BonusHover").AddComponent<Image>();
            row.count = Ui(bonus, "BonusCount").AddComponent<Text>();
            row.addBtn = Ui(bonus, "BonusAdd").AddComponent<Button>();
            row.plus = Ui(bonus, "BonusPlus").transform;
            select.bonusPrefab = bonus;

            // The slot template carries an icon and a hover image for BonusButtonMenu.
            var slot = EngineLoop.NewPrefab("BonusSlot");
            slot.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
            slot.AddComponent<Image>();
            slot.AddComponent<Button>();
            var slotButton = slot.AddComponent<BonusButtonMenu>();
            slotButton.icon = Ui(slot, "SlotIcon").AddComponent<Image>();
            slotButton.hover = Ui(slot, "SlotHover").AddComponent<Image>();
            select.buttonPrefab = slot;
            return select;
        }

        /// <summary>The skill tree: gesture nodes made from a template, the list of a gesture's tricks, the buy area,
        /// and the popup that sells a locked gesture; the trick preview plays beside it.</summary>
        static GameObject TricksView(MenuScene menu)
        {
            var view = Ui(menu.canvas, "TricksView", false);
            var tree = Ui(view, "SkillTree");
            var skills = tree.AddComponent<UISkillVisualiser>();
            skills.loadOnStart = true;
            skills.leafParent = Ui(tree, "Gestures").transform;
            skills.icons = ScriptableObject.CreateInstance<IconList>();
            skills.icons.icons = new[] { new Sprite { name = "flat" }, new Sprite { name = "step" } };
            skills.purchasedTrickColor = new Color(0.3f, 0.8f, 0.3f);
            skills.trickColor = Color.white;
            skills.purchasedTrickTextColor = Color.white;
            skills.trickColorText = Color.black;
            skills.localPositionInListView = new Vector3(-200f, 0f, 0f);
            // Back from the tree restores the runner for the menu, hides the preview terrain and
            // then runs the back operation, since UnityEvent calls its listeners in the order they
            // were added.
            skills.backToMenuAction = new UnityEvent();
            skills.backToMenuAction.AddListener(menu.preview.prepareCharacterForMenu);
            skills.backToMenuAction.AddListener(menu.preview.hideTerrain);
            skills.backToMenuAction.AddListener(() => menu.operations.InvokeOperation(menu.operations.backOperation));
            // The view's back button goes through skills.backButton rather than straight to the
            // operation.
            ButtonObject(view, "TricksBack", "back").GetComponent<Button>().onClick.AddListener(skills.backButton);
            skills.percent = Label(view, "SkillCompletion");

            var header = Ui(view, "SkillHeader");
            Label(header, "SkillTitle", "Tricks");
            var list = Ui(view, "TrickList");
            skills.tricksList = list.AddComponent<UIListViewer>();
            var row = EngineLoop.NewPrefab("TrickRow");
            row.AddComponent<RectTransform>().sizeDelta = new Vector2(500f, 80f);
            var item = row.AddComponent<UIListItem>();
            item.background = row.AddComponent<Image>();
            item.texts = new[] { Label(row, "TrickName"), Label(row, "TrickCost") };
            item.images = new[] { Ui(row, "TerrainIcon").AddComponent<Image>() };
            // The challenge mark on each row is created with false passed to Ui.
            item.svgImages = new[] { Ui(row, "ChallengeMark", false).AddComponent<SVGImporter.SVGImage>() };
            // The colours apply to the row's background and to the trick name text.
            item.colors = new Graphic[] { item.background, item.texts[0] };
            item.buttons = new[] { row.AddComponent<Button>() };
            skills.tricksList.itemTemplate = item;

            var buy = Ui(view, "BuyArea", false);
            skills.buyArea = buy.transform;
            skills.actualPrice = Label(buy, "TrickPrice");
            skills.buyText = ButtonObject(buy, "BuyTrick", "buy");
            skills.buyText.GetComponent<Button>().onClick.AddListener(skills.buyActualTrick);
            skills.lockImage = ButtonObject(buy, "UnlockTrick", "unlock");
            // Buy and unlock both call buyActualTrick.
            skills.lockImage.GetComponent<Button>().onClick.AddListener(skills.buyActualTrick);

            // The gesture nodes are made from this template, which is created with false passed to
            // Ui.
            var template = Ui(tree, "GestureNode", false);
            var node = template.AddComponent<UIGesture>();
            node.graphicToColorize = template.AddComponent<Image>();
            node.rootButton = template.AddComponent<Button>();
            node.rootForChilds = Ui(template, "Branches").transform;
            node.shadow = Ui(template, "Glow", false).AddComponent<Image>();
            node.challengeIcon = Ui(template, "ChallengeIcon", false);
            node.@lock = Ui(template, "Lock").transform;
            var progress = Ui(template, "Progress");
            progress.AddComponent<Image>();
            node.progress = progress.transform;
            node.animator = menu.animator;
            node.lockedColor = new Color(0.3f, 0.3f, 0.3f);
            node.highlightedColor = Color.yellow;
            node.color = new Gradient();
            skills.template = node;

            var set = tree.AddComponent<ValAnimationSet>();
            set.animator = menu.animator;
            // "show" and "hide" have no target, while the others scale the header, the list or the
            // gesture tree. "gestureSmall" shrinks the tree to 0.6 and "gestureCenter" restores it
            // to 1.
            set.animations = new[]
            {
                Scaling("show", null, 1f),
                Scaling("hide", null, 0f),
                Scaling("headerShow", header.transform, 1f),
                Scaling("headerHide", header.transform, 0f),
                Scaling("listShow", list.transform, 1f),
                Scaling("listHide", list.transform, 0f),
                Scaling("gestureSmall", skills.leafParent, 0.6f),
                Scaling("gestureCenter", skills.leafParent, 1f),
            };
            skills.valAnimation = set;
            // The list starts at scale 0, the same scale "listHide" leaves it at, so "listShow"
            // grows it from nothing.
            list.transform.localScale = Vector3.zero;

            skills.inAppList = GestureProducts();
            // The start and end of a preview hover and unhover the trick on the tree.
            menu.preview.onPreviewStart.AddListener(skills.hoverTrick);
            menu.preview.onPreviewEnd.AddListener(skills.unhoverTrick);
            TutorialFinger(menu.canvas);
            return view;
        }

        /// <summary>
        /// Builds a 0.3-second ease-in-out scale animation to the same value on x, y and z, with w
        /// set to 0.
        /// </summary>
        static ValAnimation Scaling(string name, Transform target, float scale)
        {
            return new ValAnimation
            {
                name = name,
                target = target,
                duration = 0.3f,
                callback = new UnityEvent(),
                initValue = new AnimationValue(),
                value = new AnimationValue { attribute = ValueAnimator.Attribute.Scale, vector = new Vector4(scale, scale, scale, 0f) },
                curve = AnimatorCurveList.EaseInOut,
            };
        }

        /// <summary>The popup content that sells a locked gesture: its own product, then all gestures.</summary>
        static GameObject GestureProducts()
        {
            var content = EngineLoop.NewPrefab("GestureProducts");
            // The content is a 600 by 250 prefab holding two product buttons.
            content.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 250f);
            Product(content, "GestureProduct", string.Empty);
            Product(content, "AllGestures", "com.tetrun.gestureall");
            return content;
        }

        /// <summary>A button that sells one in-app product, with its title and price.</summary>
        static ProductConnector Product(GameObject parent, string name, string productId)
        {
            var go = Ui(parent, name);
            go.AddComponent<Image>();
            // The title label shows the object's name. The price label and the button are handed
            // to ProductConnector with the productId passed in.
            var connector = go.AddComponent<ProductConnector>();
            Label(go, name + "Title", name);
            connector.priceText = Label(go, name + "Price");
            connector.button = go.AddComponent<Button>();
            connector.productId = productId;
            return connector;
        }

        /// <summary>The finger that shows a gesture over the skill tree, with its own gesture menu.</summary>
        static void TutorialFinger(GameObject canvas)
        {
            var layer = Ui(canvas, "TutorialFinger");
            // The finger layer has its own ValAnimator with id "tutorial".
            layer.AddComponent<ValAnimator>().id = "tutorial";
            var root = GestureMenu<GesturatorTutorialRoot, GesturatorTutorialLeaf>(layer, "FingerGesture");
            // FingerPoint's RectTransform becomes the gesture root's mousePosition. The finger
            // image and the canvas rect go to GuiTutorialFinger.
            root.mousePosition = (RectTransform)Ui(layer, "FingerPoint").transform;
            var finger = layer.AddComponent<GuiTutorialFinger>();
            finger.finger = Ui(layer, "Finger").AddComponent<SVGImporter.SVGImage>();
            finger.gesture = root;
            finger.canvas = (RectTransform)canvas.transform;
        }

        /// <summary>The wardrobe: the runner's clothes of a category one by one, with their price and a buy button.</summary>
        static UIClothSelector ClothesView(MenuScene menu)
        {
            var view = Ui(menu.canvas, "ClothesView", false);
            var selector = view.AddComponent<UIClothSelector>();
            selector.menuCamera = menu.camera;
            selector.character = menu.wearable;
            selector.backButton = ButtonObject(view, "ClothPrev", "<").GetComponent<Button>();
            selector.nextButton = ButtonObject(view, "ClothNext", ">").GetComponent<Button>();
            selector.buyButton = ButtonObject(view, "ClothBuy", "buy").GetComponent<Button>();
            selector.buyButton.onClick.AddListener(selector.buy);
            selector.headerText = Label(view, "ClothName");
            selector.priceText = Label(view, "ClothPrice");
            selector.promoLinks = List(view, "ClothLinks");
            selector.lockVisual = (RectTransform)Ui(view, "ClothLock").transform;
            selector.lockVisual.gameObject.AddComponent<Image>();
            selector.onClothCategoryChange = new UIClothSelector.OnClothCategoryChange();
            // There is one category, id 3, at anchorY 0.8, with ClothesCamera as its camera
            // position. This is why ViewActions adds no camera move for the wardrobe.
            selector.categories = new[] { new ClothSegment { categoryId = 3, anchorY = 0.8f, cameraPositionId = ClothesCamera } };
            var back = ButtonObject(view, "ClothesBack", "back").GetComponent<Button>();
            // Back first resets the product in the current category, then runs the back operation,
            // in listener order.
            back.onClick.AddListener(selector.ResetProductInActualCategory);
            back.onClick.AddListener(() => menu.operations.InvokeOperation(menu.operations.backOperation));
            return selector;
        }

        /// <summary>The settings page behind the language popup: the game's version and the premium unlock.</summary>
        static GameObject SettingsPage(MenuScene menu)
        {
            var page = Ui(menu.canvas, "SettingsPage", false);
            // The label shows Application.version, the build's version string.
            Label(page, "Version", "version " + Application.version);
            Product(page, "Premium", "com.tetrun.premium");
            // This button opens the same language popup that SettingsShow invokes.
            ButtonObject(page, "Languages", "language").GetComponent<Button>().onClick.AddListener(menu.languages.Invoke);
            BackButton(page, "SettingsBack", menu.operations);
            return page;
        }

        /// <summary>The scene that the menu adds and that stays for the rest of the run: music with its beat
        /// detection, and the sound effects.</summary>
        public static void Permanent()
        {
            var container = new GameObject("Permanent").AddComponent<PermanentContainer>();
            var music = Child(container.gameObject, "Music");
            // The music object carries an AudioSource, an AudioProcessor and an Example component
            // together.
            music.AddComponent<AudioSource>();
            music.AddComponent<AudioProcessor>();
            music.AddComponent<Example>();
            var sounds = Child(container.gameObject, "SoundEffects").AddComponent<SoundEffectPlayer>();
            // Creates one AudioClip per name, in the order buyDone, guiMove, debug.
            sounds.clips = System.Array.ConvertAll(new[] { "buyDone", "guiMove", "debug" }, sound => new AudioClip { name = sound });
        }
    }
}
