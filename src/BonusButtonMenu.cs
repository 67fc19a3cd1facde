using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bonus slot of the level select. It holds the store id of the bonus put in it, -1 when empty,
/// and shows that bonus's icon; hovered marks the slot the next picked bonus goes into.
/// </summary>
public class BonusButtonMenu : MonoBehaviour {
	public Image icon;
	public Image hover;

	int _id = -1;
	bool _hovered;

	public int id {
		get {
			return _id;
		}
		set {
			_id = value;
			icon.sprite = value == -1 ? null : Store.StoreManager.Instance.getProduct(value).icon;
			icon.enabled = value != -1;
		}
	}

	public bool hovered {
		get {
			return _hovered;
		}
		set {
			_hovered = value;
			hover.enabled = value;
		}
	}

	public void empty() {
		id = -1;
	}
}
