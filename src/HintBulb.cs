/*
 * Shows one hint each time the scene starts, cycling through the hint database with a counter
 * saved in PlayerPrefs. Start picks the entry, sets its translated text and schedules the timed
 * hide. Update ties the bulb's opacity to its vertical screen position. CheckAutoHide then turns
 * Update off and fades the bulb out.
 */
using Beldera.JSONBase;
using TMPro;
using UnityEngine;

public class HintBulb : MonoBehaviour
{
    public const string hintKey = "hintNumber";
    
    public CanvasGroup opacityGroup;
    public TMP_Text text;
    
    public float endAlphaPosition;
    public float autoHideAfter = 8;
    public float noHideEarlierThen = 3;

    private Hint currentHint;
    private RectTransform tr;
    private int hintNumber;

    public void Start()
    {
        tr = GetComponent<RectTransform>();
        Database<Hint> db = JSONBaseManager.getDatabase<Hint>();
        // The saved counter wraps by the hint count: with 5 hints, a stored 7 picks index 2, and 3
        // is saved for the next start.
        hintNumber = PlayerPrefs.GetInt(hintKey, 0) % db.getCount();
        
        int i = 0;
        foreach (var hintPair in db.data)
        {
            if (i == hintNumber)
            {
                currentHint = hintPair.Value;
                text.SetTranslatedText(currentHint.text);
            }

            i++;
        }
        
        PlayerPrefs.SetInt(hintKey, hintNumber + 1);
        
        // An autoHideAfter at or below 0.01 turns the timed hide off.
        if (autoHideAfter > 0.01f)
        {
            Invoke("CheckAutoHide", autoHideAfter);
        }
    }
    
    public float startAlphaPosition = 0.5f;

    public void CheckAutoHide()
    {
        if (gameObject.activeSelf)
        {
            // Disabling the component stops Update from overwriting alpha while the fade runs.
            enabled = false;
            ValueAnimator.ValAnimator.GetDefault().addAnimation(tr, new ValueAnimator.GroupOpacity(0), 1f, () => gameObject.SetActive(false), 1f, ValueAnimator.AnimatorCurve.EaseOut, TimeType.RealTime);
        }
    }

    public void Update()
    {
        // InverseLerp clamps to 0..1, so opacity is 0 at startAlphaPosition and 1 at
        // endAlphaPosition, both read as fractions of screen height.
        var f = Mathf.InverseLerp(startAlphaPosition, endAlphaPosition, tr.anchoredPosition.y / Screen.height);
        opacityGroup.alpha = f;
        
        if (f < 0.001 && Time.timeSinceLevelLoad > noHideEarlierThen) gameObject.SetActive(false);
    }
}
