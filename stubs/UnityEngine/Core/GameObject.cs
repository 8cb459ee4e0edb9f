// Stand-in for Unity's UnityEngine.GameObject: components, activation, tags, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformField;
        internal bool activeSelfField = true;
        internal bool activeCache;          // last known activeInHierarchy (messages fire when it changes)
        internal bool keepOnLoad;           // DontDestroyOnLoad
        internal bool suspended;            // being built by Instantiate: no messages yet
        string tagField = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            Engine.Register(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            transformField = rect ? new RectTransform() : new Transform();
            transformField.Attach(this);
            components.Add(transformField);
            activeCache = true;
        }

        public Transform transform => transformField;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => !destroyed && activeSelfField && (transformField.parentField == null || transformField.parentField.gameObject.activeInHierarchy);
        /// <summary>
        /// Any string is accepted as a tag here and null becomes "Untagged", unlike Unity, which
        /// throws for a tag not defined in the project.
        /// </summary>
        public string tag { get => tagField; set => tagField = value ?? "Untagged"; }
        /// <summary>
        /// Any int is kept here, unlike Unity, which only allows layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => tagField == tag;

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            Engine.RefreshActive(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (componentType == typeof(Transform)) return transformField;
            if (componentType == typeof(RectTransform))
            {
                if (!(transformField is RectTransform)) ReplaceTransform(new RectTransform());
                return transformField;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException("AddComponent: " + componentType + " is not a concrete Component type");
            foreach (var req in componentType.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            SerialRules.FillDefaults(c);
            components.Add(c);
            if (!suspended) Engine.ComponentAdded(c);
            return c;
        }

        internal void ReplaceTransform(Transform nt)
        {
            var old = transformField;
            nt.Attach(this);
            nt.CopyFrom(old);
            components[components.IndexOf(old)] = nt;
            transformField = nt;
            old.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
        internal Component GetComponentInChildren(Type type, bool includeInactive) => Collect(type, includeInactive, true).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Collect(typeof(T), false, false).Cast<T>().ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect(typeof(T), includeInactive, false).Cast<T>().ToArray();

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = transformField; t != null; t = t.parentField)
                if (t.gameObject.activeInHierarchy) { var c = t.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }
        IEnumerable<Component> Collect(Type type, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in transformField.children.ToArray())
                foreach (var c in child.gameObject.Collect(type, includeInactive, firstOnly)) yield return c;
        }

        // Find by name among active objects, or by "a/b" path ("/a/b" anchors at a root).
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                var parts = name.Trim('/').Split('/');
                foreach (var go in Engine.LiveObjects())
                {
                    if (!go.activeInHierarchy || go.name != parts[0]) continue;
                    if (rooted && go.transformField.parentField != null) continue;
                    var t = parts.Length == 1 ? go.transformField : go.transformField.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }
    }

    public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }
    public class UnityException : Exception { public UnityException() { } public UnityException(string message) : base(message) { } }
}
