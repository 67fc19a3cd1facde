using TMPro;
using UnityEngine;

/// <summary>
/// A text effect on a TextMesh Pro text of the same object. With a speed, the object's own
/// animation clip (if any) plays again from the start at that speed.
/// </summary>
[RequireComponent(typeof(TMP_Text))]
public class GuiTextTMP : TextEffect<TMP_Text>
{
    public override void setText(string newText)
    {
        if (text == null)
        {
            text = GetComponent<TMP_Text>();
        }
        text.text = newText;
    }

    public override void setText(string newText, float speed)
    {
        setText(newText);
        Animation anim = GetComponent<Animation>();
        if (anim != null && anim.clip != null)
        {
            AnimationState state = anim[anim.clip.name];
            state.speed = speed;
            state.normalizedTime = 0;
            anim.Play(anim.clip.name);
        }
    }
}
