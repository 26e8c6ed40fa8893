/*
 * Hooks Unity audio playback with Harmony so custom clips replace game clips at play time, and
 * starts sound loading when a round begins. The prefixes on the AudioSource Play overloads,
 * PlayDelayed and PlayScheduled all call ReplaceSourceClip. It swaps the clip assigned to the
 * source before the original method runs. One-shot playback instead rewrites the clip argument and
 * leaves the source's own clip untouched.
 */
using System;
using HarmonyLib;
using UnityEngine;

namespace BM_CustomSounds
{
    public static class Patches
    {
        /// <summary>
        /// The assignment to source.clip lasts: the next Play sees the custom clip, which
        /// SoundRegistry still maps to its group, so each play draws the next variant.
        /// </summary>
        private static void ReplaceSourceClip(AudioSource source)
        {
            if (source == null || source.clip == null)
            {
                return;
            }

            AudioClip replacement =
                SoundRegistry.GetReplacement(source.clip);

            // GetReplacement returns the original clip when no group matches, so equality here
            // means there is nothing to change.
            if (replacement == null ||
                replacement == source.clip)
            {
                return;
            }

            source.clip = replacement;
        }


        [HarmonyPatch(typeof(StartOfRound), "Start")]
        private static class StartOfRoundPatch
        {
            [HarmonyPostfix]
            private static void Postfix(StartOfRound __instance)
            {
                // Runs after the game's Start; the coroutine is driven by this instance, so file
                // loading spreads across frames instead of blocking Start.
                if (__instance == null) return;
                Plugin.Log.LogWarning("### BM_CUSTOMSOUNDS STARTOFROUND HIT ###");
                __instance.StartCoroutine(
                    AudioLoader.LoadAllSounds(
                        Plugin.SoundDirectory,
                        __instance));
            }
        }


        [HarmonyPatch(
            typeof(AudioSource),
            "Play",
            new Type[] { })]
        private static class AudioSourcePlayPatch
        {
            // The empty type array selects the parameterless Play overload; each overload needs
            // its own patch class because each HarmonyPatch attribute targets one method.
            [HarmonyPrefix]
            private static void Prefix(AudioSource __instance)
            {
                ReplaceSourceClip(__instance);
            }
        }


        [HarmonyPatch(
            typeof(AudioSource),
            "Play",
            new Type[] { typeof(ulong) })]
        private static class AudioSourcePlayUlongPatch
        {
            [HarmonyPrefix]
            private static void Prefix(AudioSource __instance)
            {
                ReplaceSourceClip(__instance);
            }
        }


        [HarmonyPatch(
            typeof(AudioSource),
            "Play",
            new Type[] { typeof(double) })]
        private static class AudioSourcePlayDoublePatch
        {
            [HarmonyPrefix]
            private static void Prefix(AudioSource __instance)
            {
                ReplaceSourceClip(__instance);
            }
        }


        [HarmonyPatch(
            typeof(AudioSource),
            "PlayDelayed",
            new Type[] { typeof(float) })]
        private static class AudioSourcePlayDelayedPatch
        {
            [HarmonyPrefix]
            private static void Prefix(AudioSource __instance)
            {
                ReplaceSourceClip(__instance);
            }
        }


        [HarmonyPatch(
            typeof(AudioSource),
            "PlayScheduled",
            new Type[] { typeof(double) })]
        private static class AudioSourcePlayScheduledPatch
        {
            [HarmonyPrefix]
            private static void Prefix(AudioSource __instance)
            {
                ReplaceSourceClip(__instance);
            }
        }


        [HarmonyPatch(
            typeof(AudioSource),
            "PlayOneShotHelper",
            new Type[]
            {
                typeof(AudioSource),
                typeof(AudioClip),
                typeof(float)
            })]
        private static class AudioSourcePlayOneShotHelperPatch
        {
            // Harmony binds these parameters by name, so they must match the patched method's
            // parameter names; ref lets the prefix change the clip the original method receives.
            [HarmonyPrefix]
            private static void Prefix(
                AudioSource source,
                ref AudioClip clip,
                float volumeScale)
            {
                if (clip == null)
                    return;

                // Clips without a group come back unchanged, so this assignment leaves game sounds
                // alone when no custom file matches.
                clip = SoundRegistry.GetReplacement(clip);
            }
        }
    }
}
