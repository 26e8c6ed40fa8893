using System;
using System.IO;
using System.Reflection;
using BepInEx;
using UnityEngine;

namespace BM_CustomSounds.Example
{
    /// <summary>
    /// Does the host's part: BepInEx loads the plug-in, Unity wakes it, and the game starts rounds
    /// and plays clips. What plays is shown by the stand-ins' own lines.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Example <plugins folder> <map seed>[,<map seed>...] <clip name>...");
                return 2;
            }

            Paths.PluginPath = Path.GetFullPath(args[0]);
            CallUnityMessage(new Plugin(), "Awake");

            foreach (string mapSeed in args[1].Split(','))
            {
                CallUnityMessage(
                    new StartOfRound { randomMapSeed = int.Parse(mapSeed) },
                    "Start");

                for (int i = 2; i < args.Length; i++)
                {
                    AudioSource source = new AudioSource { clip = new AudioClip { name = args[i] } };
                    source.Play();
                    source.PlayOneShot(new AudioClip { name = args[i] });
                }
            }

            return 0;
        }

        /// <summary>
        /// Unity calls a behaviour's private messages such as Awake and Start by name.
        /// </summary>
        private static void CallUnityMessage(MonoBehaviour behaviour, string message)
        {
            behaviour.GetType()
                .GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(behaviour, null);
        }
    }
}
