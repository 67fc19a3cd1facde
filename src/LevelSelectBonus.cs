/*
 * A bonus row whose hovered flag shows a white overlay at alpha 0.2, or 0 when off. Its plus icon
 * scales toward plusSize at 10 units per second.
 */
using Store;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectBonus : MonoBehaviour {
	public bool hovered {
		get {
			return _hovered;
		}
		set {
			_hovered = value;
			Color to = Color.white;
			to.a = hovered ? 0.2f : 0;
			hover.color = to;
		}
	}

	public Image hover;
	public Text levelName;
	public Text count;
	public Button addBtn;

	public Transform plus;

	bool _hovered = false;

	public int id;

	public float plusSize = 1f;

	void Start() {
		Color to = Color.white;
		to.a = 0;
		hover.color = to;
		// Reapplies any hovered value set before Start ran.
		hovered = _hovered;
	}

	void Update() {
		if (plus.localScale.x != plusSize) {
			float to = Mathf.MoveTowards(plus.localScale.x, plusSize, Time.deltaTime * 10);
			plus.localScale = new Vector3(to, to, to);
		}
	}
}
