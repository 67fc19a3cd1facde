// Stand-in for the Unity engine's Resources: reads src/Resources as copied next to the program.
// Text files load as TextAsset; a ScriptableObject type is made from a JSON file of its serialized fields, and a
// component type as a prefab that holds the component, its fields read the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public override string ToString() { return content; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); } }

        internal static void Clear() { loaded.Clear(); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            // An asset is one object, whatever type it is asked for as; text is the file's other face.
            var key = (typeof(ScriptableObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) ? "asset:" : "text:") + path;
            Object asset;
            if (loaded.TryGetValue(key, out asset) && asset != null) return type.IsInstanceOfType(asset) ? asset : null;
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
            if (file == null) return null;
            return Make(file, type, path, key);
        }

        public static Object[] LoadAll(string path, Type type)
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir).Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), type))
                .Where(o => o != null).Distinct().ToArray();
        }

        static Object Make(string file, Type type, string path, string key)
        {
            var text = File.ReadAllText(file);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // An asset of a derived type names it, as "$type" in its JSON.
                var named = Newtonsoft.Json.Linq.JObject.Parse(text)["$type"];
                if (named != null) type = Type.GetType((string)named, true);
                var instance = ScriptableObject.Create(type);
                instance.name = Path.GetFileName(path);
                // Registered before its fields are read, so a reference inside the asset to itself finds it.
                loaded[key] = instance;
                Serialization.Populate(text, instance);
                ScriptableObject.Wake(instance);
                return instance;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // A prefab whose root holds the component, with its fields from the JSON.
                var component = EngineLoop.NewPrefab(Path.GetFileName(path)).AddComponent(type);
                loaded[key] = component;
                Serialization.Populate(text, component);
                return component;
            }
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            var textAsset = new TextAsset(text) { name = Path.GetFileName(path) };
            loaded[key] = textAsset;
            return textAsset;
        }
    }
}
