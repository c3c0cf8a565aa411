// Part of the Rewired stand-in (Rewired input library): a value that the host sets. As with UnityEngine.Input, a change
// takes effect from the next frame the player loop runs (Time.frameCount + 1), and a press counts as "down" in that one frame.
using UnityEngine;

namespace Rewired
{
    internal class InputValue
    {
        private float before;
        private float after;
        private int changeFrame = int.MinValue;

        public void Set(float value)
        {
            // A change still waiting for its frame is replaced; an earlier one has become the value in effect.
            if (Time.frameCount >= changeFrame) before = after;
            after = value;
            changeFrame = Time.frameCount + 1;
        }

        public float value { get { return Time.frameCount >= changeFrame ? after : before; } }

        // The value in the frame before this one.
        public float previous { get { return Time.frameCount > changeFrame ? after : before; } }

        public bool pressed { get { return value != 0f; } }

        public bool pressedThisFrame { get { return Time.frameCount == changeFrame && after != 0f && before == 0f; } }
    }
}
