/*
 * Fades the intro in, then scrolls a strip texture leftward while the intro sound plays, and
 * finally swaps itself for level 1-1 with its background music. The constructor stops the music
 * and starts the intro sound; onDraw runs the fade-in, calls onEnterTransitionDidFinish to raise
 * the start flag, then scrolls and fades to black. onUpdate runs beside this and can end the scene
 * early, Back going to the level menu and a press going straight to the level.
 */
using NortaTec.Actions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NortaTec.Base;
using NortaTec.Achievments;
using Microsoft.Xna.Framework.Input;
using NortaTec.GUI;
namespace NortaTec.Scenes
{
    /// <summary>
    /// Intro scene that scrolls a wide strip leftward, then starts level 1-1.
    /// </summary>
    public class VideoScene : NortaTec.GUI.Window
    {
        Texture2D intro;

        Rectangle dest;
        Rectangle source;

        Rectangle add;

        /// <summary>
        /// Stays false through the fade-in, so the strip holds still at X 0 until then.
        /// </summary>
        bool start;
        /// <summary>
        /// Top-left corner of the strip; only X changes, falling from 0 while start is set.
        /// </summary>
        Vector2 vecDest;
        public VideoScene()
            : base(Vector2.Zero, Vector2.Zero, FILL_TYPE.FILL_SCREEN)
        {

            // Drawn at double scale.
            intro = EngineManager.Instance.Content.Load<Texture2D>("Backgrounds\\intro_pasek");

            ScreenState = ScreenState.TransitionOn;

            dest = new Rectangle(0, 0, 480, 800);

            source = new Rectangle(0, 0, 2048, 800);

            add = dest;
            vecDest = Vector2.Zero;

            EngineManager.Instance.musicManager.Stop();
            EngineManager.Instance.musicManager.PlaySoundEffect("intro_-");


        }

        public override void onDraw(GameTime gameTime)
        {
            if (ScreenState == ScreenState.TransitionOn)
            {

                fadeOut += 0.075f;
                // The fade overlay is oversized so it covers the screen whatever the strip offset.
                EngineManager.Instance.spriteBatch.Draw(fadeTex, new Rectangle(-3000, -3000, 9000, 9000), null, new Color((byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut))), 0, Vector2.Zero, SpriteEffects.None, 1.0f);
                if (fadeOut > 1.0f)
                {
                    // Resetting to zero lets the later fade-to-black reuse fadeOut from a clean
                    // start.
                    fadeOut = 0.0f;
                    Color = Color.White;
                    ScreenState = ScreenState.Active;
                    // Scrolling starts only after the fade-in finishes.
                    onEnterTransitionDidFinish();
                }
            }


            // Color stays white after the fade-in until the fade-to-black lowers it.
            EngineManager.Instance.spriteBatch.Draw(intro, vecDest, null, Color, 0, Vector2.Zero, Vector2.One * 2, SpriteEffects.None, 1.0f);
            if (start)
            {
                // Scrolls 0.11 pixels per millisecond, about 110 pixels a second; reaching -1550
                // takes about 14 seconds.
                vecDest.X -= 0.11f * gameTime.ElapsedGameTime.Milliseconds;
                // Both paths that start the level stop the intro sound first, so it does not
                // overlap the level music.
                if (vecDest.X < -1550)
                {
                    EngineManager.Instance.musicManager.StopSoundEffevt("intro_-");
                    EngineManager.windowStack.ReplaceScene(new GameNode("Content/levels/level" + 1 + "_" + 1 + ".svg", 1, 1));
                    EngineManager.Instance.musicManager.PlayAsBackground("lost_lollipop_03");
                    intro = null;
                }
            }

            // From X -1300 the strip fades to black in 40 steps of 0.025 before the level starts.
            if (vecDest.X < -1300 && fadeOut < 1)
            {
                fadeOut += 0.025f;
                // RGB falls while alpha stays 255, so the strip darkens rather than turning
                // transparent; at fadeOut 0.5 each channel is 255 - 127.5, cast to 127.
                Color = new Color((byte)(255 - 255 * (0 + fadeOut)), (byte)(255 - 255 * (0 + fadeOut)), (byte)(255 - 255 * (0 + fadeOut)), (byte)(255));
            }
        }

        public void onEnterTransitionDidFinish()
        {
            start = true;
            // Sets Active here as well, so a direct call also skips any remaining fade-in.
            ScreenState = ScreenState.Active;
        }

        public override void onUpdate(GameTime gameTime)
        {
            base.onUpdate(gameTime);

            // Back goes to the level menu instead of the level and starts no new music.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                EngineManager.Instance.musicManager.StopSoundEffevt("intro_-");
                EngineManager.windowStack.ReplaceScene(new LevelMenuScene(1));
                intro = null;
                // Returning stops a press in the same frame from replacing the scene a second
                // time.
                return;
            }


            // Any touch skips the intro and starts level 1-1 at once.
            if (EngineManager.Instance.mouseManager.currentMouseState.LeftButton == ButtonState.Pressed)
            {
                EngineManager.Instance.musicManager.StopSoundEffevt("intro_-");
                EngineManager.windowStack.ReplaceScene(new GameNode("Content/levels/level" + 1 + "_" + 1 + ".svg", 1, 1));
                EngineManager.Instance.musicManager.PlayAsBackground("lost_lollipop_03");
                intro = null;

            }
        }
    }
}
