/*
 * Fires the configured event once on each frame the chosen key goes down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class KeyAction : MonoBehaviour
{
    public KeyCode key;
    public UnityEvent action = new UnityEvent();

    public void Start()
    {
    }

    public void Update()
    {
        if (Input.GetKeyDown(key))
        {
            action.Invoke();
        }
    }
}
