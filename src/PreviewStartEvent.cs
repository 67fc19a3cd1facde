/*
 * A UnityEvent that passes one string and is serializable, so its listeners can be set in the
 * inspector.
 */
using AdvancedInspector;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class PreviewStartEvent : UnityEvent<string>
{
}
