/*
 * Keeps a ScrollRect drifting by driving its velocity toward pps every frame. It also tracks the
 * lowest normalized position reached and pushes the view back down whenever it rises above both
 * that low point and startOnly.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class GuiAutoScroller : MonoBehaviour
{
    public int pps = 40;
    private ScrollRect sr;
    public bool reset;
    public bool setOnStart;
    public float resetValue = 1f;
    public float resetMinValue = 1f;

    float minVal = 1f;
    private void Start()
    {
        sr = GetComponent<ScrollRect>();
        minVal = resetValue;
    }

    public void SetOnStart()
    {
        // setOnStart makes Update run this once: it jumps to resetValue and restarts the tracked
        // minimum from resetMinValue.
        minVal = resetMinValue;
        sr.verticalNormalizedPosition = resetValue;

        setOnStart = false;
    }

    public float startOnly = 1f;
    // Update is called once per frame
    void Update()
    {
        if(reset)
        {
            minVal = resetValue;
            reset = false;
        }

        if(setOnStart)
        {
            SetOnStart();
        }

        // minVal only ever decreases here; reset raises it back to resetValue.
        minVal = minVal > sr.verticalNormalizedPosition ? sr.verticalNormalizedPosition : minVal;
        //if top reached, push to lower values posible
        if (sr.verticalNormalizedPosition > minVal && sr.verticalNormalizedPosition > startOnly)
            sr.verticalNormalizedPosition = Mathf.Max(minVal,startOnly);
        // Eases velocity toward (0, pps) at rate 10 per second, so a changed pps takes effect over
        // a few frames.
        sr.velocity = Vector2.Lerp( sr.velocity, new Vector2(0, pps), 10 * Time.deltaTime);
    }
}
