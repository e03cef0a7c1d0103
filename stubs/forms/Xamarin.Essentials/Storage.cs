// Stands in for Xamarin.Essentials' Preferences and SecureStorage: values really are kept, as
// JSON files in the folder the setting MILETRO_DATA_DIR names (default: miletro-data in the temp directory),
// read again when the file changes on disk.
// Secure storage is a separate file there, not encrypted (no device key store headless).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    sealed class JsonStore
    {
        static readonly object gate = new object();
        readonly string fileName;
        string loadedFrom;
        DateTime loadedStamp;
        Dictionary<string, string> values;

        public JsonStore(string fileName) { this.fileName = fileName; }

        static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("MILETRO_DATA_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "miletro-data") : dir;
            }
        }

        Dictionary<string, string> Values
        {
            get
            {
                var path = Path.Combine(Folder, fileName);
                if (values == null || loadedFrom != path || File.GetLastWriteTimeUtc(path) != loadedStamp)
                {
                    loadedFrom = path;
                    loadedStamp = File.GetLastWriteTimeUtc(path);
                    values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
            loadedStamp = File.GetLastWriteTimeUtc(loadedFrom);
        }

        public bool Contains(string key) { lock (gate) return Values.ContainsKey(key); }
        public string Get(string key) { lock (gate) return Values.TryGetValue(key, out var v) ? v : null; }
        public void Set(string key, string value) { lock (gate) { if (value == null) Values.Remove(key); else Values[key] = value; Save(); } }
        public bool Remove(string key) { lock (gate) { bool removed = Values.Remove(key); Save(); return removed; } }
        public void Clear() { lock (gate) { Values.Clear(); Save(); } }
    }

    public static partial class Preferences
    {
        static readonly JsonStore store = new JsonStore("preferences.json");
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public static bool ContainsKey(string key) => store.Contains(key);
        public static void Remove(string key) => store.Remove(key);
        public static void Clear() => store.Clear();

        public static string Get(string key, string defaultValue) => store.Get(key) ?? defaultValue;
        public static bool Get(string key, bool defaultValue) => bool.TryParse(store.Get(key), out var v) ? v : defaultValue;
        public static int Get(string key, int defaultValue) => int.TryParse(store.Get(key), NumberStyles.Integer, inv, out var v) ? v : defaultValue;

        public static void Set(string key, string value) => store.Set(key, value);
        public static void Set(string key, bool value) => store.Set(key, value.ToString(inv));
        public static void Set(string key, int value) => store.Set(key, value.ToString(inv));
    }

    public static partial class SecureStorage
    {
        static readonly JsonStore store = new JsonStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));
        /// <summary>
        /// This stub takes any key, including an empty one, and a null value removes the key;
        /// Xamarin.Essentials' SecureStorage.SetAsync instead throws ArgumentNullException for a
        /// null value or a blank key.
        /// </summary>
        public static Task SetAsync(string key, string value) { store.Set(key, value); return Task.CompletedTask; }
        public static bool Remove(string key) => store.Remove(key);
    }
}
