// Part of the engine stand-in: calls script messages (Awake, Start, Update, ...) by name through
// reflection, whatever their access modifier, on the most derived class that declares them; of two
// overloads, the one without a parameter, as Invoke needs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!cache.TryGetValue(type, out byName)) cache[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo method;
            if (byName.TryGetValue(name, out method)) return method;
            for (var t = type; t != null && method == null; t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && (method == null || m.GetParameters().Length == 0)) method = m;
            return byName[name] = method;
        }

        /// <summary>Calls the message if the target declares it; an exception is logged, as the engine does.</summary>
        internal static object Send(Object target, string name, params object[] args)
        {
            var method = Find(target.GetType(), name);
            if (method == null) return null;
            var parameters = method.GetParameters().Length == 0 ? null : args.Length == 1 ? args : new object[] { null };
            try
            {
                return method.Invoke(target, parameters);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
