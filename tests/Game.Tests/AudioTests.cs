using FFAudio;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AudioTests
    {
        [Fact]
        public void NamedSoundPlaysOnAPooledSourceUntilItsClipEnds()
        {
            SceneBuilder scene = SceneBuilder.Build();
            AudioSource source = scene.SoundManager.Play("GameSounds", "Jump");

            Assert.True(source.isPlaying);
            Assert.Equal("Jump", source.clip.name);
            // The source comes from the pool and stays under the pool's transform while it plays.
            Assert.Equal(scene.AudioPool.transform, source.transform.parent);
            // Jump's clip ends within 0.5 s, so by then the source has stopped by itself.
            Engine.Run(0.5f);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void RandomClipPicksEachVariant()
        {
            SceneBuilder scene = SceneBuilder.Build();
            AudioPoolRandomClip coin = scene.SoundManager.GetSound("GameSounds", "Coin").Audio;
            bool first = false, second = false;
            // If the pick is uniform between the two clips, 40 plays miss one with a chance of 2 ×
            // 0.5^40, about 2e-12.
            for (int i = 0; i < 40; i++)
            {
                string name = coin.PlayClip().clip.name;
                first |= name == "Coin1";
                second |= name == "Coin2";
                coin.Stop();
            }

            Assert.True(first && second);
        }

        [Fact]
        public void DelayedClipReservesItsSourceAndStartsAfterTheDelay()
        {
            SceneBuilder scene = SceneBuilder.Build();
            AudioSource source = new FFSoundMarker("UISounds", "Whoosh").Play();

            // The delayed clip's source is returned before it starts playing.
            Assert.False(source.isPlaying);
            // During the delay the reserved source is not handed to another sound.
            Assert.NotSame(source, scene.SoundManager.Play("UISounds", "Click"));
            Engine.Run(0.6f);
            Assert.True(source.isPlaying);
            Assert.Equal("Whoosh", source.clip.name);
        }

        [Fact]
        public void PauseHoldsOnlyPlayingSourcesAndUnPauseResumesThem()
        {
            SceneBuilder scene = SceneBuilder.Build();
            AudioSource jump = scene.SoundManager.Play("GameSounds", "Jump");
            scene.AudioPool.Pause();
            // A full second passes while paused. Jump would have ended within 0.5 s if it were
            // playing, so it must still be held.
            Engine.Run(1f);

            Assert.False(jump.isPlaying);
            scene.AudioPool.UnPause();
            Assert.True(jump.isPlaying);
            // After resuming, what is left of the clip ends within 0.5 s.
            Engine.Run(0.5f);
            Assert.False(jump.isPlaying);
        }

        [Fact]
        public void FullPoolGivesNoSource()
        {
            SceneBuilder scene = SceneBuilder.Build();
            // Sixteen Clicks at once each get a source; the seventeenth gets null.
            for (int i = 0; i < 16; i++)
            {
                Assert.NotNull(scene.SoundManager.Play("UISounds", "Click"));
            }

            Assert.Null(scene.SoundManager.Play("UISounds", "Click"));
            // 0.2 s lets at least one Click end and free its source for reuse.
            Engine.Run(0.2f);
            Assert.NotNull(scene.SoundManager.Play("UISounds", "Click"));
        }

        [Fact]
        public void MarkerIsSilentWhenSoundsAreOffAndUnknownNamesPlayNothing()
        {
            SceneBuilder scene = SceneBuilder.Build();
            scene.SoundManager.SoundsOn = false;

            // With SoundsOn false a marker plays nothing and gives null.
            Assert.Null(new FFSoundMarker("GameSounds", "Jump").Play());
            // An unknown sound, an unknown group or an empty name each give null.
            Assert.Null(scene.SoundManager.Play("GameSounds", "Nope"));
            Assert.Null(scene.SoundManager.Play("Nope", "Jump"));
            Assert.Null(scene.SoundManager.GetSound("GameSounds", ""));
        }
    }
}
