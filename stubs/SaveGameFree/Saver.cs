// Stand-in for SaveGameFree.Saver (Save Game Free): writes an object to a JSON file named after its identifier and reads it back.
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SaveGameFree
{
    public static class Saver
    {
        private static JsonSerializerOptions options;
        private static string extension;

        // Chooses the default serializer: JSON (public fields included, computed read-only properties left out) in ".json" files.
        public static void InitializeDefault()
        {
            options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true, WriteIndented = true };
            extension = ".json";
        }

        // Writes obj to <folder of pathType>/<identifier>.json, creating the folder when needed.
        public static void Save<T>(T obj, string identifier, PathType pathType)
        {
            string path = PathOf(identifier, pathType);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(obj, options));
        }

        // The object saved under identifier, or default(T) (null for a class) when the file is missing or can't be read.
        public static T Load<T>(string identifier, PathType pathType)
        {
            string path = PathOf(identifier, pathType);
            if (!File.Exists(path)) return default(T);
            try
            {
                return JsonSerializer.Deserialize<T>(File.ReadAllText(path), options);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is JsonException || e is NotSupportedException)
            {
                Debug.LogWarning("Saver: can't read " + path + ": " + e.Message);
                return default(T);
            }
        }

        private static string PathOf(string identifier, PathType pathType)
        {
            if (options == null) InitializeDefault();
            // PathType.DataPath, the one kind there is, names the game's data folder.
            return Path.Combine(Application.dataPath, identifier + extension);
        }
    }
}
