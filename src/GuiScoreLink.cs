/*
 * Shows the level score, starting at 0 and redrawing from LevelStats on each ScoreUpdated.
 */
using UnityEngine;

public class GuiScoreLink : MonoBehaviour {


    public TextEffect animator;

	// Use this for initialization
	void Start () {
        Singleton<LevelOperations>.Instance.subscribe<ScoreUpdated>(setScore);
        animator.setText("0");
	}
	
	void setScore() {
        animator.setText("" + Singleton<LevelStats>.Instance.score);
    }
}
