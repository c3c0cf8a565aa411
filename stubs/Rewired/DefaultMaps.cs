// Part of the Rewired stand-in (Rewired input library): the bindings the game's input setup gives when nothing is
// saved, and that LoadDefaultMaps restores. A joystick binds each action to its element of the same name; player 0's
// keyboard has WASD, the arrow keys and a few buttons; mice and the other players' keyboards start empty.
using System;
using UnityEngine;

namespace Rewired
{
    internal static class DefaultMaps
    {
        private static readonly (string action, string key, Pole pole)[] player0Keys =
        {
            ("Left Stick X", "A", Pole.Negative), ("Left Stick X", "D", Pole.Positive),
            ("Left Stick Y", "S", Pole.Negative), ("Left Stick Y", "W", Pole.Positive),
            ("Right Stick X", "LeftArrow", Pole.Negative), ("Right Stick X", "RightArrow", Pole.Positive),
            ("Right Stick Y", "DownArrow", Pole.Negative), ("Right Stick Y", "UpArrow", Pole.Positive),
            ("A", "Space", Pole.Positive), ("B", "E", Pole.Positive), ("X", "Q", Pole.Positive), ("Y", "F", Pole.Positive),
            ("Start", "Tab", Pole.Positive)
        };

        public static void Fill(ControllerMap map, int playerId)
        {
            if (map.controllerType == ControllerType.Joystick)
            {
                foreach (InputAction action in ReInput.mapping.Actions)
                    foreach (ElementInfo e in Joystick.Elements)
                        if (e.name == action.name)
                            map.Add(action.id, e.id, null, Pole.Positive, e.type == ControllerElementType.Axis ? AxisRange.Full : AxisRange.Positive, false);
            }
            else if (map.controllerType == ControllerType.Keyboard && playerId == 0)
            {
                foreach (var (action, key, pole) in player0Keys)
                    if (Enum.TryParse(key, out KeyCode code))
                        map.Add(ReInput.mapping.GetAction(action).id, (int)code, null, pole, AxisRange.Positive, false);
            }
        }
    }
}
