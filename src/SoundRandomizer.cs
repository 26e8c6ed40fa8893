/*
 * Holds the single Random instance that all sound groups draw from; Reset replaces it, so only
 * callers that read Random each time see the new sequence.
 */
using System;

namespace BM_CustomSounds
{
    public static class SoundRandomizer
    {
        private static System.Random random =
            new System.Random();

        public static System.Random Random => random;

        public static void Reset()
        {
            random = new System.Random();
        }

        public static void Reset(int seed)
        {
            random = new System.Random(seed);
        }
    }
}
