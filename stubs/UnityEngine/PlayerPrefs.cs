// Stand-in for UnityEngine.PlayerPrefs (Unity engine): settings by key, kept in memory and written by Save() to
// "PlayerPrefs.json" under Application.dataPath ({"ints":{...},"floats":{...}}), read back on first use
// (read again if the host points Application.dataPath somewhere else, or reloads them at its start).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
        }

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        private static Store store;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.dataPath, "PlayerPrefs.json"); } }

        private static Store Values
        {
            get
            {
                string path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = new Store();
                    loadedFrom = path;
                    try
                    {
                        if (File.Exists(path)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) ?? store;
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarning("PlayerPrefs: " + path + " could not be read: " + e.Message);
                    }
                }
                return store;
            }
        }

        // A key holds one value: setting it as an int drops a float under the same key, and the reverse.
        public static void SetInt(string key, int value)
        {
            Values.floats.Remove(key);
            Values.ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Values.ints.Remove(key);
            Values.floats[key] = value;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue) { return Values.ints.TryGetValue(key, out int v) ? v : defaultValue; }

        public static float GetFloat(string key) { return Values.floats.TryGetValue(key, out float v) ? v : 0f; }

        public static bool HasKey(string key) { return Values.ints.ContainsKey(key) || Values.floats.ContainsKey(key); }

        // For the host, at the program's start: forgets the values in memory, so the next use reads the file again.
        public static void Reload()
        {
            store = null;
        }

        public static void Save()
        {
            Store values = Values;
            Directory.CreateDirectory(Application.dataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values, options));
        }
    }
}
