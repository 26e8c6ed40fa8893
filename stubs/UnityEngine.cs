// Stand-in for the Unity engine: objects, clips, coroutines and the AudioSource play calls that
// BM_CustomSounds patches. Nothing is decoded or heard: each play call prints one line naming the
// clip it plays, in place of the sound device.
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class AudioClip : Object
    {
    }

    public enum AudioType
    {
        UNKNOWN,
        OGGVORBIS,
        WAV,
        MPEG
    }

    /// <summary>
    /// Unity spreads an operation over frames; here it has already finished when it is handed out.
    /// </summary>
    public class AsyncOperation
    {
    }

    public class MonoBehaviour : Object
    {
        /// <summary>
        /// Runs the coroutine now, to its end; a yielded IEnumerator runs as a nested coroutine, and
        /// anything else yielded (an AsyncOperation) is passed.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator nested)
                {
                    StartCoroutine(nested);
                }
            }
        }
    }

    /// <summary>
    /// No play call calls another, so one play is one pass through the patches. They are kept from
    /// being inlined, so that callers always reach the patched method.
    /// </summary>
    public class AudioSource : MonoBehaviour
    {
        public AudioClip clip { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Play()
        {
            Output("Play", clip);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Play(ulong delay)
        {
            Output("Play(ulong)", clip);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Play(double delay)
        {
            Output("Play(double)", clip);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayDelayed(float delay)
        {
            Output("PlayDelayed", clip);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayScheduled(double time)
        {
            Output("PlayScheduled", clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShotHelper(this, clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            PlayOneShotHelper(this, clip, volumeScale);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void PlayOneShotHelper(AudioSource source, AudioClip clip, float volumeScale)
        {
            Output("PlayOneShot", clip);
        }

        private static void Output(string call, AudioClip played)
        {
            Console.WriteLine("[AudioSource] " + call + ": " + (played == null ? "(no clip)" : played.name));
        }
    }
}
