/*
 * Shows a full-screen splash window with a logo, swaps the logo after a delay, then moves on to
 * the menu. A single action sequence drives the timing: 15 units of delay, showZalrizo, another 10
 * units, then goNextScene. That last step constructs animation frame sprites, registers and starts
 * background music, and replaces this scene with MenuScene on the window stack.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microphone = Microsoft.Xna.Framework.Audio.Microphone; 
using Microsoft.Xna.Framework.Audio;
using NortaTec.GUI;
using NortaTec.Actions;

namespace NortaTec.Scenes
{
    public class IntroScene : Window
    {
        Sprite logo;
               
        public IntroScene()
            : base(Vector2.Zero, Vector2.Zero, FILL_TYPE.FILL_SCREEN)
        {
            
            logo = new Sprite("zalrizo", "Content/Sprites/menu_buttons.xml");
            // Fixed screen coordinates, not derived from the screen size.
            logo.Position = new Vector2(240,400);
            AddChild(logo);


            // Because the sequence targets this window, the delays and callbacks run through
            // ActionManager rather than in onDraw.
            ActionManager.Instance.AddAction(Sequence.Construct(new DelayTime(15f), new CallFunc(showZalrizo), new DelayTime(10f), new CallFunc(goNextScene)), this);
        }


        public override void onDraw(GameTime gameTime)
        {
           
            base.onDraw(gameTime);
        }

        private void showZalrizo() {
            // Swaps the logo's sprite in place, keeping the position set in the constructor.
            logo.setSpriteInPosition("renridex", "Content/Sprites/menu_buttons.xml");                
        }


        private void goNextScene()
        {
            prepareAnims();
            // The track is registered before registerAllSounds and PlayAsBackground, which refer
            // to it by the same name.
            EngineManager.Instance.musicManager.registerSound("lost_lollipop_03", "Content/sounds/WMA/lost_lollipop_03.wma");
            EngineManager.Instance.musicManager.registerAllSounds();
            

            EngineManager.Instance.musicManager.PlayAsBackground("lost_lollipop_03");

            // Replacing the scene ends the intro; nothing in this class runs its sequence again.
            EngineManager.windowStack.ReplaceScene(new MenuScene());
        }

        private void prepareAnims()
        {
           

            // Each Sprite is built and dropped; the loops exist only for whatever work the Sprite
            // constructor performs for each named frame.
            for (int i = 24; i <= 31; i++)
            {
                Sprite frame = new Sprite(string.Format("alien_00{0}", i), "Content/Sprites/sprites.xml");
            }

            string name = "";

            for (int i = 1; i <= 14; i++)
            {
                // Pads to four digits: 7 gives "swiatelka_0007" and 12 gives "swiatelka_0012".
                if (i < 10)
                {
                    name = string.Format("swiatelka_000{0}", i);
                }
                else
                {
                    name = string.Format("swiatelka_00{0}", i);
                }
                Sprite frame = new Sprite(name, "Content/Sprites/sprites.xml");
            }


            for (int i = 1; i <= 15; i++)
            {
                if (i < 10)
                {
                    name = string.Format("alien_000{0}", i);
                }
                else
                {
                    name = string.Format("alien_00{0}", i);
                }
                Sprite frame = new Sprite(name, "Content/Sprites/sprites.xml");
            }
           

            // From here on all indices are two digits, so a fixed "00" prefix already gives four
            // digits.
            for (int i = 16; i <= 24; i++)
            {
                Sprite frame = new Sprite(string.Format("alien_00{0}", i), "Content/Sprites/sprites.xml");
            }


            for (int i = 25; i <= 31; i++)
            {
                Sprite frame = new Sprite(string.Format("alien_00{0}", i), "Content/Sprites/sprites.xml");
            }

            for (int i = 32; i <= 40; i++)
            {
                Sprite frame = new Sprite(string.Format("alien_00{0}", i), "Content/Sprites/sprites.xml");
            }

            for (int i = 41; i <= 49; i++)
            {
                Sprite frame = new Sprite(string.Format("alien_00{0}", i), "Content/Sprites/sprites.xml");
            }


            // These names carry no zero padding, e.g. index 3 yields "smok-glowa-zuje-3".
            for (int i = 1; i <= 11; i++)
            {
                Sprite frame = new Sprite(string.Format("smok-glowa-zuje-{0}", i), "Content/Sprites/sprites.xml");
            }

            for (int i = 1; i <= 3; i++)
            {
                Sprite frame = new Sprite(string.Format("smok-glowa-{0}", i), "Content/Sprites/sprites.xml");
            }

            for (int i = 1; i <= 3; i++)
            {
                Sprite frame = new Sprite(string.Format("smok-oczka-{0}", i), "Content/Sprites/sprites.xml");
            }

            for (int i = 1; i <= 16; i++)
            {
                Sprite frame = new Sprite(string.Format("smok-wings-{0}", i), "Content/Sprites/sprites.xml");
            }
           
        }
    }
}
