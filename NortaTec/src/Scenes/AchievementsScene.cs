/*
 * A full-screen window listing the player's achievements. The constructor builds the background, a
 * back button, a title sprite chosen by UI language, a scrollable column of AchievementsElement
 * rows from LiveSupport, and counters of unlocked achievements and gamer score. onUpdate handles
 * the hardware Back button and vertical drag scrolling, clamped between the top row and the last.
 * onDraw runs the fades: on entry a full-screen fadeTex overlay thins until the window turns
 * Active; after the back button sets TransitionOff, the window's colour darkens each frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NortaTec.Base;
using NortaTec.GUI;
using NortaTec.InputMgr;
using NortaTec.Achievments;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using NortaTec.Strings;

namespace NortaTec.Scenes {
    public class AchievementsScene : Window {
        Button back;
        Sprite list; 
        Vector2 touchPoint;
        Sprite background;
        /// <summary>
        /// The last row's y plus 150; it sets how far up the list may scroll.
        /// </summary>
        float maxY;

        public AchievementsScene()
            : base(Vector2.Zero, Vector2.Zero, FILL_TYPE.FILL_SCREEN) {
            // Starting in TransitionOn makes onDraw fade in from the fadeTex overlay.
            ScreenState = ScreenState.TransitionOn;

            Common.SCREEN_NAME = "ACHIEVEMENTS_SCENE";
            
            background = new Sprite();
            background.Position = new Vector2(240, 400);
            AddChild(background);

            BackgroundSet();

            back = new Button(new Vector2(30f, 30f));
            back.setAnchor(new Vector2(0.5f, 0.5f));
            back.setSprite("back", "Content/Sprites/menu_buttons.xml");
            back.Clicked += new OnClickEventHandler(back_Clicked);
            back.Position = new Vector2(30f, 30f);
            back.zOrder = 1.0f;
            addControl(back);

            // The English title is the default; a matching two-letter language code picks a
            // localized asset, and any other language keeps English.
            string title = "osiagniecia-en";

            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("it")) {
                title = "osiagniecia-it";
            } else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("pl")) {
                title = "osiagniecia-pl";
            } else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("de")) {
                title = "osiagniecia-de";
            } else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("es")) {
                title = "osiagniecia-es";
            } else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr")) {
                title = "osiagniecia-fr";
            } else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ja")) {
                title = "osiagniecia-japanese";
            } else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("zh")) {
                title = "osiagniecia-chinese";
            } else if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ko")) {
                title = "osiagniecia-korean";
            } 

            Sprite clouds = new Sprite("achievements_clouds", "Content/Sprites/menu_buttons.xml");
            clouds.zOrder = 0.9f;
            clouds.Position = new Vector2(240,92);
            AddChild(clouds);

            Sprite text = new Sprite(title, "Content/Sprites/menu_buttons.xml");
            text.zOrder = 0.9f;
            text.Position = new Vector2(240, 35);
            AddChild(text);

            //lista
            list = new Sprite();
            // An empty container: rows are its children, so moving it in onUpdate scrolls them all
            // together.
            AddChild(list, 0.1f);

            AchievementCollection achievements = LiveSupport.GetAchievments();

            int index = 0;

            int unlocked = 0;
            
            int score = 0;

            foreach (Achievement achievement in achievements) {
                AchievementsElement element = new AchievementsElement(achievement);
                // Post-increment places rows 120 apart from 160: 160, 280, 400 and so on.
                element.Position = new Vector2(240, 160 + (index ++) * 120);
                list.AddChild(element);
                // Overwritten each pass, so it ends as the last row's y plus 150. Example: 11 rows
                // put the last at 1360, maxY 1510, and the list can scroll up to y −710.
                maxY = element.Position.Y + 150;
                if (achievement.IsEarned == true) {
                    unlocked++;
                    score += achievement.GamerScore;
                }
            }

            StaticText unlockedText = new StaticText(new Vector2(20, 80), Vector2.Zero);
            unlockedText.anchor = new Vector2(0f, 0.5f);
            // Both totals are fixed numbers, 11 achievements and 200 G, not counted from the
            // collection.
            unlockedText.Text = String.Format("{0}/{1} ", unlocked, 11) + Strings.Strings.Achievements;
            unlockedText.Color = Color.Black;
            unlockedText.zOrder = 0.9f;
            unlockedText.setScale(0.3f);

            StaticText scoreText = new StaticText(new Vector2(470, 80), Vector2.Zero);
            scoreText.anchor = new Vector2(1f, 0.5f);
            scoreText.Text = String.Format("{0}/{1} G", score, 200);
            scoreText.Color = Color.Black;
            scoreText.zOrder = 0.9f;
            scoreText.setScale(0.3f);

            AddChild(unlockedText);
            AddChild(scoreText);

        }

        /// <summary>
        /// Builds a centred container at (240, 400) holding the achievements_bg sprite scaled four
        /// times, added at depth 0 behind the other children.
        /// </summary>
        void BackgroundSet() {
            
            background = new Sprite();
            background.anchor = new Vector2(0.5f, 0.5f);
            background.Position = new Vector2(240, 400);
            Sprite backgroundMap = new Sprite("achievements_bg", "Content\\Sprites\\menu_buttons.xml");
            backgroundMap.anchor = new Vector2(0.5f, 0.5f);
            backgroundMap.Scale = new Vector2(4,4);
            background.AddChild(backgroundMap, 0f);
            AddChild(background, 0f);
        }

        void back_Clicked(object sender, EventArgs e) {
            // The menu replaces this scene, this window leaves the stack, and TransitionOff starts
            // the darkening in onDraw.
            EngineManager.windowStack.ReplaceScene(new MenuScene());
            EngineManager.windowStack.Remove(this);
            ScreenState = NortaTec.GUI.ScreenState.TransitionOff;
        }

        public override void onDraw(GameTime gameTime) {
            if (ScreenState == ScreenState.TransitionOff) {
                // Each frame fadeOut grows by 0.075 and the current colour, not the starting one,
                // is multiplied by 1 − fadeOut, so darkening compounds: from fadeOut 0, a 255
                // channel becomes 235, then 199.
                fadeOut += 0.075f;
                Color = new Color((byte)(Color.R * (1 - fadeOut)), (byte)(Color.G * (1 - fadeOut)), (byte)(Color.B * (1 - fadeOut)), Color.A);
                setColor(Color);
            }

            if (ScreenState == ScreenState.TransitionOn) {
                fadeOut += 0.075f;
                // Overlay colour and alpha are 255 × max(0, 1 − fadeOut), drawn over the whole
                // window at layer depth 1; from fadeOut 0 it clears after 14 draws, when fadeOut
                // reaches 1.05 and the test below makes the window Active with its colour reset to
                // white.
                EngineManager.Instance.spriteBatch.Draw(fadeTex, EngineManager.Instance.windowSize, null, new Color((byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut))), 0f, Vector2.Zero, SpriteEffects.None, 1f);
                if (fadeOut > 1f) {
                    fadeOut = 0f;
                    Color = Color.White;
                    ScreenState = NortaTec.GUI.ScreenState.Active;
                }
            }

            base.onDraw(gameTime);
        }

        public override void onUpdate(GameTime gameTime) {
            base.onUpdate(gameTime);

            // The hardware Back button swaps straight to the menu without the fade.
            if (Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed) {
                EngineManager.windowStack.ReplaceScene(new MenuScene());
            }

            TouchCollection touchLocations = TouchPanel.GetState();
            foreach (TouchLocation location in touchLocations) {
                if (location.State == TouchLocationState.Pressed) {
                    // A new press sets the reference point later moves are measured from.
                    touchPoint = location.Position;
                    EngineManager.Instance.touchManager.valid = true;
                }
                if (location.State == TouchLocationState.Released || location.State == TouchLocationState.Moved) {
                    // The list follows the finger: a move from y 500 to 450 shifts it up by 50,
                    // say from −100 to −150.
                    list.SetPosition(new Vector2(list.Position.X, list.Position.Y - (touchPoint.Y - location.Position.Y)));

                    // The list's y is clamped to [800 − maxY, 0]; the reference point advances
                    // only when no clamp applies, so a drag back from past an edge is measured
                    // from the older point.
                    if (list.Position.Y > 0) {
                        list.Position = new Vector2(list.Position.X, 0);
                    } else if (list.Position.Y < -maxY + 800) {
                        list.Position = new Vector2(list.Position.X, -maxY + 800);
                    } else {
                        touchPoint = location.Position;
                    }
                }
                if (location.State == TouchLocationState.Released) {
                    // The release point is passed to the shared touch manager.
                    EngineManager.Instance.touchManager.releasedPoint = location.Position;
                }
            }
        }
    }
}
