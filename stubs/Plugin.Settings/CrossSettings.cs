// Stand-in for Plugin.Settings (Xam.Plugins.Settings): the settings are kept in settings.json in the app's
// data folder (MyDocuments, as the Android head's AzureDatabase uses; created if missing), so they survive a restart.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool AddOrUpdateValue<T>(string key, T value);
        T GetValueOrDefault<T>(string key, T defaultValue);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static ISettings current;

        public static ISettings Current => current ?? (current = new SettingsImplementation(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), "settings.json")));
    }

    class SettingsImplementation : ISettings
    {
        readonly string path;
        readonly JObject values = new JObject();

        public SettingsImplementation(string path)
        {
            this.path = path;
            if (File.Exists(path))
                // Strings stay strings (dates stored as text are not re-parsed).
                values = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path),
                    new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) ?? values;
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (values)
            {
                // A null value removes the key, so it reads back as the caller's default.
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = JToken.FromObject(value);
                File.WriteAllText(path, values.ToString());
            }
            return true;
        }

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (values)
                return values.TryGetValue(key, out JToken token) ? token.ToObject<T>() : defaultValue;
        }
    }
}
