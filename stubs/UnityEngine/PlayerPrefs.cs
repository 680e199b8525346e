// Unity engine stand-in: PlayerPrefs, a key-value store kept in memory and in one JSON file
// (Host.PlayerPrefsPath), read when the path is set and written on Save and when the player quits.
// File shape: { "ints": { "key": 1 }, "strings": { "key": "text" } }.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();

            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store _store = new Store();

        private static string _path;

        internal static string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                _store = value != null && File.Exists(value)
                    ? JsonSerializer.Deserialize<Store>(File.ReadAllText(value)) ?? new Store()
                    : new Store();
            }
        }

        public static bool HasKey(string key)
        {
            return _store.ints.ContainsKey(key) || _store.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            _store.ints.Remove(key);
            _store.strings.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return _store.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            DeleteKey(key);
            _store.ints[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return _store.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            DeleteKey(key);
            _store.strings[key] = value ?? string.Empty;
        }

        /// <summary>
        /// Writes the file, when a path is set.
        /// </summary>
        public static void Save()
        {
            if (_path == null)
            {
                return;
            }
            string directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(_path));
            Directory.CreateDirectory(directory);
            File.WriteAllText(_path, JsonSerializer.Serialize(_store, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
