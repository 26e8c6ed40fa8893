/*
 * Drives the plug-in end to end through Host, which wakes it, starts rounds and captures the
 * console, and also calls SoundRegistry and SoundGroup directly. Each test makes its own Host in a
 * using block, so its temporary plug-ins folder is deleted and the console restored when the test
 * ends. Host writes each sound file with its type's first bytes, so the stub web request accepts
 * it. A file given other content fails that check and counts as a load failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace BM_CustomSounds.Tests
{
    public class PluginTests
    {
        [Fact]
        public void AwakeInstallsThePatchesOnce()
        {
            using (Host host = new Host("Door_1.ogg"))
            {
                // Host's constructor has already called Awake once, so this is a repeated wake in
                // the same process.
                host.Awake();
                host.StartRound(0);

                // Door has one variant, so Play swaps in Door_1.
                Assert.Equal("Door_1", Host.Play("Door"));
                // A second set of patches would run the round start postfix twice.
                Assert.Single(host.Output.Split("STARTOFROUND HIT").Skip(1));
            }
        }

        [Fact]
        public void RoundStartLoadsTheSoundFolderIntoGroups()
        {
            using (Host host = new Host(
                "Door_1.ogg",
                "door_2.wav",
                "sub/Door_3.ogg",
                "Scream.mp3",
                "notes.txt"))
            {
                // broken.ogg lacks the Ogg first bytes, so the stub request reports a data
                // processing error for it.
                host.Write("broken.ogg", "no Ogg");
                host.StartRound(100);

                Assert.Contains("Failed to load 'broken.ogg'", host.Output);
                // Five files have audio extensions (notes.txt is not counted), and broken.ogg
                // fails, giving 4 of 5.
                Assert.Contains("Loaded 4/5 custom audio file(s).", host.Output);
                Assert.Contains("Loaded 2 custom sound group(s).", host.Output);
                // door_2.wav and sub/Door_3.ogg join Door_1.ogg, so grouping ignores case and
                // takes in subfolders.
                Assert.Contains("  Door: 3 variant(s)", host.Output);
                Assert.Contains("  Scream: 1 variant(s)", host.Output);
                // Pins the seed that the log shows for map seed 100.
                Assert.Contains("Seed=7419", host.Output);
            }
        }

        [Fact]
        public void MissingSoundFolderIsCreatedAndClipsPlayUnchanged()
        {
            using (Host host = new Host())
            {
                host.StartRound(0);

                // With no sound folder, the round start creates it, and a clip that matches no
                // group plays under its own name.
                Assert.True(Directory.Exists(host.SoundDirectory));
                Assert.Equal("Door", Host.Play("Door"));
            }
        }

        [Fact]
        public void EveryPlayCallSwapsTheClipForAVariantOfItsGroup()
        {
            using (Host host = new Host("Door_1.ogg", "Door_2.ogg"))
            {
                host.StartRound(0);

                // The five AudioSource play calls that use the source's own clip; PlayOneShot
                // takes its clip as an argument and is tested on its own.
                Action<AudioSource>[] plays =
                {
                    source => source.Play(),
                    source => source.Play(0UL),
                    source => source.Play(0.0),
                    source => source.PlayDelayed(0f),
                    source => source.PlayScheduled(0.0)
                };

                foreach (Action<AudioSource> play in plays)
                {
                    AudioSource source = new AudioSource { clip = Host.Clip("Door") };
                    play(source);
                    string custom = source.clip.name;
                    // A source that already holds a custom clip rotates within that clip's group.
                    play(source);

                    Assert.StartsWith("Door_", custom);
                    Assert.StartsWith("Door_", source.clip.name);
                    // With two variants, the second play must give the other one.
                    Assert.NotEqual(custom, source.clip.name);
                }

                // A clip name with no group is left as it is.
                Assert.Equal("Other", Host.Play("Other"));
            }
        }

        [Fact]
        public void PlayOneShotPlaysTheReplacement()
        {
            using (Host host = new Host("Door_1.ogg"))
            {
                host.StartRound(0);

                new AudioSource().PlayOneShot(Host.Clip("Door"), 0.5f);

                // The stub prints the name of the clip that reaches it, so this line shows that
                // the replacement was played.
                Assert.Contains("PlayOneShot: Door_1", host.Output);
            }
        }

        [Fact]
        public void SameMapSeedGivesTheSameOrderAndLaterRoundsOnlyReseed()
        {
            using (Host host = new Host("Door_1.ogg", "Door_2.ogg", "Door_3.ogg"))
            {
                host.StartRound(100);
                List<string> first = Enumerable.Range(0, 7).Select(i => Host.Play("Door")).ToList();

                host.Write("Door_4.ogg");
                // Door_4 is written between rounds but does not show up, so the second round
                // reseeds with the same map seed and replays the same seven draws without
                // reloading.
                host.StartRound(100);
                List<string> second = Enumerable.Range(0, 7).Select(i => Host.Play("Door")).ToList();

                Assert.Equal(first, second);
                Assert.DoesNotContain("Door_4", second);
            }
        }

        [Fact]
        public void OnlyATrailingUnderscoreAndDigitsMarkAVariant()
        {
            // Only the last underscore-and-digits suffix is stripped: Scream2 has no underscore,
            // and Door_1_2 loses only _2.
            Assert.Equal("Scream", SoundRegistry.GetGroupName("Scream_2"));
            Assert.Equal("Scream2", SoundRegistry.GetGroupName("Scream2"));
            Assert.Equal("Door_1", SoundRegistry.GetGroupName("Door_1_2"));
        }

        [Fact]
        public void ShuffleBagTakesEachClipOncePerPassWithoutRepeatsAcrossPasses()
        {
            AudioClip[] clips = { Host.Clip("Door_1"), Host.Clip("Door_2"), Host.Clip("Door_3") };
            SoundGroup group = new SoundGroup("Door");

            foreach (AudioClip clip in clips)
            {
                group.AddClip(clip);
            }

            // A fixed seed makes the draws repeatable.
            Random random = new Random(1);
            AudioClip previous = null;

            // Each pass of three draws must be a permutation of the clips, and previous carries
            // over between passes, so the first draw of a pass never repeats the last draw of the
            // pass before.
            for (int pass = 0; pass < 30; pass++)
            {
                List<AudioClip> drawn = new List<AudioClip>();

                foreach (AudioClip unused in clips)
                {
                    AudioClip next = group.GetNextClip(random);
                    Assert.NotSame(previous, next);
                    drawn.Add(next);
                    previous = next;
                }

                Assert.Equal(clips.ToHashSet(), drawn.ToHashSet());
            }

            // A one-clip group has no other clip to switch to, so it returns the same clip on
            // every draw.
            SoundGroup lone = new SoundGroup("Scream");
            lone.AddClip(clips[0]);
            Assert.Same(clips[0], lone.GetNextClip(random));
            Assert.Same(clips[0], lone.GetNextClip(random));
        }
    }
}
