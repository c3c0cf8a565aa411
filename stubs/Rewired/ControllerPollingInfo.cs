// Stand-in for Rewired.ControllerPollingInfo (Rewired input library): what a poll found, the device and the element;
// success is false (and the rest empty) when nothing was found.
using UnityEngine;

namespace Rewired
{
    public struct ControllerPollingInfo
    {
        internal ControllerPollingInfo(Controller controller, ElementInfo element, Pole pole)
        {
            success = true;
            controllerType = controller.type;
            controllerId = controller.id;
            controllerName = controller.name;
            elementIdentifierId = element.id;
            elementIdentifierName = element.name;
            elementIndex = element.index;
            elementType = element.type;
            axisPole = pole;
            keyboardKey = controller is Keyboard ? (KeyCode)element.id : default(KeyCode);
        }

        public bool success { get; }
        public ControllerType controllerType { get; }
        public int controllerId { get; }
        public string controllerName { get; }
        public int elementIdentifierId { get; }
        public string elementIdentifierName { get; }
        public int elementIndex { get; }
        public ControllerElementType elementType { get; }
        // The direction the element was pushed: Negative for an axis below 0, otherwise Positive.
        public Pole axisPole { get; }
        // The key, when the element is a keyboard key.
        public KeyCode keyboardKey { get; }
    }
}
