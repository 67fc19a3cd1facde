/*
 * A serializable achievement definition with a key, name, description, step count (default 1) and
 * SVG icon.
 */
using SVGImporter;
using UnityEngine;

namespace Beldera.Gameserver.Model {
[System.Serializable]
public class Achievement {
	public string key;
	public string name;
	public string desc;
	public int    steps = 1;
	public SVGAsset icon;

	public override string ToString() {
		return key + " - " + name;
	}
}

}
