// Stand-in for the Unity engine's player loop: the work Unity does at the end of a frame, such as carrying out Destroy.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add((obj, Time.time + delay));
        }

        // Carries out every Destroy whose time has come.
        public static void EndOfFrame()
        {
            var due = pendingDestroys.FindAll(p => p.time <= Time.time);
            pendingDestroys.RemoveAll(p => p.time <= Time.time);
            foreach (var p in due) if (p.target) p.target.DestroyNow();
        }
    }
}
