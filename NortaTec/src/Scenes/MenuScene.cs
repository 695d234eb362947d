/*
 * Builds and runs the main menu screen: a full-screen Window whose constructor lays out a
 * background, localized button labels, an optional trial purchase button, navigation and social
 * buttons, bobbing decorative sprites and an animated head. Click handlers either replace the
 * current scene through EngineManager.windowStack.ReplaceScene or open a web page or the
 * marketplace; the settings path first sets ScreenState to TransitionOff and defers the swap so
 * onDraw can darken the scene. onDraw drives both fades from the shared fadeOut counter. The head
 * is animated by a self-rescheduling chain: faceChangeTimer clears the head's actions and calls
 * changeFaceSmile, which plays one of three frame lists filled by prepareAnims and queues the next
 * faceChangeTimer after a random delay.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using NortaTec.Achievments;
using NortaTec.Actions;
using NortaTec.Base;
using NortaTec.GUI;

#endregion

namespace NortaTec.Scenes
{
    /// <summary>
    /// Full-screen menu window; the base constructor gets zero position and size together with
    /// FILL_SCREEN.
    /// </summary>
    public class MenuScene : Window
        {
            /// <summary>
            /// Kept as fields although only the click handlers and constructor use them; the other
            /// menu buttons live only as locals handed to addControl.
            /// </summary>
            private Button startButton;    
            private Button settingsButton;
            private Button facebook;
            private Button twitter;
            /// <summary>
            /// lolipop1 ends up referring to the third decorative sprite because the constructor
            /// assigns it twice; the second sprite stays in the scene through its AddChild call.
            /// </summary>
            private Sprite lolipop, lolipop1, head;
            //Random faces animations
            private List<TextureFromXML> frames1 = new List<TextureFromXML>();    // mrga  aneim
            private List<TextureFromXML> frames2 = new List<TextureFromXML>();  // dwa mrugni
            private List<TextureFromXML> frames3 = new List<TextureFromXML>();   // pusty twarz
            /// <summary>
            /// Builds the whole scene once in a fixed order: fade-in state, background, label
            /// choice, buttons, decorative sprites, then the head. The label names must be settled
            /// before any button text sprite is created, and prepareAnims must run before the
            /// head's repeating action is queued.
            /// </summary>
            public MenuScene():base(Vector2.Zero, Vector2.Zero, FILL_TYPE.FILL_SCREEN)
            {
                //first setat some input thihgs
                ScreenState = ScreenState.TransitionOn;
                // Records the current screen in shared Common state, and the achievement call runs
                // on every construction, so each return to the menu repeats it.
                Common.SCREEN_NAME="MENU_SCENE";
                LiveSupport.TryToReportACHIEVMENT15();
                //add bg
                Sprite background = new Sprite("main_menu_background", "Content/Sprites/menu_buttons.xml");
                // Centred on the same point the start button uses, (240, 400).
                background.Position = new Vector2(240, 400);
                this.AddChild(background);
                //some localization
                string btnkup = "kup-en";
                // The five label names default to the "-en" variants; any language not matched
                // below keeps them.
                string btngraj = "graj-en";
                string btnpomoc = "pomocopcje-en";
                string btnachevement = "osiagniecia-en";
                string btnleaderboard = "rankingi-en";
                // Matched only on the two-letter ISO code of the current culture, so regional
                // variants such as fr-CA share the "fr" labels; the ja, zh and ko branches use
                // word suffixes instead of the code.
                if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("it"))
                {
                    btnkup = "kup-it";
                    btngraj = "graj-it";
                    btnpomoc = "pomocopcje-it";
                    btnachevement = "osiagniecia-it";
                    btnleaderboard = "rankingi-it";
                }
                else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("pl"))
                {
                    btnkup = "kup-pl";
                    btngraj = "graj-pl";
                    btnpomoc = "pomocopcje-pl";
                    btnachevement = "osiagniecia-pl";
                    btnleaderboard = "rankingi-pl";
                }
                else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("de"))
                {
                    btnkup = "kup-de";
                    btngraj = "graj-de";
                    btnpomoc = "pomocopcje-de";
                    btnachevement = "osiagniecia-de";
                    btnleaderboard = "rankingi-de";
                }
                else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("es"))
                {
                    btnkup = "kup-es";
                    btngraj = "graj-es";
                    btnpomoc = "pomocopcje-es";
                    btnachevement = "osiagniecia-es";
                    btnleaderboard = "rankingi-es";
                }
                else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr"))
                {
                    btnkup = "kup-fr";
                    btngraj = "graj-fr";
                    btnpomoc = "pomocopcje-fr";
                    btnachevement = "osiagniecia-fr";
                    btnleaderboard = "rankingi-fr";
                }
                else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ja"))
                {
                    btnkup = "kup-japanese";
                    btngraj = "graj-japanese";
                    btnpomoc = "pomocopcje-japanese";
                    btnachevement = "osiagniecia-japanese";
                    btnleaderboard = "rankingi-japanese";
                }
                else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("zh"))
                {
                    btnkup = "kup-chinese";
                    btngraj = "graj-chinese";
                    btnpomoc = "pomocopcje-chinese";
                    btnachevement = "osiagniecia-chinese";
                    btnleaderboard = "rankingi-chinese";
                }
                else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ko"))
                {
                    btnkup = "kup-korean";
                    btngraj = "graj-korean";
                    btnpomoc = "pomocopcje-korean";
                    btnachevement = "osiagniecia-korean";
                    btnleaderboard = "rankingi-korean";
                }

                #region TRIAL

                // Checked once at construction: the buy button is added only if the game is in
                // trial mode when the menu is built, and nothing in this class removes it later.
                if (Guide.IsTrialMode)
                {
                    Button buy= new Button(240,300);
                    buy.setAnchor(0.5f, 0.5f);
                    buy.setSprite("przycisk-reszta", "Content/Sprites/menu_buttons.xml");
                    buy.Position = new Vector2(240, 300);
                    buy.zOrder = 0.99f;
                    buy.Clicked += new OnClickEventHandler(buy_Clicked);
                    // The label is a child sprite of the button at zOrder 0.1 while the button
                    // itself is at 0.99, the same pairing used by the settings, achievement and
                    // leaderboard buttons.
                    Sprite buyText = new Sprite(btnkup, "Content/Sprites/menu_buttons.xml");                   
                    buyText.zOrder = 0.1f;
                    buy.AddChild(buyText);
                    this.addControl(buy);
                }

                #endregion

                //menu buttons
                startButton = new Button(240,400);
                // Unlike the others, the start button uses the "przycisk-play" sprite, sits at
                // zOrder 0.5 with its label at 0.49, and is centred on the background's point.
                startButton.setAnchor(new Vector2(0.5f, 0.5f));
                startButton.Clicked += new OnClickEventHandler(startButton_Clicked);
                startButton.setSprite("przycisk-play", "Content/Sprites/menu_buttons.xml");                
                startButton.zOrder = 0.5f;
                startButton.Position = new Vector2(240, 400);
                Sprite playText = new Sprite(btngraj, "Content/Sprites/menu_buttons.xml");                
                playText.zOrder = 0.49f;
                startButton.AddChild(playText);
                this.addControl(startButton);

                // Settings, achievement and leaderboard buttons share the "przycisk-reszta" sprite
                // and are stacked at Y 500, 590 and 680 on the same X.
                settingsButton = new Button(240, 500);
                settingsButton.setAnchor(0.5f, 0.5f);
                settingsButton.setSprite("przycisk-reszta", "Content/Sprites/menu_buttons.xml");
                settingsButton.Clicked += new OnClickEventHandler(settingsButton_Clicked);
                settingsButton.Position = new Vector2(240, 500);
                Sprite settingsText = new Sprite(btnpomoc, "Content/Sprites/menu_buttons.xml");
                
                settingsText.zOrder = 0.1f;
                settingsButton.AddChild(settingsText); 
                this.addControl(settingsButton);

                // The achievement button is not gated by trial mode; only the leaderboard handler
                // checks it.
                Button achievement = new Button(240, 590);
                achievement.setAnchor(0.5f, 0.5f);
                achievement.setSprite("przycisk-reszta", "Content/Sprites/menu_buttons.xml");
                achievement.Position = new Vector2(240, 590);
                achievement.zOrder = 0.99f;
                achievement.Clicked += new OnClickEventHandler(achievement_Clicked);
                Sprite achievementText = new Sprite(btnachevement, "Content/Sprites/menu_buttons.xml");
                
                achievementText.zOrder = 0.1f;
                achievement.AddChild(achievementText);
                this.addControl(achievement);

                Button leaderboard = new Button(240, 680);
                leaderboard.setAnchor(0.5f, 0.5f);
                leaderboard.setSprite("przycisk-reszta", "Content/Sprites/menu_buttons.xml");
                leaderboard.Position = new Vector2(240, 680);
                leaderboard.zOrder = 0.99f;
                leaderboard.Clicked += new OnClickEventHandler(leaderboards_Clicked);
                Sprite leaderboardText = new Sprite(btnleaderboard, "Content/Sprites/menu_buttons.xml");
                
                leaderboardText.zOrder = 0.1f;
                leaderboard.AddChild(leaderboardText);
                this.addControl(leaderboard);

                //social network
                facebook = new Button(360, 760);
                // The two social buttons sit side by side at X 360 and 440 on Y 760 and carry no
                // text child.
                facebook.setAnchor(0.5f, 0.5f);
                facebook.setSprite("btn-facebook", "Content/Sprites/menu_buttons.xml");
                facebook.Position = new Vector2(360, 760);
                facebook.zOrder = 0.99f;
                facebook.Clicked += new OnClickEventHandler(facebook_Clicked);
                this.addControl(facebook);

                twitter = new Button(440, 760);
                twitter.setAnchor(0.5f, 0.5f);
                twitter.setSprite("btn-tweeter", "Content/Sprites/menu_buttons.xml");
                twitter.Position = new Vector2(440, 760);
                twitter.zOrder = 0.99f;
                twitter.Clicked += new OnClickEventHandler(twitter_Clicked);
                this.addControl(twitter);

                //	Setting up sprite (lolipop 1)
                lolipop = new Sprite("lod1", "Content/Sprites/menu_buttons.xml");
                // Color and Tag are set only on this first decorative sprite.
                lolipop.Position = new Vector2(320, 510);
                lolipop.zOrder = 0.5f;
                lolipop.Color = Color.White;
                lolipop.Tag = 100;
                
                // Animate
                RepeatForever popAction = new RepeatForever(new Sequence(new EaseSineInOut(new MoveTo(20, new Vector2(lolipop.getPosition().X, lolipop.getPosition().Y - (lolipop.ContentSize.Y) / 22))), new EaseSineInOut(new MoveTo(20, new Vector2(lolipop.getPosition().X, lolipop.getPosition().Y + (lolipop.ContentSize.Y) / 22)))));
                // popAction is built from the sprite's construction-time position, so it moves to
                // Y − ContentSize.Y/22, then to Y + ContentSize.Y/22, each leg taking 20 with sine
                // easing, forever; e.g. a ContentSize.Y of 220 swings the sprite between Y 500 and
                // 520.
                ActionManager.Instance.AddAction(popAction, lolipop);
                this.AddChild(lolipop, 0.1f);

                //Setting up sprite (lolipop 2)
                lolipop1 = new Sprite("lod2", "Content/Sprites/menu_buttons.xml");
                // Same bobbing as the first sprite but with legs of 25, so the two drift out of
                // phase over time.
                lolipop1.Position = new Vector2(155, 510);
                lolipop1.zOrder = 0.5f;
                this.AddChild(lolipop1, 0.1f);

                // Animate
                RepeatForever popAction2 = new RepeatForever(new Sequence(new EaseSineInOut(new MoveTo(25, new Vector2(lolipop1.getPosition().X, lolipop1.getPosition().Y - (lolipop1.ContentSize.Y) / 22))), new EaseSineInOut(new MoveTo(25, new Vector2(lolipop1.getPosition().X, lolipop1.getPosition().Y +(lolipop1.ContentSize.Y) / 22)))));
                // The action is bound to this sprite object, so it keeps running after the
                // lolipop1 field is reassigned below.
                ActionManager.Instance.AddAction(popAction2, lolipop1);
                //Setting up sprite (lolipop 3)
                lolipop1 = new Sprite("lod3", "Content/Sprites/menu_buttons.xml");
                // The third sprite gets no action in this class and stays at (70, 530).
                lolipop1.Position = new Vector2(70, 530);
                lolipop1.zOrder = 0.5f;
                this.AddChild(lolipop1);
                // The head starts on "empty", the frame every animation list ends on. In the
                // action queued after prepareAnims, CallFunc comes before DelayTime(10), so
                // faceChangeTimer runs when the sequence starts rather than after the delay.
                this.head=new Sprite("empty","Content/Sprites/menu_buttons.xml");
                this.head.Position = new Vector2(140, 80);
                this.AddChild(head);
                //anims for faces
                this.prepareAnims();
                //animate heads
                ActionManager.Instance.AddAction(new RepeatForever(new Sequence(new CallFunc(faceChangeTimer),new DelayTime(10))), head);
            }

            private void buy_Clicked(object sender, EventArgs e)
            {
                // Opens the marketplace for PlayerIndex.One; the menu scene stays in place.
                Guide.ShowMarketplace(PlayerIndex.One);
            }

            void achievement_Clicked(object sender, EventArgs e)
            {
                // Switches scenes immediately, with no fade-out and no trial check.
                EngineManager.windowStack.ReplaceScene(new AchievementsScene());
            }


            void leaderboards_Clicked(object sender, EventArgs e)
            {
                // Trial players are sent to BuyFullGameScene instead of the leaderboard.
                if (Guide.IsTrialMode)
                {
                    EngineManager.windowStack.ReplaceScene(new BuyFullGameScene());
                    // The flag is set after BuyFullGameScene has been constructed, so that scene's
                    // constructor still sees the earlier value; only code that runs later reads
                    // true.
                    Common.fromachievmentorleader = true;
                }
                else
                {
                    EngineManager.windowStack.ReplaceScene(new LeaderBoardScene());

                }
            }

            private void facebook_Clicked(object sender, EventArgs e)
            {
                // A new WebBrowserTask is created and shown on every click.
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri("http://www.facebook.com/pages/ExampleStudio/100000000000000");
                webBrowserTask.Show();
            }


            private void twitter_Clicked(object sender, EventArgs e)
            {
                // Same pattern as the Facebook handler, with its own address.
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri("http://twitter.com/examplestudio");
                webBrowserTask.Show();

            }
            void settingsButton_Clicked(object sender, EventArgs e)
            {
                // Exit menu scene
                this.ScreenState = ScreenState.TransitionOff;
                // Call settings scene after delay
                ActionManager.Instance.AddAction(new Sequence(new DelayTime(1.0f),new CallFuncN(this.settings)), this);
            }
            /// <summary>
            /// Takes a single sender argument so it fits CallFuncN; the sender is not used.
            /// </summary>
            public void settings(object sender)
            {
                EngineManager.windowStack.ReplaceScene(new SettingsScene());
            }
            void startButton_Clicked(object sender, EventArgs e)
            {
                // Replaces the scene at once, without the fade-out the settings button uses.
                EngineManager.windowStack.ReplaceScene(new SubMenuScene(0));               
            }
            /// <summary>
            /// Same result as startButton_Clicked, but with the one-argument shape CallFuncN
            /// callbacks use, as settings has.
            /// </summary>
            public void play(object sender)
            {
                EngineManager.windowStack.ReplaceScene(new SubMenuScene(0));
            }

            /// <summary>
            /// Both fades advance fadeOut by 0.075 per draw call, so their speed follows the frame
            /// rate rather than elapsed time.
            /// </summary>
            public override void onDraw(GameTime gameTime)
            {
                if (ScreenState==ScreenState.TransitionOff)
                {
                    fadeOut += 0.075f;
                    // Each frame multiplies the current color again by (1 − fadeOut), so the
                    // darkening compounds: from 0, the first frame scales channels by 0.925 and
                    // the second scales that result by 0.85.
                    Color = new Color((byte)(Color.R * (1 - fadeOut)), (byte)(Color.G * (1 - fadeOut)), (byte)(Color.B * (1 - fadeOut)), Color.A);
                    this.setColor(Color);
                }
                if (ScreenState == ScreenState.TransitionOn)
                {
                    // Fade-in draws fadeTex over the whole window with all four channels at 255 ×
                    // max(0, 1 − fadeOut), so the overlay thins out as fadeOut grows.
                    fadeOut += 0.075f;
                    // Calculate the color fading out to -- 255 * (1.0f - fadeOut)
                    
                    EngineManager.Instance.spriteBatch.Draw(this.fadeTex, EngineManager.Instance.windowSize, null, new Color((byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut))), 0f, Vector2.Zero, SpriteEffects.None, 1f);
                    // Starting from 0 this is passed after about 14 draws (0.075 × 14 = 1.05),
                    // then fadeOut returns to 0 so a later TransitionOff starts its fade from
                    // zero.
                    if (fadeOut > 1.0f)
                    {
                        fadeOut = 0.0f;
                        ScreenState = ScreenState.Active;
                        Color = Color.White;
                    }

                }
                // The base draw runs after the fade logic in every state, including Active.
                base.onDraw(gameTime);
            }
           //---------------random faces animations-----------------------

            private void faceChangeTimer()
            {
                // Clears every action on head before queuing new ones; after the first call the
                // chain continues only through the delay queued in changeFaceSmile.
                ActionManager.Instance.RemoveAllActionsForTarget(head);
                changeFaceSmile();
            }
            private void changeFaceSmile()
            {

                // Random.Next() is never negative, so rand is always 0, 1 or 2 and one of the
                // branches below always assigns anim.
                Random random = new Random();
                Animation anim=null;
                int rand=random.Next()%3;
                if (rand == 0)
                {
                    anim = new Animation(6f, frames1);
                }
                else
                    if (rand == 1)
                    {
                       anim= new Animation(6f, frames2);
                    }else
                        if (rand == 2)
                        {
                          anim= new Animation(6f,frames3);
                        }
               
                // The animation and the timer sequence are both added to head at once, so the
                // delay counts from the animation's start. Delay is (Next() % 7 + 3) × 10, between
                // 30 and 90; e.g. Next() returning 15 gives 15 % 7 = 1, then 4, then 40.
                ActionManager.Instance.AddAction(anim, head);
                //now callback to this
                ActionManager.Instance.AddAction(new Sequence(new DelayTime((random.Next()%7+3)*10), new CallFunc(faceChangeTimer)), head);

            }
            /// <summary>
            /// Adds to the lists without clearing them, so each call would lengthen them; the
            /// constructor calls it once.
            /// </summary>
            private void prepareAnims()
            {
                // frames1 holds "mruga1" twenty times and then one "empty", 21 frames in all.
                for (int i = 0; i < 20; i++)
                {
                    frames1.Add(new TextureFromXML("mruga1", "Content/Sprites/menu_buttons.xml"));
                }
                frames1.Add(new TextureFromXML("empty", "Content/Sprites/menu_buttons.xml"));

                // frames2 is one five-frame run: mruga1, mruga2, mruga2, mruga1, empty.
                frames2.Add(new TextureFromXML("mruga1", "Content/Sprites/menu_buttons.xml"));
                frames2.Add(new TextureFromXML("mruga2", "Content/Sprites/menu_buttons.xml"));
                frames2.Add(new TextureFromXML("mruga2", "Content/Sprites/menu_buttons.xml"));
                frames2.Add(new TextureFromXML("mruga1", "Content/Sprites/menu_buttons.xml"));
                frames2.Add(new TextureFromXML("empty", "Content/Sprites/menu_buttons.xml"));

                // frames3 is twelve frames: the frames2 run, two more "empty" frames, then the
                // four-frame run again, ending on "empty".
                frames3.Add(new TextureFromXML("mruga1", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("mruga2", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("mruga2", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("mruga1", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("empty", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("empty", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("empty", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("mruga1", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("mruga2", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("mruga2", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("mruga1", "Content/Sprites/menu_buttons.xml"));
                frames3.Add(new TextureFromXML("empty", "Content/Sprites/menu_buttons.xml"));
            }
    }
}
