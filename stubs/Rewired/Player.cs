// Stand-in for Rewired.Player (Rewired input library): one player's actions (the values the host sets, read by
// GetAxis/GetButton/GetButtonDown, else what the player's devices give through its controller maps) and the devices
// and controller maps assigned to that player.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private readonly Dictionary<int, InputValue> actions = new Dictionary<int, InputValue>();

        internal Player(int id, string name, string descriptiveName)
        {
            this.id = id;
            this.name = name;
            this.descriptiveName = descriptiveName;
            controllers = new ControllerHelper(this);
        }

        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public ControllerHelper controllers { get; }

        // -1..1: the value the host set, else the mapped devices' (0 for an action never set, or an unknown name).
        public float GetAxis(string actionName)
        {
            InputValue v = Find(actionName, false);
            return v != null && v.pressed ? v.value : Mapped(actionName, false);
        }

        // True while the action's value is not 0.
        public bool GetButton(string actionName)
        {
            return GetAxis(actionName) != 0f;
        }

        // True only in the frame the press took effect.
        public bool GetButtonDown(string actionName)
        {
            InputValue v = Find(actionName, false);
            if (v != null && v.pressed) return v.pressedThisFrame;
            return Mapped(actionName, false) != 0f && Mapped(actionName, true) == 0f;
        }

        // What the elements bound to the action in the player's maps give now (or in the frame before): the largest push
        // wins. A full axis gives its value, a button or half an axis drives the action towards its pole; invert flips it.
        private float Mapped(string actionName, bool before)
        {
            InputAction action = ReInput.mapping.GetAction(actionName);
            float best = 0f;
            if (action == null) return best;
            foreach (ControllerMap map in controllers.maps.GetAllMaps())
            {
                Controller device = controllers.Find(map.controllerType, map.controllerId);
                if (device == null) continue;
                foreach (ActionElementMap m in map.elementMaps)
                {
                    if (m.actionId != action.id) continue;
                    float v = device.Value(m.elementIdentifierId, before), c = v;
                    if (m.axisRange != AxisRange.Full || m.elementType != ControllerElementType.Axis)
                    {
                        c = Mathf.Max(m.axisRange == AxisRange.Negative ? -v : v, 0f) * (m.axisContribution == Pole.Negative ? -1f : 1f);
                    }
                    if (m.invert) c = -c;
                    if (Mathf.Abs(c) > Mathf.Abs(best)) best = c;
                }
            }
            return best;
        }

        // For the host: presses (true) or releases (false) an action, e.g. "A" or "Start", from the next frame on.
        public void SetButton(string actionName, bool down)
        {
            Find(actionName, true).Set(down ? 1f : 0f);
        }

        // For the host: moves an axis action, e.g. "Left Stick X", to value (clamped to -1..1), from the next frame on.
        public void SetAxis(string actionName, float value)
        {
            Find(actionName, true).Set(Mathf.Clamp(value, -1f, 1f));
        }

        private InputValue Find(string actionName, bool create)
        {
            InputAction action = ReInput.mapping.GetAction(actionName);
            if (action == null)
            {
                if (create) throw new ArgumentException("No Rewired action named " + actionName);
                return null;
            }
            if (!actions.TryGetValue(action.id, out InputValue v) && create) actions[action.id] = v = new InputValue();
            return v;
        }

        // The devices assigned to a player. Every player has the keyboard and the mouse; joysticks are assigned one by one.
        public class ControllerHelper
        {
            internal readonly Player player;
            internal readonly List<Joystick> joysticks = new List<Joystick>();

            internal ControllerHelper(Player player)
            {
                this.player = player;
                maps = new MapHelper(this);
                polling = new PollingHelper(this);
            }

            public MapHelper maps { get; }
            public PollingHelper polling { get; }
            public bool excludeFromControllerAutoAssignment { get; set; }
            public int joystickCount { get { return joysticks.Count; } }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
            public Keyboard Keyboard { get { return ReInput.controllers.keyboard; } }

            // Assigns the joystick and gives the player a map for it (the saved one, else the default).
            public void AddController(Joystick joystick, bool removeFromOtherPlayers)
            {
                if (joystick == null) throw new ArgumentNullException(nameof(joystick));
                if (removeFromOtherPlayers)
                    foreach (Player other in ReInput.players.AllPlayers)
                        if (other != player) other.controllers.RemoveJoystick(joystick);
                if (joysticks.Contains(joystick)) return;
                joysticks.Add(joystick);
                maps.AddMap(ControllerType.Joystick, joystick.id, true);
            }

            public void AddController(ControllerType controllerType, int controllerId, bool removeFromOtherPlayers)
            {
                if (controllerType == ControllerType.Joystick) AddController(ReInput.controllers.GetJoystick(controllerId), removeFromOtherPlayers);
                else if (!maps.GetAllMaps(controllerType).Any()) maps.AddMap(controllerType, 0, true);
            }

            // Unassigns the devices of that type, with their maps.
            public void ClearControllersOfType(ControllerType controllerType)
            {
                if (controllerType == ControllerType.Joystick) joysticks.Clear();
                maps.RemoveMaps(controllerType, null);
            }

            public void ClearAllControllers()
            {
                ClearControllersOfType(ControllerType.Joystick);
                ClearControllersOfType(ControllerType.Keyboard);
                ClearControllersOfType(ControllerType.Mouse);
            }

            internal void RemoveJoystick(Joystick joystick)
            {
                if (joysticks.Remove(joystick)) maps.RemoveMaps(ControllerType.Joystick, joystick.id);
            }

            // The device of that type and id if the player has it, else null.
            internal Controller Find(ControllerType controllerType, int controllerId)
            {
                switch (controllerType)
                {
                    case ControllerType.Joystick: return joysticks.Find(j => j.id == controllerId);
                    case ControllerType.Keyboard: return controllerId == 0 ? ReInput.controllers.keyboard : null;
                    default: return controllerId == 0 ? ReInput.controllers.Mouse : null;
                }
            }

            public class MapHelper
            {
                private readonly ControllerHelper owner;
                private readonly List<ControllerMap> list = new List<ControllerMap>();
                private int nextMapId;

                internal MapHelper(ControllerHelper owner)
                {
                    this.owner = owner;
                }

                public IEnumerable<ControllerMap> GetAllMaps()
                {
                    return list.ToArray();
                }

                public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType)
                {
                    return list.FindAll(m => m.controllerType == controllerType);
                }

                public IList<ControllerMap> GetMaps(ControllerType controllerType, int controllerId)
                {
                    return list.FindAll(m => m.controllerType == controllerType && m.controllerId == controllerId);
                }

                // The map with that id for the device, or null.
                public ControllerMap GetMap(ControllerType controllerType, int controllerId, int mapId)
                {
                    return list.Find(m => m.controllerType == controllerType && m.controllerId == controllerId && m.id == mapId);
                }

                // Replaces the player's maps of that type with the default ones (one per assigned joystick for joysticks).
                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    RemoveMaps(controllerType, null);
                    if (controllerType == ControllerType.Joystick)
                    {
                        foreach (Joystick j in owner.joysticks) AddMap(controllerType, j.id, false);
                    }
                    else
                    {
                        AddMap(controllerType, 0, false);
                    }
                }

                public void AddEmptyMap(ControllerType controllerType, int controllerId, int categoryId, int layoutId)
                {
                    list.Add(new ControllerMap(nextMapId++, controllerType, controllerId, categoryId, layoutId));
                }

                // Adds a map for the device filled from the saved bindings (when useSaved and some were saved), else the defaults.
                internal void AddMap(ControllerType controllerType, int controllerId, bool useSaved)
                {
                    var map = new ControllerMap(nextMapId++, controllerType, controllerId, 0, 0);
                    if (!useSaved || !ReInput.userDataStore.Restore(owner.player.id, map)) DefaultMaps.Fill(map, owner.player.id);
                    list.Add(map);
                }

                // controllerId null removes the maps of every device of the type.
                internal void RemoveMaps(ControllerType controllerType, int? controllerId)
                {
                    list.RemoveAll(m => m.controllerType == controllerType && (controllerId == null || m.controllerId == controllerId));
                }
            }

            // Polls only the player's own devices.
            public class PollingHelper
            {
                private readonly ControllerHelper owner;

                internal PollingHelper(ControllerHelper owner)
                {
                    this.owner = owner;
                }

                // The first element of that device pressed this frame (axes count when pushed off 0).
                public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType controllerType, int controllerId)
                {
                    Controller c = owner.Find(controllerType, controllerId);
                    return c != null ? c.Poll(true, false) : default(ControllerPollingInfo);
                }

                public ControllerPollingInfo PollControllerForFirstButtonDown(ControllerType controllerType, int controllerId)
                {
                    Controller c = owner.Find(controllerType, controllerId);
                    return c != null ? c.Poll(true, true) : default(ControllerPollingInfo);
                }
            }
        }
    }
}
