// Stand-in for BepInEx 5: the plugin attribute, the plugin base class and its settings file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID;

        /// <summary>
        /// Name and Version are dropped in this stub; the BepInEx attribute keeps all three.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
        }
    }

    public static class Paths
    {
        public static string ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config;

        protected BaseUnityPlugin()
        {
            BepInPlugin info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        /// <summary>
        /// Assigning Value only sets the field; in BepInEx it also saves the file.
        /// </summary>
        public T Value;
    }

    public class ConfigFile
    {
        public string ConfigFilePath;

        public ConfigFile(string path)
        {
            ConfigFilePath = path;
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            List<string> lines = File.Exists(ConfigFilePath) ? new List<string>(File.ReadAllLines(ConfigFilePath)) : new List<string>();
            int start = lines.IndexOf("[" + section + "]");
            int end = start + 1;
            while (start >= 0 && end < lines.Count && !lines[end].StartsWith("["))
            {
                string[] pair = lines[end].Split(new[] { '=' }, 2);
                if (!lines[end].StartsWith("#") && pair.Length == 2 && pair[0].Trim() == key)
                {
                    // A value that fails to convert throws here, while BepInEx warns and keeps the
                    // default.
                    return new ConfigEntry<T> { Value = (T)Convert.ChangeType(pair[1].Trim(), typeof(T), CultureInfo.InvariantCulture) };
                }
                end++;
            }

            List<string> entry = new List<string>();
            if (start < 0)
            {
                entry.Add("[" + section + "]");
                entry.Add("");
                end = lines.Count;
            }
            foreach (string line in description.Split('\n'))
            {
                entry.Add("## " + line);
            }
            entry.Add(key + " = " + Convert.ToString(defaultValue, CultureInfo.InvariantCulture));
            entry.Add("");
            lines.InsertRange(end, entry);
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllLines(ConfigFilePath, lines);
            return new ConfigEntry<T> { Value = defaultValue };
        }
    }
}
