/*
 * Connects an event type chosen in the inspector to a UnityEvent. While the component is enabled,
 * Invoke is subscribed as a parameterless handler for that type, and each dispatch fires every
 * listener of action. The inspector attributes limit the choice to getAllEventsSerialised.
 */
using UnityEngine;
using AdvancedInspector;
using System.Collections;
using UnityEngine.Events;
using PridaVia;

public class LevelOperationsListener : MonoBehaviour
{
    [Inspect]
    [Restrict("getTypes")]
    [Expandable(false)]
    public SerializableSystemType eventName;

    private IList getTypes()
    {
         
        return LevelOperations.getAllEventsSerialised();
    }
    public UnityEvent action=new UnityEvent();

    public void OnEnable()
    {
        if (eventName.SystemType == null)
        {
            Debug.LogErrorFormat("Event isn't selected on object {0}", name);
            return;
        }
        UnityEngine.Singleton<LevelOperations, UnityEngine.DestroyOnLoad>.Instance.subscribe(eventName.SystemType, Invoke);
    }
    public void OnDisable()
    {
        if (eventName.SystemType != null)
        {
            // Passing Invoke makes a new delegate, which still matches the stored one because
            // delegate equality compares target and method.
            LevelOperations.Unsubscribe(eventName.SystemType, Invoke);
        }
    }

    public void Invoke()
    {    
       CLogger.LogFormat("#level operations# invoking {0} {2} operation/s on {1} ", eventName.Name, gameObject.name, action.GetPersistentEventCount());
        action.Invoke();
    }
}
