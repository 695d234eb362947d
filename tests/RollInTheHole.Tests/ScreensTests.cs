using System.Collections.Generic;
using System.Linq;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using NortaTec;
using NortaTec.Achievments;
using NortaTec.InputMgr;
using NortaTec.Scenes;
using Xunit;

namespace RollInTheHole.Tests
{
    public class ScreensTests
    {
        /// <summary>Taps the point, waits for a screen of type T and lets it draw a few frames.</summary>
        static void TapTo<T>(int x, int y)
        {
            GameHost host = GameHost.Instance;
            host.Tap(x, y);
            Assert.True(host.FramesUntil(() => GameHost.Top is T, 300), typeof(T).Name + " expected, " + GameHost.Top.GetType().Name + " shown");
            host.Frames(20);
        }

        /// <summary>
        /// A press held through one update of the shown screen: the intro and the outro poll the
        /// held button, which a tap of the test host, released within its first frame, never shows.
        /// </summary>
        static void Press(int x, int y)
        {
            GameHost.Instance.Run(() =>
            {
                MouseMgr.Instance.onUpdate(new MouseState(x, y, 0, ButtonState.Pressed, 0, 0, 0, 0));
                GameHost.Top.onUpdate(new GameTime());
            });
            GameHost.Instance.Frames(20);
        }

        [Fact]
        public void EveryScreenTheMenusReachOpensAndDraws()
        {
            GameHost host = GameHost.Instance;
            host.Run(() => { Common.DoReset(); Common.DoLoadGame(); EngineManager.windowStack.ReplaceScene(new MenuScene()); });
            host.Frames(20);
            try
            {
                // In trial mode leaderboards lead to the buy screen, whose back button returns.
                TapTo<BuyFullGameScene>(240, 680);
                TapTo<MenuScene>(80, 725);
                TapTo<AchievementsScene>(240, 590);
                TapTo<MenuScene>(30, 30);
                TapTo<SettingsScene>(240, 500);
                TapTo<MenuScene>(30, 30);
                TapTo<SubMenuScene>(240, 400);
                for (int page = 1; page < Common.MAX_WORLD; page++)
                {
                    host.Tap(430, 740);
                    Assert.True(host.FramesUntil(() => !(bool)GameHost.Field(GameHost.Top, "lockButton")));
                    Assert.Equal(page, GameHost.Field(GameHost.Top, "currentPlanet"));
                }
                // A locked world raises the shared buy screen over the menu; its back leaves both.
                host.Tap(240, 400);
                Assert.True(Common.isBuyScreenShown);
                TapTo<MenuScene>(80, 725);
                Assert.False(Common.isBuyScreenShown);
                TapTo<SubMenuScene>(240, 400);
                // Paging waits while the tapped planet pulses into its world.
                host.Tap(240, 400);
                host.Tap(430, 740);
                Assert.True(host.FramesUntil(() => GameHost.Top is LevelMenuScene, 300));
                Assert.Equal(1, ((LevelMenuScene)GameHost.Top).currentWorld);
                host.Frames(20);
                TapTo<VideoScene>(75, 130);
                Press(240, 100);
                Assert.NotNull(host.Run(() => EngineManager.windowStack.GetGameNodeWindow));
                // After level 24 of the last world comes the outro; a tap leaves it.
                host.Run(() =>
                {
                    GameNode game = (GameNode)EngineManager.windowStack.GetGameNodeWindow;
                    game.currentLevel = 24;
                    game.currentWorld = Common.MAX_WORLD;
                    game.startNextLevel();
                });
                Assert.IsType<Outro>(GameHost.Top);
                host.Frames(20);
                Press(240, 400);
                Assert.IsType<MenuScene>(GameHost.Top);
                // The full game, signed in over WiFi: the score sum written at a level's start
                // stands in the leaderboard's first row.
                Guide.SimulateTrialMode = false;
                Gamer.SignedInGamers[PlayerIndex.One].IsSignedInToLive = NetworkInterfaceList.SimulateWiFi = true;
                host.Run(() => { Common.CURRENT_WORLD = 0; Common.DoSaveGame(2, 3, 54321); Common.leaderBoardTime = -5; LiveSupport.CollectScore(); });
                TapTo<LeaderBoardScene>(240, 680);
                Assert.Equal("54321", host.Run(() => ((LeaderBoardScene.LeaderBoardElement)((Sprite)GameHost.Field(GameHost.Top, "list")).Children[0]).descritption.Text));
                TapTo<MenuScene>(30, 30);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
                Gamer.SignedInGamers[PlayerIndex.One].IsSignedInToLive = NetworkInterfaceList.SimulateWiFi = false;
                host.Run(() => { Common.isBuyScreenShown = false; EngineManager.windowStack.ReplaceScene(new MenuScene()); });
            }
        }

        [Fact]
        public void OptionsSaveTheMusicSwitchAndResetTheSaveOnlyOnYes()
        {
            GameHost host = GameHost.Instance;
            host.Run(() => { Common.DoReset(); Common.DoSaveOpenWorldGame(2); EngineManager.windowStack.ReplaceScene(new SettingsScene()); });
            host.Frames(20);
            SavaGameData save() => host.Run(() => Common.DoLoadGame());
            SoundState music() => host.Run(() => ((LinkedList<KeyValuePair<string, SoundEffectInstance>>)GameHost.Field(
                EngineManager.Instance.musicManager, "sounds")).First(s => s.Key == "lost_lollipop_03").Value.State);
            host.Tap(240, 400);
            Assert.Equal(0, save().musicOn);
            Assert.Equal(SoundState.Stopped, music());
            Guide.NextMessageBoxAnswer = 1;
            host.Tap(240, 500);
            Assert.Equal(new[] { 2, 0 }, new[] { save().openedWorlds, save().musicOn });
            Guide.NextMessageBoxAnswer = 0;
            host.Tap(240, 500);
            SavaGameData fresh = save();
            Assert.Equal(new[] { 0, 1, 1 }, new[] { fresh.openedWorlds, fresh.musicOn, fresh.scores.Sum() + fresh.starsCollected.Sum() });
            Assert.Equal(1, fresh.scores[0]);
            // Off again, then on: saved and playing.
            host.Tap(240, 400);
            host.Tap(240, 400);
            Assert.Equal(1, save().musicOn);
            Assert.Equal(SoundState.Playing, music());
            TapTo<MenuScene>(30, 30);
        }
    }
}
