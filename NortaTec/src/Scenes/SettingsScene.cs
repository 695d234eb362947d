/*
 * Builds the options window in its constructor: a background sprite, a back button, three menu
 * buttons whose labels are StaticText children, and a support note. The music button flips the
 * saved option, reloads the save so savedGameTEMP matches, starts or stops the background track,
 * and rewrites its label. The reset button asks through Guide's asynchronous message box and
 * resets the save only on Yes. While the window is in TransitionOn, onDraw fades an overlay out
 * before drawing the children. onUpdate goes back to the menu when the phone's Back button is
 * down.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NortaTec.GUI;

namespace NortaTec.Scenes
{
    /// <summary>
    /// Options screen: music on/off, progress reset behind a yes/no box, the credits level and the
    /// support text; back returns to the menu.
    /// </summary>
    public class SettingsScene : Window
    {
        StaticText musicText;

        public SettingsScene()
            : base(Vector2.Zero, Vector2.Zero, FILL_TYPE.FILL_SCREEN)
        {
            // Starting in TransitionOn makes onDraw run its fade before the window becomes Active.
            ScreenState = ScreenState.TransitionOn;
            Common.SCREEN_NAME = "SETTINGS_SCENE";

            Sprite background = new Sprite("main_menu_background", "Content/Sprites/menu_buttons.xml");
            background.Position = new Vector2(240, 400);
            AddChild(background);

            Button back = new Button(new Vector2(30f, 30f));
            back.setAnchor(new Vector2(0.5f, 0.5f));
            back.setSprite("back", "Content/Sprites/menu_buttons.xml");
            back.Clicked += new OnClickEventHandler(back_Clicked);
            back.Position = new Vector2(30f, 30f);
            back.zOrder = 1.0f;
            addControl(back);

            // musicText has to be assigned before setMusicText runs, because setMusicText writes
            // to its Text.
            musicText = addButton(400, music_Clicked);
            setMusicText();
            // The reset and credits labels are set once here, while the music label is rewritten
            // by setMusicText after every change.
            addButton(500, reset_Clicked).Text = Strings.Strings.Reset_Button;
            addButton(600, credits_Clicked).Text = "Credits";

            StaticText support = new StaticText(new Vector2(240, 720), Vector2.Zero);
            support.setScale(0.3f);
            support.Text = Strings.Strings.SUPPORT;
            support.Color = Color.Black;
            AddChild(support);
        }

        /// <summary>
        /// A menu button at (240, y) whose label is the returned text.
        /// </summary>
        StaticText addButton(float y, OnClickEventHandler clicked)
        {
            Button button = new Button(240, y);
            button.setAnchor(0.5f, 0.5f);
            button.setSprite("przycisk-reszta", "Content/Sprites/menu_buttons.xml");
            button.Position = new Vector2(240, y);
            button.zOrder = 0.99f;
            button.Clicked += clicked;
            StaticText label = new StaticText(Vector2.Zero, Vector2.Zero);
            label.setScale(0.4f);
            label.Color = Color.White;
            // Above the button's 0.99; a StaticText draws at its own depth, not its parent's.
            label.zOrder = 1f;
            button.AddChild(label);
            addControl(button);
            return label;
        }

        void setMusicText()
        {
            // Only a musicOn of 1 reads as ON; any other stored value shows OFF.
            musicText.Text = Strings.Strings.Sound + (Common.savedGameTEMP.musicOn == 1 ? ": ON" : ": OFF");
        }

        void music_Clicked(object sender, EventArgs e)
        {
            // The option is toggled by value, so a musicOn of 1 gives 0 and any other value gives
            // 1.
            int on = Common.savedGameTEMP.musicOn == 1 ? 0 : 1;
            Common.DoSaveGameOptions(1, on);
            // Reloading refreshes savedGameTEMP, which the music manager checks before playing.
            Common.DoLoadGame();
            if (on == 1)
                EngineManager.Instance.musicManager.PlayAsBackground("lost_lollipop_03");
            else
                EngineManager.Instance.musicManager.Stop();
            setMusicText();
        }

        void reset_Clicked(object sender, EventArgs e)
        {
            String[] buttons = new String[] { Strings.Strings.UI_Button_Yes, Strings.Strings.UI_Button_No };
            // The call returns at once; the lambda runs when the box closes, and focus button 0
            // puts the initial focus on Yes.
            Guide.BeginShowMessageBox(Strings.Strings.Reset_Button, Strings.Strings.Reset_Dialog, buttons, 0, MessageBoxIcon.Alert,
                result =>
                {
                    int? choice = Guide.EndShowMessageBox(result);
                    // Yes is index 0; a dismissed box gives null and keeps the progress.
                    if (choice != null && choice == 0)
                    {
                        // Reloading after the reset lets setMusicText show the music option that
                        // the reset left behind.
                        Common.DoReset();
                        Common.DoLoadGame();
                        setMusicText();
                    }
                },
                null);
        }

        void credits_Clicked(object sender, EventArgs e)
        {
            // The credits are played as a game level loaded from an SVG file, and that level
            // replaces this window.
            EngineManager.windowStack.ReplaceScene(new GameNode("Content/levels/credits1.svg", -1, -1));
        }

        void back_Clicked(object sender, EventArgs e)
        {
            EngineManager.windowStack.ReplaceScene(new MenuScene());
        }

        public override void onDraw(GameTime gameTime)
        {
            if (ScreenState == ScreenState.TransitionOn)
            {
                // Same fade-in as the other menus: a white overlay that clears in about 14 draws.
                fadeOut += 0.075f;
                // All four channels get the same value, 255 × max(0, 1 − fadeOut). For example,
                // fadeOut 0.3 gives 178 in each channel, and the overlay covers windowSize at
                // depth 1.
                EngineManager.Instance.spriteBatch.Draw(fadeTex, EngineManager.Instance.windowSize, null, new Color((byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut))), 0f, Vector2.Zero, SpriteEffects.None, 1f);
                // fadeOut is reset to 0 so that a later transition starts fully covered, and the
                // switch to Active stops the overlay from being drawn.
                if (fadeOut > 1f)
                {
                    fadeOut = 0f;
                    Color = Color.White;
                    ScreenState = ScreenState.Active;
                }
            }
            base.onDraw(gameTime);
        }

        public override void onUpdate(GameTime gameTime)
        {
            base.onUpdate(gameTime);
            // The Back button is read on GamePad one, and it leads to the same MenuScene
            // replacement as the on-screen back button.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                EngineManager.windowStack.ReplaceScene(new MenuScene());
            }
        }
    }
}
