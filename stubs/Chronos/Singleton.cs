// Stand-in for Chronos.Singleton<T> (Chronos time-control library): the one component of its type, found or created on first use.
using UnityEngine;

namespace Chronos
{
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T current;

        public static T instance
        {
            get
            {
                if (!current)
                {
                    foreach (T found in GameObject.FindObjectsOfType<T>()) { current = found; break; }
                    if (!current) current = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return current;
            }
        }

        protected virtual void Awake()
        {
            if (!current) current = (T)this;
        }
    }
}
