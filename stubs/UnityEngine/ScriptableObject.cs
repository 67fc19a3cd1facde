// Stand-in for the Unity engine's ScriptableObject: a data object that gets Awake and OnEnable when made.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = Create(type);
            Wake(instance);
            return instance;
        }

        internal static ScriptableObject Create(Type type)
        {
            // An abstract type throws here, while Unity logs an error and returns null.
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            EngineLoop.assets.Add(instance);
            return instance;
        }

        internal static void Wake(ScriptableObject instance)
        {
            Messages.Send(instance, "Awake");
            Messages.Send(instance, "OnEnable");
        }
    }
}
