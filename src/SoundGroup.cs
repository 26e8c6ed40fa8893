/*
 * Holds the variants of one sound and hands them out as a shuffle bag, so every clip plays once in
 * random order before any repeats. clips keeps insertion order. shuffleQueue holds the rest of the
 * current cycle and is refilled from a fresh shuffle when it runs empty. lastPlayed is remembered
 * so a new cycle does not open with the clip that ended the last one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BM_CustomSounds
{
    public class SoundGroup
    {
        public string Name { get; private set; }

        public int Count => clips.Count;

        private readonly List<AudioClip> clips =
            new List<AudioClip>();

        private readonly Queue<AudioClip> shuffleQueue =
            new Queue<AudioClip>();

        private AudioClip lastPlayed;

        public SoundGroup(string name)
        {
            Name = name;
        }

        public void AddClip(AudioClip clip)
        {
            if (clip == null)
                return;

            clips.Add(clip);
        }

        public AudioClip GetNextClip(System.Random random)
        {
            if (clips.Count == 0)
                return null;

            // A single clip skips the queue, since there is nothing to shuffle.
            if (clips.Count == 1)
            {
                lastPlayed = clips[0];
                return clips[0];
            }

            if (shuffleQueue.Count == 0)
            {
                RebuildShuffleQueue(random);
            }

            AudioClip next = shuffleQueue.Dequeue();
            lastPlayed = next;
            return next;
        }

        /// <summary>
        /// Clearing lastPlayed and prebuilding the queue here makes the first draws after a reseed
        /// depend only on the new generator.
        /// </summary>
        public void ResetShuffle(System.Random random)
        {
            shuffleQueue.Clear();
            lastPlayed = null;

            if (clips.Count > 1)
            {
                RebuildShuffleQueue(random);
            }
        }

        private void RebuildShuffleQueue(System.Random random)
        {
            List<AudioClip> buffer =
                new List<AudioClip>(clips);

            // Fisher-Yates shuffle
            for (int i = buffer.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);

                AudioClip temp = buffer[i];
                buffer[i] = buffer[j];
                buffer[j] = temp;
            }

            // Prevent immediate repeat across shuffle boundaries
            if (lastPlayed != null &&
                buffer.Count > 1 &&
                buffer[0] == lastPlayed)
            {
                // With clips A, B and C, last played C and a new shuffle of C, A, B, C is swapped
                // with position 1 or 2, so the cycle starts with A or B.
                int swapIndex = random.Next(
                    1,
                    buffer.Count);

                AudioClip temp = buffer[0];
                buffer[0] = buffer[swapIndex];
                buffer[swapIndex] = temp;
            }

            foreach (AudioClip clip in buffer)
            {
                shuffleQueue.Enqueue(clip);
            }
        }
    }
}
