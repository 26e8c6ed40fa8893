/*
 * Maps game clips to groups of custom clips and picks which custom clip plays. Group keys ignore
 * case. A game clip is matched by its name, while a custom clip is matched through
 * replacementGroups because its own name carries a variant suffix. AudioLoader fills the registry
 * with RegisterClip, the patches query it with GetReplacement, and ResetShuffleBags restarts every
 * group from SoundRandomizer.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BepInEx.Logging;
using UnityEngine;

namespace BM_CustomSounds
{
    public static class SoundRegistry
    {
        private static ManualLogSource logger;

        private static readonly Dictionary<string, SoundGroup> groups =
            new Dictionary<string, SoundGroup>(
                StringComparer.OrdinalIgnoreCase);

        private static readonly Dictionary<AudioClip, string>
            replacementGroups =
                new Dictionary<AudioClip, string>();

        private static readonly Regex VariantSuffix =
            new Regex(
                @"_(\d+)$",
                RegexOptions.Compiled);

        public static int GroupCount => groups.Count;

        public static void Initialize(ManualLogSource log)
        {
            logger = log;
        }

        public static void Clear()
        {
            groups.Clear();
            replacementGroups.Clear();
        }

        /// <summary>
        /// Strips a trailing underscore-and-digits suffix: door_12 gives door and door_1_2 gives
        /// door_1, while door and door_a come back unchanged.
        /// </summary>
        public static string GetGroupName(string fileNameWithoutExtension)
        {
            if (string.IsNullOrEmpty(fileNameWithoutExtension))
            {
                return fileNameWithoutExtension;
            }

            Match match = VariantSuffix.Match(fileNameWithoutExtension);

            if (!match.Success)
            {
                return fileNameWithoutExtension;
            }

            return fileNameWithoutExtension.Substring(
                0,
                match.Index);
        }

        public static void RegisterClip(
            string groupName,
            AudioClip clip)
        {
            if (string.IsNullOrEmpty(groupName) ||
                clip == null)
            {
                return;
            }

            // Files that share a group name build up in one group, in the order they are
            // registered.
            if (!groups.TryGetValue(groupName, out SoundGroup group))
            {
                group = new SoundGroup(groupName);
                groups[groupName] = group;
            }

            group.AddClip(clip);
            // Recording each custom clip's group lets a source that already holds a custom clip
            // keep rotating through that group.
            replacementGroups[clip] = groupName;
        }

        public static bool HasReplacement(string originalClipName)
        {
            if (string.IsNullOrEmpty(originalClipName))
            {
                return false;
            }

            return groups.ContainsKey(originalClipName);
        }

        public static AudioClip GetReplacement(AudioClip original)
        {
            if (original == null)
                return null;

            // The name lookup ignores case, so a game clip named Scream uses group scream.
            string groupName = original.name;

            // A custom clip named scream_2 is not a group key, so its recorded group overrides the
            // name.
            if (replacementGroups.TryGetValue(original, out string knownGroup))
            {
                groupName = knownGroup;
            }

            if (!groups.TryGetValue(groupName, out SoundGroup group))
            {
                return original;
            }

            AudioClip replacement =
                group.GetNextClip(SoundRandomizer.Random);

            // GetNextClip returns null only for an empty group, and then the original clip is
            // kept.
            if (replacement == null)
            {
                return original;
            }

            return replacement;
        }

        /// <summary>
        /// Every group's queue is rebuilt from the generator just reseeded, so each group restarts
        /// its cycle from the new seed.
        /// </summary>
        public static void ResetShuffleBags()
        {
            foreach (KeyValuePair<string, SoundGroup> pair in groups)
            {
                pair.Value.ResetShuffle(SoundRandomizer.Random);
            }

            if (logger != null)
            {
                logger.LogInfo("Sound shuffle bags reset.");
            }
        }

        public static void LogSummary()
        {
            if (logger == null)
                return;

            logger.LogInfo("Loaded " + groups.Count + " custom sound group(s).");

            foreach (KeyValuePair<string, SoundGroup> pair in groups)
            {
                logger.LogInfo(
                    "  " +
                    pair.Key +
                    ": " +
                    pair.Value.Count +
                    " variant(s)");
            }
        }
    }
}
