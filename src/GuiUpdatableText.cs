using System;
using System.Collections;
using System.Collections.Generic;
using Beldera;
using UnityEngine;
using AdvancedInspector;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Text slot looked up by id. A new message replaces the current one, queues behind it or is
/// dropped, depending on priority.
/// </summary>
[RequireComponent(typeof(TMP_Text))]
/// <summary>
/// Displaying text messages.
/// </summary>
public class GuiUpdatableText : MonoBehaviour {
    /// <summary>
    /// Message with text and time to hide text when imediately showed.
    /// </summary>
    public class Message {
        public string text;
        /// <summary>
        /// 0 keeps the message until it is hidden explicitly.
        /// </summary>
        public float hideAfter;
        public Message(string text, float hideAfter = 0) {
            this.text = text;
            this.hideAfter = hideAfter;
        }
    }
    private static Dictionary<string, GuiUpdatableText> instances = new Dictionary<string, GuiUpdatableText>();
    protected TMP_Text text;
    /// <summary>
    /// Id of this message. So it can be overriten by programmator using central text gate.
    /// </summary>
    public string id;
    /// <summary>
    /// True if currently visible.
    /// </summary>
    public bool active = false;
    [Group("test")]
    public MessagePriority testPriority;
    [Group("test")]
    public string testText;
    /// <summary>
    /// Messages with low priority that arrived when somtehing was already showing.
    /// </summary>
    Queue<Message> waitingMessages = new Queue<Message>();
    [Group("test")]
    public float testTime = 1;

    /// <summary>
    /// Add to instances.
    /// </summary>
    void OnEnable() {
        // Objects with an empty id are never registered.
        if (id != string.Empty) {
            //Recreate dictionary because of advanced inspector scene changers.
            if (instances == null) {
                instances = new Dictionary<string, GuiUpdatableText>();
            }
            else {
                // One destroyed entry discards the whole map; live objects register again only on
                // their next OnEnable.
                foreach (var kvp in instances) {
                    if (kvp.Value == null) {
                        instances = new Dictionary<string, GuiUpdatableText>();
                        break;
                    }
                }

            }
            // The last enabled object with a given id wins.
            if (instances.ContainsKey(id)) {
                instances.Remove(id);
            }
            instances.Add(id, this);
        }
    }

    /// <summary>
    /// Get a text object by its id.
    /// </summary>
    /// <param name="id">Id assigned to a text object.</param>
    /// <returns></returns>
    public static GuiUpdatableText getById(string id) {
        // Throws rather than returning null for an unknown id.
        if (instances.ContainsKey(id)) {
            return instances[id];
        }
        else {
            throw new Exception("GuiUpdatableText with id " + id + "not found");
        }
    }

    [Inspect]
    [Group("test")]
    public void test() {
        showText(testText, testPriority, testTime);
    }

    public void showText(string text, MessagePriority priority, float displayTime = 0) {
        // Shows when idle or on Overwrite, cancelling any pending hide. Wait queues the message
        // while busy; other priorities are dropped.
        if (!active || (active && priority == MessagePriority.Overwrite)) {
            CancelInvoke("hideTextWithVisual");
            showTextVisual(text);
            // Zero time leaves the text up until hideText is called.
            if (!Mathf.Approximately(displayTime, 0)) {
                Invoke("hideTextWithVisual", displayTime);
            }
            active = true;
        }
        else if (priority == MessagePriority.Wait) {
            waitingMessages.Enqueue(new Message(text, displayTime));
        }
        //Ignore otherwise.
    }
    /// <summary>
    /// Hide text invokely after delay but whole time with the appropriate visual animation.
    /// </summary>
    /// <param name="delay">Seconds before hiding.</param>
    public void hideText(float delay) {
        Invoke("hideTextWithVisual", delay);
    }
    /// <summary>
    /// Hide text invokely with the appropriate visual animation.
    /// </summary>
    public void hideTextWithVisual() {
        hideText(true);
    }
    /// <summary>
    /// Hide the text. If false don't hide visually just change the active status.
    /// </summary>
    /// <param name="visual"></param>
    public void hideText(bool visual) {
        if (visual) {
            hideTextVisual();
        }
        // Cleared before dequeuing so the next message takes the show branch; queued messages
        // appear one at a time in arrival order.
        active = false;
        if (waitingMessages.Count>0) {
            Message nextMessage = waitingMessages.Dequeue();
            showText(nextMessage.text, MessagePriority.Wait, nextMessage.hideAfter);
        }

    }

    /// <summary>
    /// Apperance animation.
    /// </summary>
    /// <param name="text">Text to be shown.</param>
    protected virtual void showTextVisual(string text) {
        languageExtension.SetTranslatedText(this.text, text);
    }
    /// <summary>
    /// Disappearance animation. 
    /// </summary>
    protected virtual void hideTextVisual() {
        languageExtension.SetTranslatedText(text, string.Empty);
    }
    // Use this for initialization
    public void Start() {
        text = GetComponent<TMP_Text>();
    }
    // Update is called once per frame
    void Update() {

    }
}
