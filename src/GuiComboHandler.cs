/*
 * Displays trick scores as labels in a combo list and counts them into the level score. addScore
 * takes a pooled label, stacks combo labels one lineHeight apart and grows the list through the
 * shared animator. While localActive is set, calls are queued in waiting and released one per
 * false assignment to active. comboEnd then pops tm.lastCombo on a repeating invoke, scoring each
 * item and fading its label out, and finally sends the combo total to LevelStats or hides. Two
 * lists alternate, so a new combo can build while the old one animates away.
 */
using AdvancedInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;

public class GuiComboHandler : Singleton<GuiComboHandler>
{
    Animation anim;
    public string animationName;
    public string animationHideName;

    int score = 0;

    public TextEffect comboCounter;
    public TextEffect scoreCounter;

    public RectTransform objectToSend;
    public RectTransform comboList1;
    public RectTransform comboList2;
    RectTransform comboList;
    public TrickLabelManager labels;
    public float lineHeight;
    public float effectSpeed = 0.15f;

    public TrickManager tm;
    ValueAnimator.ValAnimator vAnimator;

    AnimationState lastState;

    TMP_Text trickNameGui;
    TMP_Text scoreGui;

    /// <summary>
    /// Holds objectToSend's anchorMin, anchorMax, offsetMin and offsetMax in that order;
    /// sendToScore fills it and sendEnd restores by these indices.
    /// </summary>
    Vector2[] cachedValues = new Vector2[4];

    /// <summary>
    /// Texts queued by updateCount; each delayed updateComboCount pops one, so they show in call
    /// order, while the speed used is whichever was set last.
    /// </summary>
    Queue<string> nextComboCount = new Queue<string>();
    float nextComboAnimaitonSpeed = 1f;

    /// <summary>
    /// Combo labels of the current combo, newest on top; its count gives each new label's row, and
    /// comboEnd replaces it with an empty stack.
    /// </summary>
    Stack<Transform> visuals = new Stack<Transform>();

    /// <summary>
    /// A deferred addScore call kept while localActive is set; a null comboItem means a plain name
    /// and bonus.
    /// </summary>
    public struct WaitingScore {

        public string name;
        public int bonus;
        public bool toCombo;
        public TrickManager.ComboItem comboItem;

        public WaitingScore(string name , int bonus, bool toCombo, TrickManager.ComboItem comboItem)
        {
            this.name = name;
            this.bonus = bonus;
            this.toCombo = toCombo;
            this.comboItem = comboItem;
        }
    }

    Queue<WaitingScore> waiting = new Queue<WaitingScore>(); 

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animation>();
        animationName = anim.clip.name;

        // Every animation below goes through this shared animator and runs in real time,
        // independent of the time scale.
        vAnimator = ValueAnimator.ValAnimator.GetById("gui");
        comboList = comboList1;
        universalText = GuiUpdatableText.getById("universal");
    }

    /// <summary>
    /// comboEnd swaps lists, so the next combo fills the other list while the finished one
    /// collapses.
    /// </summary>
    void switchList()
    {
        comboList = comboList == comboList1 ? comboList2 : comboList1;
    }

    void comboScroll()
    {
        // Grows the list's top offset to fit the combo plus two lines over twice comboMaxTime;
        // with 3 items and lineHeight 40 the target is (3 + 2) * 40 = 200.
        vAnimator.addAnimation(comboList,
           new ValueAnimator.Offset(
               new Vector2(0, 0 ),
               new Vector2(0, (tm.combo.Count + 2) * lineHeight)
               ),
           2 * tm.comboMaxTime,
           null,
           0,
           null,
           TimeType.RealTime);

    }

    [Inspect]
    public void show()
    {
        // The showed flag keeps a running show animation from restarting; only hide clears it.
        if (!showed)
        {
            anim[animationName].normalizedTime = 0;
            anim[animationName].speed = 1;
            objectToSend.gameObject.SetActive(true);
            anim.Play(animationName);
        }
        showed = true;
    }
    [Inspect]
    public void hide()
    {
        active = false;


        // With a combo count of 1 the hide animation is skipped, but the universal text is still
        // hidden.
        if (tm.lastComboCount != 1)
        {
            //start the animation
            
            anim[animationHideName].speed = 1;
            anim[animationHideName].normalizedTime = 0;

            anim.Play(animationHideName);
        }
        universalText.hideText(true);
        showed = false;
    }

    /// <summary>
    /// Adds the accumulated combo total to LevelStats and zeroes it, then fades objectToSend out
    /// over 0.3 s while moving its anchors to top centre; sendEnd runs when that ends.
    /// </summary>
    public void sendToScore()
    {
        Singleton<LevelStats>.Instance.AddScore(score);
        score = 0;

        
        // Saved before reparenting and animating, since the animation overwrites anchors and
        // offsets.
        cachedValues = new Vector2[] {
            objectToSend.anchorMin , objectToSend.anchorMax ,objectToSend.offsetMin,objectToSend.offsetMax
        };
        objectToSend.SetParent(labels.transform.parent);
        vAnimator.addAnimation(objectToSend,
          new ValueAnimator.MultiValue(new ValueAnimator.Value[] {
        new ValueAnimator.Offset(Vector2.zero,new Vector2(0,-25)),
        new ValueAnimator.TMPColor(new Color(1,1,1,0)),
         new ValueAnimator.Anchors(new Vector2(0.5f,1),new Vector2(0.5f,1))
          }),

          0.3f,
         sendEnd,
         1,
         null,
         TimeType.RealTime);
    }

    /// <summary>
    /// Undoes sendToScore's changes: parent, colour, active state and layout go back to what they
    /// were, and the score text returns to Combo.
    /// </summary>
    public void sendEnd()
    {

        objectToSend.SetParent(transform);
        hide();
        scoreCounter.setText("Combo");
            objectToSend.GetComponent<TMP_Text>().color = Color.white ;
        objectToSend.gameObject.SetActive(true);
        objectToSend.anchorMin = cachedValues[0];
            objectToSend.anchorMax = cachedValues[1];
            objectToSend.offsetMin = cachedValues[2];
            objectToSend.offsetMax = cachedValues[3];
    }
    /// <summary>
    /// The text is queued now but shown after delay; a later call made before an earlier one fires
    /// also changes the earlier one's speed.
    /// </summary>
    public void updateCount(int count,float delay , float animationSpeed)
    {
        nextComboCount.Enqueue("<b>" + count + "x");
        nextComboAnimaitonSpeed = animationSpeed;
        Invoke("updateComboCount", delay);
    }

    public void addToComboTotal(int score)
    {
        this.score += score;
        // Written straight to the text component, so the total appears without TextEffect's
        // animation.
        scoreCounter.GetComponent<TMP_Text>().text = this.score.ToString();
    }


    void updateComboCount()
    {
        comboCounter.setText(nextComboCount.Dequeue(),nextComboAnimaitonSpeed);
    }

    void Update()
    {
    }

    bool showed = false;

    RectTransform pos;

    Vector2 posToSet;
    GuiUpdatableText universalText;
    public bool localActive = false;
    public bool active {
        get
        {
            // Reads the universal text's flag when one was found at start, otherwise the local
            // flag.
            return universalText != null ? universalText.active : localActive;
        }

        set
        {
            // localActive is cleared before any replay so addScore shows the queued score instead
            // of queueing it again. Setting false releases just one waiting score and leaves the
            // universal text's flag as it is.
            localActive = value;

            if (universalText != null)
            {
                if (value)
                {
                    universalText.active = value;
                }
                else if (waiting.Count > 0)
                {
                    addScore(waiting.Dequeue());
                }
            }


        }
    }

    /// <summary>
    /// Queues the score while localActive is set; combo items go through the overload that stores
    /// the label on the item.
    /// </summary>
    public void addScore(WaitingScore score)
    {
        if (localActive)
        {
            waiting.Enqueue(score);
            return;
        }

        if (score.comboItem != null)
        {
            addScore(score.comboItem);
        } else
        {
            addScore(score.name, score.bonus, true, null);
        }
        
    }

    public void addScore(TrickManager.ComboItem score)
    {
        if (localActive)
        {
            waiting.Enqueue(new WaitingScore(score.name, score.score , true, score));
            return;
        }

        // The inner overload has already set visual on the item; this assigns the same object
        // again.
        score.visual = addScore(score.name, score.score,true,score);
    }

    /// <summary>
    /// Takes a pooled label, fills in name and bonus, places it in the current list and replays its
    /// animation from the start. A combo label is stacked below earlier ones, grows the list, dims
    /// older labels and hurries the previous label's animation. A non-combo label stays on the top
    /// row. Returns the label's object.
    /// </summary>
    GameObject addScore(string name, int bonus, bool toCombo = true, TrickManager.ComboItem item = null)
    {

        TrickLabel label = labels.get();
        GameObject visual = label.gameObject;

        if (item != null)
        {
            item.visual = visual;
        }
        
        label.trick.SetText(name);

        label.score.SetText("" + bonus);
        visual.transform.SetParent(comboList);

        RectTransform rect = visual.GetComponent<RectTransform>();
        Animation va = visual.GetComponent<Animation>();
        va.enabled = true;
        va[va.clip.name].normalizedTime = 0;

        va.Play(va.clip.name);
        if (toCombo)
        {

            // show runs from the second combo label on; the first label instead resets the list's
            // scale and top offset and fades the list in.
            if (visuals.Count > 0)
                show();

            if (visuals.Count == 0)
            {
                comboList.localScale = Vector3.one;
                comboList.offsetMax = Vector3.one;
                vAnimator.addAnimation(comboList,
                   new ValueAnimator.GroupOpacity( 1),
                   0.3f,
                   null,
                   0,
                   null,
                   TimeType.RealTime);

            }

            // Grows the list only when it is shorter than the rows needed; with 2 labels already
            // and lineHeight 40 the target is 3 * 40 = 120.
            if (comboList.offsetMax.y < (visuals.Count + 1) * lineHeight)
                vAnimator.addAnimation(comboList,
               new ValueAnimator.Offset(
                   new Vector2(0, 0),
                   new Vector2(0, (visuals.Count + 1) * lineHeight)
                   ),
               3 * effectSpeed,
               null,
               0,
               null,
               TimeType.RealTime);

            // After that growth finishes, comboScroll extends the list again from tm.combo's
            // count.
            Invoke("comboScroll", 3 * effectSpeed);

            Transform[] previous = visuals.ToArray();
            // Up to three earlier labels, newest first, fade to alpha 0.66, 0.33 and 0 over
            // comboMaxTime.
            for (int i = 0; i < previous.Length && i < 3; i++)
            {
                vAnimator.addAnimation(
                    previous[i],
                    new ValueAnimator.TMPColor(new Color(1, 1, 1, 0.66f - i * 0.33f)),
                    tm.comboMaxTime,
                    null,
                    0,
                    null,
                    TimeType.RealTime);
            }

            // The previous label's animation runs at triple speed; the new one plays at 1 for the
            // first combo item and at 2 after that.
            if (lastState != null)
                lastState.speed = 3f;
            lastState = va[va.clip.name];
            lastState.speed = tm.combo.Count == 0 ? 1 : 2;

            // Row n, where n labels came before, sits at y = -n * lineHeight, so the third label
            // is at -2 * lineHeight.
            rect.anchoredPosition = new Vector2(rect.localPosition.x, -visuals.Count * lineHeight);
            visuals.Push(visual.transform);
        }
        else {
            // A non-combo label is not pushed onto visuals, so it doesn't shift later rows.
            lastState = va[va.clip.name];
            lastState.speed = 1f;
            rect.anchoredPosition = new Vector2(rect.localPosition.x, 0);
        }
        return visual;
    }

    public void singleEnd()
    {
        active = false;
    }

    /// <summary>
    /// Collapses the list's offset to zero over effectSpeed per remaining item, clears visuals and
    /// starts popping every effectSpeed seconds. The list switch comes last, so new labels go to
    /// the other list while this one empties.
    /// </summary>
    public void comboEnd()
    {
        
        vAnimator.addAnimation(comboList,
               new ValueAnimator.Offset(
                   new Vector2(0, 0),
                   new Vector2(0, 0)
                   ),
               effectSpeed * tm.lastCombo.Count,
               null,
               0,
               null,
               TimeType.RealTime);
        
        visuals = new Stack<Transform>();
        InvokeRepeating("visualPoping", 0, effectSpeed);
        switchList();
    }

    /// <summary>
    /// Each tick pops one item. When tm.lastCombo is empty, the repeat stops and the result goes to
    /// score if the combo had more than one item; otherwise the handler hides.
    /// </summary>
    void visualPoping() {
        

            if (tm.lastCombo.Count == 0)
            {
                CancelInvoke("visualPoping");
                if (tm.lastComboCount > 1)
                {
                    sendToScore();
                }
                else {

                    hide();
                }
            return;
            }

            TrickManager.ComboItem item = tm.lastCombo.Pop();

            // Score is counted for every item, also one still queued with no label.
            if (tm.lastComboCount == 1)
            {
                Singleton<LevelStats>.Instance.AddScore(item.score);
            }
            else
            {
                // The multiplier counts from the bottom: with 3 items left, the popped one scores
                // 3 times its value, the next 2 times and the last once.
                addToComboTotal((tm.lastCombo.Count + 1) * item.score);
            }

            if (item.visual != null)
            {
                // Moved out of the list so it no longer follows the list's collapsing offset.
                item.visual.transform.SetParent(comboList.parent);


                // Runs when the fly-out ends: it rewinds and disables the label's animation and
                // hides its texts. The object itself stays in place for reuse.
                System.Action del = delegate {
                    Animation curVis = item.visual.GetComponent<Animation>();
                    curVis[curVis.clip.name].normalizedTime = 0;
                    curVis.Stop();
                    curVis.enabled = false;

                    TrickLabel label = item.visual.GetComponent<TrickLabel>();
                    label.trick.enabled = false;
                    label.score.enabled = false;
                };

                // A single trick fades, shrinks its font to zero and anchors at top centre; a
                // combo item fades and anchors at the left edge, 0.6 up.
                if (tm.lastComboCount == 1)
                {

                    vAnimator.addAnimation(item.visual.transform,
                     new ValueAnimator.MultiValue(new ValueAnimator.Value[] {
                     new ValueAnimator.Offset(Vector2.zero,new Vector2(0,-25)),
                     new ValueAnimator.TMPColor(new Color(1,1,1,0)),
                     new ValueAnimator.TMPFontSize(0),
                         new ValueAnimator.Anchors(new Vector2(0.5f,1),new Vector2(0.5f,1))
                     }),
                     effectSpeed,
                     del,
                     1,
                     null,
                     TimeType.RealTime
                     );
                }
                else
                {
                    vAnimator.addAnimation(item.visual.transform,
                      new ValueAnimator.MultiValue(new ValueAnimator.Value[] {
                        new ValueAnimator.Offset(new Vector2(25,0),new Vector2(0,-25)),
                        new ValueAnimator.TMPColor(new Color(1,1,1,0)),
                       new ValueAnimator.Anchors(new Vector2(0,0.6f),new Vector2(0,0.6f))
                        }),
                      effectSpeed,
                      del,
                      1,
                      null,
                      TimeType.RealTime
                      );


                    
                }

                // Stack order puts the next item to pop first, so up to four remaining labels
                // brighten to alpha 1, 0.75, 0.5 and 0.25.
                TrickManager.ComboItem[] upper = tm.lastCombo.ToArray();
                for (int i = 0; i < upper.Length && i < 4; i++)
                {
                    // An item still queued has no label to brighten.
                    if (upper[i].visual == null) continue;
                    vAnimator.addAnimation(upper[i].visual.transform,
                    new ValueAnimator.TMPColor(new Color(1, 1, 1, 1f - i * 0.25f)),
                    effectSpeed,
                    null,
                    0,
                    null,
                    TimeType.RealTime);
                }
            }
        
    }

    public void comboHide()
    {
        
    }
}
