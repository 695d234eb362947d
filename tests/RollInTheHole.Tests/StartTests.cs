/*
 * Checks that the host booted the intro then the menu, and that the music manager has loaded both
 * tracks and chosen the menu track as background.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using NortaTec;
using NortaTec.Scenes;
using Xunit;

namespace RollInTheHole.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshLaunchShowsTheIntroThenTheMenuWithTheMusicPlaying()
        {
            GameHost host = GameHost.Instance;
            Assert.Equal(new[] { typeof(IntroScene), typeof(MenuScene) }, host.BootScenes);
            host.Run(() =>
            {
                // The manager's private list of track names and their sound instances, read on the
                // host thread.
                var sounds = (LinkedList<KeyValuePair<string, SoundEffectInstance>>)GameHost.Field(EngineManager.Instance.musicManager, "sounds");
                Assert.Equal("lost_lollipop_03", GameHost.Field(EngineManager.Instance.musicManager, "currentBackground"));
                Assert.Contains(sounds, s => s.Key == "lost_lollipop_03");
                Assert.Contains(sounds, s => s.Key == "yuhu_end");
            });
        }
    }
}
