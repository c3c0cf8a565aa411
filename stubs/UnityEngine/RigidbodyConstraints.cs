// Stand-in for UnityEngine.RigidbodyConstraints (Unity engine): the axes along and about which a Rigidbody may not move.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePositionZ = 4,
        FreezeRotationX = 8,
        FreezeRotationY = 16,
        FreezeRotationZ = 32,
        FreezeAll = 63
    }
}
