// Stand-in for the Unity engine's GameObject: components, activation, tags, layers and lookup by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        bool active = true;

        /// <summary>
        /// Any string can be stored as the tag here, while Unity throws when a tag that is not
        /// defined is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            sceneData = SceneManager.creationScene;
            all.Add(this);
            transform = new Transform();
            Attach(transform);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components) AddComponent(type);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !active || sceneData == null) return false;
                var parent = transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            EngineLoop.ActivationChanged(this, was);
        }

        /// <summary>
        /// CompareTag here is a plain string comparison, so a tag that is not defined simply gives
        /// false, while Unity also logs an error for it.
        /// </summary>
        public bool CompareTag(string other) { return tag == other; }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        internal void MoveToScene(SceneData target)
        {
            sceneData = target;
            foreach (var child in transform.children) child.gameObject.MoveToScene(target);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) { return AddComponent(type, true); }

        internal Component AddComponent(Type type, bool addRequired)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(transform) ? transform : ReplaceTransform(type);
            if (addRequired)
                foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in new[] { required.type, required.type2 })
                        if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            EngineLoop.ComponentAdded(component);
            return component;
        }

        /// <summary>A RectTransform takes the place of the plain Transform, as in the engine.</summary>
        Transform ReplaceTransform(Type type)
        {
            var old = transform;
            var replacement = (Transform)Activator.CreateInstance(type, true);
            replacement.gameObject = this;
            replacement.localPosition = old.localPosition;
            replacement.localRotation = old.localRotation;
            replacement.localScale = old.localScale;
            components[components.IndexOf(old)] = replacement;
            transform = replacement;
            old.TakeOver(replacement);
            old.destroyed = true;
            return replacement;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return GetComponentsInChildren<Component>(includeInactive).Where(type.IsInstanceOfType).ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>Finds an active GameObject by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            // A leading '/' leaves an empty first name that no parent can match, so "/Root/Child"
            // finds nothing here, while Unity reads a leading '/' as requiring the first name to
            // be a root object.
            var path = name.Split('/');
            foreach (var go in all.ToArray())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                var t = go.transform;
                bool fits = true;
                for (int i = path.Length - 2; i >= 0 && fits; i--)
                {
                    t = t.parent;
                    fits = t != null && t.name == path[i];
                }
                if (fits) return go;
            }
            return null;
        }
    }
}
