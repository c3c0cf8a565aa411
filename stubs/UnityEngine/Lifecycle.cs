// Stand-in for the Unity engine's script messages: finds and calls Awake, OnEnable and the other message methods, private ones included, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // While a scene builder runs, components wait here and wake once the whole scene is built, as a loaded scene does.
        private static List<Component> deferred;
        private static HashSet<Component> deferredSet;

        // The most derived method of that name taking argCount parameters, else a parameterless one.
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            if (!cache.TryGetValue((type, name, argCount), out MethodInfo found))
            {
                found = FindDeclared(type, name, argCount) ?? (argCount > 0 ? FindDeclared(type, name, 0) : null);
                cache[(type, name, argCount)] = found;
            }
            return found;
        }

        private static MethodInfo FindDeclared(Type type, string name, int argCount)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && !m.IsGenericMethod && m.GetParameters().Length == argCount) return m;
            return null;
        }

        // Calls the message; an exception is logged and the caller goes on, as in Unity.
        internal static object Send(Component target, string name, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), name, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (deferred != null && !c.awoken)
            {
                if (deferredSet.Add(c)) deferred.Add(c);
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                PlayerLoop.Register(c);
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Wake(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        // Coroutines end when their object is deactivated, as in Unity (disabling the script alone does not end them).
        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.enabled && c.awoken) Send(c, "OnDisable");
                if (c is MonoBehaviour mb) PlayerLoop.StopCoroutines(mb, null);
            }
        }

        // Runs build with waking held back, then wakes what it made (Awake and OnEnable) in the order it was made.
        internal static void BuildDeferred(Action build)
        {
            List<Component> outer = deferred;
            HashSet<Component> outerSet = deferredSet;
            deferred = new List<Component>();
            deferredSet = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            List<Component> made = deferred;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                deferred = outer;
                deferredSet = outerSet;
            }
            foreach (Component c in made)
                if (!c.destroyed && !c.awoken && c.gameObject.activeInHierarchy) Wake(c);
        }
    }
}
