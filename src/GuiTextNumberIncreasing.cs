/*
 * Animates a Text label that counts from startValue toward an integer target. setText parses the
 * target and restarts the count, and Update then eases the shown number toward it until they
 * match.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GuiTextNumberIncreasing : TextEffect<Text>
{
    public float speed = 1;
    //true if the number is animating
    public bool updating;

    public int startValue = 0;
    private float value;
    private int number;
   
    void Start()
    {
        text = GetComponent<Text>();
        value = startValue;
    }
   
    void Update()
    {
        if(updating)
        {
            // Each frame closes a fraction of the gap, using unscaled time so it also runs while
            // paused: for a gap of 100, speed 1 and a 0.02 s frame, it moves 2.
            value = Mathf.Lerp(value, number, Time.unscaledDeltaTime * speed);
            text.text = string.Empty + (Mathf.RoundToInt(value));
            
            // Lerp only approaches the target, so the count stops once the rounded value reaches
            // it.
            if( Mathf.RoundToInt(value) == number)
                updating = false;
        }
    }

    public override void setText(string newText)
    {
        // int.Parse throws on text that is not an integer.
        number = (int.Parse(newText));
        value = startValue;
        updating = true;
    }
    
    public void resetAnimation()
    {
        value = startValue;
        text.text = string.Empty + value;
        updating = true;
    }
}
