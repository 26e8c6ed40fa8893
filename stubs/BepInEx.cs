// Stand-in for the BepInEx mod loader: the plug-in attribute, the plug-in base class, the plug-ins
// folder and the console log source, with only the members BM_CustomSounds and its host call.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string Name { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }
    }

    /// <summary>
    /// A plug-in's MonoBehaviour; its Logger is named after the plug-in's BepInPlugin name.
    /// </summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected Logging.ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new Logging.ManualLogSource(info.Name);
        }
    }

    public static class Paths
    {
        /// <summary>
        /// The full path of the plug-ins folder; the host sets it.
        /// </summary>
        public static string PluginPath { get; set; }
    }
}

namespace BepInEx.Logging
{
    /// <summary>
    /// Prints each line to the console with its level and source.
    /// </summary>
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogInfo(object data)
        {
            Log("Info", data);
        }

        public void LogWarning(object data)
        {
            Log("Warning", data);
        }

        public void LogError(object data)
        {
            Log("Error", data);
        }

        private void Log(string level, object data)
        {
            Console.WriteLine("[" + level.PadRight(7) + ":" + sourceName + "] " + data);
        }
    }
}
