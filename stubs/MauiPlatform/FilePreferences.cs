// Stand-in for MAUI's Windows platform layer (Windows App SDK not served here): the preferences
// store, one JSON file per shared name in the app data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using Microsoft.Maui.Storage;

namespace MauiPlatform
{
    public class FilePreferences : IPreferences
    {
        private readonly object _Lock = new object();
        private readonly string _Directory;

        public FilePreferences(string directory)
        {
            _Directory = directory;
        }

        public bool ContainsKey(string key, string sharedName = null)
        {
            lock (_Lock)
                return Load(sharedName).ContainsKey(key);
        }

        public void Remove(string key, string sharedName = null)
        {
            lock (_Lock)
            {
                var values = Load(sharedName);
                if (values.Remove(key))
                    Save(sharedName, values);
            }
        }

        public void Clear(string sharedName = null)
        {
            lock (_Lock)
                Save(sharedName, new Dictionary<string, string>());
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (_Lock)
            {
                var values = Load(sharedName);
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = ToText(value);
                Save(sharedName, values);
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (_Lock)
            {
                if (!Load(sharedName).TryGetValue(key, out string text))
                    return defaultValue;
                return FromText(text, defaultValue);
            }
        }

        /// <summary>
        /// Unlike MAUI's Preferences, which throws NotSupportedException for a type it does not
        /// store, this stub writes any value as invariant text and reads it back through
        /// Convert.ChangeType.
        /// </summary>
        private static string ToText<T>(T value)
        {
            switch (value)
            {
                case DateTime d:
                    return d.ToBinary().ToString(CultureInfo.InvariantCulture);
                case DateTimeOffset o:
                    return o.ToString("O", CultureInfo.InvariantCulture);
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        private static T FromText<T>(string text, T defaultValue)
        {
            object value;
            var type = typeof(T);
            if (type == typeof(string))
                value = text;
            else if (type == typeof(DateTime))
                value = DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture));
            else if (type == typeof(DateTimeOffset))
                value = DateTimeOffset.Parse(text, CultureInfo.InvariantCulture);
            else
            {
                try
                {
                    value = Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return defaultValue;
                }
            }
            return (T)value;
        }

        private string FilePath(string sharedName)
        {
            string name = string.IsNullOrEmpty(sharedName) ? "default" : sharedName;
            return Path.Combine(_Directory, name + ".preferences.json");
        }

        private Dictionary<string, string> Load(string sharedName)
        {
            string path = FilePath(sharedName);
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        private void Save(string sharedName, Dictionary<string, string> values)
        {
            Directory.CreateDirectory(_Directory);
            string path = FilePath(sharedName);
            string temp = path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(values));
            File.Move(temp, path, true);
        }
    }
}
