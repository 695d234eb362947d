/*
 * Shows the level-select screen for one world: a back button, a tiled background with a bottom
 * image, and a grid of level buttons built from the saved game. Levels with a positive saved score
 * get a playable icon, a number label and one candy per collected star, and lead through
 * candy_Clicked to the buy screen, the video scene or a GameNode that loads the level's SVG.
 * Locked levels go to locked_Clicked, which acts only in trial mode. onDraw ramps the screen
 * colour up to white before it becomes Active. Both the back button and the gamepad Back button
 * return to SubMenuScene with the zero-based world index.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using NortaTec.GUI;
using NortaTec.Base;
using NortaTec.Actions;
using NortaTec.Strings;
using NortaTec.Achievments;

namespace NortaTec.Scenes
{
    public class LevelMenuScene : Window
    {

        /// <summary>
        /// One-based world number; it picks the music, the background sprite names, the level file
        /// name and, through CURRENT_WORLD, the save-data slot.
        /// </summary>
        public int currentWorld = 1;

       /// <summary>
       /// Number of level buttons built; createLevelButtons loops over this count.
       /// </summary>
       private static int LEVELS_PER_PAGE = 24;

        private Button back;
        private Button[] levelsButton;
        private StaticText levelNumber;

        /// <summary>
        /// CURRENT_WORLD is zero-based, while currentWorld is one-based.
        /// </summary>
        public LevelMenuScene(int world):base(Vector2.Zero, Vector2.Zero,FILL_TYPE.FILL_SCREEN)
        {
            // Clears the shared action manager before any controls are added.
            ActionManager.Instance.Clear();
            LiveSupport.TryToReportACHIEVMENT15();
            
             currentWorld = world;
             // Must be set before createLevelButtons runs, because that method indexes the save
             // data by CURRENT_WORLD.
             Common.CURRENT_WORLD = currentWorld - 1;

             Common.SCREEN_NAME = "LEVEL_MENU_SCENE";

            // Starting in TransitionOn makes onDraw run the fade-in branch on the first frames.
            ScreenState = ScreenState.TransitionOn;


            back = new Button(new Vector2(20.0f, 20.0f));
            back.setAnchor(new Vector2(0.5f, 0.5f));
            back.setSprite("back", "Content/Sprites/menu_buttons.xml");

            // With the 0.5 anchor, (30,30) is the button's centre.
            back.Position = new Vector2(30.0f, 30.0f);
            back.Clicked += new OnClickEventHandler(back_Clicked);
            
            addControl(back);

            createBackGround();

            createLevelButtons();

            // World 3 gets its own background theme; every other world shares one track.
            if (currentWorld == 3)
            {
                EngineManager.Instance.musicManager.PlayAsBackground("panda_kosmos_theme -");
            }
            else
            {
                EngineManager.Instance.musicManager.PlayAsBackground("lost_lollipop_03");
            }

            LiveSupport.TrackAchievments();

        }

        void back_Clicked(object sender, EventArgs e)
        {
            // SubMenuScene takes the zero-based world, the same value stored in CURRENT_WORLD.
            EngineManager.windowStack.ReplaceScene(new SubMenuScene(currentWorld -1));

        }

        public override void onUpdate(GameTime gameTime)
        {

            // Mirrors the on-screen back button for the hardware Back button.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                EngineManager.windowStack.ReplaceScene(new SubMenuScene(currentWorld -1));
            }

            base.onUpdate(gameTime);
        }

        public override void onDraw(GameTime gameTime)
        {           
             if(ScreenState == ScreenState.TransitionOff)
            {
                // fadeOut is not reset on TransitionOff, so the colour keeps darkening, and the
                // byte cast wraps once fadeOut passes 1.
                fadeOut += 0.075f;
                Color = new Color( (Byte) (Color.R * (1-fadeOut)), (Byte) (Color.G * (1-fadeOut)), (Byte) (Color.B * (1 - fadeOut)), Color.A);
                setColor(Color);
            }
        

            if(ScreenState == ScreenState.TransitionOn)
            {
                // fadeOut grows by 0.075 per draw and drives all three channels at 255*fadeOut, so
                // fadeOut 0.5 gives a grey of 127; from 0 it passes 1 after 14 draws (1.05).
                fadeOut += 0.075f;
                Color = new Color((byte)(255 * fadeOut), (byte)(255 * fadeOut), (byte)(255 * fadeOut), Color.A);
                setColor(Color);
                // Once past 1, fadeOut is reset to 0 and the colour is set to pure white, so the
                // next transition starts from zero and the screen ends undimmed.
                if (fadeOut > 1.0f)
                {
                    fadeOut = 0;
                    Color = Color.White;
                    setColor(Color);
                    ScreenState = ScreenState.Active;
                }
            }            

            base.onDraw(gameTime);
        }

        void createLevelButtons()
        {

            const float offsetYDown = 50.0f;
            const float offsetXLeft = 55.0f;

            // Uses the literal 24; it must stay at least LEVELS_PER_PAGE.
            levelsButton = new Button[24];

            // Grid cell multipliers: offsetX starts at 1 and steps by 2, offsetY starts at 2 and
            // steps by 2 per row, which gives the 110 px and 100 px spacing.
            int offsetY = 2;
            int offsetX = 1;
     
            //SaveGame system
            SavaGameData data = Common.DoLoadGame();

            for (int i = 0; i < LEVELS_PER_PAGE; ++i)
            {
                // Buttons go 4 per row with columns 110 px apart (x = 75, 185, 295, 405) and rows
                // 100 px apart, starting at y=130.
                levelsButton[i] = new Button(20 + offsetX * offsetXLeft, (offsetY) * offsetYDown+30);

                // Tag keeps the zero-based level index; candy_Clicked adds 1 to get the level
                // number.
                levelsButton[i].Tag = i;

                // A score above zero marks a level as playable; the save data is indexed
                // world*MAX_LEVELS+level, so MAX_LEVELS must be at least 24.
                if (data.scores[Common.CURRENT_WORLD * Common.MAX_LEVELS+i] > 0)
                {
                    // The number label sits 15 px above the button centre.
                    levelNumber = new StaticText(levelsButton[i].Position - new Vector2(0, 15), Vector2.Zero);
                    levelNumber.Text = Convert.ToString(i+1);
                    levelNumber.setScale(0.5f);
                    levelNumber.setAnchor(0.5f, 0.5f);
                    addControl(levelNumber);
                    
                }

                if (data.scores[Common.CURRENT_WORLD * Common.MAX_LEVELS + i] > 0)
                {
                    levelsButton[i].setAnchor(new Vector2(0.5f, 0.5f));
                    levelsButton[i].setSprite("ikona-01a", "Content/Sprites/menu_buttons.xml");



                    levelsButton[i].Position = new Vector2(20+offsetX * offsetXLeft, (offsetY) * offsetYDown + 30);
                    // Unlocked buttons use zOrder 0.5, with their candies at 0.9.
                    levelsButton[i].zOrder = 0.5f;
                    levelsButton[i].Clicked += new OnClickEventHandler(candy_Clicked);

                    // The saved star count sets how many candies are drawn; a count of zero draws
                    // none.
                    for (int j = 0; j < data.starsCollected[Common.CURRENT_WORLD * Common.MAX_LEVELS + i]; ++j)
                    {
                        Button stars = new Button(new Vector2(0, 0));
                        stars.setAnchor(new Vector2(0.5f, 0.5f));
                        stars.setSprite("cukierek", "Content/Sprites/menu_buttons.xml");
                        // The candies start one sprite-width left of the button centre and step
                        // right, one row below it.
                        stars.Position = new Vector2(levelsButton[i].Position.X - stars.ContentSize.X + stars.ContentSize.X * j, stars.ContentSize.Y + levelsButton[i].Position.Y);
                        stars.zOrder = 0.9f;
                        addControl(stars);
                    }
                }
                else
                {
                    levelsButton[i].setAnchor(new Vector2(0.5f, 0.5f));
                    levelsButton[i].setSprite("ikona-02", "Content/Sprites/menu_buttons.xml");
                    levelsButton[i].Position = new Vector2(20 + offsetX * offsetXLeft, (offsetY) * offsetYDown+30);
                    // Locked buttons use a different icon and zOrder 0.8, and never reach
                    // candy_Clicked.
                    levelsButton[i].zOrder = 0.8f;
                    levelsButton[i].Clicked +=  new OnClickEventHandler(locked_Clicked);
                    
                    
                }

                addControl(levelsButton[i]);

                offsetX += 2;

                // After every fourth button (i = 3, 7, 11, ...), the column resets and the grid
                // moves down one row.
                if ((i + 1)% 4 == 0 && i!=0)
                {
                    offsetX = 1;
                    offsetY += 2;
                }
            }     
        }

        void locked_Clicked(object sender, EventArgs e)
        {
            // In trial mode the buy screen is shown by setting the flag and starting the buy
            // window's transition; outside trial mode a locked click does nothing.
            if (Guide.IsTrialMode)
            {
                List<string> options = new List<string>();
                options.Add(Strings.Strings.OK);
                options.Add(Strings.Strings.Cancel);
                Common.isBuyScreenShown = true; WindowStack.buy.ScreenState = ScreenState.TransitionOn;
            }
        }

        void candy_Clicked(object sender, EventArgs e)
        {
           // The zero-based tag is turned into the level number, 1 to 24.
           int tag = ((Button)sender).Tag + 1;

           // Trial players can open only levels 1 to 8.
           if (Guide.IsTrialMode && tag > 8 ) 
           {
               List<string> options = new List<string>();
               options.Add(Strings.Strings.OK);
               options.Add(Strings.Strings.Cancel);
               Common.isBuyScreenShown = true; WindowStack.buy.ScreenState = ScreenState.TransitionOn;
               return;
           }

           // World 1, level 1 plays the video scene instead of loading a level.
           if (tag == 1 && currentWorld == 1)
           {
               EngineManager.windowStack.ReplaceScene(new VideoScene());
               
               return;
           }
           else
           {
               // Example: world 2, level 5 loads Content/levels/level2_5.svg.
               EngineManager.windowStack.ReplaceScene(new GameNode("Content/levels/level" + String.Format("{0}_{1}", currentWorld, tag) + ".svg", tag, currentWorld));
           }
        }


        private void createBackGround()
        {
            // The window size sets both the strip count and where the bottom image goes.
            Vector2 size = EngineManager.Instance.windowWidthHeight;

            // A 4 px wide strip is placed every 4 px across the screen width.
            for (int i = 0; i < size.X / 4; ++i)
            {
                // The sprite name comes from the world number, so world 2 uses "tlo-02".
                Sprite sprite = new Sprite(String.Format("tlo-0{0}",currentWorld), "Content/Sprites/menu_buttons.xml");
                sprite.anchor = new Vector2(0.0f, 0.5f);
                sprite.Position = new Vector2(4 * i, size.Y / 2);
                sprite.Scale = sprite.Scale*new Vector2(1.127f);
                this.AddChild(sprite);
            }

            // The bottom image is anchored at its bottom centre, so it sits centred on the lower
            // screen edge, drawn at zOrder 0.4.
            Sprite castle = new Sprite(String.Format("spod-0{0}",currentWorld), "Content/Sprites/menu_buttons.xml");
            castle.anchor = new Vector2(0.5f, 1.0f);
            castle.Position = new Vector2(size.X / 2, size.Y - 0);
            castle.zOrder = 0.4f;
            this.AddChild(castle);
        }
    }
}
