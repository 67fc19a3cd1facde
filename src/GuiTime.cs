/*
 * Once a second, shows the level's elapsed time as minutes and two-digit seconds.
 */
using UnityEngine;

public class GuiTime : MonoBehaviour {
    public TextEffect text;

    // Use this for initialization
    void Start()
    {
        text = GetComponent<TextEffect>();
        InvokeRepeating("UpdateTime", 0.5f, 1.0f);
    }

    void UpdateTime()
    {
        float s = Singleton<LevelStats>.Instance.time;
        // 125.7 s truncates to 125, giving 2 minutes and 5 seconds, shown as 2:05.
        int seconds = (int)s%60;
        int minutes = (int)s / 60;
        text.setText(string.Format("{0:0}:{1:00}", minutes, seconds));
    }
}
