// The radial gesture menu, its tutorial menu and replay playback in the game scene.
using Beldera.InApp;
using Gesturator;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;

namespace Host
{
    public partial class GameScene
    {
        /// <summary>The player's gesture menu, which the level hands the drawn gestures from.</summary>
        public GesturatorRoot gesturator;
        /// <summary>Holds the menu and sizes it from the stored gesture size.</summary>
        public GesturatorScaler gestureScaler;
        /// <summary>The finger that shows a gesture on the tutorial menu.</summary>
        public GuiTutorialFinger finger;
        /// <summary>The menu the finger draws on.</summary>
        public GesturatorTutorialRoot tutorialGesture;
        /// <summary>Plays a recorded run's gestures back.</summary>
        public GesturatorPlayback playback;
    }

    public static partial class Scenes
    {
        static void Gestures(GameScene scene)
        {
            var holder = Ui(scene.canvas, "GestureMenu");
            scene.gestureScaler = holder.AddComponent<GesturatorScaler>();
            var menu = scene.gesturator = GestureMenu<GesturatorRoot, GesturatorLeaf>(holder, "Gesturator");
            menu.asWalkrunMask = ScriptableObject.CreateInstance<PromoteAsWalkrunSetup>();
            menu.asWalkrunMask.walkrunStates.Add(Animator.StringToHash("WalkRun"));
            menu.asWalkrunMask.walkrunStates.Add(Animator.StringToHash("stay"));
            scene.level.gesturator = menu;

            var tutorialAnimator = new GameObject("TutorialAnimator").AddComponent<ValAnimator>();
            tutorialAnimator.id = "tutorial";
            var tutorialHolder = Ui(scene.canvas, "TutorialGestureMenu");
            tutorialHolder.AddComponent<GesturatorScaler>();
            var tutorial = scene.tutorialGesture = GestureMenu<GesturatorTutorialRoot, GesturatorTutorialLeaf>(tutorialHolder, "TutorialGesturator");
            var finger = scene.finger = Ui(scene.canvas, "TutorialFinger").AddComponent<GuiTutorialFinger>();
            finger.finger = Ui(finger.gameObject, "Finger").AddComponent<SVGImage>();
            finger.finger.transform.localPosition = new Vector3(Screen.width / 2f, Screen.height * 0.3f, 0f);
            finger.canvas = (RectTransform)scene.canvas.transform;
            finger.gesture = tutorial;
            finger.testTime = 0.3f;
            finger.firstRadiusMultiplier = new[] { 2.25f, 1.5f };
            tutorial.mousePosition = finger.finger.rectTransform;

            var playback = Ui(scene.canvas, "GesturatorPlayback");
            playback.AddComponent<Image>();
            scene.playback = playback.AddComponent<GesturatorPlayback>();
            scene.playback.enabled = false;
            scene.playback.leafs = new GesturatorLeaf[0];
            scene.playback.gestureLeafs = new GesturatorLeaf[0];

            UnlockedGesturePopup(scene.canvas, false);
        }

        /// <summary>The unlocked-gesture popup in the menu.</summary>
        static void MenuGestures(GameObject canvas, GameObject home)
        {
            UnlockedGesturePopup(canvas, true);
        }

        /// <summary>Shows, once a purchase, the gesture an in-app product has unlocked: at the end of a run, or in the menu.</summary>
        static void UnlockedGesturePopup(GameObject canvas, bool menuMode)
        {
            var popup = Ui(canvas, "GestureUnlocked", false);
            popup.AddComponent<Image>();
            popup.AddComponent<InAppGui>().description = Label(popup, "UnlockedText");
            ButtonObject(popup, "CloseUnlocked", "ok").GetComponent<Button>().onClick.AddListener(() => popup.SetActive(false));
            Ui(canvas, "NewUnlockedGestures").AddComponent<ResolveNewUnlockedGestures>().menuMode = menuMode;
        }

        /// <summary>
        /// A gesture menu under a parent that it moves to the finger: a 200 × 200 centre with its hover image and eight
        /// segments, clockwise from up, each with three sub-leaves made from a prefab.
        /// </summary>
        static TRoot GestureMenu<TRoot, TLeaf>(GameObject parent, string name) where TRoot : GesturatorRoot where TLeaf : GesturatorLeaf
        {
            var root = Ui(parent, name + "Root");
            var centre = Ui(root, name);
            ((RectTransform)centre.transform).sizeDelta = new Vector2(200f, 200f);
            centre.AddComponent<Image>();
            var menu = centre.AddComponent<TRoot>();
            menu.gAnimator = new GameObject(name + "Animator").AddComponent<ValAnimator>();
            menu.hoverImage = Ui(centre, "Hover").AddComponent<Image>();
            menu.root = root.transform;
            menu.gestureLeafs = new GesturatorLeaf[0];
            menu.newgesture = new int[0];
            menu.usedColor = new Color(0.3f, 0.9f, 0.4f);
            menu.unusedColor = new Color(0.9f, 0.3f, 0.3f);
            menu.defaultColor = Color.white;

            var subLeafs = EngineLoop.NewPrefab(name + "SubLeafs");
            for (int k = 0; k < 3; k++) GestureLeaf<TLeaf>(subLeafs, "SubLeaf" + (k + 1), k + 1, 45f - 45f * k);
            menu.leafs = new GesturatorLeaf[8];
            for (int i = 0; i < 8; i++)
            {
                var leaf = menu.leafs[i] = GestureLeaf<TLeaf>(centre, "Leaf" + (i + 1), i + 1, 90f - 45f * i);
                leaf.generateLeafFromPrefab = subLeafs;
            }
            return menu;
        }

        static TLeaf GestureLeaf<TLeaf>(GameObject parent, string name, int number, float angle) where TLeaf : GesturatorLeaf
        {
            var go = Ui(parent, name);
            go.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
            go.AddComponent<Image>();
            var leaf = go.AddComponent<TLeaf>();
            leaf.hoverImage = Ui(go, "Hover").AddComponent<Image>();
            leaf._number = number;
            leaf.leafs = new GesturatorLeaf[0];
            return leaf;
        }
    }
}
