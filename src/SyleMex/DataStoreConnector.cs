/*
 * Gives scene objects an instance method that wipes all prefs through DataStore.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SyleMex
{
  public class DataStoreConnector : MonoBehaviour
  {
    public void DeleteAll()
    {
      DataStore.DeleteAll();
    }
  }
}
