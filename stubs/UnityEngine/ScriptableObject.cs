// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data object outside the scene; CreateInstance calls Awake then OnEnable as Unity does.
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            T so = (T)Activator.CreateInstance(typeof(T), true);
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            Send("Awake");
            Send("OnEnable");
        }

        private void Send(string message)
        {
            MethodInfo m = Lifecycle.Find(GetType(), message, 0);
            if (m == null) return;
            try
            {
                m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
