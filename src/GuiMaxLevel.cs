/*
 * Shows the highest floor reached plus offset, redrawing on each MaxFloorIncreased and drawing
 * floor 0 at start.
 */
using UnityEngine;

public class GuiMaxLevel : MonoBehaviour {


    public TextEffect text;
    public int offset;

	void Start () {
        Singleton<LevelOperations>.Instance.subscribe<MaxFloorIncreased>(Change);
        MaxFloorIncreased v = new MaxFloorIncreased();
        v.floor = 0;
        Change(v);
	}
	

	void Change(MaxFloorIncreased level)
    {
        
        // Both branches give the same digits; zero is just written literally, so floor -2 with
        // offset 2 shows 0.
        text.setText(level.floor + offset != 0? "" + (level.floor+offset) : "0");
    }

    /// <summary>
    /// The subscription would otherwise outlive this object.
    /// </summary>
    void OnDestroy()
    {
        LevelOperations.Unsubscribe<MaxFloorIncreased>(Change);
    }
}
