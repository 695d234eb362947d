/*
 * Runs the game's own scenes, save code and music manager on the shared GameHost and checks trial
 * gating, the music prompt, corrupt saves, restoring after tombstoning, and achievements. Game
 * state is changed only inside host.Run, the game is advanced with host.Frames, touches are sent
 * with host.Tap, and private fields are read through GameHost.Field. Common, Guide and the window
 * stack are static and shared by every test, so each test resets the save with Common.DoReset
 * before using it. The tests that change trial mode or the buy-screen flag put them back in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using NortaTec;
using NortaTec.Achievments;
using NortaTec.GUI;
using NortaTec.Scenes;
using Xunit;

namespace RollInTheHole.Tests
{
    public class HostTests
    {
        [Fact]
        public void TrialRefusesLevelNineWithTheBuyScreenAndTheFullGameOpensIt()
        {
            GameHost host = GameHost.Instance;
            try
            {
                // Both modes get the same setup and the same tap, so whether level 9 is refused
                // depends only on trial mode; trial runs first.
                foreach (bool trial in new[] { true, false })
                {
                    host.Run(() =>
                    {
                        Guide.SimulateTrialMode = trial;
                        // The flag is cleared on each pass so the assertion below reads only what
                        // this tap did.
                        Common.isBuyScreenShown = false;
                        Common.DoReset();
                        // World index 0 is world 1, matching the LevelMenuScene(1) opened below
                        // and the level1_9 file the full game must open.
                        Common.CURRENT_WORLD = 0;
                        // Level 9 was played once, so its button is open.
                        Common.DoSaveGame(9, 0, 1);
                        EngineManager.windowStack.ReplaceScene(new LevelMenuScene(1));
                    });
                    // The menu is given frames to appear before it is tapped.
                    host.Frames(20);
                    // Level 9 is the first button of the third row.
                    host.Tap(75, 330);
                    host.Run(() =>
                    {
                        Assert.Equal(trial, Common.isBuyScreenShown);
                        if (trial)
                        {
                            Assert.IsType<LevelMenuScene>(GameHost.Top);
                            // In trial the level menu stays on top, and the buy window has only
                            // begun its transition on.
                            Assert.Equal(ScreenState.TransitionOn, WindowStack.buy.ScreenState);
                        }
                        else
                            Assert.Equal("Content/levels/level1_9.svg", Assert.IsType<GameNode>(EngineManager.windowStack.GetGameNodeWindow).levelName);
                    });
                }
            }
            finally
            {
                // Leaves trial mode on and the buy flag clear, as the other tests' finally blocks
                // also do.
                host.Run(() => { Guide.SimulateTrialMode = true; Common.isBuyScreenShown = false; });
            }
        }

        [Fact]
        public void MusicPromptAnsweredYesPlaysTheGameMusicAndNoLeavesIt()
        {
            GameHost.Instance.Run(() =>
            {
                Common.DoReset();
                Common.DoLoadGame();
                var music = EngineManager.Instance.musicManager;
                // The track list is read through reflection so both tracks' states can be checked
                // once the prompt has been answered.
                var sounds = (LinkedList<KeyValuePair<string, SoundEffectInstance>>)GameHost.Field(music, "sounds");
                // The desktop always has control, so the manager's event is raised as it would be.
                var prompt = (EventHandler<EventArgs>)GameHost.Field(music, "PromptGameHasControl");
                music.PlayAsBackground("panda_kosmos_theme -");
                StringWriter output = new StringWriter();
                TextWriter console = Console.Out;
                // The message box writes its title to the console with a "[MessageBox]" prefix, so
                // output is captured; the finally puts the real writer back even if an assertion
                // fails.
                Console.SetOut(output);
                try
                {
                    // Answer 1 leaves the running background track as it is.
                    Guide.NextMessageBoxAnswer = 1;
                    prompt(music, EventArgs.Empty);
                    Assert.Equal("panda_kosmos_theme -", GameHost.Field(music, "currentBackground"));
                    // Answer 0 switches the background to lost_lollipop_03 and stops the earlier
                    // track, as the assertions below check.
                    Guide.NextMessageBoxAnswer = 0;
                    prompt(music, EventArgs.Empty);
                }
                finally { Console.SetOut(console); }
                Assert.Contains("[MessageBox] " + NortaTec.Strings.Strings.USE_GAME_MUSIC_TITLE, output.ToString());
                Assert.Equal("lost_lollipop_03", GameHost.Field(music, "currentBackground"));
                Assert.Equal(SoundState.Playing, sounds.First(s => s.Key == "lost_lollipop_03").Value.State);
                Assert.Equal(SoundState.Stopped, sounds.First(s => s.Key == "panda_kosmos_theme -").Value.State);
            });
        }

        [Fact]
        public void CorruptSaveShowsTheSaveErrorBoxAndResetMendsIt()
        {
            GameHost.Instance.Run(() =>
            {
                Common.DoReset();
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                using (StreamWriter file = new StreamWriter(store.OpenFile("savegame.sav", FileMode.Create)))
                    file.Write("<SavaGameData><scores>broken");
                StringWriter output = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(output);
                // A failed load returns data whose scores are null and shows a "Save Error"
                // message box.
                try { Assert.Null(Common.DoLoadGame().scores); }
                finally { Console.SetOut(console); }
                Assert.Contains("[MessageBox] Save Error:", output.ToString());
                Common.DoReset();
                // After the reset, a fresh save holds 1 as level 1's score.
                Assert.Equal(1, Common.DoLoadGame().scores[0]);
            });
        }

        [Fact]
        public void TombstonedScreensComeBackOnTheirWorldAndAGameSavesIntoItsWorldsSlots()
        {
            GameHost host = GameHost.Instance;
            PhoneApplicationService phone = PhoneApplicationService.Current;
            // Each screen is opened as the game opens it, stored, left, and restored cold (the
            // world counter of a new process is 0).
            Func<Func<Window>, Window> tombstone = open => host.Run(() =>
            {
                Common.DoReset();
                Common.DoLoadGame();
                EngineManager.windowStack.ReplaceScene(open());
                // The screen is stored on deactivation; the achievements scene then replaces it,
                // so a restore cannot simply find it still on top.
                phone.RaiseDeactivated();
                EngineManager.windowStack.ReplaceScene(new AchievementsScene());
                Common.CURRENT_WORLD = 0;
                // RaiseActivated(false) is a cold start, which rebuilds the stored screen.
                phone.RaiseActivated(false);
                return EngineManager.windowStack.GetGameNodeWindow ?? GameHost.Top;
            });
            Assert.IsType<SettingsScene>(tombstone(() => new SettingsScene()));
            Assert.IsType<MenuScene>(tombstone(() => new MenuScene()));
            Assert.Equal(3, Assert.IsType<LevelMenuScene>(tombstone(() => new LevelMenuScene(3))).currentWorld);
            // Restoring world 3's level menu sets the zero-based world index to 2.
            Assert.Equal(2, Common.CURRENT_WORLD);
            // The world menu is reached back from world 3's levels.
            Window sub = tombstone(() => { new LevelMenuScene(3); return new SubMenuScene(2); });
            Assert.Equal(2, GameHost.Field(Assert.IsType<SubMenuScene>(sub), "currentPlanet"));
            Assert.Contains("credits1.svg", Assert.IsType<GameNode>(tombstone(() => new GameNode("Content/levels/credits1.svg", -1, -1))).levelName);
            GameNode game = Assert.IsType<GameNode>(tombstone(() =>
            {
                // Opening world 2's level menu first sets the current world as the menus do, so
                // the game saves into world 2's slots.
                new LevelMenuScene(2);
                return new GameNode("Content/levels/level2_1.svg", 1, 2);
            }));
            Assert.Equal("Content/levels/level2_1.svg", game.levelName);
            host.Frames(5);
            host.Run(() =>
            {
                game.Score = 2;
                game.hud.showLevelSummary();
                SavaGameData save = Common.DoLoadGame();
                // Each world has 24 slots, so world 2 level 1 is at (2 - 1) * 24 + (1 - 1) = 24,
                // while world 1's first slot keeps its reset values.
                Assert.Equal(2, save.starsCollected[24]);
                Assert.True(save.scores[24] > 1);
                Assert.Equal(0, save.starsCollected[0]);
                Assert.Equal(1, save.scores[0]);
            });
        }

        [Fact]
        public void FullGameAwardsAchievementsTheScreenListsThemAndTrialAwardsNone()
        {
            GameHost host = GameHost.Instance;
            try
            {
                // Sets trial mode, scores all 24 levels of world 1 with a lollipop each, opens
                // world 1's level menu and returns how many achievements exist afterwards.
                Func<bool, int> openLevels = trial => host.Run(() =>
                {
                    Guide.SimulateTrialMode = trial;
                    Common.DoReset();
                    Common.CURRENT_WORLD = 0;
                    // World 1 finished: every level scored 5 with a lollipop, 24 lollipops in all.
                    for (int level = 1; level <= 24; level++)
                        Common.DoSaveGame(level, 1, 5);
                    Common.DoLoadGame();
                    EngineManager.windowStack.ReplaceScene(new LevelMenuScene(1));
                    return LiveSupport.GetAchievments().Count;
                });
                int before = host.Run(() => LiveSupport.GetAchievments().Count);
                // In trial the count is unchanged, so nothing was awarded.
                Assert.Equal(before, openLevels(true));
                openLevels(false);
                host.Run(() =>
                {
                    List<string> names = LiveSupport.GetAchievments().Select(a => a.Name).ToList();
                    Assert.Contains(LiveSupport.LOLLIPOPS_15, names);
                    Assert.Contains(LiveSupport.WORLD_ONE, names);
                    Assert.DoesNotContain(LiveSupport.WORLD_TWO, names);
                    EngineManager.windowStack.ReplaceScene(new AchievementsScene());
                    Sprite list = (Sprite)GameHost.Field(GameHost.Top, "list");
                    // Each entry of the achievements list shows an awarded achievement's name as
                    // its first text, in the order GetAchievments returns them.
                    Assert.Equal(names, list.Children.Select(e => e.Children.OfType<StaticText>().First().Text));
                    // The counter text starts with the awarded count out of 11.
                    Assert.Contains(GameHost.Top.Children.OfType<StaticText>(), t => t.Text.StartsWith(names.Count + "/11 "));
                });
                host.Frames(2);
            }
            finally
            {
                // Ends on trial mode and a fresh, loaded save.
                host.Run(() => { Guide.SimulateTrialMode = true; Common.DoReset(); Common.DoLoadGame(); });
            }
        }
    }
}
