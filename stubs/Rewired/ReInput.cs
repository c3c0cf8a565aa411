// Stand-in for Rewired.ReInput (Rewired input library): the input system's entry point, with the players (four plus the
// system player), the devices, the actions by name and the store of saved bindings. It starts on first use.
// For the host (each change takes effect from the next frame, as with UnityEngine.Input):
// ReInput.players.GetPlayer(i).SetButton/SetAxis set actions, ReInput.controllers.AddJoystick connects a
// gamepad (whose elements Controller.SetElement moves), ReInput.controllers.Mouse likewise; keys come from UnityEngine.Input.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        static ReInput()
        {
            Reset();
        }

        public static MappingHelper mapping { get; private set; }
        public static ControllerHelper controllers { get; private set; }
        public static UserDataStore userDataStore { get; private set; }
        public static PlayerHelper players { get; private set; }

        // For the host: starts input over, as at launch (no joysticks, no input set, maps from the saved bindings in
        // Application.dataPath or else the defaults), so that a test can begin afresh.
        public static void Reset()
        {
            // In this order: maps need the actions, and the players' first maps need the saved bindings.
            mapping = new MappingHelper();
            controllers = new ControllerHelper();
            userDataStore = new UserDataStore();
            players = new PlayerHelper();
        }

        public class PlayerHelper
        {
            private const int PlayerCount = 4;
            private readonly List<Player> players = new List<Player>();

            internal PlayerHelper()
            {
                SystemPlayer = new Player(9999999, "SYSTEM", "System");
                for (int i = 0; i < PlayerCount; i++)
                {
                    var p = new Player(i, "Player" + i, "Player " + (i + 1));
                    p.controllers.maps.AddMap(ControllerType.Keyboard, 0, true);
                    p.controllers.maps.AddMap(ControllerType.Mouse, 0, true);
                    players.Add(p);
                }
            }

            // The host sets its actions like any player's; it has no devices of its own.
            public Player SystemPlayer { get; }

            // Players 0..3 (not the system player).
            public IList<Player> Players { get { return players.AsReadOnly(); } }

            internal IEnumerable<Player> AllPlayers
            {
                get
                {
                    foreach (Player p in players) yield return p;
                    yield return SystemPlayer;
                }
            }

            // The player with that id, or null.
            public Player GetPlayer(int playerId)
            {
                if (playerId == SystemPlayer.id) return SystemPlayer;
                return players.Find(p => p.id == playerId);
            }
        }

        public class ControllerHelper
        {
            private readonly List<Joystick> joysticks = new List<Joystick>();
            private int nextJoystickId;
            internal readonly Keyboard keyboard = new Keyboard();

            internal ControllerHelper()
            {
                polling = new PollingHelper(this);
            }

            // For the host: the mouse, whose buttons and axes it moves with SetElement.
            public Mouse Mouse { get; } = new Mouse();
            public PollingHelper polling { get; }
            public int joystickCount { get { return joysticks.Count; } }
            // In connection order; ids count up from 0.
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }

            // The joystick with that id, or null.
            public Joystick GetJoystick(int joystickId)
            {
                return joysticks.Find(j => j.id == joystickId);
            }

            // For the host: connects a gamepad, which goes, as Rewired's auto-assignment does, to the first of players
            // 0..3 that has no joystick and is not excluded from auto-assignment.
            public Joystick AddJoystick(string name)
            {
                var joystick = new Joystick(nextJoystickId++, name);
                joysticks.Add(joystick);
                foreach (Player p in players.Players)
                {
                    if (p.controllers.joystickCount > 0 || p.controllers.excludeFromControllerAutoAssignment) continue;
                    p.controllers.AddController(joystick, false);
                    break;
                }
                return joystick;
            }

            public class PollingHelper
            {
                private readonly ControllerHelper owner;

                internal PollingHelper(ControllerHelper owner)
                {
                    this.owner = owner;
                }

                // The first element held on any device: joysticks in order, then the keyboard, then the mouse.
                public ControllerPollingInfo PollAllControllersForFirstElement()
                {
                    foreach (Joystick j in owner.joysticks)
                    {
                        ControllerPollingInfo info = j.Poll(false, false);
                        if (info.success) return info;
                    }
                    ControllerPollingInfo key = owner.keyboard.Poll(false, false);
                    return key.success ? key : owner.Mouse.Poll(false, false);
                }
            }
        }

        public class MappingHelper
        {
            // The game's actions; the id is the position.
            private readonly string[] actionNames = { "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "A", "B", "X", "Y", "Start" };
            private readonly List<InputAction> actions = new List<InputAction>();

            internal MappingHelper()
            {
                for (int i = 0; i < actionNames.Length; i++) actions.Add(new InputAction(i, actionNames[i]));
            }

            internal IList<InputAction> Actions { get { return actions; } }

            // The action with that name, or null.
            public InputAction GetAction(string name)
            {
                return actions.Find(a => a.name == name);
            }

            public InputAction GetAction(int actionId)
            {
                return actions.Find(a => a.id == actionId);
            }
        }
    }

    // Stand-in for Rewired.InputAction: an action of the game, by id and name.
    public class InputAction
    {
        internal InputAction(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int id { get; }
        public string name { get; }
    }
}
