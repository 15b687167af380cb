// Stand-in for the mod loader (BepInEx): the plug-in base class, its settings file kept in memory,
// and a log source that writes to the console.
using System;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    // The loader's source generator gives the plug-in its Id and Name; here the base class reads them from this.
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInAutoPlugin(string id = null, string name = null, string version = null) : Attribute
    {
        public readonly string Id = id, Name = name;
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        private BepInAutoPlugin Info => (BepInAutoPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInAutoPlugin));
        protected string Id => Info.Id;
        protected string Name => Info.Name;
        public ConfigFile Config { get; } = new();
        public ManualLogSource Logger { get; }
        protected BaseUnityPlugin() => Logger = new ManualLogSource(Name);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            new(defaultValue, new ConfigDescription(description));
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription) =>
            new(defaultValue, configDescription);
    }

    public class ConfigEntry<T>(T defaultValue, ConfigDescription description)
    {
        private T value = defaultValue;
        // A value outside the acceptable values is brought back within them.
        public T Value
        {
            get => value;
            set => this.value = (T)(description.AcceptableValues?.Clamp(value) ?? value);
        }
    }

    public class ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
    {
        public AcceptableValueBase AcceptableValues => acceptableValues;
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase where T : IComparable
    {
        public override object Clamp(object value) =>
            minValue.CompareTo(value) > 0 ? minValue : maxValue.CompareTo(value) < 0 ? maxValue : value;
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Console.WriteLine($"[Info   :{sourceName}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
    }
}
