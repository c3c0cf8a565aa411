// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags and layers of an object in the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keptOnLoad;

        public GameObject() : this("New Game Object") { }

        // As in Unity, a Transform subtype among the types (RectTransform) takes the place of the plain Transform.
        public GameObject(string name, params Type[] components) : this(name, Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform), true)
        {
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        // A bare object with only its transform, nothing woken (Instantiate fills it in).
        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            activeSelfValue = active;
            transform = (Transform)Activator.CreateInstance(transformType, true);
            transform.owner = this;
            this.components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        private int layerValue;

        // Unity refuses a layer outside 0..31 (such as NameToLayer's -1 for an unknown name) and keeps the old one.
        public int layer
        {
            get { return layerValue; }
            set
            {
                if (value < 0 || value > 31) Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                else layerValue = value;
            }
        }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy { get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public bool CompareTag(string value) { return tag == value; }

        // The first active object with that tag, or null.
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined simply finds nothing here and gives null, whereas Unity
            // throws a UnityException for it.
            foreach (GameObject go in all)
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
            if (!value && parentActive) Lifecycle.Deactivate(this);
            activeSelfValue = value;
            if (value && parentActive) Lifecycle.Activate(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { r.m_Type0, r.m_Type1 })
                    if (needed != null && typeof(Component).IsAssignableFrom(needed) && GetComponent(needed) == null) AddComponent(needed);
            // A RectTransform added to an object takes the place of its Transform, as in Unity.
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                ReplaceTransform(type);
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            if (activeInHierarchy) Lifecycle.Wake(c);
            return c;
        }

        private void ReplaceTransform(Type type)
        {
            Transform old = transform, t = (Transform)Activator.CreateInstance(type, true);
            t.owner = this;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t.parentTransform = old.parentTransform;
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = t;
            foreach (Transform child in old.children)
            {
                child.parentTransform = t;
                t.children.Add(child);
            }
            components[components.IndexOf(old)] = t;
            transform = t;
            old.destroyed = true;
            if (activeInHierarchy) Lifecycle.Wake(t);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too in this stub; Unity's GetComponentInParent without
            // includeInactive returns only components on active objects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null && (!(found is Object o) || o)) return found;
            }
            return default(T);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Lifecycle.Deactivate(this);
            // OnDisable has been sent: marked inactive, the children and components below do not send it again.
            activeSelfValue = false;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
            transform.SetParent(null);
            transform.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }
    }
}
