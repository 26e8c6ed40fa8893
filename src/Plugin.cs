/*
 * Entry point that BepInEx creates: on Awake it sets up the shared logger, passes it to
 * SoundRegistry and AudioLoader, empties the registry and applies every Harmony patch in this
 * assembly.
 */
using System.IO;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace BM_CustomSounds
{
    [BepInPlugin(
        ModGuid,
        ModName,
        ModVersion)]
    public class Plugin : BaseUnityPlugin
    {
        public const string ModGuid = "com.obdatro.BM_CustomSounds";
        public const string ModName = "BM_CustomSounds";
        public const string ModVersion = "0.2.0";

        /// <summary>
        /// Recomputed on each access from the BepInEx plugin folder; AudioLoader creates it if
        /// missing.
        /// </summary>
        internal static string SoundDirectory =>
            Path.Combine(
                BepInEx.Paths.PluginPath,
                "Obdatro-BM_CustomSounds",
                "sounds");

        internal static ManualLogSource Log;
        private static bool initialized;

        private void Awake()
        {
            // The static flag stops a second Awake from applying the patches twice.
            if (initialized)
                return;

            initialized = true;
            Log = Logger;

            Log.LogInfo("BM_CustomSounds v0.2.0 initializing...");

            SoundRegistry.Initialize(Log);
            AudioLoader.Initialize(Log);
            SoundRegistry.Clear();

            // The loggers are set before patching because the patches start LoadAllSounds, which
            // logs through AudioLoader's logger.
            var harmony = new Harmony(ModGuid);
            harmony.PatchAll(typeof(Plugin).Assembly);

            Log.LogWarning("### BM_CUSTOMSOUNDS HARMONY PATCHES INSTALLED ###");
            Log.LogInfo("BM_CustomSounds loaded.");
        }
    }
}
