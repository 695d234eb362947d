/*
 * Shows a full-screen leaderboard window with a scaled background, a back button and a title
 * sprite picked by the UI language. When Wi-Fi is connected and player one is signed in to Live
 * outside trial mode, it also shows up to ten rows from the lifetime best-score leaderboard. Rows
 * are children of one list sprite, so onUpdate scrolls them together by moving that sprite under
 * the finger, within limits taken from the last row's Y. onDraw fades the scene in with a
 * full-window overlay on entry and darkens it on exit.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework.Graphics;

using NortaTec.Base;
using NortaTec.InputMgr;
using NortaTec.GUI;

using NortaTec;
using Microsoft.Xna.Framework.Input.Touch;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Globalization;
using Microsoft.Phone.Net.NetworkInformation;

namespace NortaTec.Scenes
{
    public class LeaderBoardScene : Window
    {


        private Button back;

        private Sprite list;
        private Vector2 touchPoint;

        Sprite background;

        float maxY = 0;

        int listSize = 0;



        /// <summary>
        /// One leaderboard row. The gamer name is anchored by its left edge at x -220 and the score
        /// by its right edge at x 220, so the pair spans about 440 px around the row's position,
        /// with a date line below. The texts set here are placeholders: the scene overwrites name
        /// and score and hides the date.
        /// </summary>
        public class LeaderBoardElement : Sprite
        {
            public string gamerName { get; set; }
            public StaticText name { get; set; }
            public StaticText descritption { get; set; }

            public StaticText date { get; set; }
            public Sprite sprite { get; set; }

            public LeaderBoardElement(int num)
            {

                name = new StaticText(new Vector2(-220, 10), Vector2.Zero);
                name.anchor = new Vector2(0, .5f);
                name.Text = string.Format("GamerTag");
                name.Color = Color.Black;
                name.zOrder = .1f;
                name.setScale(.4f);
           

                AddChild(name);

                descritption = new StaticText(new Vector2(220, 10), Vector2.Zero);
                descritption.anchor = new Vector2(1, .5f);
                descritption.Text = string.Format("Score: 33333");
                descritption.Color = Color.Black;
                descritption.zOrder = .1f;
                descritption.setScale(.4f);
                AddChild(descritption);

                date = new StaticText(new Vector2(-190, 40), Vector2.Zero);
                date.anchor = new Vector2(0, .5f);
                date.Text = string.Format("Date: 22.22.2222");
                date.Color = Color.Black;
                date.zOrder = .1f;
                date.setScale(.4f);
                AddChild(date);

            }
        }

        public LeaderBoardScene() :
            base(Vector2.Zero, Vector2.Zero, FILL_TYPE.FILL_SCREEN)
        {


            // Starting in TransitionOn makes onDraw run the fade-in overlay until fadeOut passes
            // 1.
            ScreenState = ScreenState.TransitionOn;

            Common.SCREEN_NAME = "LEADERBOARD_SCENE";

            //Bg
            background = new Sprite();
            background.Position = new Vector2(240, 400);
            AddChild(background);

            BackgroundSet();

            // Buttons

            back = new Button(new Vector2(30, 30));
            back.setAnchor(new Vector2(0.5f, 0.5f));
            back.setSprite("back", "Content/Sprites/menu_buttons.xml");
            back.Clicked += new OnClickEventHandler(back_Clicked);
            back.Position = new Vector2(30, 30);
            back.zOrder = 1;
            addControl(back);
            // English is the default title. The two-letter language code picks a localized sprite
            // name: for example, "de" gives "rankingi-de", and any language not listed keeps
            // "rankingi-en".
            string leaderboard = "rankingi-en";


            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("it"))
            {
                leaderboard = "rankingi-it";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("pl"))
            {
                leaderboard = "rankingi-pl";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("de"))
            {
                leaderboard = "rankingi-de";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("es"))
            {
                leaderboard = "rankingi-es";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr"))
            {
                leaderboard = "rankingi-fr";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ja"))
            {
                leaderboard = "rankingi-japanese";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("zh"))
            {
                leaderboard = "rankingi-chinese";
            }
            else if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("ko"))
            {
                leaderboard = "rankingi-korean";
            }

          



            Sprite clouds = new Sprite("achievements_clouds", "Content/Sprites/menu_buttons.xml");
            clouds.zOrder = .9f;
            clouds.Position = new Vector2(240, 92);
            AddChild(clouds);

            Sprite text = new Sprite(leaderboard, "Content/Sprites/menu_buttons.xml");
            text.zOrder = .9f;
            text.Position = new Vector2(240, 35);
            AddChild(text);



            // All rows go under this one sprite, so scrolling only has to move it while the rows
            // keep their own offsets.
            list = new Sprite();
            AddChild(list, .1f);

            // IsConnected counts only Wi-Fi, so on cellular alone no rows are read. The null check
            // on player one comes before IsSignedInToLive, and && short-circuits, so with no gamer
            // the property is never read.
            if ((this.IsConnected()) && Gamer.SignedInGamers[PlayerIndex.One] != null && Gamer.SignedInGamers[PlayerIndex.One].IsSignedInToLive)
            {
                int numberOfRecords = 10;
                LeaderboardReader reader = null;

                // In trial mode reader stays null and the list is left empty.
                if (!Guide.IsTrialMode)
                {
                    reader = this.readLeaderBoards(numberOfRecords);
                }

                if (reader != null)
                {

                    // The loop is bounded by both the requested count and the entries returned.
                    // For example, 3 entries give rows at Y 160, 220 and 280, leaving maxY 280 and
                    // listSize 3; a full page of 10 ends at Y 700.
                    for (int index = 0; index < numberOfRecords && index < reader.Entries.Count; index++)
                    {
                        LeaderBoardElement element = new LeaderBoardElement(index);
                        element.Position = new Vector2(240, 160 + index * 60);
                        element.name.Text = reader.Entries[index].Gamer.DisplayName;
                        // The score is the Int64 value of the "BestScore" column, shown as plain
                        // digits.
                        element.descritption.Text = reader.Entries[index].Columns.GetValueInt64("BestScore").ToString();
                        element.zOrder = .5f;
                        element.date.Visible = false;
     


                        list.AddChild(element, .6f);

                        // maxY ends as the last row's Y, which onUpdate uses for the lower scroll
                        // limit.
                        maxY = element.Position.Y;
                        listSize++;
                    }
                }
            }
        }





        /// <summary>
        /// Assigns a new container centred at 240,400, the middle of the 480x800 screen. It holds
        /// the achievements background scaled 4x and is added at depth 0.
        /// </summary>
        private void BackgroundSet()
        {
            background = new Sprite();
            background.anchor = new Vector2(0.5f, 0.5f);
            background.Position = new Vector2(240, 400);

            Sprite backgroundMap = new Sprite("achievements_bg", "Content\\Sprites\\menu_buttons.xml");
            backgroundMap.anchor = new Vector2(0.5f, 0.5f);
            backgroundMap.Scale = new Vector2(4, 4);
            background.AddChild(backgroundMap, 0);


            AddChild(background, 0);
        }

        /// <summary>
        /// The menu scene takes this one's place and this window is removed from the stack. The
        /// state is then set to TransitionOff, so onDraw begins darkening.
        /// </summary>
        private void back_Clicked(object sender, EventArgs e)
        {

            EngineManager.windowStack.ReplaceScene(new MenuScene());
            EngineManager.windowStack.Remove(this);
            ScreenState = ScreenState.TransitionOff;
        }

        public override void onDraw(GameTime gameTime)
        {

            // fadeOut grows by 0.075 per draw. On exit, each colour channel is multiplied by 1 -
            // fadeOut of its current value, so the darkening compounds: starting from 0, R 255
            // becomes 235 and then 199, while alpha is kept.
            if (this.ScreenState == ScreenState.TransitionOff)
            {

                fadeOut += 0.075f;
                Color = new Color((byte)(Color.R * (1 - fadeOut)), (byte)(Color.G * (1 - fadeOut)), (byte)(Color.B * (1 - fadeOut)), Color.A);
                this.setColor(this.Color);
            }

            // On entry, a fadeTex overlay covers windowSize at layer depth 1, with every channel
            // at 255 * max(0, 1 - fadeOut), which is 235 on the first draw. The 14th draw takes
            // fadeOut to 1.05, past 1, so the counter resets, the colour returns to white and the
            // scene becomes Active.
            if (ScreenState == ScreenState.TransitionOn)
            {

                fadeOut += 0.075f;
                EngineManager.Instance.spriteBatch.Draw(fadeTex, EngineManager.Instance.windowSize, null,
                                                        new Color((byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut))),
                                                       0, Vector2.Zero, SpriteEffects.None, 1f);
                //1 is ontop, everything else is below, 0 on bottom
                if (fadeOut > 1)
                {
                    fadeOut = 0f;
                    this.Color = Color.White;
                    ScreenState = ScreenState.Active;

                }

            }


            base.onDraw(gameTime);
        }

        public override void onUpdate(GameTime gameTime)
        {

            base.onUpdate(gameTime);
            // The hardware Back button swaps in the menu scene on any update where it reads as
            // pressed.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {

                EngineManager.windowStack.ReplaceScene(new MenuScene());
            }


            TouchCollection touchStates = TouchPanel.GetState();

            foreach (TouchLocation location in touchStates)
            {

                if (location.State == TouchLocationState.Pressed)
                {
                    // The press point is recorded only when there are more than eight rows;
                    // otherwise the drag baseline keeps its previous value.
                    if (listSize > 8)
                    {
                        touchPoint = location.Position;
                    }
                    EngineManager.Instance.touchManager.valid = true;
                }

                if (location.State == TouchLocationState.Moved || location.State == TouchLocationState.Released)
                {
                    // The list moves by the finger's travel since touchPoint: pressed at Y 500 and
                    // now at 450, the list rises 50 px.
                    list.SetPosition(new Vector2(list.Position.X, list.Position.Y - (touchPoint.Y - location.Position.Y)));

                    // Y is limited to 0 at the top and 800 - maxY at the bottom; a list that fits the
                    // screen (maxY under 800) has both limits at 0 and stays put.
                    if (list.Position.Y > 0)
                    {
                        list.Position = new Vector2(list.Position.X, 0);
                    }
                    else if (list.Position.Y < Math.Min(0, -maxY + 800))
                    {
                        list.Position = new Vector2(list.Position.X, Math.Min(0, -maxY + 800));
                    }
                    else
                    {
                        // The baseline advances only when the position was not clamped, so each
                        // Moved event applies only the new travel.
                        touchPoint = location.Position;
                    }
                }

                if (location.State == TouchLocationState.Released)
                {
                    EngineManager.Instance.touchManager.releasedPoint = location.Position;
                }

            }
        }






        /// <summary>
        /// Synchronously reads one page of pageSize entries of the lifetime best-score leaderboard
        /// for player one. It returns null when Wi-Fi is down or when the read throws, because the
        /// exception is caught and the scene then shows no rows.
        /// </summary>
        private LeaderboardReader readLeaderBoards(int pageSize)
        { //To get your leaderboard.

            LeaderboardIdentity leaderboardIdentity = LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime);

            if (this.IsConnected() == false)
            {
                return null;
            }

            LeaderboardReader leaderboardReader = null;
            try
            {
                leaderboardReader = LeaderboardReader.Read(leaderboardIdentity,
                                                     Gamer.SignedInGamers[PlayerIndex.One], pageSize);
            }
            catch (Exception e1)
            {
                e1.ToString();
            }

            return leaderboardReader;
        }

        private bool IsConnected()
        {
            // Network interface info
            NetworkInterfaceInfo NII;

            // Returns true at the first interface that is 802.11 by type or Wi-Fi by subtype and
            // is connected; cellular or other links alone give false.
            NetworkInterfaceList NIList = new NetworkInterfaceList();

            foreach (NetworkInterfaceInfo networkInterface in NIList)
            {
                NII = networkInterface;
                if (NII.InterfaceType == NetworkInterfaceType.Wireless80211 || NII.InterfaceSubtype == NetworkInterfaceSubType.WiFi)
                {
                    if (NII.InterfaceState == ConnectState.Connected)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
