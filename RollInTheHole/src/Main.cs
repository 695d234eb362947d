using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NortaTec;
using Microsoft.Phone.Shell;
using NortaTec.Scenes;
using NortaTec.Base;
using Strings = NortaTec.Strings;
using MarketplaceDetailTask = Microsoft.Phone.Tasks.MarketplaceDetailTask;
using MarketplaceContentType = Microsoft.Phone.Tasks.MarketplaceContentType;

namespace RollInTheHole
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Main : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        IntroScene intro;
        BackgroundMusicManager musicManager;

        // The rate at which the frames are updated
        private int frameRate = 0;

        // The rate at which the frames are drawn
        private int frameCounter = 0;
        // The amount of elapsed time
        private TimeSpan elapsedTime = TimeSpan.Zero;

        /// <summary>
        /// Signin status codes to indicate to the user what is happening.
        /// </summary>
        protected enum SigninStatus
        {
            None,
            SigningIn,
            Local,       
            LIVE,
            Error,
            UpdateNeeded
        };

        protected SigninStatus signinStatus = SigninStatus.None;

        protected bool displayTitleUpdateMessage = false;

        public Main()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
            //Show fps
            System.Windows.Application.Current.Host.Settings.EnableFrameRateCounter = true;
            graphics.IsFullScreen = false; // the phone's full screen is a 480x800 window on the desktop
            Content.RootDirectory = "Content";
            // On a phone there is no mouse cursor, so this has no visible effect there.
            IsMouseVisible = true;

            // Initialize the music manager and add it to the components
            // The manager will take care of updated the current playing title
            // and will control our theme music.
            musicManager = new BackgroundMusicManager(this);
            musicManager.PromptGameHasControl += new EventHandler<EventArgs>(MusicManagerPromptGameHasControl);
            musicManager.PlaybackFailed += new EventHandler<EventArgs>(MusicManagerPlaybackFailed);
            this.Components.Add(musicManager);
            this.Components.Add(new GamerServicesComponent(this));
            EngineManager.Instance.musicManager = musicManager;

            // Restore the saved screen when the game is reactivated
            PhoneApplicationService.Current.Activated += (object o, ActivatedEventArgs e) =>
            {
                // When the instance survived in memory the scenes are still live, so nothing is
                // rebuilt.
                if (e.IsApplicationInstancePreserved)
                {
                    return;
                }
                else
                {
                    // Only a cold start after tombstoning reaches here; the three casts assume
                    // Deactivated stored all three keys, since an absent key or a non-int value
                    // throws instead of giving a default.
                    String screen = (String)PhoneApplicationService.Current.State["Screen"];
                    int lvl = (int)PhoneApplicationService.Current.State["Level"];
                    int wrld = (int)PhoneApplicationService.Current.State["World"];
                    // The checks are independent ifs on exact names; a name matching none of them
                    // leaves whatever scene is current in place.
                    if (screen.Equals("SETTINGS_SCENE"))
                    {
                        EngineManager.windowStack.ReplaceScene(new SettingsScene());
                    }
                    if (screen.Equals("MENU_SCENE"))
                    {
                        EngineManager.windowStack.ReplaceScene(new MenuScene());
                    }
                    if (screen.Equals("LEVEL_MENU_SCENE"))
                    {
                        Common.CURRENT_WORLD = wrld;
                        EngineManager.windowStack.ReplaceScene(new LevelMenuScene(wrld));
                    }
                    if (screen.Equals("SUB_MENU_SCENE"))
                    {
                        EngineManager.windowStack.ReplaceScene(new SubMenuScene(wrld - 1));
                    }
                    if (screen.Equals("GAME_SCENE"))
                    {
                        // The level path is built from the shifted world, so world index 0 with
                        // level 3 saved as World 1 loads "Content/levels/level1_3.svg".
                        String levelFile = string.Format("Content/levels/level{0}_{1}.svg", wrld, lvl);
                        Common.CURRENT_WORLD = wrld - 1;
                        EngineManager.windowStack.ReplaceScene(new GameNode(levelFile, lvl, wrld));
                    }
                    if (screen.Equals("CREDITS"))
                    {
                        // -1 for level and world marks the credits run.
                        String levelFile = "Content/levels/credits1.svg";
                        EngineManager.windowStack.ReplaceScene(new GameNode(levelFile, -1, -1));
                    }
                }
            };

            PhoneApplicationService.Current.Deactivated += (object o, DeactivatedEventArgs e) =>
            {
                PhoneApplicationService.Current.State["Screen"] = Common.SCREEN_NAME;
                PhoneApplicationService.Current.State["Level"] = Common.CURRENT_LEVEL;
                // World is stored one higher than CURRENT_WORLD, so the restore branches receive
                // the one-based world. The level menu and game branches set CURRENT_WORLD back to
                // wrld - 1 (LevelMenuScene does it itself), so a repeated tombstone keeps the world.
                PhoneApplicationService.Current.State["World"] = Common.CURRENT_WORLD + 1;
            };
        }

        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            // PresentInterval.One syncs presents to the display refresh, so drawing never runs
            // faster than the screen.
            e.GraphicsDeviceInformation.PresentationParameters.PresentationInterval = PresentInterval.One;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            graphics.PreferredBackBufferFormat = SurfaceFormat.Color;
            graphics.SupportedOrientations = DisplayOrientation.Portrait;
            // The engine needs the device and content manager, so this must come before any scene
            // is created below.
            EngineManager.Instance.Init(graphics, GraphicsDevice, Content);
            // A fresh launch starts with the intro; after tombstoning the Activated handler
            // restores the saved screen instead.
            if (PhoneApplicationService.Current.StartupMode == StartupMode.Launch)
            {
                intro = new IntroScene();
                EngineManager.windowStack.ReplaceScene(intro);
            }
            // Save runs before load, so whatever Common holds at startup is written out first and
            // then read back.
            Common.DoSaveGame();
            Common.DoLoadGame();

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed && EngineManager.windowStack.get() is MenuScene)
            {
                Exit();
            }

            EngineManager.Instance.onUpdate(gameTime);

            elapsedTime += gameTime.ElapsedGameTime;

            // Each pass moves the counter into frameRate and keeps the overshoot, e.g. 1.02 s
            // leaves 0.02 s toward the next second. Nothing here increments frameCounter, so
            // frameRate is always set to 0.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }

            try
            {
                // Components, including GamerServicesComponent, update inside base.Update, which
                // is where GameUpdateRequiredException surfaces; catching it lets the game keep
                // running and show the prompt.
                base.Update(gameTime);
            }
            catch (GameUpdateRequiredException requiredUpdate)
            {
                // This exception will be thrown if a game update is required when using LIVE
                HandleGameUpdateRequired(requiredUpdate);
            }
        }

        /// <summary>
        /// Handles a GameUpdateRequiredException by notifying the user if a game update is 
        /// required when using LIVE
        /// </summary>
        /// <param name="requiredUpdate"> GameUpdateRequiredException contains details 
        /// about the required update.</param>
        private void HandleGameUpdateRequired(GameUpdateRequiredException requiredUpdate)
        {
            // Disable the components that won't work in our state
            foreach (IGameComponent component in this.Components)
            {
                // The cast assumes every registered component derives from GameComponent; one that
                // implements only IGameComponent would throw InvalidCastException.
                GameComponent gameComponent = (GameComponent)component;

                if (gameComponent is GamerServicesComponent)
                {
                    // Only the gamer services component is switched off; the music manager keeps
                    // running.
                    gameComponent.Enabled = false;
                }
            }

            // Indicate to the draw routine that it should display the update message.
            displayTitleUpdateMessage = true;
            signinStatus = SigninStatus.UpdateNeeded;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.White);
            EngineManager.Instance.onDraw(gameTime);
            // Display a message to users if they need to update.
            if (displayTitleUpdateMessage && !Guide.IsVisible)
            {
                // List the buttons we want for the user.
                List<string> buttons = new List<string>();
                // Button order matters: No is index 0 and Yes index 1, which the default of 1 and
                // the choice > 0 test in UpdateDialogGetMBResult rely on.
                buttons.Add(Strings.Strings.UI_Button_No);
                buttons.Add(Strings.Strings.UI_Button_Yes);

                // Set the bool to false so that this doesn't get called multiple times.
                displayTitleUpdateMessage = false;

                // Display the GUI popup to the user using Guide.
                Guide.BeginShowMessageBox(
                    Strings.Strings.UI_RequiredUpdateTitle,
                    Strings.Strings.UI_RequiredUpdateText,
                    buttons,                                    // Which buttons we want
                    1,                                          // Which button is default
                    MessageBoxIcon.Alert,                       // The GUI icon we want
                    new AsyncCallback(UpdateDialogGetMBResult), // The function to execute after a button is pressed.
                    null);
            }

        }

        // reacts on prompt to allow the game to use its own background music
        private void MusicManagerPromptGameHasControl(object sender, EventArgs e)
        {
            String title = Strings.Strings.USE_GAME_MUSIC_TITLE;
            String description = Strings.Strings.USE_GAME_MUSIC_DESC;
            // Here Yes is index 0, the reverse of the update dialog, so the 0 check below means
            // Yes.
            String[] buttons = new String[] { Strings.Strings.UI_Button_Yes, Strings.Strings.UI_Button_No };

            Guide.BeginShowMessageBox(title, description, buttons, 0, MessageBoxIcon.None,
                result =>
                {
                    // EndShowMessageBox returns null when the box is dismissed without a button,
                    // and that is treated as No.
                    int? userChoice = Guide.EndShowMessageBox(result);
                    if (userChoice != null && userChoice == 0)
                    {
                        // Need to stop the game music manager from playing music (in case it was playing)
                        MediaPlayer.Stop();

                        // Start playing our own music now
                        EngineManager.Instance.musicManager.PlayAsBackground("lost_lollipop_03");
                    }
                },
                null);
        }

        // reacts on the situation in the game does not have permission to play music but the user
        // does not want us to use our own music. It can happen if a user listens to music via zune and then
        // enables the WP7 mode
        private void MusicManagerPlaybackFailed(object sender, EventArgs e)
        {
            // The game music could not be started because other music is playing now
            Guide.BeginShowMessageBox("Music playback failed", "Music playback cannot begin if the phone is connected to a PC running Zune.", new String[] { "Ok" }, 0, MessageBoxIcon.None, null, null);
        }

        /// <summary>
        /// Updates the GUI, stating that the user must update to continue playing
        /// using LIVE.
        /// </summary>
        /// <param name="userResult">The button the user pressed.</param>
        protected void UpdateDialogGetMBResult(IAsyncResult userResult)
        {
            // check for result
            int? choice = Guide.EndShowMessageBox(userResult);

            // if the user clicked yes, launch the market place review to download the update
            if (choice != null && choice > 0)
            {
                // A trial build uses the Guide marketplace call; a full build opens the store
                // detail page for this app.
                if (Guide.IsTrialMode)
                {
                    Guide.ShowMarketplace(PlayerIndex.One);
                }
                else
                {
                    MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();

                    marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
                    marketplaceDetailTask.Show();
                }
            }
        }

    }
}
