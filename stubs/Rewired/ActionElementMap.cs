// Stand-in for Rewired.ActionElementMap (Rewired input library): one binding in a controller map, an element bound to
// an action with a direction (pole), a range and an invert flag.
using UnityEngine;

namespace Rewired
{
    public class ActionElementMap
    {
        private static int nextId;

        internal ActionElementMap(ControllerType controllerType, int actionId, ElementInfo element, ControllerElementType elementType, Pole axisContribution, AxisRange axisRange, bool invert)
        {
            id = nextId++;
            this.actionId = actionId;
            elementIdentifierId = element.id;
            elementIdentifierName = element.name;
            elementIndex = element.index;
            this.elementType = elementType;
            this.axisContribution = axisContribution;
            this.axisRange = axisRange;
            this.invert = invert;
            keyCode = controllerType == ControllerType.Keyboard ? (KeyCode)element.id : default(KeyCode);
        }

        // Unique among all bindings; ControllerMap.DeleteElementMap takes it.
        public int id { get; }
        public int actionId { get; }
        public int elementIdentifierId { get; }
        public string elementIdentifierName { get; }
        public int elementIndex { get; }
        public ControllerElementType elementType { get; }
        public Pole axisContribution { get; }
        public AxisRange axisRange { get; }
        public bool invert { get; set; }
        // The key of a keyboard binding; default(KeyCode) for other devices.
        public KeyCode keyCode { get; }

        public AxisType axisType
        {
            get
            {
                if (elementType != ControllerElementType.Axis) return AxisType.None;
                return axisRange == AxisRange.Full ? AxisType.Normal : AxisType.Split;
            }
        }
    }
}
