// Stand-in for Chronos.Timekeeper (Chronos time-control library): holds the global clocks by key.
using UnityEngine;

namespace Chronos
{
    public class Timekeeper : Singleton<Timekeeper>
    {
        // The global clock with that key among this object's clocks; the scene always holds one, so a missing key is added.
        public GlobalClock Clock(string key)
        {
            foreach (GlobalClock c in GetComponents<GlobalClock>()) if (c.key == key) return c;
            GlobalClock added = gameObject.AddComponent<GlobalClock>();
            added.key = key;
            return added;
        }
    }
}
