// Stand-in for Rewired.ControllerMap (Rewired input library): a player's bindings for one device, a list of element
// maps each tying an element of that device to an action.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class ControllerMap
    {
        internal readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        internal ControllerMap(int id, ControllerType controllerType, int controllerId, int categoryId, int layoutId)
        {
            this.id = id;
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
        }

        internal int id { get; }
        internal int categoryId { get; }
        internal int layoutId { get; }
        public ControllerType controllerType { get; }
        // The id of the device the map is for (the joystick's id; 0 for the keyboard and the mouse).
        public int controllerId { get; }

        public ActionElementMap[] GetElementMaps()
        {
            return elementMaps.ToArray();
        }

        public ActionElementMap[] GetElementMapsWithAction(int actionId)
        {
            return elementMaps.FindAll(m => m.actionId == actionId).ToArray();
        }

        public ActionElementMap[] GetElementMapsWithAction(string actionName)
        {
            return GetElementMapsWithAction(ActionId(actionName));
        }

        // The first binding of the action, or null.
        public ActionElementMap GetFirstElementMapWithAction(string actionName)
        {
            int actionId = ActionId(actionName);
            return elementMaps.Find(m => m.actionId == actionId);
        }

        // The first binding of the action to a button, or null.
        public ActionElementMap GetFirstButtonMapWithAction(string actionName)
        {
            int actionId = ActionId(actionName);
            return elementMaps.Find(m => m.actionId == actionId && m.elementType == ControllerElementType.Button);
        }

        // True when something was removed.
        public bool DeleteElementMapsWithAction(int actionId)
        {
            return elementMaps.RemoveAll(m => m.actionId == actionId) > 0;
        }

        public bool DeleteElementMapsWithAction(string actionName)
        {
            return DeleteElementMapsWithAction(ActionId(actionName));
        }

        // Removes the binding with that ActionElementMap.id; true when it was there.
        public bool DeleteElementMap(int elementMapId)
        {
            return elementMaps.RemoveAll(m => m.id == elementMapId) > 0;
        }

        public void ClearElementMaps()
        {
            elementMaps.Clear();
        }

        // Binds a keyboard key; false on a map for another device or an unknown action.
        public bool CreateElementMap(int actionId, Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags)
        {
            if (controllerType != ControllerType.Keyboard) return false;
            return Add(actionId, (int)keyCode, null, axisContribution, AxisRange.Positive, false);
        }

        // Binds an element of the map's device by its id; false when the device has no such element or the action is unknown.
        public bool CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert = false)
        {
            return Add(actionId, elementIdentifierId, elementType, axisContribution, axisRange, invert);
        }

        // A whole-axis assignment binds the full axis; a one-direction one binds the element's positive side towards the pole.
        public bool CreateElementMap(ElementAssignment assignment)
        {
            ElementInfo e = Controller.FindElement(controllerType, assignment.elementIdentifierId);
            bool fullAxis = assignment.wholeAxis && e != null && e.type == ControllerElementType.Axis;
            return Add(assignment.actionId, assignment.elementIdentifierId, null, assignment.pole, fullAxis ? AxisRange.Full : AxisRange.Positive, assignment.invert);
        }

        // Like CreateElementMap, after removing what already binds that element to that action.
        public bool ReplaceOrCreateElementMap(ElementAssignment assignment)
        {
            elementMaps.RemoveAll(m => m.actionId == assignment.actionId && m.elementIdentifierId == assignment.elementIdentifierId);
            return CreateElementMap(assignment);
        }

        // elementType null takes the element's own type.
        internal bool Add(int actionId, int elementIdentifierId, ControllerElementType? elementType, Pole pole, AxisRange range, bool invert)
        {
            ElementInfo e = Controller.FindElement(controllerType, elementIdentifierId);
            if (e == null || ReInput.mapping.GetAction(actionId) == null) return false;
            elementMaps.Add(new ActionElementMap(controllerType, actionId, e, elementType ?? e.type, pole, range, invert));
            return true;
        }

        private static int ActionId(string actionName)
        {
            InputAction action = ReInput.mapping.GetAction(actionName);
            return action != null ? action.id : -1;
        }
    }
}
