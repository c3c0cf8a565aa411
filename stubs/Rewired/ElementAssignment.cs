// Stand-in for Rewired.ElementAssignment (Rewired input library): a binding to make, an element of the map's device
// and an action, either as a whole axis (with invert) or in one direction (pole).
namespace Rewired
{
    public struct ElementAssignment
    {
        internal readonly int elementIdentifierId;
        internal readonly int actionId;
        internal readonly bool wholeAxis;
        internal readonly Pole pole;
        internal readonly bool invert;

        // A whole-axis binding.
        public ElementAssignment(int elementIdentifierId, int actionId, bool invert)
        {
            this.elementIdentifierId = elementIdentifierId;
            this.actionId = actionId;
            this.invert = invert;
            wholeAxis = true;
            pole = Pole.Positive;
        }

        // A one-direction binding: a button, or half of an axis, driving the action towards pole.
        public ElementAssignment(int elementIdentifierId, int actionId, Pole axisContribution)
        {
            this.elementIdentifierId = elementIdentifierId;
            this.actionId = actionId;
            pole = axisContribution;
            wholeAxis = false;
            invert = false;
        }
    }
}
