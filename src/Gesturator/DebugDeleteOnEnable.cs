/*
 * Destroys its GameObject as soon as it is enabled outside the editor, so it lives only in editor
 * runs.
 */
using UnityEngine;

namespace Gesturator
{
  public class DebugDeleteOnEnable : MonoBehaviour
  {
    [SerializeField] private int number;

    void OnEnable()
    {
      if (Application.isEditor == false)
        DestroyImmediate(gameObject);
    }
  }
}
