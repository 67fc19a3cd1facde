/*
 * Debug overlay that persists across scene loads and offers buttons for three fullscreen 60 Hz
 * resolutions. It shows screen, camera and dpi readings plus a scale relative to the widest screen
 * width recorded in PlayerPrefs.
 */
using UnityEngine;

public class DebugResolution : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {

        DontDestroyOnLoad(this);
	}

    public void setResolution(int width, int height)
    {
        // Records the largest screen width seen before switching, which the scale label later
        // divides by.
        PlayerPrefs.SetInt("width", Mathf.Max(PlayerPrefs.GetInt("width", 0), Screen.width));
        PlayerPrefs.Save();
        // In portrait the requested pair is swapped, so 1280x720 becomes 720x1280.
        if (Screen.width > Screen.height)
            Screen.SetResolution(width, height, true, 60);
        else
            Screen.SetResolution(height, width, true, 60);
        Camera c = Camera.main;
        if(c!=null)
        {
            c.gameObject.SetActive(false);
            // Turning the main camera off and on runs its disable and enable handlers again.
            c.gameObject.SetActive(true); 
        }
    }

    
	void OnGUI()
    {
        if(GUI.Button(new Rect(10, 10, 200, 50), "640x360"))
        {
            setResolution(640, 360);
        }
        if (GUI.Button(new Rect(10, 60, 200, 50), "1280x720"))
        {
            setResolution(1280, 720);
        }
        if (GUI.Button(new Rect(10, 110, 200, 50), "1920x1080"))
        {
            setResolution(1920, 1080);
        }
        GUI.Label(new Rect(10, 160, 200, 50), Screen.currentResolution.width + "resolution");
        GUI.Label(new Rect(10, 210, 200, 50), Screen.width + " screen");
        GUI.Label(new Rect(10, 260, 200, 50), Camera.main.pixelWidth + " camera");
        GUI.Label(new Rect(10, 310, 200, 50), Screen.dpi + " dpi");

        GUI.Label(new Rect(10, 400, 200, 20), PlayerPrefs.GetInt("width", 0) + " prefs");
        int maxWidth = Mathf.Max(PlayerPrefs.GetInt("width", 0), Screen.width);
        // Current width over the recorded maximum: a 1280 screen after a recorded 1920 shows
        // 0.667.
        GUI.Label(new Rect(10, 450, 200, 20), (float)Screen.width/(float)maxWidth + " scale");
    }
}
