/*
 * Loads custom audio files from a folder into SoundRegistry once, then only reseeds the shuffle on
 * later calls. LoadAllSounds runs as a coroutine. It scans the folder, maps each extension to a
 * Unity AudioType, and yields to LoadClip for each file. Each decoded clip is then registered
 * under a group derived from its file name. The static loading and loaded flags persist across
 * calls until Initialize resets them, so the folder is scanned at most once per Initialize.
 */
using System;
using System.Collections;
using System.IO;
using BepInEx.Logging;
using UnityEngine;
using UnityEngine.Networking;

namespace BM_CustomSounds
{
    public static class AudioLoader
    {
        private static ManualLogSource logger;

        /// <summary>
        /// True while a scan is in progress; a second call during that time exits at once instead
        /// of starting a parallel scan.
        /// </summary>
        private static bool loading;
        /// <summary>
        /// Set once a scan has finished or the folder had to be created; later calls then only
        /// reseed through ResetForRound.
        /// </summary>
        private static bool loaded;

        public static void Initialize(ManualLogSource log)
        {
            logger = log;
            loading = false;
            loaded = false;
        }

        public static IEnumerator LoadAllSounds(
            string directory,
            StartOfRound round)
        {
            if (loading)
            {
                yield break;
            }

            // Sound loading is triggered on every round start.
            // We keep the existing custom sound database so audio patches never
            // point at an already-destroyed AudioClip object.
            if (loaded)
            {
                ResetForRound(round);
                yield break;
            }

            loading = true;
            // Drops groups from any earlier scan so clips from it are no longer mapped.
            SoundRegistry.Clear();

            if (!Directory.Exists(directory))
            {
                // A missing folder is created and counted as a finished load with no sounds; files
                // added afterwards are not seen until Initialize clears the flags.
                Directory.CreateDirectory(directory);
                logger.LogInfo("Created sound directory: " + directory);
                loading = false;
                loaded = true;
                yield break;
            }

            string[] files = Directory.GetFiles(directory, "*.*", SearchOption.AllDirectories);
            // Directory.GetFiles gives no guaranteed order; sorting fixes the order clips enter
            // each group, so a given seed yields the same shuffle on each run.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);

            // supportedFiles counts recognised extensions and loadedFiles the ones that decoded;
            // three .ogg files with one failing log "Loaded 2/3".
            int supportedFiles = 0;
            int loadedFiles = 0;

            foreach (string path in files)
            {
                AudioType audioType = GetAudioType(path);

                if (audioType == AudioType.UNKNOWN)
                {
                    continue;
                }

                supportedFiles++;

                AudioClip loadedClip = null;

                // Yielding the nested coroutine suspends this one until LoadClip finishes; the
                // callback is the only way the clip comes back, and it stays null on any failure.
                yield return LoadClip(path, audioType, clip =>
                {
                    loadedClip = clip;
                });

                if (loadedClip == null)
                {
                    continue;
                }

                string fileName = Path.GetFileNameWithoutExtension(path);
                // A trailing numeric suffix is stripped, so scream_1 and scream_2 both join group
                // scream.
                string groupName = SoundRegistry.GetGroupName(fileName);

                // The clip takes its file name, such as scream_2, which is not a group key;
                // SoundRegistry records its group separately.
                loadedClip.name = fileName;

                SoundRegistry.RegisterClip(groupName, loadedClip);

                loadedFiles++;
            }

            loading = false;
            loaded = true;

            if (supportedFiles == 0)
            {
                logger.LogInfo("No custom sounds found. Vanilla audio will be used.");
                yield break;
            }

            logger.LogWarning("### BM_CUSTOMSOUNDS AUDIO READY ###");
            logger.LogInfo("Loaded " + loadedFiles + "/" + supportedFiles + " custom audio file(s).");

            SoundRegistry.LogSummary();
            // Seeding after registration lets ResetShuffleBags fill the queues of the groups just
            // built.
            ResetForRound(round);
        }

        private static void ResetForRound(StartOfRound round)
        {
            // The seed is this constant plus the round's map seed, so map seed 100 gives 7419 and
            // the same map seed replays the same sound order; with no round, the constant alone is
            // used.
            int seed = 7319;

            if (round != null)
            {
                seed += round.randomMapSeed;
            }

            SoundRandomizer.Reset(seed);
            SoundRegistry.ResetShuffleBags();

            logger.LogInfo("Custom sound randomizer initialized. Seed=" + seed);
        }

        private static IEnumerator LoadClip(
            string path,
            AudioType audioType,
            Action<AudioClip> callback)
        {
            string uri;

            try
            {
                // UnityWebRequest needs a URI; Uri turns an absolute local path into a file URI,
                // and a relative or malformed path throws here.
                uri = new Uri(path).AbsoluteUri;
            }
            catch (Exception ex)
            {
                logger.LogError("Invalid audio path: " + path + " | " + ex.Message);
                callback(null);
                yield break;
            }

            // The using block disposes the request on every exit, including the early yield
            // breaks.
            using (UnityWebRequest request =
                UnityWebRequestMultimedia.GetAudioClip(uri, audioType))
            {
                yield return request.SendWebRequest();

                if (request.result != UnityWebRequest.Result.Success)
                {
                    logger.LogError(
                        "Failed to load '" + Path.GetFileName(path) + "': " +
                        request.error);

                    callback(null);
                    yield break;
                }

                AudioClip clip =
                    DownloadHandlerAudioClip.GetContent(request);

                if (clip == null)
                {
                    logger.LogError("AudioClip was null: " + path);
                    callback(null);
                    yield break;
                }

                callback(clip);
            }
        }

        private static AudioType GetAudioType(string path)
        {
            // Lower-casing makes the match case-insensitive, so .WAV and .wav both map to WAV; any
            // other extension returns UNKNOWN and the caller skips the file.
            string extension = Path.GetExtension(path).ToLowerInvariant();

            switch (extension)
            {
                case ".ogg":
                    return AudioType.OGGVORBIS;

                case ".wav":
                    return AudioType.WAV;

                case ".mp3":
                    return AudioType.MPEG;

                default:
                    return AudioType.UNKNOWN;
            }
        }
    }
}
