/*
 * Shows a skill tree of gestures and their tricks, where the player drills from root gestures to
 * child gestures to a trick list, previews tricks, and buys them with in-game money or unlocks
 * locked gestures by in-app purchase. LoadData must run first: it builds the SkillGesture tree
 * from the Gesture and TrickInfo databases and fills gestures and allSkils. Next, build/spawnSkill
 * instantiate UIGesture nodes from the template, or Reconnect wires up prebuilt parts by index.
 * Navigation state is shared through state, actualPart, actualTrick and hovered, and
 * processGestureClick, backButton and showRoot move between the TricksLayoutState values. Changes
 * to persisted purchase data trigger a repaint through PersistData subscriptions.
 */
using AdvancedInspector;
using Beldera.InApp;
using Beldera.JSONBase;
using Beldera.Persist;
using Beldera.Tetrun;
using Beldera.UI;
using Beldera.Gameserver;
using Beldera.Gameserver.Model;
using Confirmator;
using Gesturator;
using Invo;
using Popup;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ValueAnimator;
using Tetrun;
using SkillVisualiser;
using PridaVia;
using Beldera;
using Beldera.Money;
using Beldera.Gameserver.Win;
using Beldera.Challenges;
using TMPro;
using Info = Beldera.Tetrun.Info;

namespace SkillVisualiser
{
    public class UISkillVisualiser : MonoBehaviour
    {
        /// <summary>
        /// Navigation depth of the view: home shows all root gestures, gesture shows an opened
        /// node's children, trickList shows the opened node's tricks, and closed is set once back
        /// was pressed at home; OnEnable resets it to home.
        /// </summary>
        public enum TricksLayoutState
        {
            home,
            gesture,
            trickList,
            closed
        }
        public IconList icons;
        public UIListViewer tricksList;
        public ValAnimationSet valAnimation;
        public Transform leafParent;
        public UIGesture template;
        public string showAnimationName = "show";
        public string hideAnimationName = "hide";
        public float animationDuration = 0.3f;
        public UnityEvent backToMenuAction;
        public Vector3 localPositionInListView;
        public float localPositionScaleInListView = 0.3f;
        public Color purchasedTrickColor;
        public Color trickColor;
        public Color purchasedTrickTextColor;
        public Color trickColorText;
        public Transform buyArea;
        public GameObject buyText;
        public GameObject lockImage;
        public TMP_Text actualPrice;
        public TMP_Text percent;
        public string purchasedText = "Achieved";
        public GameObject inAppList;
        /// <summary>
        /// The opened gesture's number is appended to this prefix to form the per-gesture product
        /// id, so gesture 3 becomes this string followed by "3".
        /// </summary>
        public string inAppPurchasePrefixName = "com.tetrun.gesutre";
        public ProductConnector gestureConnector;
        /// <summary>
        /// A list item whose trick name equals this value gets its first SVG image turned on,
        /// marking the challenge trick.
        /// </summary>
        public string trickNameInChallenge;
        /// <summary>
        /// Delay in game-time seconds between the simulated button clicks that AutoShowTrick
        /// schedules.
        /// </summary>
        public float timeBetweenAutoNavigationClicks = 0.3f; 
        /// <summary>
        /// Real-time seconds after which the tutorial finger started by hoverTrick is disabled.
        /// </summary>
        public float hideFingerAfer = 1.2f;

        /// <summary>
        /// Root gesture nodes, index-aligned with gestures; either created by build or already
        /// present and rebound by Reconnect. Entries are null for roots that spawnSkill skipped.
        /// </summary>
        [Inspect]
        public UIGesture[] parts;

        /// <summary>
        /// Root nodes of the skill tree, rebuilt by LoadData at runtime and never serialized.
        /// </summary>
        [Inspect,System.NonSerialized]
        public SkillGesture[] gestures;

        private TrickPreview trickPreview;


        public bool loadOnStart;

        /// <summary>
        /// Every gesture node, roots and children, keyed by its gesture number; needed by LoadData
        /// to find parents and by CheckMinLevel.
        /// </summary>
        Dictionary<int, SkillGesture> allSkils;

        public string databaseUid ="trickInfo";

        TricksLayoutState state;

        /// <summary>
        /// Node the player has currently opened; null while at home.
        /// </summary>
        UIGesture actualPart;

        int level;
        Vector3 storedLocalPosition;

        /// <summary>
        /// Trick last chosen from the list or by AutoShowTrick; buyActualTrick and hoverTrick act
        /// on it.
        /// </summary>
        TrickInfo actualTrick;
        /// <summary>
        /// List item currently shown in bold; it is cleared by unhoverTrick.
        /// </summary>
        UIListItem hovered;

        /// <summary>
        /// Gesture number to highlight; a value of zero or below means nothing is highlighted.
        /// </summary>
        public int gestureToHighlight;

        void Update()
        {
            // Escape works like the back button, except while a popup is open, so the popup is not
            // navigated behind.
            if(Input.GetKeyDown(KeyCode.Escape) && !PopupWindow.isActive)
                backButton();
        }
        void OnEnable()
        {
            state = TricksLayoutState.home;
        }

        /// <summary>
        /// Recursively creates the UI node for a skill and all its children, and links the skill
        /// and its UIGesture both ways. A skill with zero tricks yields null, so neither it nor its
        /// subtree gets an object, and the parent's childs array keeps a null in that slot.
        /// </summary>
        UIGesture spawnSkill(SkillGesture skill, Transform leafParent)
        {
            if (skill.getTrickCount() == 0)
            {
                return null;
            }
            GameObject part = Instantiate(template.gameObject, leafParent != null ? leafParent : transform);

            UIGesture skillPart = part.GetComponent<UIGesture>();
            part.name = "skill " + skill.gesture.gesture;
            part.SetActive(true);
            // The node is rotated around Z by the angle LoadData computed; children sit under
            // their parent's transform, so their angle adds to the parent's.
            part.transform.localEulerAngles = new Vector3(0, 0, skill.rotation);
            skillPart.id = skill.gesture.id;
            // Clicking opens this node and clears any highlight the node had been given.
            skillPart.rootButton.onClick.AddListener(() =>
            {
                processGestureClick(skillPart);
                skillPart.Highlithed = false;
            });
            if (skillPart.@lock != null)
            {
                // The lock and challenge icons are reset to world rotation so they stay upright
                // even though the node itself is rotated.
                skillPart.@lock.transform.rotation = Quaternion.identity;
            }
            if (skillPart.challengeIcon != null)
            {
                skillPart.challengeIcon.transform.rotation = Quaternion.identity;
            }

            skillPart.gestureLeaf = skill;
            skill.UI = skillPart;
            if (skill.childrens != null)
            {


                UIGesture[] childs = new UIGesture[skill.childrens.Length];
                for (int i = 0; i < skill.childrens.Length; i++)
                {
                    skill.childrens[i].parent = skill;
                    // Children go under rootForChilds when the template provides one, otherwise
                    // under the node itself.
                    childs[i] = spawnSkill(skill.childrens[i], skillPart.rootForChilds != null ? skillPart.rootForChilds : part.transform);

                    // Children are hidden at once with zero duration, so only roots are visible
                    // until a node is opened.
                    if (childs[i] != null)
                        valAnimation.Invoke(hideAnimationName, childs[i].transform, 0);
                }
                skillPart.childs = childs;

            }
            return skillPart;
        }

        void Start()
        {
            if (loadOnStart)
            {
                // The tree is loaded only when loadOnStart is set; otherwise another caller must
                // call InitAsync. The subscriptions below are made in either case.
                InitAsync();
            }
            // A change to the trick data or to either purchase key repaints the tree; OnDestroy
            // removes these same three subscriptions.
            PersistData.Instance.Subscribe(RepaintAllAfterDataChange, databaseUid);
            PersistData.Instance.Subscribe(RepaintAllAfterDataChange, "iap_premium");
            PersistData.Instance.Subscribe(RepaintAllAfterDataChange, "iap_gestureall");
            trickPreview = FindObjectOfType<TrickPreview>();
        }

        public void OnDestroy()
        {
            PersistData.Unsubscribe(databaseUid, RepaintAllAfterDataChange);
            PersistData.Unsubscribe("iap_premium", RepaintAllAfterDataChange);
            PersistData.Unsubscribe("iap_gestureall", RepaintAllAfterDataChange);
        }
        /// <summary>
        /// Computes completion as purchased tricks over all tricks summed over the root gestures,
        /// shows it as a percentage and sends it as the user's "skill" value. For example 3
        /// purchased of 12 gives 25%.
        /// </summary>
        public void repaint()
        {
            int maxCount = 0;
            int count = 0;

            for (int i = 0; i < gestures.Length; i++)
            {
                count += gestures[i].getPurchasedTrickCount();
                maxCount += gestures[i].getTrickCount();
            }
            int percentVal = Mathf.RoundToInt(((float)count / (float)maxCount) * 100);
            percent.SetTranslatedText(percentVal + "%");
            GameserverManager.LocalUser.UpdateUserData("skill", percentVal);
        }

        /// <summary>
        /// While the trick list is open and an item is hovered, hoverTrick is run again on that
        /// item's first text, so the buy area and lock state match the new data.
        /// </summary>
        void RepaintAllAfterDataChange(Source source)
        {
            if (hovered != null && state == TricksLayoutState.trickList)
            {
                hoverTrick(hovered.texts[0].text);
            }
            repaintAll();
        }

        /// <summary>
        /// Assigning inPath its own value reruns whatever the inPath setter does with the current
        /// data. Only roots and their direct children are refreshed, and children are skipped when
        /// their root has no UI.
        /// </summary>
        public void repaintAll()
        {
            for (int i = 0; i < gestures.Length; i++)
            {
                if (gestures[i].UI != null)
                {
                    gestures[i].UI.inPath = gestures[i].UI.inPath;
                    for (int k = 0; k < gestures[i].childrens.Length; k++)
                    {
                        if (gestures[i].childrens[k].UI != null)
                        {
                            gestures[i].childrens[k].UI.inPath = gestures[i].childrens[k].UI.inPath;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Without prebuilt parts, the full load and build run after a 0.5 s game-time delay as a
        /// coroutine on the Invoker's instance; with prebuilt parts, Reconnect runs at once.
        /// </summary>
        public void InitAsync()
        {
            if (parts == null || parts.Length == 0)
                Invoker.InvokeDelayed(() =>
                {

                    Invoker.Instance.StartCoroutine(AsyncLoad());
                }, 0.5f, TimeType.GameTime);
            else
            {
                Reconnect();
            }
        }
        /// <summary>
        /// Yields a frame after loading and after building so the work is spread over frames. The
        /// highlight is applied last because UpdateHighlight needs the UI nodes that build creates.
        /// </summary>
        IEnumerator AsyncLoad()
        {
            CLogger.Log("#skillvisualiser#Start loading");
            LoadData();
            yield return null;

            CLogger.Log("#skillvisualiser#Data loaded");
            build();
            yield return null;
            CLogger.Log("#skillvisualiser#Rendered");
            repaint();
            CLogger.Log("#skillvisualiser#Repainted");
            UpdateHighlight();
        }

        /// <summary>
        /// Gives a prebuilt node the same click behaviour that spawnSkill gives spawned nodes.
        /// </summary>
        void AddActionToButton(UIGesture gesture)
        {
            gesture.rootButton.onClick.AddListener(() =>
            {
                processGestureClick(gesture);
                gesture.Highlithed = false;
            });
        }

        /// <summary>
        /// Rebinds prebuilt parts to freshly loaded nodes by position: parts[i] to gestures[i] and
        /// childs[k] to childrens[k]. This is correct only when the scene's order matches the order
        /// LoadData produces.
        /// </summary>
        void Reconnect()
        {
            LoadData();
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] != null && gestures[i] != null)
                {

                    parts[i].gestureLeaf = gestures[i];
                    AddActionToButton(parts[i]);
                    for (int k = 0; k < parts[i].childs.Length; k++)
                    {
                        if (gestures[i].childrens[k] != null && parts[i].childs[k] != null)
                        {
                            parts[i].childs[k].gestureLeaf = gestures[i].childrens[k];
                            AddActionToButton(parts[i].childs[k]);
                        }
                    }
                }
            }
            repaint();
            UpdateHighlight();
            // Runs only after Reconnect, because it reads allSkils, which LoadData fills.
            CheckMinLevel();
        }

        /// <summary>
        /// Finds the highest levelToUnlock among gestures that are not unlocked by in-app purchase
        /// and that hold at least one owned trick (userData &gt; 0). If that is above the player's
        /// level, it reports the downgrade and raises TOTAL_SCORE. For example, an owned trick in a
        /// level-5 gesture while the level is 3 sends from 5 to 3 and sets the score to
        /// GetLevelScoreLimit(5) + 500.
        /// </summary>
        public void CheckMinLevel()
        {
            int maxLevel = 0;
            foreach (KeyValuePair<int, SkillGesture> skill in allSkils)
            {
                if (skill.Value.gesture.unlockedWithInApp())
                    continue;
                foreach (TrickInfo trickInfo in skill.Value.tricks)
                {
                    if (trickInfo.userData > 0)
                    {
                        maxLevel = Mathf.Max(maxLevel, skill.Value.gesture.levelToUnlock);
                        break;
                    }
                }
            }
            if (maxLevel > Info.GetLevel())
            {
                Debug.LogError("Level downgrade detected");
                Beldera.Gameserver.API.CustomEvent("level_downgrade_detected", new Dictionary<string, object>() { { "from", maxLevel }, { "to", Info.GetLevel() } });
                GameserverManager.LocalUser.UpdateStatistics(new Dictionary<string, int>() { { "TOTAL_SCORE", Info.GetLevelScoreLimit(maxLevel) + 500 } });
                repaintAll();
            }
        }

        [Inspect]
        public void EditorLoadData()
        {
            LoadData();
        }
        /// <summary>
        /// Builds the tree from the Gesture database. A one-digit number is a root, and a longer
        /// number is a child of the root named by its first digit. A child's parent must already
        /// have been added earlier in the iteration, otherwise the lookup throws, and a duplicate
        /// gesture number makes Add throw.
        /// </summary>
        public void LoadData()
        {
            Database<TrickInfo> tricks = JSONBaseManager.getDatabase<TrickInfo>();
            Database<Gesture> gestures = JSONBaseManager.getDatabase<Gesture>();
            allSkils = new Dictionary<int, SkillGesture>();
            Dictionary<int, SkillGesture> rootGestures = new Dictionary<int, SkillGesture>();
            foreach (KeyValuePair<int, Gesture> gesto in gestures.data)
            {
                // Digits of the gesture number, most significant first as used here: 23 gives [2,
                // 3], so only the first two digits affect parent and rotation.
                int[] allNumbers = Beldera.CaMath.intToDigits(gesto.Value.gesture);
                SkillGesture gestureLeaf = new SkillGesture();
                gestureLeaf.gesture = gesto.Value;
                allSkils.Add(gesto.Value.gesture, gestureLeaf);

                if (allNumbers.Length > 1)
                {
                    List<SkillGesture> tmp = new List<SkillGesture>(allSkils[allNumbers[0]].childrens);
                    tmp.Add(gestureLeaf);
                    allSkils[allNumbers[0]].childrens = tmp.ToArray();
                    gestureLeaf.parent = allSkils[allNumbers[0]];
                    // A child's angle is relative to its parent, set by its second digit: gesture
                    // 23 gets 90 - 3*45 = -45 degrees.
                    gestureLeaf.rotation = (90 - allNumbers[1] * 45);
                }
                else
                {
                    // Roots are spaced 45 degrees apart: gesture 1 gets 90, gesture 3 gets 0,
                    // gesture 5 gets -90.
                    gestureLeaf.rotation = (135 - gestureLeaf.gesture.gesture * 45);
                    rootGestures.Add(gesto.Value.gesture, gestureLeaf);
                }
            }

            //build tricks for skills
            foreach (KeyValuePair<int, TrickInfo> trick in tricks.data)
            {
                if (allSkils.ContainsKey(trick.Value.gesture))
                {
                    // Only tricks that are not similar to another trick (similarTo == -1) and are
                    // not allowed by default are listed and counted.
                    if (trick.Value.similarTo == -1 && !trick.Value.defaultAllowed)
                    {
                        allSkils[trick.Value.gesture].tricks.Add(trick.Value);
                    }
                }
                else
                {
                    CLogger.LogWarningFormat("#Skill# Gesture {0} for trick {1} doesn't exist.", trick.Value.gesture, trick.Value.name);
                }
            }

            // The field is qualified with this because the local database variable has the same
            // name.
            this.gestures = new SkillGesture[rootGestures.Count];
            rootGestures.Values.CopyTo(this.gestures, 0);
        }
        /// <summary>
        /// Destroys any existing parts with DestroyImmediate so it can also run from the inspector
        /// outside play mode, then spawns one part per root.
        /// </summary>
        [Inspect]
        public void build()
        {
            if (parts != null && parts.Length > 0)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    if (parts[i] != null)
                        DestroyImmediate(parts[i].gameObject);
                }
            }

            // The template is kept inactive and only serves as the source for Instantiate;
            // spawnSkill activates each copy.
            template.gameObject.SetActive(false);

            parts = new UIGesture[gestures.Length];
            for (int i = 0; i < gestures.Length; i++)
            {

                parts[i] = spawnSkill(gestures[i], leafParent);
            }
        }

        void lockedDialogueCancel()
        {

        }

        /// <summary>
        /// Opens the in-app list popup and expects at least two ProductConnectors in it. The first
        /// is bound to the product for this gesture and the second is only relabelled for unlocking
        /// all gestures. Any completed purchase repaints the tree, refreshes the hovered trick and
        /// closes the popup.
        /// </summary>
        void lockedDialogueConfirm(int gesture, UIGesture UI)
        {

            PopupWindow.instance.ShowPopup(inAppList, "Unlock gesture", false, (content) =>
            {
                ProductConnector[] connector = content.GetComponentsInChildren<ProductConnector>();
                connector[0].productId = inAppPurchasePrefixName + gesture;
                TMP_Text text = connector[0].GetComponentInChildren<TMP_Text>();

                // Text after '|' supplies the values for the {0}-style placeholders, comma
                // separated when there are several.
                text.SetTranslatedText("Unlock gesture {0}|" + gesture);

                connector[0].UpdateObject();

                text = connector[1].GetComponentInChildren<TMP_Text>();
                text.SetTranslatedText("Unlock all gestures");
                foreach (ProductConnector con in connector)
                {
                    con.onPurchaseComplete2.AddListener(() =>
                    {
                        repaintAll();
                        if (actualTrick != null)
                        {
                            hoverTrick(actualTrick.name);
                        }
                        PopupWindow.instance.Hide();
                    });
                }
            });
        }

        /// <summary>
        /// Moves one level up. From the trick list it first restores the header and gesture
        /// animations and hides the buy area, then, like the gesture state, opens the parent node
        /// or returns home for a root. At home it runs backToMenuAction and marks the view closed,
        /// so later presses do nothing.
        /// </summary>
        public void backButton()
        {
            if (state == TricksLayoutState.closed)
                return;
            if (state == TricksLayoutState.home)
            {
                backToMenuAction.Invoke();
                state = TricksLayoutState.closed;
            }
            else
            {


                if (state == TricksLayoutState.trickList)
                {
                    valAnimation.Invoke("headerShow");
                    valAnimation.Invoke("listHide");
                    valAnimation.Invoke("gestureCenter");
                    state = TricksLayoutState.gesture;
                    buyArea.gameObject.SetActive(false);
                }

                if (actualPart != null && actualPart.gestureLeaf.parent != null)
                {
                    processGestureClick(actualPart.gestureLeaf.parent.UI);
                }
                else
                {
                    showRoot();
                }
            }


        }
        /// <summary>
        /// Opens a node: the old path is hidden and the new one shown before actualPart changes,
        /// because hidePath needs the previous node. A node shows its trick list when it has no
        /// children or none of its children got a UI (all had zero tricks); otherwise its children
        /// are revealed.
        /// </summary>
        public void processGestureClick(UIGesture part)
        {
            hidePath(actualPart);
            showPath(part, 0);
            state = TricksLayoutState.gesture;
            actualPart = part;
            level = part.gestureLeaf.GetLevelsToRoot();

            bool tricksRender = part.gestureLeaf.childrens.Length == 0;

            if (!tricksRender)
            {
                tricksRender = true;
                for (int i = 0; i < part.gestureLeaf.childrens.Length; i++)
                {
                    if (part.gestureLeaf.childrens[i].UI != null)
                    {
                        tricksRender = false;
                        break;
                    }
                }
            }


            if (tricksRender)
            {
                tricksList.Empty();
                foreach (TrickInfo trick in part.gestureLeaf.tricks)
                {
                    // userData of 1 or more means owned, so the item shows purchasedText and the
                    // purchased colours; otherwise it shows the price. Choosing the item sets
                    // actualTrick and previews its terrain.
                    UIListItem litem = tricksList.Add(trick.name, (trick.userData >= 1 ? purchasedText : "^ {0}|" + trick.price), trick.userData <= 0 ? trickColor : purchasedTrickColor, trick.userData <= 0 ? trickColorText : purchasedTrickTextColor, icons.icons[trick.terrainIconIndex], new Action(() =>
                    {

                        actualTrick = TrickInfo.GetByName(trick.name);
                        Vector2[] terrain = trickPreview.getTerrainFromString(trick.setPreviewTerain ? trick.previewTerrain : trick.tutorialTerrainPattern);
                        trickPreview.previewTrick(trick.name, terrain);
                    }));

                    if (trick.name.Equals(trickNameInChallenge))
                        litem.svgImages[0].gameObject.SetActive(true);
                }
                valAnimation.Invoke("headerHide");
                valAnimation.Invoke("listShow");
                valAnimation.Invoke("gestureSmall");
                storedLocalPosition = transform.localPosition;
                state = TricksLayoutState.trickList;
                // Shifts the view by 42% of the button's offset toward the centre while the list
                // is shown; the children view below uses 75%.
                valAnimation.animator.addAnimation(transform, new LocalPostion(-transform.InverseTransformPoint(part.rootButton.transform.position) * 0.42f, false, false, false), animationDuration, null, 0f, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
            }
            else
            {
                playAnimationOnChilds(part, showAnimationName);
                valAnimation.animator.addAnimation(transform, new LocalPostion(-transform.InverseTransformPoint(part.rootButton.transform.position) * 0.75f, false, false, false), animationDuration, null, 0f, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
            }

        }

        /// <summary>
        /// Bolds the list item matching name, replacing any earlier one. When the selected trick is
        /// that item and is unowned, the price and buy area appear; otherwise the buy area hides
        /// and the tutorial finger shows the trick's gesture for hideFingerAfer seconds. actualPart
        /// must be set, since the lock state is always read at the end.
        /// </summary>
        public void hoverTrick(string name)
        {
            UIListItem hoveredItem = tricksList.GetItemContains(name, 0);


            if (hovered != null)
            {
                unhoverTrick();
            }

            if (hoveredItem != null)
            {

                hovered = hoveredItem;
                hovered.texts[0].fontStyle = FontStyles.Bold;
                if (actualTrick != null)
                {
                    Debug.Log(name + actualTrick.name + actualTrick.userData);
                    if (actualTrick.userData == 0 && actualTrick.name.Equals(name))
                    {

                        actualPrice.SetTranslatedText("^ " + actualTrick.price);
                        buyArea.gameObject.SetActive(true);
                    }
                    else
                    {
                        buyArea.gameObject.SetActive(false);
                        GuiTutorialFinger.Instance.showGesture(actualTrick.gesture, 0.3f);
                        Invoker.InvokeDelayed(() => { GuiTutorialFinger.Instance.disable(); }, hideFingerAfer, TimeType.RealTime);
                    }
                }
                else
                {
                    Debug.Log("actual trick is null");
                }

            }
            // A locked gesture shows the lock image instead of the buy text.
            buyText.SetActive(!actualPart.gestureLeaf.locked);
            lockImage.SetActive(actualPart.gestureLeaf.locked);

        }


        public void unhoverTrick()
        {
            if (hovered != null)
            {

                hovered.texts[0].fontStyle = FontStyles.Normal;
                hovered = null;
            }
        }

        void playAnimationOnChilds(UIGesture part, string animation)
        {

            for (int i = 0; i < part.childs.Length; i++)
            {
                if (part.childs[i] != null)
                    valAnimation.Invoke(animation, part.childs[i].transform);
            }
        }

        /// <summary>
        /// Shows the node and marks it and each ancestor as in the path, recursing up to the root.
        /// At the root every other root part is hidden. Because repaint runs at the end of each
        /// call, it runs once per level of the path.
        /// </summary>
        void showPath(UIGesture part, int color = 0)
        {
            valAnimation.Invoke(showAnimationName, part.transform);
            part.inPath = true;
            if (part.gestureLeaf.parent != null)
            {
                if (part.gestureLeaf.parent.UI != null)
                {
                    part.gestureLeaf.parent.UI.inPath = true;
                    showPath(part.gestureLeaf.parent.UI, ++color);
                }
            }
            else
            {
                for (int k = 0; k < parts.Length; k++)
                {
                    if (parts[k] != part && parts[k] != null)
                        valAnimation.Invoke(hideAnimationName, parts[k].transform);
                }
            }
            repaint();
        }

        /// <summary>
        /// The number is stored even when the tree is not loaded yet; AsyncLoad and Reconnect later
        /// apply it as a normal highlight.
        /// </summary>
        public void HighlightGesture(int gestureInt)
        {
            gestureToHighlight = gestureInt;
            if (gestures != null)
            {
                UpdateHighlight();
            }
        }

        public void HighlightGestureForChallenge(int gestureInt)
        {
            gestureToHighlight = gestureInt;
            if (gestures != null)
            {
                UpdateHighlight(true);
            }
        }

        /// <summary>
        /// Marks a root whose number equals the target or its first digit, and any of its children
        /// equal to the target. For 23, root 2 and child 23 are marked; for 3, only root 3 is. Only
        /// challenge mode clears marks on other roots, and a target of zero or less leaves all
        /// marks unchanged.
        /// </summary>
        void UpdateHighlight(bool asChallenge = false)
        {
            if (gestureToHighlight > 0)
            {
                int[] allNumbers = CaMath.intToDigits(gestureToHighlight);
                for (int i = 0; i < gestures.Length; i++)
                {
                    if (gestures[i].gesture.gesture == gestureToHighlight || gestures[i].gesture.gesture == allNumbers[0])
                    {
                        if (gestures[i].UI != null)
                        {
                            if (asChallenge)
                                gestures[i].UI.InChallenge = true;
                            else
                                gestures[i].UI.Highlithed = true;
                        }
                        for (int k = 0; gestures[i].childrens != null && k < gestures[i].childrens.Length; k++)
                        {
                            if (gestures[i].childrens[k].gesture.gesture == gestureToHighlight && gestures[i].childrens[k] != null && gestures[i].childrens[k].UI != null)
                            {
                                if (asChallenge)
                                    gestures[i].childrens[k].UI.InChallenge = true;
                                else
                                    gestures[i].childrens[k].UI.Highlithed = true;
                            }
                        }

                    }
                    else
                    {
                        if (gestures[i].UI != null)
                        {
                            if (asChallenge)
                                gestures[i].UI.InChallenge = false;
                        }
                        for (int k = 0; gestures[i].childrens != null && k < gestures[i].childrens.Length; k++)
                        {
                            if (gestures[i].childrens[k] != null && gestures[i].childrens[k].UI != null)
                            {
                                if (asChallenge)
                                    gestures[i].childrens[k].UI.InChallenge = false;
                            }
                        }

                    }
                }
            }
        }

        [Inspect]
        void UpdateChallengeHighlight()
        {

            UpdateHighlight(true);
        }

        /// <summary>
        /// Reproduces the player's navigation to a trick: it clicks the root button, then the
        /// matching child button for multi-digit gestures, then the trick's list item, each
        /// timeBetweenAutoNavigationClicks apart. With 0.3 s and gesture 23, the clicks come at 0,
        /// 0.3 and 0.6 s.
        /// </summary>
        public void AutoShowTrick(string trickName)
        {
            actualTrick = TrickInfo.GetByName(trickName);

            if (actualTrick == null)
                return;

            int[] allNumbers = Beldera.CaMath.intToDigits(actualTrick.gesture);
            Queue<UnityEngine.UI.Button> buttons = new Queue<UnityEngine.UI.Button>();
            for (int i = 0; i < gestures.Length; i++)
            {

                if (gestures[i].gesture.gesture == actualTrick.gesture || gestures[i].gesture.gesture == allNumbers[0])
                {
                    if (gestures[i].UI != null)
                    {
                        buttons.Enqueue(gestures[i].UI.rootButton);
                        for (int k = 0; allNumbers.Length > 1 && gestures[i].childrens != null && k < gestures[i].childrens.Length; k++)
                        {
                            if ( gestures[i].childrens[k] != null && gestures[i].childrens[k].gesture.gesture == actualTrick.gesture && gestures[i].childrens[k].UI != null)
                            {
                                buttons.Enqueue(gestures[i].childrens[k].UI.rootButton);
                                break;
                            }
                        }
                    }
                    // The search stops at the first matching root even when that root has no UI,
                    // in which case nothing is queued and the method returns.
                    break;
                }
            }
            if (buttons.Count == 0)
                return;
            float timer = 0f;
            while (buttons.Count != 0)
            {
                var button = buttons.Dequeue();
                Invoker.InvokeDelayed(() => { button.onClick.Invoke(); }, timer, TimeType.GameTime);
                timer += timeBetweenAutoNavigationClicks;
            }
            Invoker.InvokeDelayed(() =>
            {
                UIListItem hoveredItem = tricksList.GetItemContains(trickName, 0);
                if (hoveredItem != null)
                {
                    hoveredItem.buttons[0].onClick.Invoke();
                }
            }, timer, TimeType.GameTime);

        }
        /// <summary>
        /// Undoes showPath: it hides the node's children, clears inPath up to the root, and at the
        /// root hides every root part; processGestureClick then re-shows the new path.
        /// </summary>
        public void hidePath(UIGesture part)
        {
            if (part != null)
            {
                part.inPath = false;
                SkillGesture[] childs = part.gestureLeaf.childrens;
                for (int i = 0; i < childs.Length; i++)
                {
                    if (childs[i].UI != null)
                        valAnimation.Invoke(hideAnimationName, childs[i].UI.transform);
                }
                if (part.gestureLeaf.parent != null)
                {
                    part.gestureLeaf.parent.UI.inPath = false;
                    hidePath(part.gestureLeaf.parent.UI);
                }
                else
                {
                    for (int k = 0; k < parts.Length; k++)
                    {
                        if (parts[k] != null)
                            valAnimation.Invoke(hideAnimationName, parts[k].transform);
                    }
                }
            }
        }

        /// <summary>
        /// Returns to the home layout: it recentres the view, hides the current path, shows all
        /// root parts again and clears actualPart.
        /// </summary>
        public void showRoot()
        {
            level = 0;
            valAnimation.animator.addAnimation(transform, new LocalPostion(Vector3.zero, false, false, false), animationDuration, null, 0f, AnimatorCurve.SmoothestEaseInOut, TimeType.RealTime);
            hidePath(actualPart);
            for (int k = 0; k < parts.Length; k++)
            {
                if (parts[k] != null)
                    valAnimation.Invoke(showAnimationName, parts[k].transform, -1);

            }
            actualPart = null;
            state = TricksLayoutState.home;
        }

        /// <summary>
        /// For a locked gesture it offers an in-app unlock and states the missing points. For
        /// example, level 5 with a score limit of 10000 and a score of 7000 shows 3000 more points.
        /// Otherwise it asks to confirm the purchase and spends actualTrick.price.
        /// </summary>
        public void buyActualTrick()
        {
            if (actualTrick != null)
            {
                if (actualPart.gestureLeaf.locked)
                {

                    Confirmator.ConfirmationManager.instance.Confirm("Gesture is locked.", "You have to reach level {0}.\n Need {1} more points.|" + actualPart.gestureLeaf.gesture.levelToUnlock + "," + (Info.GetLevelScoreLimit(actualPart.gestureLeaf.gesture.levelToUnlock) - GameserverManager.LocalUser.GetStatistic("TOTAL_SCORE")), "Ok, I'll play more", "Unlock immediately", () =>
                    {
                        lockedDialogueConfirm(actualPart.gestureLeaf.gesture.gesture, actualPart);
                    }
                    , lockedDialogueCancel);
                }
                else
                {
                    Confirmator.ConfirmationManager.instance.Confirm(actualTrick.name, "Are you sure to buy {0}?|" + actualTrick.name, "Cancel", "Buy", () =>
                    {
                        // Only a successful MoneyManager.buy marks the trick as owned; afterwards
                        // the hovered item is recoloured and hoverTrick is rerun, which hides the
                        // buy area.
                        if (MoneyManager.buy(actualTrick.price))
                        {
                            actualTrick.userData = (1);
                            GestureTrickMapper.UpdateConditionPurchase();
                            if (hovered != null)
                            {

                                hovered.colors[0].color = purchasedTrickColor;
                                hovered.colors[1].color = purchasedTrickTextColor;
                                hovered.texts[1].SetTranslatedText(actualTrick.userData >= 1 ? purchasedText : "^ {0}|" + actualTrick.price);
                                hoverTrick(actualTrick.name);
                            }

                        }
                    },
                    () =>
                    {

                    });
                }
            }
        }

        /// <summary>
        /// Highlights the current challenge's trick gesture in challenge mode. A missing trick
        /// passes 0, which UpdateHighlight ignores.
        /// </summary>
        public void SetTrickByChallenge()
        {
            Challenge challenge = ChallengeManager.GetActualChallenge();
            if (challenge == null)
                return;
            trickNameInChallenge = challenge.Type.GetTrickPreviewName();
            TrickInfo trick = TrickInfo.GetByName(trickNameInChallenge);
            HighlightGestureForChallenge(trick == null ? 0 : trick.gesture);
        }
    }
}
