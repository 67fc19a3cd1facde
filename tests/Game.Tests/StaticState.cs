using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
    /// <summary>
    /// The game's static fields as a new process starts with them, so one test process can play several runs:
    /// values are put back, and the empty collections and the game's own objects they were made with are made again.
    /// </summary>
    static class StaticState
    {
        static List<KeyValuePair<FieldInfo, object>> initial;

        public static void Restore()
        {
            if (initial == null)
            {
                initial = new List<KeyValuePair<FieldInfo, object>>();
                foreach (var type in typeof(Levels.GameInitializer).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsLiteral) initial.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
                }
            }
            foreach (var pair in initial)
            {
                var value = pair.Value;
                var type = value == null ? null : value.GetType();
                bool emptyCollection = value is System.Collections.IEnumerable && !(value is string) && !(value is Array)
                    && !((System.Collections.IEnumerable)value).GetEnumerator().MoveNext();
                bool gameObject = type != null && type.Assembly == typeof(Levels.GameInitializer).Assembly && !type.IsValueType;
                if ((emptyCollection || gameObject) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    value = Activator.CreateInstance(type, true);
                pair.Key.SetValue(null, value);
            }
        }
    }
}
