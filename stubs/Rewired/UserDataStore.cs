// Stand-in for Rewired.UserDataStore (Rewired input library): keeps the players' controller maps between runs, in
// <Application.dataPath>/Rewired/UserData.json. Save writes every player's maps; on start the saved ones replace the
// defaults (a saved joystick map is used for any joystick assigned to that player later).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Rewired
{
    public class UserDataStore
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        private Dictionary<int, List<SavedMap>> saved = new Dictionary<int, List<SavedMap>>();

        internal UserDataStore()
        {
            if (!File.Exists(FilePath)) return;
            try
            {
                saved = JsonSerializer.Deserialize<Dictionary<int, List<SavedMap>>>(File.ReadAllText(FilePath), options) ?? saved;
            }
            catch (System.Exception e) when (e is IOException || e is JsonException)
            {
                Debug.LogWarning("Rewired: can't read " + FilePath + ": " + e.Message);
            }
        }

        private static string FilePath { get { return Path.Combine(Application.dataPath, "Rewired", "UserData.json"); } }

        public void Save()
        {
            var data = new Dictionary<int, List<SavedMap>>();
            foreach (Player p in ReInput.players.AllPlayers)
            {
                var maps = new List<SavedMap>();
                foreach (ControllerMap map in p.controllers.maps.GetAllMaps())
                {
                    var s = new SavedMap { type = map.controllerType };
                    foreach (ActionElementMap m in map.elementMaps)
                        s.bindings.Add(new SavedBinding { actionId = m.actionId, elementId = m.elementIdentifierId, elementType = m.elementType, pole = m.axisContribution, range = m.axisRange, invert = m.invert });
                    maps.Add(s);
                }
                data[p.id] = maps;
            }
            saved = data;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(saved, options));
        }

        // Fills map from the player's first saved map of the same device type; false when there is none.
        internal bool Restore(int playerId, ControllerMap map)
        {
            if (!saved.TryGetValue(playerId, out List<SavedMap> maps)) return false;
            SavedMap s = maps.Find(m => m.type == map.controllerType);
            if (s == null) return false;
            foreach (SavedBinding b in s.bindings) map.Add(b.actionId, b.elementId, b.elementType, b.pole, b.range, b.invert);
            return true;
        }

        internal class SavedMap
        {
            public ControllerType type;
            public List<SavedBinding> bindings = new List<SavedBinding>();
        }

        internal class SavedBinding
        {
            public int actionId;
            public int elementId;
            public ControllerElementType elementType;
            public Pole pole;
            public AxisRange range;
            public bool invert;
        }
    }
}
