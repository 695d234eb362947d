/*
 * Drives the game through the shared test host to check a delayed tutorial trigger, the in-game
 * message box and pause menu, and the buy screen. Each test builds a level or scene inside
 * host.Run, taps screen coordinates, and waits with FramesUntil while reading private fields
 * through GameHost.Field. Flags such as Common.isBuyScreenShown are global to the host, so a test
 * that sets them clears them in finally.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using NortaTec;
using Trigger = NortaTec.BodyNodes.Trigger;
using NortaTec.GUI;
using NortaTec.Scenes;
using Xunit;

namespace RollInTheHole.Tests
{
    public class SlipTests
    {
        /// <summary>
        /// A 480-wide, 40-high rect at y 520 to 560 that level markup in these tests starts with,
        /// giving the hero ground to land on; internal so other test classes can reuse it.
        /// </summary>
        internal const string Floor = "<rect x=\"0\" y=\"520\" width=\"480\" height=\"40\"/>\n";

        /// <summary>A real tap on the middle of a button, wherever its parents put it.</summary>
        static void TapOn(Button button)
        {
            // Read on the host thread; the position is truncated to whole pixels for Tap.
            Vector2 at = GameHost.Instance.Run(() => button.getParentPosition());
            GameHost.Instance.Tap((int)at.X, (int)at.Y);
        }

        [Fact]
        public void TriggerWithA1500MsDelayShowsItsArrowHintAfterOneAndAHalfSeconds()
        {
            GameHost host = GameHost.Instance;
            GameNode game = ClassesTests.PlayLevel("slip_trigger", Floor +
                "<rect x=\"80\" y=\"300\" width=\"10\" height=\"10\" game_data=\"object=heroround\"/>\n" +
                "<rect x=\"40\" y=\"440\" width=\"100\" height=\"80\" game_data=\"object=trigger,objectParams=text_id:5;delay:1500\"/>\n");
            Trigger trigger = host.Run(() => game.world.BodyList.Select(b => b.UserData).OfType<Trigger>().Single());
            // Rereads the trigger's elapsed delay each call, so the waits below see it change
            // frame by frame.
            Func<double> waited = () => ((TimeSpan)GameHost.Field(trigger, "delayDT_")).TotalMilliseconds;
            Assert.True(host.FramesUntil(() => waited() > 0, 120));
            // The trigger is done when triggerActivated_ turns false; 200 frames at 60 per second
            // is about 3.3 s, room for the 1.5 s delay, and the range below allows one 60 Hz step
            // of overshoot.
            Assert.True(host.FramesUntil(() => !(bool)GameHost.Field(trigger, "triggerActivated_"), 200));
            // It fired on the first step that reached 1.5 s.
            Assert.InRange(waited(), 1500, 1500 + 1000 / 60.0);
            // Two more frames before the hint text and the pointer's rotation are read.
            host.Frames(2);
            host.Run(() =>
            {
                Assert.Equal(NortaTec.Strings.Strings.Tutorial_1_2, ((StaticText)GameHost.Field(game, "tutorialText")).Text);
                Assert.Equal(MathHelper.ToRadians(-45), ((Sprite)GameHost.Field(game, "pointer")).Rotation);
            });
        }

        [Fact]
        public void AreYouSureClosedByBackLeavesPauseAndRestartWorkingAndALaterYesDoesWhatWasAsked()
        {
            GameHost host = GameHost.Instance;
            GameNode game = ClassesTests.PlayLevel("slip_areyousure", Floor +
                "<rect x=\"80\" y=\"500\" width=\"10\" height=\"10\" game_data=\"object=heroround\"/>\n");
            HUD hud = game.hud;
            // Looks a HUD button up by its private field name.
            Func<string, Button> button = name => (Button)GameHost.Field(hud, name);
            host.Frames(30);
            // The top-right tap opens the are-you-sure box; the top-left tap further down opens
            // the pause menu.
            host.Tap(450, 30);
            Assert.True(hud.showedAreYouSure);
            // Back on the phone closes the box through GameNode.onUpdate, which calls this; the
            // desktop has no Back button to press.
            host.Run(() => hud.destroyMessageBox());
            // Reopening after the box was closed must show it again with Yes visible.
            host.Tap(450, 30);
            host.Run(() => Assert.True(hud.showedAreYouSure && button("yes").Visible));
            host.Run(() => hud.destroyMessageBox());
            host.Tap(30, 30);
            Assert.True(hud.showedInGameMenu);
            // Lets the pause menu settle before TapOn reads its buttons' positions.
            host.Frames(30);
            // Level select from the pause menu asks again; Yes goes there, not to an old restart.
            TapOn(button("backButton"));
            Assert.True(hud.showedAreYouSure);
            TapOn(button("yes"));
            Assert.IsType<LevelMenuScene>(GameHost.Top);
        }

        [Fact]
        public void BuyScreenOpensAndDrawsAgainAfterBuy()
        {
            GameHost host = GameHost.Instance;
            host.Run(() =>
            {
                Common.DoReset();
                Common.DoLoadGame();
                EngineManager.windowStack.ReplaceScene(new LevelMenuScene(1));
            });
            host.Frames(20);
            // The shared buy screen instance, held so the same object can be checked after buying
            // and reopening.
            BuyFullGameScene buy = WindowStack.buy;
            try
            {
                // Level 2 is locked; in trial mode its button raises the buy screen.
                host.Tap(185, 130);
                Assert.True(Common.isBuyScreenShown);
                Assert.True(host.FramesUntil(() => buy.ScreenState == ScreenState.Active, 60));
                TapOn((Button)GameHost.Field(buy, "buyGame"));
                Assert.False(Common.isBuyScreenShown);
                host.Tap(185, 130);
                Assert.True(Common.isBuyScreenShown);
                host.Frames(3);
                // After a buy and a reopen, the background texture must not be disposed, or the
                // screen could not draw.
                host.Run(() => Assert.False(((Sprite)GameHost.Field(buy, "background")).texture.IsDisposed));
            }
            finally
            {
                // Clears the global flag so later tests on the shared host don't start under the
                // buy screen.
                host.Run(() => Common.isBuyScreenShown = false);
            }
        }
    }
}
