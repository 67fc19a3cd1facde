/*
 * Changes a Text label with a roll animation. setText stores the new string and fires the
 * Animator's trigger, and the label is written on a later frame once visualUpdate is set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文字变更，产生翻滚
/// </summary>
public class GuiTextUpdateRoll : TextEffect<Text>
{
    public bool visualUpdate = false;
    public string textValue = string.Empty;
    private Animator animator;

    // Use this for initialization
    void Start()
    {
        text = GetComponent<Text>();
        animator = GetComponent<Animator>();
    }
    // Update is called once per frame
    void Update()
    {
        if (visualUpdate)
        {
            text.text = textValue;
            visualUpdate = false;
        }
    }

    public override void setText(string newText)
    {
        // Repeating the same string is ignored, so the roll plays only on a real change.
        if (newText != textValue)
        {
            textValue = newText;
            animator.SetTrigger("animate");
        }
    }
}
