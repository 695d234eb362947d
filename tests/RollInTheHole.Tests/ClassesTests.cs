/*
 * Runs whole-game scenarios on the shared GameHost thread. PlayLevel writes a small SVG level
 * beside the game's content, builds a GameNode scene for it after resetting and loading the save,
 * and waits until play starts. Tests then run frames, or call game objects directly inside
 * host.Run, and read private fields through GameHost.Field. Other tests check single engine
 * pieces: node parenting and anchors, camera zoom, animation labels, particle lifetimes, hero
 * steering from mouse input and button clicks. Work that touches the running game goes through
 * host.Run, because that thread owns the game and its graphics context.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NortaTec;
using NortaTec.Base;
using Dragon = NortaTec.BodyNodes.Dragon;
using Spaceship = NortaTec.BodyNodes.Spaceship;
using Star = NortaTec.BodyNodes.Star;
using NortaTec.FlashParser;
using NortaTec.GUI;
using NortaTec.InputMgr;
using NortaTec.Particles;
using Xunit;

namespace RollInTheHole.Tests
{
    public class ClassesTests
    {
        /// <summary>
        /// Opening of a level: a 480 by 800 SVG carrying the game_config attribute, then the start
        /// of a static physics layer that the rects go into. {0} is the only format placeholder and
        /// receives gravity_y.
        /// </summary>
        const string Header = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:inkscape=\"http://www.inkscape.org/namespaces/inkscape\" width=\"480\" height=\"800\" game_config=\"controls=touch,gravity_x=0,gravity_y={0},camera_w=320,camera_h=480,camera_start_w=320,camera_start_h=340\">\n<g inkscape:label=\"physics:static\" inkscape:groupmode=\"layer\">\n";

        /// <summary>Writes a level beside the game's own and plays it as world 1, level 2.</summary>
        internal static GameNode PlayLevel(string name, string rects, string gravityY = "-10")
        {
            GameHost host = GameHost.Instance;
            string file = "Content/levels/" + name + ".svg";
            // The game is given the relative path, while the file is written under the test's base
            // directory. CreateDirectory does nothing if the folder already exists.
            string path = Path.Combine(AppContext.BaseDirectory, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The rects sit inside the static layer, and the closing text ends that layer and the
            // svg element.
            File.WriteAllText(path, string.Format(Header, gravityY) + rects + "</g>\n</svg>\n");
            GameNode game = host.Run(() =>
            {
                Common.DoReset();
                Common.DoLoadGame();
                Common.CURRENT_WORLD = 0;
                GameNode g = new GameNode(file, 2, 1);
                // Replacing the top of the window stack makes this level the scene that the
                // following frames run.
                EngineManager.windowStack.ReplaceScene(g);
                return g;
            });
            // Allows up to 600 frames for the level to reach Playing; a level that never gets
            // there fails here.
            Assert.True(host.FramesUntil(() => game.state == Common.GameState.Playing));
            return game;
        }

        [Fact]
        public void HeroInTheHoleEndsTheLevelAndTheSummarySavesTheStarsAndUnlocksTheNextLevel()
        {
            // The hero falls through a star into the exit above the floor. (A hero placed inside the
            // exit would win in GameNode's settling step, before play starts.)
            GameNode game = PlayLevel("classes_exit",
                "<rect x=\"0\" y=\"520\" width=\"480\" height=\"40\"/>\n" +
                "<rect x=\"80\" y=\"300\" width=\"10\" height=\"10\" game_data=\"object=heroround\"/>\n" +
                "<rect x=\"80\" y=\"380\" width=\"10\" height=\"10\" game_data=\"object=star\"/>\n" +
                "<rect x=\"40\" y=\"430\" width=\"80\" height=\"80\" game_data=\"object=princessbox\"/>\n");
            GameHost host = GameHost.Instance;
            Star star = LevelTests.Find<Star>(game);
            // Allows up to 180 frames for the hero to fall through the star into the exit.
            Assert.True(host.FramesUntil(() => game.state == Common.GameState.GameOver, 180));
            // Passing the one star gives a score of 1.
            Assert.Equal(1, game.Score);
            // The star's contact reported once more still counts once.
            host.Run(() => star.touchedByHero());
            Assert.Equal(1, game.Score);
            // The summary opens some frames after game over.
            Assert.True(host.FramesUntil(() => game.hud.summaryShowed));
            host.Run(() =>
            {
                // The hero was pulled in and shrank away before the summary opened.
                Assert.False(game.hero.Visible);
                // Reading the save back shows what the summary stored. Entry 1 has the one star
                // and a score above 1, and entry 2 holds 1, which the test name takes as the next
                // level unlocked.
                SavaGameData save = Common.DoLoadGame();
                Assert.Equal(1, save.starsCollected[1]);
                Assert.True(save.scores[1] > 1);
                Assert.Equal(1, save.scores[2]);
            });
        }

        [Fact]
        public void ALevelReadsItsTransformsShapesAndDecimalsAlikeOnACommaDecimalCulture()
        {
            GameHost host = GameHost.Instance;
            // A copy of the invariant culture with a comma as the decimal separator and a point as
            // the group separator, so a text like -10.5 would not be read as ten and a half
            // through the current culture.
            CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo was = host.Run(() => CultureInfo.CurrentCulture);
            // CurrentCulture belongs to the thread, so it is set on the host thread where the
            // level is parsed. The finally block restores it there whatever the asserts do.
            host.Run(() => CultureInfo.CurrentCulture = comma);
            try
            {
                // The level mixes a translate transform, a matrix transform, an arc path, object
                // parameters with decimals and a decimal gravity.
                GameNode game = PlayLevel("classes_shapes", SlipTests.Floor +
                    "<rect x=\"400\" y=\"480\" width=\"10\" height=\"10\" game_data=\"object=heroround\"/>\n" +
                    "<rect x=\"0\" y=\"0\" width=\"20\" height=\"20\" transform=\"translate(100,50)\"/>\n" +
                    "<rect x=\"0\" y=\"0\" width=\"20\" height=\"20\" transform=\"matrix(1, 0, 0, 1, 300, 60)\"/>\n" +
                    "<path type=\"arc\" cx=\"200\" cy=\"100\" rx=\"10\" ry=\"10\"/>\n" +
                    "<rect x=\"40\" y=\"40\" width=\"10\" height=\"10\" game_data=\"object=dragon,objectParams=duration:2.5;translation:100;locked:true\"/>\n" +
                    "<rect x=\"140\" y=\"330\" width=\"20\" height=\"20\" game_data=\"object=spaceship,objectParams=duration:2.5;translation:200;locked:true;one_way:false;ray_frequency:1.5;ray_duration:2\"/>\n",
                    "-10.5");
                Dragon dragon = LevelTests.Find<Dragon>(game);
                Spaceship ship = LevelTests.Find<Spaceship>(game);
                host.Run(() =>
                {
                    // The test expects gravity_y of -10.5 to become a world gravity of (0, 5.25).
                    Assert.Equal(new Vector2(0, 5.25f), game.world.Gravity);
                    // Bodies without UserData are the plain static shapes rather than game
                    // objects.
                    FarseerPhysics.Dynamics.Body[] plain = game.world.BodyList.Where(b => b.UserData == null).ToArray();
                    // Pixel values appear divided by 100 in world units: translate(100,50) gives
                    // (1, 0.5), and the matrix's last two numbers, 300 and 60, give (3, 0.6).
                    Assert.Contains(plain, b => b.Position == new Vector2(1, 0.5f));
                    Assert.Contains(plain, b => b.Position == new Vector2(3, 0.6f));
                    // The arc is the only circle body: its centre (200, 100) gives position (2, 1)
                    // and rx 10 gives radius 0.1.
                    FarseerPhysics.Dynamics.Body ball = plain.Single(b => b.FixtureList[0].Shape is FarseerPhysics.Collision.Shapes.CircleShape);
                    Assert.Equal(new Vector2(2, 1), ball.Position);
                    Assert.Equal(0.1f, (float)GameHost.Field(ball.FixtureList[0].Shape, "Radius"));
                    // The decimal objectParams must reach the objects' private fields unchanged by
                    // the comma culture.
                    Assert.Equal(2.5f, (float)GameHost.Field(dragon, "duration_"));
                    Assert.Equal(2.5f, (float)GameHost.Field(ship, "duration_"));
                    Assert.Equal(1.5f, (float)GameHost.Field(ship, "rayFrequency_"));
                });
            }
            finally
            {
                host.Run(() => CultureInfo.CurrentCulture = was);
            }
        }

        [Fact]
        public void ANodeMovesToAnotherParentAndKeepsItsUnscaledSizeAndAnchorFraction()
        {
            Node first = new Node(), second = new Node(), child = new Node();
            first.AddChild(child);
            first.RemoveChild(child);
            // After the child is removed from its first parent, adding it to the second must make
            // the second its parent.
            second.AddChild(child);
            Assert.Same(second, child.Parent);
            child.ContentSize = new Vector2(100, 40);
            // Scaling up and back must leave ContentSize at the unscaled size that was set.
            child.SetScale(2, 2);
            child.SetScale(1, 1);
            Assert.Equal(new Vector2(100, 40), child.ContentSize);
            // Before its size is known a node keeps the fraction, a zero component included.
            Node sizeless = new Node();
            sizeless.setAnchor(0.5f, 0);
            Assert.Equal(new Vector2(0.5f, 0), sizeless.anchor);
        }

        [Fact]
        public void TheCameraZoomsToItsTargetAndStaysThere()
        {
            GameHost.Instance.Run(() =>
            {
                Camera2D camera = new Camera2D();
                // Setting Zoom starts the change toward 1.5. The loop then runs 120 × 35 ms = 4.2
                // s, well past the change's end.
                camera.Zoom = 1.5f;
                // Frames of 35 ms never land on the zoom's 1.8 s end exactly.
                for (int i = 0; i < 120; i++)
                    camera.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(35)));
                // The zoom must rest on the exact target, not on a value reached by the last
                // partial frame.
                Assert.Equal(1.5f, camera.Zoom);
            });
        }

        [Fact]
        public void AnAnimationFileKeepsItsLabelledRangesAndRunsOneByName()
        {
            string file = "Content/XMLAnimations/classes_labels.xml";
            // The file runs at 10 fps. Its flagi layer labels a walk range from key 2 (start) to
            // key 11 (loop), and a second, unlabelled layer follows.
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, file), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<animation>\n<fps>10</fps>\n" +
                "<layer image=\"flagi\">\n<k label=\"walk;start\" index=\"2\"/>\n<k label=\"walk;loop\" index=\"11\"/>\n</layer>\n" +
                "<layer image=\"snail\" depth=\"1\">\n<k index=\"0\" x=\"0\" y=\"0\"/>\n<k index=\"20\" x=\"0\" y=\"4\"/>\n</layer>\n</animation>\n");
            GameHost.Instance.Run(() =>
            {
                ECCSpriteXML animation = new ECCSpriteXML(file, "empty", "Content/Sprites/sprites.xml", 1.0f);
                // Running by name selects the labelled range. The expected stop time of 1.2 s
                // equals (11 + 1) frames at 10 fps.
                animation.runAnimationWithName("walk");
                Assert.Equal(2, animation.animFrameStart_);
                Assert.Equal(1.2f, animation.animTimeStop_);
                Assert.True(animation.animLoop_);
            });
        }

        /// <summary>
        /// Exposes the base class's particles array so the test can count the active ones. The
        /// asserts below expect a pool of 5.
        /// </summary>
        class Sand : SandParticle
        {
            public Sand() : base(1) { }
            public int ActiveCount { get { return particles.Count(p => p.Active); } }
            public Particle[] All { get { return particles; } }
        }

        [Fact]
        public void ParticleEffectSpawnsBetweenMinAndMaxParticlesThatDieAfterTheirLifetime()
        {
            // SandParticle: 3 to 5 particles living 0.5 to 1.5 s; no texture is needed until Draw.
            GameTime step = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));
            // Indexed by active count, 0 to 5, to record which burst sizes occurred over the 200
            // runs.
            bool[] seen = new bool[6];
            for (int i = 0; i < 200; i++)
            {
                Sand sand = new Sand();
                Assert.Equal(5, sand.All.Length);
                Assert.Equal(0, sand.ActiveCount);
                sand.AddParticles(new Vector2(100, 100));
                int count = sand.ActiveCount;
                Assert.InRange(count, 3, 5);
                seen[count] = true;
                // 0.4 s is less than the shortest 0.5 s lifetime, so every particle must still be
                // alive and at least one has left the spawn point.
                for (int t = 0; t < 4; t++)
                    sand.Update(step);
                Assert.Equal(count, sand.ActiveCount);
                Assert.Contains(sand.All, p => p.Active && p.Position != new Vector2(100, 100));
                // Twelve more steps make 1.6 s in total, past the longest 1.5 s lifetime, so none
                // may remain active.
                for (int t = 0; t < 12; t++)
                    sand.Update(step);
                Assert.Equal(0, sand.ActiveCount);
                Assert.All(sand.All, p => Assert.True(p.TimeSinceStart >= p.Lifetime));
                // The dead particles are free again for the next burst.
                sand.AddParticles(Vector2.Zero);
                Assert.InRange(sand.ActiveCount, 3, 5);
            }
            // Across 200 random bursts, both the smallest and the largest size must have occurred.
            Assert.True(seen[3] && seen[5]);
        }

        static MouseState MouseAt(int x, int y, ButtonState left)
        {
            // Only the left button's state is chosen; scroll is 0 and every other button is
            // released.
            return new MouseState(x, y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
        }

        [Fact]
        public void ClickedPositionSteersTheHeroLeftAndRightOfTheCentreAndNotAtAllWhenReleased()
        {
            // The hero hangs in the air, so only the steering torque turns it.
            GameNode game = PlayLevel("classes_steer",
                "<rect x=\"240\" y=\"-2000\" width=\"10\" height=\"10\" game_data=\"object=heroround\"/>\n");
            GameHost.Instance.Run(() =>
            {
                // Zeroes the spin, feeds the mouse state, updates the hero for 100 ms and steps
                // the world by a 60th of a second. It returns the angular velocity produced by
                // that single step.
                Func<MouseState, float> spin = state =>
                {
                    game.hero.body_.AngularVelocity = 0;
                    MouseMgr.Instance.onUpdate(state);
                    game.hero.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100)));
                    game.world.Step(1 / 60f);
                    return game.hero.body_.AngularVelocity;
                };
                // A press left of x = 240 must spin the hero one way (negative), and a press right
                // of it the other way.
                Assert.True(spin(MouseAt(100, 400, ButtonState.Pressed)) < 0);
                Assert.Equal(new Vector2(100, 400), MouseMgr.Instance.clickedPosition);
                Assert.True(spin(MouseAt(400, 400, ButtonState.Pressed)) > 0);
                // On release no torque is applied, and the clicked X is expected back at 240.
                Assert.Equal(0f, spin(MouseAt(100, 400, ButtonState.Released)));
                Assert.Equal(240f, MouseMgr.Instance.clickedPosition.X);
            });
        }

        [Fact]
        public void TwoButtonsClickedOneAfterTheOtherBothFire()
        {
            GameHost.Instance.Run(() =>
            {
                // Two buttons at the same x, 200 apart in y, sharing one sprite.
                Button a = new Button(240, 300), b = new Button(240, 500);
                a.setSprite("przycisk-reszta", "Content/Sprites/menu_buttons.xml");
                b.setSprite("przycisk-reszta", "Content/Sprites/menu_buttons.xml");
                a.Position = new Vector2(240, 300);
                b.Position = new Vector2(240, 500);
                int clicksA = 0, clicksB = 0;
                a.Clicked += (s, e) => clicksA++;
                b.Clicked += (s, e) => clicksB++;
                GameTime time = new GameTime();
                // The engine's shared touch manager, whose points persist between calls and
                // between tests.
                TouchMgr touch = EngineManager.Instance.touchManager;
                // A tap: the mouse pressed, then released, at the point.
                Action<Button, Vector2> tap = (button, point) =>
                {
                    MouseMgr.Instance.onUpdate(MouseAt((int)point.X, (int)point.Y, ButtonState.Pressed));
                    button.onHandleInput(time);
                    MouseMgr.Instance.onUpdate(MouseAt((int)point.X, (int)point.Y, ButtonState.Released));
                    button.onHandleInput(time);
                };
                tap(a, a.Position);
                Assert.Equal(1, clicksA);
                // Without a new press the same release clicks nothing more.
                touch.valid = true;
                // Button b is asked first, then a, where the last release happened; neither may
                // count a click.
                b.onHandleInput(time);
                a.onHandleInput(time);
                Assert.Equal(1, clicksA);
                Assert.Equal(0, clicksB);
                tap(b, b.Position);
                Assert.Equal(1, clicksB);
                tap(a, a.Position);
                Assert.Equal(2, clicksA);
                // Clears the points the taps left in the shared touch manager so that later tests
                // do not see them.
                touch.clickPoint = touch.releasedPoint = Vector2.Zero;
            });
        }
    }
}
