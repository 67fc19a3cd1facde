/*
 * Drives the menu scene through its buttons. Open clicks a named button through the host program
 * and runs the engine for a while, Shown reads a TextMeshPro label, and PreviewTrick walks the
 * skill tree to a trick. Tests cover view switching with the camera, level selection, the
 * first-run consistency check, buying tricks and clothes with coins, old and new wearables,
 * adaptive quality, the logo animation and the permanent scene. Purchases are checked again after
 * EndRun and Restart to show they were persisted.
 */
using System.Linq;
using Beldera.JSONBase;
using Beldera.Money;
using Beldera.Persist;
using Beldera.Wearable2;
using Gesturator;
using Levels;
using Quality;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameTest
    {
        internal static void Open(string button, float seconds = 1f)
        {
            // A false result from Click, such as for a button that cannot be pressed, fails the
            // test here rather than at a later assertion.
            Assert.True(Host.Program.Click(button));
            EngineLoop.Run(seconds);
        }

        internal static string Shown(string name) { return GameObject.Find(name).GetComponent<TMP_Text>().text; }

        /// <summary>Opens the skill tree at a child of gesture 2 and previews one of its tricks.</summary>
        internal static void PreviewTrick(int gesture, string trick)
        {
            // The trick screen and skill 2 are opened first, since the given gesture is reached
            // from there. The longer waits cover the screen transitions.
            Open("Tricks", 1.5f);
            Open("skill 2");
            Open("skill " + gesture);
            Open(trick, 2f);
        }

        static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        [Fact]
        public void ViewsSwitchWithCameraAndBackReturnsHome()
        {
            GoTo("menu");
            var operations = Find<MenuOperations>();
            var camera = Find<MenuCameraPositioner>();
            Assert.Equal("home", operations.viewName);
            var runner = GameObject.Find("Runner").GetComponent<Animator>();
            Assert.True(runner.GetFloat("idle") > 0.5f);
            Assert.InRange(runner.GetFloat("random"), 0f, 10f);
            var tint = GameObject.Find("Play").GetComponent<Image>().color;
            Assert.Equal(Find<SceneSet>().actualScene.mainColor.r, tint.r);
            // The Play button takes the scene's main colour but keeps its own alpha of 230/256.
            // With Smooth on, it has fully reached a new red main colour after half a second.
            Assert.Equal(230f / 256f, tint.a);
            GameObject.Find("Play").GetComponent<GuiSetColorByScene>().Smooth = true;
            Find<SceneSet>().actualScene.mainColor = Color.red;
            EngineLoop.Run(0.5f);
            Assert.Equal(new Color(1f, 0f, 0f, 230f / 256f), GameObject.Find("Play").GetComponent<Image>().color);

            Open("Tricks", 3);
            Assert.Equal("tricks", operations.viewName);
            Assert.Null(GameObject.Find("Home"));
            // The tricks view moves the camera to anchor 3, and home uses anchor 0.
            Assert.True(Vector3.Distance(camera.cameras[3].position, camera.transform.position) < 0.1f);
            Open("TricksBack", 3);
            Assert.Equal("home", operations.viewName);
            Assert.True(Vector3.Distance(camera.cameras[0].position, camera.transform.position) < 0.1f);

            // Triples of open button, back button and expected view name. Each step opens a view,
            // checks that its back operation is HomeShow and that Home is hidden, then goes back.
            var views = new[] { "Play", "PlayBack", "play", "Settings", "SettingsBack", "settings", "Leaderboard", "CloseLeaderboard", "leaderboard" };
            for (int i = 0; i < views.Length; i += 3)
            {
                Open(views[i]);
                Assert.Equal(views[i + 2], operations.viewName);
                Assert.Equal(MenuOperation.HomeShow, operations.backOperation);
                Assert.Null(GameObject.Find("Home"));
                Open(views[i + 1]);
                Assert.Equal("home", operations.viewName);
                Assert.NotNull(GameObject.Find("Home"));
            }
            Open("Store");
            Assert.Equal("store", operations.viewName);
            // The store view uses camera anchor 2.
            Assert.Equal(2, camera.id);
            Assert.NotNull(GameObject.Find("StoreHeader"));

            Open("QuickPlay");
            Assert.Equal("game", ActiveScene);
        }

        [Fact]
        public void LevelSelectPagesTintsPicksBonusesAndPlaysTheChosenLevel()
        {
            GoTo("menu");
            Open("Play", 2);
            var select = Find<LevelSelect>();
            var background = Find<MenuBackground>().backMat;
            Assert.Equal(select.levels[0].background1.b, background.GetColor("_Color1").b, 2);
            Assert.False(select.prev.interactable);
            Open("NextLevel", 3);
            Assert.Equal(1, select.selected);
            // Moving to level 1 slides the container one page, −500 units, and the second
            // background colour follows level 1.
            Assert.Equal(-500f, select.levelContainer.anchoredPosition.x, 0);
            Assert.Equal(select.levels[1].background2.b, background.GetColor("_Color2").b, 2);

            var swipe = Find<LevelSelectDraggingHandler>();
            swipe.OnBeginDrag(new PointerEventData { position = new Vector2(900f, 800f) });
            // With levels at scroll positions 0, 0.5 and 1, position 0.75 lies halfway between
            // levels 1 and 2, so the target colour is their 50% blend. The leftward drag from x
            // 900 to x 100 then ends on level 2, the last one, which disables next.
            select.levelScroll.horizontalNormalizedPosition = 0.75f;
            EngineLoop.Frame();
            Assert.Equal(Color.Lerp(select.levels[1].background1, select.levels[2].background1, 0.5f), Find<MenuBackground>().targetColor1);
            swipe.OnEndDrag(new PointerEventData { position = new Vector2(100f, 800f) });
            Assert.Equal(2, select.selected);
            Assert.False(select.next.interactable);

            Open("LevelPicture");
            Assert.Equal(LevelSelectState.bonuses, select.state);
            Open("Destroy");
            Open("Levels");
            var slots = Object.FindObjectsOfType<BonusButtonMenu>();
            // After choosing Destroy and Levels, the slots hold bonuses 17 and 21 and an empty
            // slot marked −1. The empty slot and bonus 21 are hovered.
            Assert.Equal(new[] { 17, 21, -1 }, slots.Select(s => s.id));
            Assert.True(slots[2].hovered);
            Assert.True(Object.FindObjectsOfType<LevelSelectBonus>().Single(b => b.id == 21).hovered);
            Open("PlayBack");
            Assert.Equal(LevelSelectState.level, select.state);
            Assert.Equal("play", Find<MenuOperations>().viewName);

            Open("StartRun", 0.2f);
            // Shortly after StartRun, the loader's fade image takes the chosen level's first
            // background colour; the alpha is not compared.
            var black = LevelLoader.Instance.black.color;
            Assert.Equal(select.levels[2].background1, new Color(black.r, black.g, black.b));
            EngineLoop.Run(3);
            Assert.Equal("game", ActiveScene);
        }

        [Fact]
        public void ConsistencyCheckGivesANewPlayerLevelTwoAndStartingCoins()
        {
            GoTo("menu");
            // A new player starts at level 1 with no coins. Opening Play runs the consistency
            // check, which raises the level to 2, the total score to 2001 and the coins to 500.
            Assert.Equal(1, Beldera.Tetrun.Info.GetLevel());
            Assert.Equal(0, MoneyManager.GetMoneyAmount());
            Open("Play");
            Assert.Equal(2, Beldera.Tetrun.Info.GetLevel());
            Assert.Equal(2001, Beldera.Tetrun.Info.GetTotalScore());
            Assert.Equal(500, MoneyManager.GetMoneyAmount());
        }

        [Fact]
        public void SkillTreeSellsATrickForCoinsAndTheProfileWheelShowsTheShare()
        {
            GoTo("menu");
            // 400 coins against the 300 price leave 100 after buying.
            MoneyManager.addCoins(400);
            PreviewTrick(21, "Front Flip");
            var rows = GameObject.Find("TrickList").GetComponentsInChildren<Beldera.UI.UIListItem>();
            Assert.Equal(new[] { "Front Flip", "^ 300" }, rows.Single().texts.Select(t => t.text));
            var runner = GameObject.Find("Runner").GetComponent<Animator>();
            Assert.True(runner.GetBool("Front Flip"));
            Assert.Equal("Trick preview", runner.runtimeAnimatorController.name);
            Assert.Equal(FontStyles.Bold, rows[0].texts[0].fontStyle);
            Assert.Equal("^ 300", Shown("TrickPrice"));

            Open("BuyTrick");
            Open("Yes");
            Assert.Equal(100, MoneyManager.GetMoneyAmount());
            // userData 1 marks the trick as owned, and the matching condition of gesture 21 is
            // marked purchased as well.
            Assert.Equal(1, TrickInfo.GetByName("Front Flip").userData);
            Assert.Equal("Achieved", rows[0].texts[1].text);
            Assert.True(((AutoGestureCondition)Gesture.GetByCode(21).conditions[0]).gesture.purchased);
            Assert.Null(GameObject.Find("BuyTrick"));

            Open("TricksBack");
            // With this one trick bought, completion shows 33% and is stored for the local user as
            // "33". Three backs return the runner to its menu controller.
            Assert.Equal("33%", Shown("SkillCompletion"));
            Assert.Equal("33", Beldera.Gameserver.GameserverManager.LocalUser.GetUserData("skill"));
            Open("TricksBack");
            Open("TricksBack");
            Assert.Equal("Menu runner", runner.runtimeAnimatorController.name);
            Open("Profile", 1.5f);
            Assert.Equal("33%", Shown("SkillShare"));
            Assert.Equal(0.33f, GameObject.Find("SkillWheel").GetComponent<Image>().fillAmount, 2);

            // The purchase survives a restart, so it was persisted rather than only held in
            // memory.
            EndRun();
            Restart();
            Assert.Equal(1, TrickInfo.GetByName("Front Flip").userData);
        }

        [Fact]
        public void TrickWithoutEnoughCoinsStaysUnboughtAndOffersCoins()
        {
            GoTo("menu");
            MoneyManager.addCoins(100);
            PreviewTrick(21, "Front Flip");
            Open("BuyTrick");
            Open("Yes");
            Assert.Equal(0, TrickInfo.GetByName("Front Flip").userData);
            Assert.Equal(100, MoneyManager.GetMoneyAmount());
            // 100 coins against the 300 price leave the player 200 short, so nothing is bought and
            // the store's coin page is offered.
            Assert.Equal("You need 200 more to buy.", Shown("Text"));
            Open("Get coins");
            Assert.Equal("Coins", GameObject.Find("StoreHeader").GetComponent<Text>().text);
        }

        [Fact]
        public void WardrobeDressesTheRunnerSellsAndSavesClothes()
        {
            GoTo("menu");
            MoneyManager.addCoins(300);
            var runner = Find<WearableComponent>();
            // The runner starts wearing item 41.
            Assert.Equal(new[] { 41 }, runner.wearedIds);
            Open("Wardrobe");
            Assert.Equal(4, Find<MenuCameraPositioner>().id);
            Assert.Equal("Hair", Shown("ClothName"));
            Assert.Null(GameObject.Find("ClothBuy"));
            Open("ClothNext");
            Assert.Equal("Cap", Shown("ClothName"));
            Assert.Equal("^ 200", Shown("ClothPrice"));
            // Browsing already dresses the runner before any purchase: item 40 replaces 41 and a
            // part is added under the head bone.
            Assert.Equal(new[] { 40 }, runner.wearedIds);
            Assert.NotNull(runner.root.Find("Head").GetComponentInChildren<Beldera.Wearable2.Part>());
            Assert.Same(TextureHolder.texture, runner.materialToOverwrite.mainTexture);

            Open("ClothesBack");
            Assert.Equal("Cap", Shown("Header"));
            // Leaving without buying asks for confirmation. No restores item 41 and removes the
            // head part.
            Open("No");
            Assert.Equal(new[] { 41 }, runner.wearedIds);
            Assert.Null(runner.root.Find("Head").GetComponentInChildren<Beldera.Wearable2.Part>());

            Open("Wardrobe");
            Open("ClothNext");
            Open("ClothBuy");
            Open("Yes");
            // 300 − 200 = 100 coins remain, the product's stored count becomes 1, and the runner
            // plays its deal animation.
            Assert.Equal(100, MoneyManager.GetMoneyAmount());
            Assert.Equal(1, Store.StoreManager.Instance.getProduct(40).storedCount);
            Assert.True(runner.GetComponent<Animator>().GetBool("deal"));
            Assert.Null(GameObject.Find("ClothBuy"));
            Open("ClothesBack");
            Assert.Equal(new[] { 40 }, PersistData.Instance.Get<int[]>(WearableComponent.wearedIdKey));

            EndRun();
            // Restarting without the menu means GoTo must load it, and the worn ids are then read
            // back from persisted data.
            Restart(false);
            GoTo("menu");
            Assert.Equal(new[] { 40 }, Find<WearableComponent>().wearedIds);
        }

        [Fact]
        public void AClothPartSpawnsOnlyUnderABoneThereAndWithItsCategoryWorn()
        {
            GoTo("menu");
            var runner = Find<WearableComponent>();
            var cap = runner.cloth.GetItem(40);
            var part = cap.physicsObject[0].prefab;
            // Of the two Head entries, only the one without a category condition adds a part under
            // Head.
            cap.physicsObject = new[]
            {
                new SpawnablePart { parentId = new StructureItem("Tail", "Tail"), prefab = part },
                new SpawnablePart { parentId = new StructureItem("Head", "Head"), prefab = part, onlyWithCategory = (Category)1 },
                new SpawnablePart { parentId = new StructureItem("Head", "Head"), prefab = part },
            };
            runner.setItem(40);
            Assert.Single(runner.root.Find("Head").GetComponentsInChildren<Beldera.Wearable2.Part>());
        }

        [Fact]
        public void OldWearablePartsPreviewAnItemAndReset()
        {
            GoTo("menu");
            var body = GameObject.Find("Body").GetComponent<Renderer>();
            var plain = new Material(Shader.Find("Runner/Skin"));
            var striped = new Material(Shader.Find("Runner/Skin"));
            // The old material part swaps material slot 0. An unknown id returns false and changes
            // nothing, and reset goes back to defItem.
            var shirt = new Wearable.MaterialPart { renderer = body, items = new[] { new Wearable.MaterialItem { id = 1, material = plain }, new Wearable.MaterialItem { id = 2, material = striped } } };
            shirt.defItem = 1;
            Assert.Same(plain, body.sharedMaterials[0]);
            Assert.True(shirt.previewItem(2));
            Assert.Same(striped, body.sharedMaterials[0]);
            Assert.False(shirt.previewItem(3));
            shirt.resetToDefault();
            Assert.Same(plain, body.sharedMaterials[0]);

            var head = GameObject.Find("Head").transform;
            // The object part creates the prefab under its default parent. Reset destroys it, and
            // Unity removes it at the end of the frame, hence the frame before the count check.
            var hat = new Wearable.ObjectPart { defParent = head, items = new[] { new Wearable.ObjectItem { id = 5, prefab = EngineLoop.NewPrefab("Hat") } } };
            Assert.True(hat.previewItem(5));
            Assert.Equal("Hat(Clone)", head.GetChild(0).name);
            hat.resetToDefault();
            EngineLoop.Frame();
            Assert.Equal(0, head.childCount);
        }

        [Fact]
        public void QualityStepsWithTheFrameRateWithinItsBoundsAndTheMenuFollows()
        {
            GoTo("menu");
            var manager = QualityManager.Instance;
            // Quality starts at 3 and holds there through 2.5 seconds at the default target.
            Assert.Equal(3, QualityManager.Quality);
            EngineLoop.Run(2.5f);
            Assert.Equal(3, QualityManager.Quality);
            AssertQuality("Runner high", "Ground high", true);

            // With a 90 fps target the level steps down gradually: 1 or 2 after 1.1 seconds, then
            // 0 after five more, where it stops at the lower bound. The level is saved to player
            // prefs.
            manager.targetFrameRate = 90f;
            EngineLoop.Run(1.1f);
            Assert.InRange(QualityManager.Quality, 1, 2);
            EngineLoop.Run(5);
            Assert.Equal(0, QualityManager.Quality);
            Assert.Equal(0, PlayerPrefs.GetInt(QualityManager.qualityKey));
            AssertQuality("Runner low", "Ground low", false);
            // At low quality the backdrop uses the City mesh.
            Assert.Equal("City", GameObject.Find("Backdrop").GetComponent<MeshFilter>().sharedMesh.name);

            EndRun();
            Restart();
            Assert.Equal(0, QualityManager.Quality);
        }

        /// <summary>
        /// Checks every quality-dependent menu object. Runner and ground meshes are checked by
        /// name. Leafy trees, dust and the animator parameter provider appear only at high quality,
        /// and flat trees only at low. Cloud speed is 1 or 0.
        /// </summary>
        static void AssertQuality(string runner, string ground, bool high)
        {
            Assert.Equal(runner, GameObject.Find("Body").GetComponent<SkinnedMeshRenderer>().sharedMesh.name);
            Assert.Equal(ground, GameObject.Find("Ground").GetComponent<MeshFilter>().sharedMesh.name);
            Assert.Equal(high, GameObject.Find("LeafyTrees") != null);
            Assert.Equal(!high, GameObject.Find("FlatTrees") != null);
            Assert.Equal(high, GameObject.Find("Dust") != null);
            Assert.Equal(high ? 1f : 0f, GameObject.Find("Clouds").GetComponent<ValueAnimator.ValAnimator>().speedScale);
            Assert.Equal(high, Find<MenuAnimatorParameterProvider>().enabled);
        }

        [Fact]
        public void LogoFliesInAtStartLeavesForAViewAndComesBack()
        {
            GoTo("menu");
            var piece = GameObject.Find("LogoPiece2").transform;
            var run = GameObject.Find("LogoRun").transform;
            // At start the logo piece sits at y 200 with its backdrop fully opaque.
            Assert.Equal(200f, piece.localPosition.y, 0);
            Assert.Equal(1f, GameObject.Find("LogoBackdrop").GetComponent<Image>().color.a, 2);
            Open("Store", 3);
            // Opening a view moves the piece up to 580, shifts the run word to x −100 and fades
            // the backdrop out.
            Assert.Equal(580f, piece.localPosition.y, 0);
            Assert.Equal(-100f, run.localPosition.x, 0);
            Assert.Equal(0f, GameObject.Find("LogoBackdrop").GetComponent<Image>().color.a, 2);
            // Invoking HomeShow by name brings both logo parts back to their start positions.
            Find<MenuOperations>().InvokeOperation("HomeShow");
            EngineLoop.Run(3);
            Assert.Equal(200f, piece.localPosition.y, 0);
            Assert.Equal(0f, run.localPosition.x, 0);
        }

        [Fact]
        public void PermanentSceneLoadsOnceAndItsMusicHearsBeats()
        {
            GoTo("menu");
            var container = PermanentContainer.instance;
            Assert.NotNull(container);
            LevelLoader.Instance.loadLevel("game");
            EngineLoop.Run(3);
            LevelLoader.Instance.loadLevel("menu");
            EngineLoop.Run(3);
            // Loading game and then menu leaves the same container as the only one, so the
            // permanent scene loads once.
            Assert.Same(container, Object.FindObjectsOfType<PermanentContainer>().Single());
            var music = container.GetComponentInChildren<AudioProcessor>();
            // A beat makes the music object log "Beat!!!". The spectrum callback takes an array of
            // band values.
            music.onBeat.Invoke();
            music.onSpectrum.Invoke(new[] { 0.5f, 1f });
            Assert.Contains("Beat!!!", Log);
        }
    }
}
