using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Devices.Sensors;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using FarseerPhysics.Dynamics;
using NortaTec;
using NortaTec.BodyNodes;
using NortaTec.GUI;
using NortaTec.Scenes;
using Xunit;

namespace RollInTheHole.Tests
{
    /// <summary>The shipped levels played through the game's own code, on a fresh save each.</summary>
    public class LevelTests
    {
        static GameHost host => GameHost.Instance;
        static GameNode Current => (GameNode)EngineManager.windowStack.GetGameNodeWindow;

        /// <summary>Opens a level file on a fresh save as the menus do.</summary>
        static GameNode Open(string file, int level, int world)
        {
            return host.Run(() =>
            {
                Common.DoReset(); Common.DoLoadGame(); Common.CURRENT_WORLD = Math.Max(world, 1) - 1;
                GameNode g = new GameNode("Content/levels/" + file + ".svg", level, world);
                EngineManager.windowStack.ReplaceScene(g);
                return g;
            });
        }

        static GameNode Play(int world, int level)
        {
            GameNode game = Open(String.Format("level{0}_{1}", world, level), level, world);
            Assert.True(host.FramesUntil(() => game.state == Common.GameState.Playing));
            return game;
        }

        /// <summary>Places the hero, at rest, at a point of the level (in pixels).</summary>
        static void Put(GameNode game, float x, float y) =>
            host.Run(() => { game.hero.body_.Position = new Vector2(x, y) / 100; game.hero.body_.LinearVelocity = Vector2.Zero; });

        /// <summary>Plays a level of one object over a floor, the hero resting at its right end.</summary>
        static GameNode PlayOne(string name, string rect) => ClassesTests.PlayLevel(name, SlipTests.Floor +
            "<rect x=\"440\" y=\"480\" width=\"10\" height=\"10\" game_data=\"object=heroround\"/>\n" + rect + "\n");

        internal static T Find<T>(GameNode game) where T : class => host.Run(() => game.world.BodyList.Select(b => b.UserData).OfType<T>().First());

        static bool Restarted(GameNode game, int frames = 120) =>
            host.FramesUntil(() => Current != game && Current.levelName == game.levelName, frames);

        static void BackToTouch() => host.Run(() =>
            { Accelerometer.Feed(0, 0, 0); if (EngineManager.Instance.isAccelActive) EngineManager.Instance.ToggleAccelerometr(); Common.DoSaveGameOptions(2, 1); });

        [Fact]
        public void EveryShippedLevelIsWonByTiltingTheBallIntoItsHole()
        {
            try
            {
                foreach (string level in new[] { "1_1", "1_2", "1_3", "1_4", "1_5", "1_6", "1_7", "1_8", "1_9", "2_1", "3_1", "4_1", "5_1" })
                {
                    GameNode game = Open("level" + level, level[2] - '0', level[0] - '0');
                    // Tilt is chosen before the HUD reads the option; 3-1's spaceship is parked.
                    host.Run(() => Common.DoSaveGameOptions(2, 0));
                    if (level == "3_1")
                        Find<Spaceship>(game).locked_ = true;
                    Assert.True(host.FramesUntil(() => game.state == Common.GameState.Playing || game.hud.tutorialShowed));
                    if (game.hud.tutorialShowed)
                        host.Tap(240, 660);
                    Assert.True(host.FramesUntil(() => EngineManager.Instance.isAccelActive, 30));
                    host.Run(() => Accelerometer.Feed(0.6, 0, 0));
                    // Level 1-7's hole is on the left, where the monkey flees: right for the stars, then back.
                    if (level == "1_7")
                    {
                        Assert.True(host.FramesUntil(() => game.Score == 2, 240));
                        host.Run(() => Accelerometer.Feed(-0.8, 0, 0));
                    }
                    Assert.True(host.FramesUntil(() => game.state == Common.GameState.GameOver, 900), level);
                    Assert.Equal(3, game.Score);
                }
            }
            finally
            {
                BackToTouch();
            }
        }

        [Fact]
        public void HazardsRestartTheLevel()
        {
            // A bad guy at the bottom of level 1-8's pit restarts at once.
            GameNode game = Play(1, 8);
            Put(game, 75, 450);
            Assert.True(Restarted(game, 60));
            // Level 3-1's spaceship ray pulls the hero up and restarts the level after it.
            game = Play(3, 1);
            Spaceship ship = Find<Spaceship>(game);
            Assert.True(host.FramesUntil(() => (bool)GameHost.Field(ship, "rayVisible_")));
            Put(game, host.Run(() => ship.Position.X) + 5, 470);
            Assert.True(host.FramesUntil(() => game.hero.body_.BodyType == BodyType.Kinematic, 30));
            Assert.True(Restarted(game));
            // The alien's bubble, fired at the hero 1.5 to 3 m away, only bursts on it and pushes.
            game = Play(3, 1);
            Find<Spaceship>(game).locked_ = true;
            Put(game, 220, 480);
            Assert.True(host.FramesUntil(() => game.hero.body_.LinearVelocity.X > 1, 400));
            host.Frames(30);
            Assert.Same(game, Current);
            // Each burst bubble was taken out of the world once.
            Assert.DoesNotContain(null, (List<Body>)GameHost.Field(game, "bodiesToRemove"));
        }

        [Fact]
        public void ALockedAndUnlockedSpaceshipRunsOneRayCycleAndAOneWayShipStaysPut()
        {
            GameNode game = PlayOne("level_oneway", "<rect x=\"140\" y=\"200\" width=\"20\" height=\"20\" game_data=\"object=spaceship,objectParams=duration:0.5;translation:200;locked:false;one_way:true\"/>");
            Spaceship ship = Find<Spaceship>(game);
            Sprite ray = (Sprite)GameHost.Field(ship, "ray_");
            // It turns once at 0.5 s, then is locked and unlocked.
            host.Frames(60);
            host.Run(() => ship.locked_ = true);
            host.Frames(10);
            host.Run(() => ship.locked_ = false);
            host.Frames(10);
            host.Run(() =>
            {
                Assert.Equal(Vector2.Zero, ship.body_.LinearVelocity);
                var actions = (List<NortaTec.Actions.Action>)GameHost.Field(NortaTec.Actions.ActionManager.Instance, "_actions");
                Assert.Single(actions, a => a.Target == ray);
            });
        }

        [Fact]
        public void ASwingingPlatformSwingsToBothSidesUnderItsChains()
        {
            GameNode game = PlayOne("level_swing", "<rect x=\"90\" y=\"200\" width=\"300\" height=\"16\" game_data=\"object=swingingplatform,objectParams=platform:snow;max_angle:0.5;velocity:0.3;joint_position:1\"/>");
            Swingingplatform platform = Find<Swingingplatform>(game);
            // Each chain points from its platform end to the pivot 1 m above the middle.
            float chain = host.Run(() => platform.begin_.Children.Single(c => c.Children.Count == 8).Rotation);
            Assert.Equal((float)Math.Acos(-1.5 / Math.Sqrt(1.5 * 1.5 + 1)) - MathHelper.PiOver2 - 0.1f, chain, 4);
            float least = 0, most = 0;
            host.FramesUntil(() =>
            {
                least = Math.Min(least, platform.body_.Rotation);
                most = Math.Max(most, platform.body_.Rotation);
                return false;
            }, 900);
            Assert.True(least < -0.1f && most > 0.1f, least + " to " + most);
        }

        [Fact]
        public void TheMonkeyFleesRevealingTheHiddenStarAndIsPulledIntoTheHole()
        {
            GameNode game = Play(1, 7);
            Enemy monkey = Find<Enemy>(game);
            Star hidden = host.Run(() => game.Children.OfType<Star>().OrderBy(s => s.Position.X).First());
            Assert.False(hidden.Visible);
            Assert.True(host.FramesUntil(() => hidden.Visible, 120));
            Assert.True(host.FramesUntil(() => monkey.body_ == null && !monkey.Visible, 240));
            Assert.NotEqual(Common.GameState.GameOver, game.state);
        }

        [Fact]
        public void ButtonsSetGravityOrLikeTriggersSetTheirLinkedObjectsGoing()
        {
            // Level 1-5's button sets gravity to its (x, -y) / 2 once.
            GameNode level = Play(1, 5);
            Assert.Equal(new Vector2(0, 5), level.world.Gravity);
            Put(level, 240, 470);
            Assert.True(host.FramesUntil(() => level.world.Gravity == new Vector2(0, 3), 30));
            Assert.False(Find<NortaTec.BodyNodes.Button>(level).enabled);
            // Level 1-4's trigger moves its platform, 1-6's object button turns the spinner and
            // 1-9's move_platform button swings its platform.
            var cases = new (int level, float x, Func<GameNode, BodyNode> target)[] {
                (4, 150, g => Find<Movingplatform>(g)), (6, 155, g => Find<Spinner>(g)), (9, 305, g => Find<Swingingplatform>(g)) };
            foreach (var c in cases)
            {
                GameNode game = Play(1, c.level);
                BodyNode target = c.target(game);
                Vector2 at = target.body_.Position;
                float turned = target.body_.Rotation;
                host.Frames(60);
                Assert.Equal(at, target.body_.Position);
                Put(game, c.x, 480);
                Assert.True(host.FramesUntil(() => target.body_.Position != at || target.body_.Rotation != turned, 120));
            }
        }

        [Fact]
        public void ADragonEatsTheStarItFliesThroughAndAFlyFollowsTheHero()
        {
            // Level 4-1's dragon flies right along the stars; it is moved near the first one.
            GameNode game = Play(4, 1);
            Dragon dragon = Find<Dragon>(game);
            host.Run(() => { foreach (Body b in game.world.BodyList.Where(b => b.UserData == dragon)) b.Position = new Vector2(2.6f, 4.7f); });
            Assert.True(host.FramesUntil(() => game.world.BodyList.Any(b => b.UserData is Star && b.FixtureList.Count == 0), 240));
            Put(game, 295, 480);
            host.Frames(30);
            Assert.Equal(0, game.Score);
            game = Play(1, 3);
            Fly fly = Find<Fly>(game);
            Func<float> away = () => host.Run(() => Vector2.Distance(fly.Position, game.hero.Position));
            float start = away();
            host.Frames(120);
            Assert.True(away() < start - 100);
        }

        [Fact]
        public void TheSnailTurnsAtTheEndOfItsWalkAndWalksBack()
        {
            GameNode game = Play(5, 1);
            Snail snail = Find<Snail>(game);
            // Half a turn around the platform's end, ending exactly at -pi, then along the underside.
            Assert.True(host.FramesUntil(() => snail.body_.LinearVelocity == new Vector2(0.4f, 0), 300));
            Assert.Equal(-(float)Math.PI, snail.body_.Rotation);
        }

        [Fact]
        public void TheFirstHintOfLevel1_1ShowsOnScreen()
        {
            GameNode game = Open("level1_1", 1, 1);
            Assert.True(host.FramesUntil(() => game.hud.tutorialShowed));
            host.Tap(240, 660);
            StaticText hint = (StaticText)GameHost.Field(game, "tutorialText");
            Assert.True(host.FramesUntil(() => hint.Text == NortaTec.Strings.Strings.Tutorial_1_1, 300));
            Assert.InRange(hint.Position.Y - game.Camera.Position.Y, -400, 400);
        }

        [Fact]
        public void ThePauseMenuSwitchesToTiltSavesTheChoiceAndContinues()
        {
            GameNode game = Play(1, 2);
            // The accelerometer switched on keeps the phone from locking.
            Assert.Equal(IdleDetectionMode.Enabled, PhoneApplicationService.Current.UserIdleDetectionMode);
            host.Run(() => EngineManager.Instance.ToggleAccelerometr());
            Assert.Equal(IdleDetectionMode.Disabled, PhoneApplicationService.Current.UserIdleDetectionMode);
            host.Run(() => EngineManager.Instance.ToggleAccelerometr());
            host.Tap(30, 30);
            Assert.Equal(Common.GameState.Paused, game.state);
            host.Tap(240, 435);
            host.Tap(240, 295);
            Assert.Equal(Common.GameState.Playing, game.state);
            try
            {
                Assert.Equal(0, host.Run(() => Common.DoLoadGame().touchOn));
                Assert.True(EngineManager.Instance.isAccelActive);
                host.Run(() => Accelerometer.Feed(-0.5, 0, 0));
                Assert.True(host.FramesUntil(() => game.hero.body_.LinearVelocity.X < -0.5f, 60));
            }
            finally
            {
                BackToTouch();
            }
        }

        [Fact]
        public void ANewWideLevelIsPreviewedAndRestartAsksFirstNoResumesYesRestartsWithoutIt()
        {
            // Level 1-9 is two screens wide: its preview pans from the far end to the hero for 3 s.
            host.Run(() => Common.CURRENT_LEVEL = -1);
            GameNode game = Open("level1_9", 9, 1);
            Assert.True(game.Camera.showLevel);
            host.Frames(60);
            Assert.Equal(Common.GameState.Paused, game.state);
            Assert.True(host.FramesUntil(() => game.state == Common.GameState.Playing));
            Assert.False(game.Camera.showLevel);
            host.Tap(450, 30);
            Assert.True(game.hud.showedAreYouSure);
            Assert.Equal(Common.GameState.Paused, game.state);
            host.Tap(400, 455);
            Assert.False(game.hud.showedAreYouSure);
            Assert.Equal(Common.GameState.Playing, game.state);
            host.Tap(450, 30);
            host.Tap(100, 455);
            Assert.True(Restarted(game, 5));
            game = Current;
            // The same level again starts without the preview, once the fade-in is over.
            Assert.False(game.Camera.showLevel);
            Assert.True(host.FramesUntil(() => game.state == Common.GameState.Playing, 30));
        }

        /// <summary>Ends the level with the given stars and time as the hole does, and opens the summary.</summary>
        static HUD Summary(GameNode game, int stars, float time)
        {
            host.Run(() => { game.Score = stars; game.Time = time; game.state = Common.GameState.GameOver; game.hud.showLevelSummary(); });
            return game.hud;
        }

        [Fact]
        public void TheSummaryScoresStarsAndTimeSavesOnlyABetterScoreAndUnlocksTheNextLevel()
        {
            // 700 a star plus the time bonus: at 30 s the steps of 5 add up to 5+10+...+95 = 950.
            HUD hud = Summary(Play(1, 2), 2, 30);
            Assert.True(hud.summaryShowed);
            Assert.NotNull(GameHost.Field(hud, "medal"));
            SavaGameData save = host.Run(() => Common.DoLoadGame());
            Assert.Equal(new[] { 1, 2350, 1 }, save.scores.Take(3));
            Assert.Equal(2, save.starsCollected[1]);
            // A worse run keeps the saved score and shows no new high score.
            GameNode game = host.Run(() => new GameNode("Content/levels/level1_2.svg", 2, 1));
            host.Run(() => EngineManager.windowStack.ReplaceScene(game));
            Assert.Null(GameHost.Field(Summary(game, 1, 30), "medal"));
            Assert.Equal(2350, host.Run(() => Common.DoLoadGame().scores[1]));
            // Replay, then next level, then level select: levels 1 to 4 open (3 was just won) and 2 stars.
            host.Tap(240, 475);
            Assert.True(Restarted(game, 5));
            Summary(Current, 2, 30);
            host.Tap(240, 550);
            Assert.Equal("Content/levels/level1_3.svg", Current.levelName);
            Summary(Current, 0, 30);
            host.Tap(240, 400);
            List<Control> controls = (List<Control>)GameHost.Field(GameHost.Top, "controls");
            Assert.Equal(4, controls.OfType<StaticText>().Count());
            Assert.Equal(1 + 24 + 2, controls.OfType<NortaTec.GUI.Button>().Count());
        }

        [Fact]
        public void NextLevelStopsForTheBuyScreenAfterLevel8InTrialAndEndsEachWorldInTheWorldMenuOrTheOutro()
        {
            Func<string, int, int, Type> next = (file, level, world) => host.Run(() =>
            {
                GameNode g = new GameNode("Content/levels/" + file + ".svg", level, world);
                EngineManager.windowStack.ReplaceScene(g);
                g.startNextLevel();
                return (EngineManager.windowStack.GetGameNodeWindow ?? GameHost.Top).GetType();
            });
            try
            {
                host.Run(() => { Common.DoReset(); Common.CURRENT_WORLD = 0; Common.DoSaveGame(8, 3, 3000); });
                Assert.Equal(0, host.Run(() => Common.DoLoadGame().scores[8]));
                Assert.Equal(typeof(GameNode), next("level1_8", 8, 1));
                Assert.True(Common.isBuyScreenShown);
                Assert.Equal("Content/levels/level1_9.svg", Current.levelName);
                host.Run(() => { Common.isBuyScreenShown = false; Guide.SimulateTrialMode = false; Common.DoSaveGame(8, 3, 3000); });
                Assert.Equal(1, host.Run(() => Common.DoLoadGame().scores[8]));
                // The full game goes on to level 10; a world's 24th level leads to the world menu,
                // the last world's to the outro.
                Assert.Equal(typeof(GameNode), next("level1_9", 9, 1));
                Assert.Equal("Content/levels/level1_10.svg", Current.levelName);
                Assert.Equal(typeof(SubMenuScene), next("level2_1", 24, 2));
                Assert.Equal(typeof(Outro), next("level5_1", 24, 5));
            }
            finally
            {
                host.Run(() => { Common.isBuyScreenShown = false; Guide.SimulateTrialMode = true; });
            }
        }

        [Fact]
        public void TheCreditsShowTheirLinesAndBackSavesTheirStars()
        {
            GameNode game = Open("credits1", -1, -1);
            Assert.True(host.FramesUntil(() => game.state == Common.GameState.Playing));
            Put(game, 200, 480);
            Assert.True(host.FramesUntil(() => game.Score == 1, 30));
            Assert.True(host.FramesUntil(() => ((List<Control>)GameHost.Field(game, "controls")).OfType<StaticText>().Count() == 11, 30));
            host.Tap(30, 30);
            Assert.IsType<SettingsScene>(GameHost.Top);
            Assert.Equal(1, host.Run(() => Common.DoLoadGame().creditsScore));
        }
    }
}
