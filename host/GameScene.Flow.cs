// Game flow: statistics and HUD, continue and end screen, tutorial, friends' markers, floor banner, challenges, hints;
// in the boot scene replay recording and ads, in the menu the guide, the player's level and the ad button.
using Beldera.Advertisements;
using Beldera.Challenges;
using Beldera.Guide;
using Beldera.Money;
using Beldera.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;

namespace Host
{
    public partial class GameScene
    {
        /// <summary>The HUD group that the end screen hides and shows again on a revive.</summary>
        public GameObject hud;
        public EndGameController end;
        /// <summary>The continue popup's content; the popup shows a copy of it.</summary>
        public ContinueController continueOffer;
        /// <summary>The run's highlights on the end screen (trick bonus, challenges, friends passed).</summary>
        public UIListViewer highlights;
        public TutorialManager tutorial;
        public ChallengeManager challenges;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// Builds the in-run flow objects of a game scene, and the order of the calls matters.
        /// FlowHud sets scene.hud, which FlowEndScreen, FlowTutorial and FlowChallenges then read.
        /// FlowEndScreen sets scene.highlights, which FlowChallenges and FlowMarkers hand on to
        /// their own components. Moving a call above the one it depends on makes it read an unset
        /// field.
        /// </summary>
        static void Flow(GameScene scene)
        {
            FlowHud(scene);
            FlowEndScreen(scene);
            FlowTutorial(scene);
            FlowChallenges(scene);
            // FlowMarkers, FlowBanner and FlowHint read only scene.canvas, scene.root,
            // scene.sceneSet and scene.highlights, so their order among themselves does not
            // matter.
            FlowMarkers(scene);
            FlowBanner(scene);
            FlowHint(scene);
        }

        /// <summary>A text on the canvas that a TextEffect writes into.</summary>
        static GuiTextTMP HudText(GameObject parent, string name, string text = "")
        {
            // Label supplies the text object. The GuiTextTMP added next to it is pointed back at
            // that same label, so callers get the effect and write through it.
            var label = Label(parent, name, text);
            var effect = label.gameObject.AddComponent<GuiTextTMP>();
            effect.text = label;
            return effect;
        }

        /// <summary>The run's score, floor and time on the HUD, and the background the end screen takes its colour from.</summary>
        static void FlowHud(GameScene scene)
        {
            // The background is created here but also moved to the front of the sibling list
            // below.
            var background = Ui(scene.canvas, "Background");
            var backdrop = background.AddComponent<Image>();
            // This is only the starting colour. BackgroundAnimator2 is handed this same Image as
            // its actualBackground.
            backdrop.color = new Color(0.2f, 0.3f, 0.5f);
            background.AddComponent<BackgroundAnimator2>().actualBackground = backdrop;
            // UGUI draws a canvas's children in sibling order, so the first sibling is drawn
            // beneath the HUD and the end screen. This holds even if other children were added to
            // the canvas before this method ran.
            background.transform.SetAsFirstSibling();

            // Assigned to scene.hud at once because later setup reads it: the end screen takes its
            // Animator, the tutorial takes its CanvasGroup, and the challenge progress is parented
            // under it.
            var hud = scene.hud = Ui(scene.canvas, "Hud");
            hud.AddComponent<CanvasGroup>();
            hud.AddComponent<Animator>();
            var score = HudText(hud, "Score", "0");
            // GuiScoreLink animates the score text's own GuiTextTMP, the one HudText returned.
            score.gameObject.AddComponent<GuiScoreLink>().animator = score;
            var floor = HudText(hud, "Floor", "0");
            floor.gameObject.AddComponent<GuiMaxLevel>().text = floor;
            // Unlike score and floor, GuiTime gets no reference set here. Its text sits on the
            // same object.
            HudText(hud, "Time", "0:00").gameObject.AddComponent<GuiTime>();
        }

        /// <summary>The continue popup's content and the end screen: the run's values, the highlights, double coins, play again and menu.</summary>
        static void FlowEndScreen(GameScene scene)
        {
            // The offer is made with EngineLoop.NewPrefab rather than placed under the canvas. Its
            // 600 by 400 RectTransform sets the size of the popup content.
            var offer = EngineLoop.NewPrefab("Continue");
            offer.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 400f);
            var carry = scene.continueOffer = offer.AddComponent<ContinueController>();
            // These are the values handed to ContinueController: time 5, minScoreToResurrect 1000,
            // and the ad placement id "resurrect".
            carry.time = 5f;
            carry.minScoreToResurrect = 1000;
            carry.placementId = "resurrect";
            Label(offer, "ContinueTitle", "continue?");
            carry.progress = Ui(offer, "ContinueProgress").AddComponent<Image>();
            carry.text = Label(offer, "Countdown");
            // There are three ways to continue, each a button wired to the same controller: an ad
            // (ShowAd), coins (BuyResurection) and an already bought revive
            // (UsePurchasedResurrection).
            carry.buttonAd = ButtonObject(offer, "ContinueAd", "watch an ad").GetComponent<Button>();
            carry.buttonAd.onClick.AddListener(carry.ShowAd);
            // The caption starts empty. Its label becomes resurrectionPriceText, so the controller
            // is what writes the price into it.
            var price = ButtonObject(offer, "ContinueCoins", "");
            carry.buttonPrice = price.GetComponent<Button>();
            carry.buttonPrice.onClick.AddListener(carry.BuyResurection);
            // This looks up the button's child named "Label". If no such child exists, Find
            // returns null and GetComponent throws.
            carry.resurrectionPriceText = price.transform.Find("Label").GetComponent<TMP_Text>();
            var bought = ButtonObject(offer, "ContinueBought", "use a revive");
            carry.buttonPurchased = bought.GetComponent<Button>();
            carry.buttonPurchased.onClick.AddListener(carry.UsePurchasedResurrection);
            // The count of owned revives is a second label inside the same button.
            carry.purchasedAmount = Label(bought, "Amount");

            var holder = Ui(scene.canvas, "EndGame");
            var end = scene.end = holder.AddComponent<EndGameController>();
            // The end screen and the continue popup share this one ContinueController, the same
            // object stored in scene.continueOffer.
            end.continueController = carry;
            // This reads the Animator that FlowHud added to the HUD, so FlowHud must have run
            // first.
            end.controlAnimator = scene.hud.GetComponent<Animator>();
            end.background = Ui(holder, "EndBackground").AddComponent<Image>();
            var menu = Ui(holder, "EndMenu", false);
            // The cast throws InvalidCastException unless EndMenu's transform is a RectTransform.
            end.endMenu = (RectTransform)menu.transform;
            var values = Ui(menu, "EndValues");
            // Each value is built with HudText, so the controller writes through a GuiTextTMP
            // rather than the raw label.
            end.score = HudText(values, "EndScore");
            end.time = HudText(values, "EndTime");
            end.level = HudText(values, "EndFloor");
            end.total = HudText(values, "EndTotal");
            end.totalMoney = HudText(values, "EndCoins");
            var list = Ui(menu, "EndHighlights");
            // The same list is kept in scene.highlights. FlowChallenges and FlowMarkers hand it to
            // their components, so their highlights land on this end screen.
            end.gameHighlights = scene.highlights = List(list, "Highlights");
            // An empty SVG asset named "trick" serves as the icon. Challenges and friends make
            // their icons the same way.
            var icon = ScriptableObject.CreateInstance<SVGImporter.SVGAsset>();
            icon.name = "trick";
            end.trickIcon = icon;
            var buttons = Ui(menu, "EndButtons");
            end.doubleCoins = ButtonObject(buttons, "DoubleCoins", "double coins").GetComponent<Button>();
            end.doubleCoins.onClick.AddListener(end.ShowDoubleAd);
            // Play again and menu call scene.commands directly, without going through
            // EndGameController.
            ButtonObject(buttons, "PlayAgain", "play again").GetComponent<Button>().onClick.AddListener(scene.commands.restart);
            ButtonObject(buttons, "ToMenu", "menu").GetComponent<Button>().onClick.AddListener(scene.commands.exit);
            // This upgrade hint is created with false passed to Ui. It is tied to the variant
            // named BONUS_UPDATE in end.variants.
            var upgrade = Ui(menu, "BonusUpdate", false);
            Label(upgrade, "BonusUpdateText", "A bonus can be upgraded in the store");
            end.variants = new[] { new Variant { name = "BONUS_UPDATE", enable = upgrade } };
            // The animation set gets an empty animations array. What moves is listed in
            // end.animatedParts, under the animation name "show".
            var show = holder.AddComponent<ValAnimationSet>();
            show.animator = scene.animator;
            show.animations = new ValAnimation[0];
            end.animationSetup = show;
            end.animationName = "show";
            // The values start at offset 0, and the highlight list and the buttons both start at
            // 0.2.
            end.animatedParts = new[]
            {
                new ShowPart { part = values.transform, timeOffset = 0f },
                new ShowPart { part = list.transform, timeOffset = 0.2f },
                new ShowPart { part = buttons.transform, timeOffset = 0.2f },
            };
        }

        /// <summary>The tutorial on the level's object: the intro's camera and blocks, then the blocks of the steps.</summary>
        static void FlowTutorial(GameScene scene)
        {
            // The tutorial goes on the level's existing object rather than a new one, so
            // scene.level must be set before this runs.
            var tutorial = scene.tutorial = scene.level.gameObject.AddComponent<TutorialManager>();
            // The tutorial is not forced at start. Finishing it is tied to a score of 1000 and the
            // achievement id "tutorial".
            tutorial.forceTutorialOnStart = false;
            tutorial.tutorialDoneScore = 1000;
            tutorial.tutorialDoneAchievement = "tutorial";
            // Only the HUD's CanvasGroup, the one FlowHud added, is listed to hide while the
            // tutorial runs.
            tutorial.groupHideWhenTutorialise = new[] { scene.hud.GetComponent<CanvasGroup>() };
            // The intro has one drop, part 1 at position 8. It also has two camera setups: a close
            // first one (distance 6, height 0.5, angle offset −30, field of view 50) and a wider
            // one (distance 9, height 2, angle offset 10, field of view 55).
            tutorial.intro = new IntroSetup
            {
                introCubes = Blocks("IntroBlocks", new GeneratorStrategy.Drop { part = 1, position = 8 }),
                initIntroCamera = new CameraSetup { distance = 6f, height = 0.5f, lookHeight = 1f, angleOffset = -30f, fieldOfView = 50f },
                introCamera = new CameraSetup { distance = 9f, height = 2f, lookHeight = 1f, angleOffset = 10f, fieldOfView = 55f },
                gesture = 3,
            };
            // The tutorial steps list two drops in this order: part 1 at position 10, then part 0
            // at position 14.
            tutorial.cubesInTutorial = Blocks("TutorialBlocks",
                new GeneratorStrategy.Drop { part = 1, position = 10 },
                new GeneratorStrategy.Drop { part = 0, position = 14 });
        }

        /// <summary>
        /// Wraps the given drops in a new PrescriptedStrategy asset named after the sequence. It is
        /// used both for the intro blocks and for the tutorial blocks.
        /// </summary>
        static PrescriptedStrategy Blocks(string name, params GeneratorStrategy.Drop[] drops)
        {
            var blocks = ScriptableObject.CreateInstance<PrescriptedStrategy>();
            blocks.name = name;
            blocks.drops = drops;
            return blocks;
        }

        /// <summary>The challenge of the run, its progress on the HUD and the seven checkers, each off until armed.</summary>
        static void FlowChallenges(GameScene scene)
        {
            // The challenges live on a plain object under scene.root. Only the progress display
            // below goes on the canvas.
            var holder = new GameObject("Challenges");
            holder.transform.SetParent(scene.root, false);
            var manager = scene.challenges = holder.AddComponent<ChallengeManager>();
            manager.gameHighlights = scene.highlights;
            var icon = ScriptableObject.CreateInstance<SVGImporter.SVGAsset>();
            icon.name = "challenge";
            manager.highlightIcon = icon;
            // The array exists only for this loop. Afterwards the checkers are reachable only as
            // components on holder, not through any field.
            foreach (var checker in new ChallengeChecker[]
            {
                holder.AddComponent<DontTurnChecker>(), holder.AddComponent<MulticountTrickChecker>(), holder.AddComponent<NearTrickChecker>(),
                holder.AddComponent<RunChecker>(), holder.AddComponent<StayChecker>(), holder.AddComponent<TrickChecker>(),
                holder.AddComponent<TrickOnTopChecker>(),
            })
                checker.enabled = false;

            // The progress display is parented under scene.hud, so it belongs to the HUD group
            // whose CanvasGroup the tutorial hides.
            var progress = Ui(scene.hud, "Challenge");
            var visualiser = progress.AddComponent<UIChallengeVisualiser>();
            visualiser.visual = Ui(progress, "ChallengeVisual");
            visualiser.progressImage = Ui(visualiser.visual, "ChallengeProgress").AddComponent<Image>();
        }

        /// <summary>Friends' best floors on the tower: a pool of three markers that follow points above the ring's centre.</summary>
        static void FlowMarkers(GameScene scene)
        {
            // The points the markers follow live in the world under scene.root, while the markers
            // themselves live on the canvas.
            var points = new GameObject("LeaderboardPoints");
            points.transform.SetParent(scene.root, false);
            var holder = Ui(scene.canvas, "Friends");
            var board = holder.AddComponent<InGameLeaderboard>();
            board.maxHeightToLoad = 5f;
            board.followedPointRoot = points.transform;
            // Fading runs from 80% of the screen height to the top; on a screen 1920 pixels high
            // that is 1536 to 1920. Screen.height is read once here, so a later change of
            // resolution is not followed.
            board.fadeStart = Screen.height * 0.8f;
            board.fadeEnd = Screen.height;
            board.gameHighlights = scene.highlights;
            // Passing a friend is worth 50 coins (moneyForOvercome). It also adds a highlight with
            // the "friend" icon to the end screen list.
            board.moneyForOvercome = 50;
            var icon = ScriptableObject.CreateInstance<SVGImporter.SVGAsset>();
            icon.name = "friend";
            board.highlightIcon = icon;

            // Anchors (0, 0.5) and (1, 0.5) stretch the marker across its parent's full width at
            // the vertical middle. GuiSceneObjectFollow is set with xAxis off.
            var mark = EngineLoop.NewPrefab("LeaderboardMark");
            var rect = mark.AddComponent<RectTransform>();
            rect.anchorMin = new Vector2(0f, 0.5f);
            rect.anchorMax = new Vector2(1f, 0.5f);
            mark.AddComponent<GuiSceneObjectFollow>().xAxis = false;
            var label = mark.AddComponent<LeaderboardMark>();
            label.alpha = mark.AddComponent<CanvasGroup>();
            label.nameLabel = Label(mark, "FriendName");
            label.image = Ui(mark, "FriendPicture").AddComponent<Image>();
            // The pool of three markers is built from the template above with disableAfterInit
            // set. The leaderboard reaches it only through board.pool.
            var pool = Ui(scene.canvas, "FriendMarks").AddComponent<LeaderboardMarkManager>();
            pool.count = 3;
            pool.disableAfterInit = true;
            pool.prefab = mark;
            board.pool = pool;
        }

        /// <summary>The "next floor" banner on the tower, raised a floor each time one is completed.</summary>
        static void FlowBanner(GameScene scene)
        {
            // The banner is a world object under scene.root, not a canvas element.
            var banner = new GameObject("NextFloor");
            banner.transform.SetParent(scene.root, false);
            // It takes the scene set's first default material, so defMaterial must hold at least
            // one entry or this throws IndexOutOfRangeException.
            banner.AddComponent<MeshRenderer>().sharedMaterial = scene.sceneSet.defMaterial[0];
            var animation = banner.AddComponent<Animation>();
            // The clip length and minTimeBetween are both one second, and offset is 1 as well.
            animation.clip = new AnimationClip { name = "nextFloor", length = 1f };
            var reached = banner.AddComponent<NextLevelReached>();
            reached.root = scene.root;
            reached.minTimeBetween = 1f;
            reached.offset = 1f;
        }

        /// <summary>The hint bulb near the top of the screen, one hint from the hints database a start.</summary>
        static void FlowHint(GameScene scene)
        {
            var holder = Ui(scene.canvas, "Hint");
            ((RectTransform)holder.transform).anchoredPosition = new Vector2(0f, Screen.height * 0.9f);
            var bulb = holder.AddComponent<HintBulb>();
            bulb.opacityGroup = holder.AddComponent<CanvasGroup>();
            bulb.text = Label(holder, "HintText");
            // HintBulb is given the CanvasGroup as opacityGroup together with endAlphaPosition
            // 0.8.
            bulb.endAlphaPosition = 0.8f;
        }

        /// <summary>The boot scene's objects of the game flow: replay recording and ads.</summary>
        static void PlayBoot()
        {
            // Two bare objects are created at the top level of the boot scene, and neither
            // component is given any settings here.
            new GameObject("GlobalReplay").AddComponent<GlobalReplay>();
            new GameObject("UnityAds").AddComponent<UnityAdsInitializer>();
        }

        /// <summary>The guide, the player's level and the ad buttons in the menu.</summary>
        static void MenuFlow(GameObject canvas, GameObject home)
        {
            // The level text is a TextMeshProUGUI on the same object, and GuiLevelViewer is given
            // "level " as its prefix.
            var level = Ui(home, "PlayerLevel").AddComponent<GuiLevelViewer>();
            level.text = level.gameObject.AddComponent<TextMeshProUGUI>();
            level.prefix = "level ";

            // The free-coins button uses the "rewardedVideo" placement. When the ad's onFinished
            // fires, a MoneyOperations on the same button adds 50 coins.
            var free = ButtonObject(home, "FreeCoins", "free coins");
            var ad = free.AddComponent<UnityAdsButton>();
            ad.placementId = "rewardedVideo";
            var wallet = free.AddComponent<MoneyOperations>();
            ad.onFinished.AddListener(() => wallet.addCoins(50));

            var holder = Ui(canvas, "Guide");
            var operations = holder.AddComponent<GuideOperations>();
            // Both bubbles are created with false passed to Ui. They are turned on by their guide
            // step's onShow.
            var welcome = Ui(holder, "GuideWelcome", false);
            Label(welcome, "GuideWelcomeText", "Swipe to run up the tower. The coins you win buy new tricks.");
            // OK on the welcome bubble calls PerfowmActual, while the trick bubble's button names
            // its step, "trick", explicitly.
            ButtonObject(welcome, "GuideOk", "ok").GetComponent<Button>().onClick.AddListener(operations.PerfowmActual);
            var trick = Ui(holder, "GuideTrick", false);
            Label(trick, "GuideTrickText", "You have coins enough for the Front Flip: buy it among the tricks.");
            ButtonObject(trick, "GuideTrickOk", "got it").GetComponent<Button>().onClick.AddListener(() => operations.PerformStep("trick"));

            var guide = holder.AddComponent<GuideManager>();
            guide.guidePrefix = "guide_";
            // The trick step waits on two conditions joined in a MultiCondition:
            // minMoneyToContinue 300, and the Front Flip with resultIfPurchased false.
            var coins = holder.AddComponent<MinMoneyCondition>();
            coins.minMoneyToContinue = 300;
            var notBought = holder.AddComponent<TrickPurchased>();
            notBought.trickName = "Front Flip";
            notBought.resultIfPurchased = false;
            var both = holder.AddComponent<MultiCondition>();
            both.conditions = new GuideCondition[] { coins, notBought };
            // The welcome step has no condition (null), and the trick step uses the combined one.
            // The name "trick" matches the string the GuideTrickOk button passes to PerformStep.
            guide.steps = new[]
            {
                GuideStep("welcome", null, welcome),
                GuideStep("trick", both, trick),
            };
        }

        /// <summary>A guide step that shows its bubble, and hides it when the step is done or cancelled.</summary>
        static GuideStep GuideStep(string name, GuideCondition waitFor, GameObject bubble)
        {
            // All three UnityEvents are created here because listeners are added to them right
            // after. Adding a listener to a null event would throw NullReferenceException.
            var step = new GuideStep
            {
                name = name,
                waitFor = waitFor,
                onShow = new UnityEngine.Events.UnityEvent(),
                onEnd = new UnityEngine.Events.UnityEvent(),
                onCancel = new UnityEngine.Events.UnityEvent(),
                canStartFrom = true,
            };
            // End and cancel both hide the bubble. Each lambda captures its own bubble, so each
            // step toggles only the object passed in.
            step.onShow.AddListener(() => bubble.SetActive(true));
            step.onEnd.AddListener(() => bubble.SetActive(false));
            step.onCancel.AddListener(() => bubble.SetActive(false));
            return step;
        }
    }
}
