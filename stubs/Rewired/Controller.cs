// Stand-in for Rewired.Controller, Joystick, Keyboard and Mouse (Rewired input library): input devices, their elements
// (axes and buttons, each with an id and a name) and the element values that polling reads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    // One axis or button of a kind of device. Every device of a kind has the same elements.
    internal class ElementInfo
    {
        public int id;
        public string name;
        public ControllerElementType type;
        public int index;   // position among the device's axes, or among its buttons

        // Axes first, then buttons, numbered in order.
        public static ElementInfo[] Layout(string[] axes, string[] buttons)
        {
            var list = new List<ElementInfo>();
            for (int i = 0; i < axes.Length; i++) list.Add(new ElementInfo { id = list.Count, name = axes[i], type = ControllerElementType.Axis, index = i });
            for (int i = 0; i < buttons.Length; i++) list.Add(new ElementInfo { id = list.Count, name = buttons[i], type = ControllerElementType.Button, index = i });
            return list.ToArray();
        }
    }

    public class Controller
    {
        private readonly ElementInfo[] layout;
        private readonly InputValue[] values;

        internal Controller(ControllerType type, int id, string name, ElementInfo[] layout)
        {
            this.type = type;
            this.id = id;
            this.name = name;
            this.layout = layout;
            values = new InputValue[layout.Length];
            for (int i = 0; i < values.Length; i++) values[i] = new InputValue();
        }

        internal ControllerType type { get; }
        public int id { get; }
        public string name { get; }

        // For the host: moves an element, by its name (e.g. "A", "Left Stick X", "Left Mouse Button"), to a value;
        // buttons take 1 (down) or 0 (up), axes -1..1, from the next frame on. Polling sees it; player actions are set on the Player.
        public virtual void SetElement(string elementName, float value)
        {
            foreach (ElementInfo e in layout)
                if (e.name == elementName)
                {
                    values[e.id].Set(value);
                    return;
                }
            throw new ArgumentException("No element named " + elementName + " on " + name);
        }

        // An element's value now (or in the frame before): -1..1 for an axis, 1 or 0 for a button.
        internal virtual float Value(int elementIdentifierId, bool before)
        {
            for (int i = 0; i < layout.Length; i++)
                if (layout[i].id == elementIdentifierId) return before ? values[i].previous : values[i].value;
            return 0f;
        }

        // The first element held (or, with downOnly, pressed this frame), axes before buttons; success is false when none is.
        internal virtual ControllerPollingInfo Poll(bool downOnly, bool buttonsOnly)
        {
            foreach (ElementInfo e in layout)
            {
                if (buttonsOnly && e.type != ControllerElementType.Button) continue;
                InputValue v = values[e.id];
                if (downOnly ? v.pressedThisFrame : v.pressed) return Found(e, v.value);
            }
            return default(ControllerPollingInfo);
        }

        internal ControllerPollingInfo Found(ElementInfo e, float value)
        {
            return new ControllerPollingInfo(this, e, value < 0f ? Pole.Negative : Pole.Positive);
        }

        // The elements of each kind of device; maps resolve element ids through these.
        internal static ElementInfo[] LayoutOf(ControllerType type)
        {
            switch (type)
            {
                case ControllerType.Keyboard: return Keyboard.Keys;
                case ControllerType.Mouse: return Mouse.Elements;
                default: return Joystick.Elements;
            }
        }

        internal static ElementInfo FindElement(ControllerType type, int elementIdentifierId)
        {
            foreach (ElementInfo e in LayoutOf(type)) if (e.id == elementIdentifierId) return e;
            return null;
        }
    }

    // A gamepad: two sticks, two triggers and the usual buttons.
    public class Joystick : Controller
    {
        internal static readonly ElementInfo[] Elements = ElementInfo.Layout(
            new[] { "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger" },
            new[] { "A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start", "Left Stick Button", "Right Stick Button",
                    "D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left" });

        internal Joystick(int id, string name) : base(ControllerType.Joystick, id, name, Elements) { }
    }

    public class Mouse : Controller
    {
        internal static readonly ElementInfo[] Elements = ElementInfo.Layout(
            new[] { "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel" },
            new[] { "Left Mouse Button", "Right Mouse Button", "Mouse Button 3" });

        internal Mouse() : base(ControllerType.Mouse, 0, "Mouse", Elements) { }
    }

    // The keyboard is the same one UnityEngine.Input reads: its keys are the KeyCode values (mouse and joystick codes
    // left out), each element's id is (int)KeyCode, and polling asks Input which keys are held or went down.
    public class Keyboard : Controller
    {
        internal static readonly ElementInfo[] Keys = KeyLayout();

        internal Keyboard() : base(ControllerType.Keyboard, 0, "Keyboard", Keys) { }

        private static ElementInfo[] KeyLayout()
        {
            var list = new List<ElementInfo>();
            var seen = new HashSet<int>();
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
            {
                string keyName = k.ToString();
                if (keyName == "None" || keyName.StartsWith("Mouse") || keyName.StartsWith("Joystick") || !seen.Add((int)k)) continue;
                // Named as Rewired names keys, in words: "Left Shift", "Up Arrow".
                list.Add(new ElementInfo { id = (int)k, name = System.Text.RegularExpressions.Regex.Replace(keyName, "(?<=[a-z])(?=[A-Z])", " "), type = ControllerElementType.Button, index = list.Count });
            }
            return list.ToArray();
        }

        public override void SetElement(string elementName, float value)
        {
            throw new InvalidOperationException("Keys are pressed through UnityEngine.Input, which this keyboard reads");
        }

        internal override float Value(int elementIdentifierId, bool before)
        {
            KeyCode key = (KeyCode)elementIdentifierId;
            return Input.GetKey(key) && !(before && Input.GetKeyDown(key)) ? 1f : 0f;
        }

        internal override ControllerPollingInfo Poll(bool downOnly, bool buttonsOnly)
        {
            foreach (ElementInfo e in Keys)
                if (downOnly ? Input.GetKeyDown((KeyCode)e.id) : Input.GetKey((KeyCode)e.id)) return Found(e, 1f);
            return default(ControllerPollingInfo);
        }
    }
}
