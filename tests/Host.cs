using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using UnityEngine;

// Harmony patches and the plug-in's registries are process-wide.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BM_CustomSounds.Tests
{
    /// <summary>
    /// Does the host's part for one test: a plug-ins folder of its own, the plug-in woken as Unity
    /// wakes it, rounds started as the game starts them, and the console, where the log and the
    /// stand-in sound device print, captured.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        private static readonly Dictionary<string, string> Headers =
            new Dictionary<string, string>
            {
                [".ogg"] = "OggS",
                [".wav"] = "RIFF\0\0\0\0WAVE",
                [".mp3"] = "ID3",
                [".txt"] = "notes"
            };

        private readonly TextWriter console = Console.Out;
        private readonly StringWriter output = new StringWriter();

        public string SoundDirectory { get; }

        public string Output => output.ToString();

        public Host(params string[] soundFiles)
        {
            Paths.PluginPath = Directory.CreateTempSubdirectory().FullName;
            SoundDirectory = Path.Combine(Paths.PluginPath, "Obdatro-BM_CustomSounds", "sounds");

            foreach (string file in soundFiles)
            {
                Write(file);
            }

            Console.SetOut(output);
            Awake();
            // BepInEx starts the plug-in once a process, so Awake does nothing after the first test;
            // each test begins a loading session of its own.
            AudioLoader.Initialize(new ManualLogSource(Plugin.ModName));
        }

        /// <summary>
        /// Writes a sound file that starts with its type's first bytes, unless other content is given.
        /// </summary>
        public void Write(string file, string content = null)
        {
            string path = Path.Combine(SoundDirectory, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content ?? Headers[Path.GetExtension(file)]);
        }

        public void Awake()
        {
            CallUnityMessage(new Plugin(), "Awake");
        }

        public void StartRound(int mapSeed)
        {
            CallUnityMessage(new StartOfRound { randomMapSeed = mapSeed }, "Start");
        }

        public static AudioClip Clip(string name)
        {
            return new AudioClip { name = name };
        }

        /// <summary>
        /// Plays a clip of that name with Play() on a new source and returns the name of what played.
        /// </summary>
        public static string Play(string clipName)
        {
            AudioSource source = new AudioSource { clip = Clip(clipName) };
            source.Play();
            return source.clip.name;
        }

        private static void CallUnityMessage(MonoBehaviour behaviour, string message)
        {
            behaviour.GetType()
                .GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(behaviour, null);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Directory.Delete(Paths.PluginPath, true);
        }
    }
}
