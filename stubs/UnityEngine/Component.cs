// Stand-in for UnityEngine.Component and Behaviour (Unity engine): scripts attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        /// <summary>
        /// A tag that is not defined just gives false here, while Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string value) { return owner.tag == value; }
        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Here a Transform takes its whole object with it, unlike Unity, which refuses to
            // destroy a Transform and logs an error.
            if (this is Transform) { owner.DestroyNow(); return; }
            if (owner.activeInHierarchy && this is Behaviour b && b.enabled && awoken) Lifecycle.Send(this, "OnDisable");
            if (awoken) Lifecycle.Send(this, "OnDestroy");
            destroyed = true;
            owner.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (awoken && !destroyed && gameObject.activeInHierarchy) Lifecycle.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
    }
}
