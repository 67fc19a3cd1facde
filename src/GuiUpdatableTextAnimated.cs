/*
 * Replaces the plain text swap of GuiUpdatableText with ValAnimator fades and scaling. It runs
 * only one show or hide at a time. While animating is set, new command sets wait in
 * waitingCommnad. animEnd, invoked duration seconds after each start, either starts the next
 * queued set or clears the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Beldera;
using UnityEngine;
using UnityEngine.UI;
using ValueAnimator;
				using TMPro;

public class GuiUpdatableTextAnimated : GuiUpdatableText {
    private ValAnimator anim;
    public bool animating = false;
    public float duration = 0.5f;

    /// <summary>
    /// Commands in waiting for animator.
    /// </summary>
    Queue<CommandContainer> waitingCommnad = new Queue<CommandContainer>();
    /// <summary>
    /// Groups commands that have to start together when dequeued.
    /// </summary>
    private class CommandContainer {
        public ValAnimator.Command[] commands;
        public CommandContainer(params ValAnimator.Command[] commands) {
            this.commands = commands;
        }
    }
    // Use this for initialization
    public new void Start() {
        base.Start();
        anim = ValAnimator.GetById("gui");
    }

    private void animEnd() {
        if (waitingCommnad.Count == 0) {
            animating = false;
        }
        else {
            CommandContainer comCont = waitingCommnad.Dequeue();
            for (int i = 0; i < comCont.commands.Length; i++) {
                anim.addAnimation(comCont.commands[i]);
            }
            // Re-arms itself, so queued sets run one after another, each given duration seconds.
            Invoke("animEnd", duration);
        }
    }
    /// <summary>
    /// Apperance animation.
    /// </summary>
    /// <param name="text">Text to be shown.</param>
    protected override void showTextVisual(string text) {
        // Passed as the color command's callback, so the new string is set when that command ends
        // rather than at once.
        Action textUpdate = () => {
            languageExtension.SetTranslatedText(this.text, text);
        };
        ValAnimator.Command commColor = new ValAnimator.Command(this.transform, new TMPColor(new Color(1, 1, 1, 1)), duration * 0.5f, textUpdate, 0, null, TimeType.RealTime);
        // The scale lasts ten times duration (5 seconds by default) and outlasts the half-second
        // slot animEnd allows.
        ValAnimator.Command commScale = new ValAnimator.Command(this.transform, new Scale(new Vector3(1.2f, 1.2f, 1.2f)), 10 * duration, null, 0, null, TimeType.RealTime);
        if (animating) {
            waitingCommnad.Enqueue(new CommandContainer(commColor, commScale));
        }
        else {
            // Alpha is cleared only on this path, so the fade-in starts from invisible.
            this.text.color = new Color(this.text.color.r, this.text.color.g, this.text.color.b, 0);
            Invoke("animEnd", duration);
            anim.addAnimation(commColor);
            anim.addAnimation(commScale);
            animating = true;
        }
    }

    /// <summary>
    /// Only clears the text; the timer armed with the hide ends it, so animEnd runs once per hide.
    /// </summary>
    private void deleteText() {
        languageExtension.SetTranslatedText(text, string.Empty);
    }
    /// <summary>
    /// Disappearance animation. 
    /// </summary>
    protected override void hideTextVisual() {
        // One command fades to alpha 0 and restores scale 1 in half of duration, then clears the
        // text.
        ValAnimator.Command commColorScale = new ValAnimator.Command(this.transform, new MultiValue(new TMPColor(new Color(1, 1, 1, 0)), new Scale(new Vector3(1, 1, 1))), duration * 0.5f, deleteText, 1, null, TimeType.RealTime);
        if (animating) {
            waitingCommnad.Enqueue(new CommandContainer(commColorScale));
        }
        else {
            animating = true;
            Invoke("animEnd", duration);
            anim.addAnimation(commColorScale);
        }
    }
}
