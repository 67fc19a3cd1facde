/*
 * Changes a blur amount on this object's own material instance with the arrow keys, clamped to 0
 * through 20, and shows the current value on screen.
 */
using UnityEngine;

public class BlurControl : MonoBehaviour
{
    private float value;

    // Use this for initialization
    void Start()
    {
        value = 0.0f;
        this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            // Grows by one unit per second while held, so going from 0 to 20 takes about twenty
            // seconds.
            value += Time.deltaTime;
            if (value > 20)
                value = 20;
            this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            // The value is at most 20 here, so the modulo leaves it unchanged before the clamp at
            // 0.
            value = (value - Time.deltaTime) % 20;
            if (value < 0)
                value = 0;
            this.transform.GetComponent<Renderer>().material.SetFloat("_blurSizeXY", value);
        }

    }

    void OnGUI()
    {
        GUI.TextArea(new Rect(10, 10, 200, 50), "Press the 'Up' and 'Down' arrows \nto interact with the blur plane\nCurrent value: " + value);
    }
}
