// Stand-in for UnityEngine.Object (Unity engine): names, Unity's null test (true once destroyed), Instantiate, FindObjectsOfType, Destroy and DontDestroyOnLoad.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;
        private readonly int instanceId = ++nextInstanceId;
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public int GetInstanceID() { return instanceId; }

        /// <summary>
        /// Gives the name alone, unlike Unity, whose ToString adds the object's type in brackets
        /// after the name.
        /// </summary>
        public override string ToString() { return name; }

        private static bool IsAlive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static implicit operator bool(Object o) { return IsAlive(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aliveA = IsAlive(a), aliveB = IsAlive(b);
            if (!aliveA || !aliveB) return aliveA == aliveB;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }

        public override int GetHashCode() { return instanceId; }

        // Unity destroys at the end of the current frame; a positive delay waits that many seconds first.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsAlive(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { if (IsAlive(obj)) obj.DestroyNow(); }

        internal virtual void DestroyNow() { destroyed = true; }

        // Copies of the object (a GameObject with its children and components; a component copies its GameObject), see Cloner.
        public static T Instantiate<T>(T original) where T : Object { return Cloner.Instantiate(original, null, true, null, null); }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent, true, position, rotation);
        }

        /// <summary>
        /// Only components are searched, so asking for GameObject finds nothing in this stub,
        /// unlike Unity, which finds active GameObjects too.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keptOnLoad = true;
        }
    }
}
