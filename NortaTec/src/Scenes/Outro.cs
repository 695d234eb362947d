/*
 * Full-screen end screen. It fades in from an overlay, draws the end-game background, and switches
 * to the main menu after a tap or a Back press.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using NortaTec.GUI;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using NortaTec.Actions;
using NortaTec.Base;
using NortaTec.BodyNodes;
using FarseerPhysics.Dynamics;
using System.Runtime.Serialization.Json;
namespace NortaTec.Scenes
{
    public class Outro :Window
    {
        Texture2D outro;
        Rectangle dest;
        bool setReplaceScene;

        public Outro()
            : base(Vector2.Zero,Vector2.Zero,FILL_TYPE.FILL_SCREEN)
        {
            outro = EngineManager.Instance.Content.Load<Texture2D>("Backgrounds\\end_game");
            ScreenState = ScreenState.TransitionOn;
            dest = new Rectangle(0, 0, 480, 800);

        }

        public override void onDraw(GameTime gameTime)
        {
            if (ScreenState == ScreenState.TransitionOn)
            {
                // Each draw adds 0.075, so after 14 draws (1.05) the overlay, whose colour and
                // alpha are 255*(1-fadeOut) clamped at 0, is gone. At that point the screen
                // becomes Active.
                fadeOut += 0.075f;
                EngineManager.Instance.spriteBatch.Draw(fadeTex, new Rectangle(-3000, -3000, 9000, 9000), null, new Color((byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut))), 0f, Vector2.Zero, SpriteEffects.None, 1f);
                if (fadeOut > 1)
                {
                    fadeOut = 0;
                    Color = Color.White;
                    ScreenState = ScreenState.Active;
                    onEnterTransitionDidFinish();
                }

            }
            // dest is both the source and the destination, so the texture's top-left 480x800 area
            // is drawn without scaling.
            EngineManager.Instance.spriteBatch.Draw(outro, dest, dest, Color, 0f, Vector2.Zero, SpriteEffects.None, 1f);
        }

        public  void onEnterTransitionDidFinish()
        {    }

        public override void onUpdate(GameTime gameTime)
        {
            base.onUpdate(gameTime);
            // A press only sets the latch. The scene changes on a later frame once the mouse is
            // released, or at once when Back is pressed.
            if(GamePad.GetState(PlayerIndex.One).Buttons.Back==ButtonState.Pressed
                ||  EngineManager.Instance.mouseManager.currentMouseState.LeftButton == ButtonState.Pressed)
                setReplaceScene= true;
            
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed
            || EngineManager.Instance.mouseManager.currentMouseState.LeftButton == ButtonState.Released)
                if (setReplaceScene)
                    EngineManager.windowStack.ReplaceScene(new MenuScene());

        }

    }
}
