/*
 * On start, adds one to the gameCount pref directly through PlayerPrefs, outside DataStore.
 */
using UnityEngine;
using SyleMex;

public class Test : MonoBehaviour {

  void Start () {
    var value = PlayerPrefs.GetInt(StoredInt.gameCount.ToString());
    PlayerPrefs.SetInt(StoredInt.gameCount.ToString(), value + 1);
  }

  void Update () {

  }
}
