/*
 * A full-screen window that advertises the full game. It layers a cycling background, a localized
 * caption for each world and a moving character, with a buy button that opens the marketplace and
 * a cancel button that returns to the menu. Image names come from the current culture's two-letter
 * language code, with English names as the default. Repeating actions call cycleImages, which
 * rotates currentAdvert through 1, 2 and 3 and switches which caption and character are shown.
 * Each exit clears isBuyScreenShown and removes this window's actions, which stops the cycling.
 */
using System;
using NortaTec.Base;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NortaTec.GUI;

using System.Globalization;
using NortaTec.Actions;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using NortaTec.Achievments;
namespace NortaTec.Scenes
{
    public class BuyFullGameScene : NortaTec.GUI.Window
    {

        Button buyGame;
        Button cancel;
        StaticText buyFullVersion;
        StaticText buy;
        StaticText cancelText;

        /// <summary>
        /// Caption sprites; cycleImages shows exactly one of them for each advert.
        /// </summary>
        Sprite ziel;
        Sprite zim;
        Sprite kosm;


        Sprite background;
        public bool cyclingStarted = false;

        /// <summary>
        /// Character sprites start hidden; cycleImages shows one of them and moves it into view.
        /// </summary>
        Sprite malpa;
        Sprite alien;
        Sprite panda;


        /// <summary>
        /// Stays between 1 and 3. The first cycleImages call moves it to 2, while the background
        /// starts as trial_1.
        /// </summary>
        int currentAdvert = 1;

        public BuyFullGameScene()
            : base(Vector2.Zero, Vector2.Zero, FILL_TYPE.FILL_SCREEN)
        {
            background = new Sprite("trial_1", "Content/Sprites/trial_TPS.xml");
            // Positions are written as multiples of 40: this is (240, 400).
            background.Position = new Vector2(6 * 40, 10 * 40);
            AddChild(background);
            string actKup = "kup-en";
            string actBack = "wstecz-en";
            string ziela = "zielona-en";
            string zim = "zimowa-en";
            string kos = "kosmiczna-en";

            // Each recognised language code swaps in the suffixed image names; any other code
            // keeps the -en names.
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("it"))
            {
                actKup = "kup-it";
                actBack = "wstecz-it";
                ziela = "zielona-it";
                zim = "zimowa-it";
                kos = "kosmiczna-it";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("pl"))
            {
                actKup = "kup-pl";
                actBack = "wstecz-pl";
                ziela = "zielona-pl";
                zim = "zimowa-pl";
                kos = "kosmiczna-pl";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("de"))
            {
                actKup = "kup-de";
                actBack = "wstecz-de";
                ziela = "zielona-pl";
                zim = "zimowa-pl";
                kos = "kosmiczna-pl";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("es"))
            {
                actKup = "kup-es";
                actBack = "wstecz-es";
                ziela = "zielona-es";
                zim = "zimowa-es";
                kos = "kosmiczna-es";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr"))
            {
                actKup = "kup-fr";
                actBack = "wstecz-fr";
                ziela = "zielona-fr";
                zim = "zimowa-fr";
                kos = "kosmiczna-fr";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ja"))
            {
                actKup = "kup-japanese";
                actBack = "wstecz-japanese";
                ziela = "zielona-japanese";
                zim = "zimowa-japanese";
                kos = "kosmiczna-japanese";
            }

            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("zh"))
            {
                actKup = "kup-chinese";
                actBack = "wstecz-chinese";
                ziela = "zielona-chinese";
                zim = "zimowa-chinese";
                kos = "kosmiczna-chinese";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ko"))
            {
                actKup = "kup-korean";
                actBack = "wstecz-korean";
                ziela = "zielona-korean";
                zim = "zimowa-korean";
                kos = "kosmiczna-korean";
            }



            ziel = new Sprite(ziela, "Content/Sprites/trial_TPS.xml");
            ziel.Position = new Vector2(6 * 40, 10 * 40);
            AddChild(ziel);

            // The local string zim hides the field of the same name, so the field has to be
            // reached through this.
            this.zim = new Sprite(zim, "Content/Sprites/trial_TPS.xml");
            this.zim.Position = new Vector2(6 * 40, 470);
            AddChild(this.zim);

            kosm = new Sprite(kos, "Content/Sprites/trial_TPS.xml");
            kosm.Position = new Vector2(6 * 40, 515);
            AddChild(kosm);

            buyGame = new Button(140, 5 * 40);
            buyGame.setAnchor(0.5f, 0.5f);
            buyGame.setSprite("zielony", "Content/Sprites/trial_TPS.xml");
            buyGame.Position = new Vector2(8 * 40, 18 * 40 + 5);
            buyGame.setScale(1.0f);
            buyGame.zOrder = 0.1f;

            buyGame.Clicked += new OnClickEventHandler(buyGame_Clicked);

            /// SPRITY ///

            Sprite buyText = new Sprite(actKup, "Content/Sprites/menu_buttons.xml");
            buyText.zOrder = 0.1f;
            // The label is a child of the button, so it moves and draws with it.
            buyGame.AddChild(buyText);
            // DODAJ TO DO STEROWANIA //
            addControl(buyGame);

            cancel = new Button(300, 5 * 40);
            cancel.setAnchor(0.5f, 0.5f);
            cancel.setSprite("czerwony", "Content/Sprites/trial_TPS.xml");
            cancel.Position = new Vector2(2 * 40, 18 * 40 + 5);
            cancel.setScale(1.0f);
            cancel.zOrder = 0.1f;
            cancel.Clicked += new OnClickEventHandler(cancel_Clicked);
            Sprite back = new Sprite(actBack, "Content/Sprites/menu_buttons.xml");
            back.zOrder = 0.1f;
            cancel.AddChild(back);
            addControl(cancel);
            // Calls cycleImages and then waits 50 before the next call, forever, until the actions
            // targeting this window are removed.
            ActionManager.Instance.AddAction(new RepeatForever(Sequence.Construct(new CallFunc(cycleImages), new DelayTime(50.0f))), this);

            panda = new Sprite("panda_trial", "Content/Sprites/trial_TPS.xml");
            panda.Visible = false;
            panda.Position = new Vector2(6 * 40, 0);
            AddChild(panda);

            malpa = new Sprite("malpa_trial", "Content/Sprites/trial_TPS.xml");
            malpa.Visible = false;
            AddChild(malpa);

            alien = new Sprite("alien_trial", "Content/Sprites/trial_TPS.xml");
            alien.Visible = false;
            AddChild(alien);
        }

        /// <summary>
        /// Starts a second cycling loop at most once, guarded by cyclingStarted; the constructor loop keeps
        /// running alongside it.
        /// </summary>
        public void startCycling()
        {
            if (!cyclingStarted)
                ActionManager.Instance.AddAction(new RepeatForever(Sequence.Construct(new CallFunc(cycleImages), new DelayTime(55.0f))), this);
            cyclingStarted = true;
        }

        private void cycleImages()
        {
            // Wraps 3 to 4 back to 1, giving the order 1, 2, 3, 1.
            currentAdvert++;
            if (currentAdvert == 4)
            {
                currentAdvert = 1;
            }
            // Switches the background to trial_1, trial_2 or trial_3 to match the advert.
            background.setSprite("trial_" + currentAdvert.ToString(), "Content/Sprites/trial_TPS.xml");

            if (currentAdvert == 1)
            {
                panda.Visible = true;
                malpa.Visible = false;
                alien.Visible = false;
                // The position is reset before each move, so the panda drops from y -100 to 100
                // again every time this advert comes round.
                panda.Position = new Vector2(3 * 40, -100);
                ActionManager.Instance.AddAction(new MoveTo(7, new Vector2(3 * 40, 100)), panda);
             

                

                // Sounds play only while the buy screen is flagged as shown.
                if (Common.isBuyScreenShown)
                {
                    EngineManager.Instance.musicManager.PlaySoundEffect("yuhu_02");
                }
                ziel.Visible = true;
                zim.Visible = false;
                kosm.Visible = false;
            }
            else if (currentAdvert == 2)
            {
                malpa.Visible = true;
                alien.Visible = false;
                panda.Visible = false;
                // The monkey enters from off-screen at the top left and moves to (80, 80).
                malpa.Position = new Vector2(-100 , -100);
                ActionManager.Instance.AddAction(new MoveTo(7, new Vector2(2 * 40, 2*40)), malpa);

                

                if (Common.isBuyScreenShown)
                {
                    EngineManager.Instance.musicManager.PlaySoundEffect("new_malpa_escape -");
                }
                ziel.Visible = false;
                zim.Visible = true;
                kosm.Visible = false;
            }
            else if (currentAdvert == 3)
            {
                alien.Visible = true;
                malpa.Visible = false;
                panda.Visible = false;
                // The alien slides left from x 580 to 420.
                alien.Position = new Vector2(580, 150);
                ActionManager.Instance.AddAction(new MoveTo(7, new Vector2(420, 150)), alien);

                


                if (Common.isBuyScreenShown)
                {
                    EngineManager.Instance.musicManager.PlaySoundEffect("ufo_beam_suck");
                }
                
                
                ziel.Visible = false;
                zim.Visible = false;
                kosm.Visible = true;
            }
       
        }
        void cancel_Clicked(object sender, EventArgs e)
        {
            Common.isBuyScreenShown = false;
            // When a game window is on the stack and paused, it resumes before the menu replaces
            // this screen.
            GameNode game = (GameNode)EngineManager.windowStack.GetGameNodeWindow;
            if (game != null)
                if (game.state == Common.GameState.Paused)
                {
                    game.state = Common.GameState.Playing;
                }
            if (Common.fromachievmentorleader)
            {
                EngineManager.windowStack.ReplaceScene(new MenuScene());
            }
            Common.fromachievmentorleader = false;
            // Removes only the actions that target this window, which are the cycling loops; the
            // character moves target the sprites.
            ActionManager.Instance.RemoveAllActionsForTarget(this);
            EngineManager.windowStack.ReplaceScene(new MenuScene());
        }

        void buyGame_Clicked(object sender, EventArgs e)
        {
            
            // Opens the marketplace for player one; the flags and game state are then reset as on
            // cancel.
            Guide.ShowMarketplace(PlayerIndex.One);
            Common.isBuyScreenShown = false;

            GameNode game = (GameNode)EngineManager.windowStack.GetGameNodeWindow;
            if (game != null)
                if (game.state == Common.GameState.Paused)
                {
                    game.state = Common.GameState.Playing;
                }
            if (Common.fromachievmentorleader)
            {
                EngineManager.windowStack.ReplaceScene(new MenuScene());
            }
            Common.fromachievmentorleader = false;
            ActionManager.Instance.RemoveAllActionsForTarget(this);

            // Runs after the marketplace call, whatever the player does there.
            LiveSupport.TryToReportACHIEVMENT15();
        }

        public override void onDraw(GameTime gameTime)
        {
            // The overlay starts opaque and fades as fadeOut grows by 0.075 each draw. After 14
            // draws fadeOut reaches 1.05, and the window becomes Active with its colour reset to
            // white.
            if (ScreenState == ScreenState.TransitionOn)
            {

                fadeOut += 0.075f;
                EngineManager.Instance.spriteBatch.Draw(fadeTex, EngineManager.Instance.windowSize, null, new Color((byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut))), 0, Vector2.Zero, SpriteEffects.None, 1.0f);
                if (fadeOut > 1.0f)
                {
                    fadeOut = 0.0f;
                    Color = Color.White;
                    ScreenState = ScreenState.Active;
                }
            }

            if (ScreenState == NortaTec.GUI.ScreenState.TransitionOff)
            {

                fadeOut += 0.075f;
                // Each draw multiplies the current colour by (1 - fadeOut), so the darkening
                // compounds: 0.925 after one draw, then about 0.79 after two.
                Color = new Color((byte)(Color.R * (1 - fadeOut)), (byte)(Color.G * (1 - fadeOut)), (byte)(Color.B * (1 - fadeOut)), Color.A);
                setColor(Color);

                if (fadeOut > 1.0f)
                {
                    // The flag is cleared only once the fade has gone past 1.
                    Common.isBuyScreenShown = false;
                }
            }

            base.onDraw(gameTime);
        }
        public override void onUpdate(GameTime gameTime)
        {
            // The hardware Back button leaves like cancel, but without resuming a paused game.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                Common.isBuyScreenShown = false;
                if (Common.fromachievmentorleader)
                {
                    EngineManager.windowStack.ReplaceScene(new MenuScene());
                }
                ActionManager.Instance.RemoveAllActionsForTarget(this);
                EngineManager.windowStack.ReplaceScene(new MenuScene());
            }
            base.onUpdate(gameTime);
        }
    }
}
