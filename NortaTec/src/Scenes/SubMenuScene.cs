/*
 * Lets the player pick a world by paging horizontally between planets, one on screen at a time,
 * and opens the level menu of the chosen world. The constructor builds every planet button, its
 * lock overlay with star cost, two spinning decoration rings per world, a mirrored background,
 * page dots and arrow buttons, then calls updatePlanet to jump to the starting world. Paging goes
 * through the next and previous handlers, either from the arrow buttons or from moveToScene with a
 * null sender. Each step slides the current and neighbouring pages 720 units, updates title, dots
 * and background, rebuilds that world's decorations and may auto-unlock it. The lockButton flag
 * blocks taps and paging until a delayed unlockButton call clears it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Achiev = NortaTec.Achievments.LiveSupport;


using NortaTec.GUI;
using NortaTec.Base;
using NortaTec.Particles;
using NortaTec.Actions;
using NortaTec.Achievments; 
using NortaTec.Strings;

namespace NortaTec.Scenes
{
    /// <summary>
    /// Full-screen window that lays its content out at fixed coordinates, with the visible planet
    /// at (240, 400).
    /// </summary>
    public class SubMenuScene : Window
    {
        /// <summary>
        /// Copy of the world count taken once when the type is initialised. onDraw and
        /// createDecorations loop over it while the constructor sizes arrays with Common.MAX_WORLD,
        /// so the two must agree.
        /// </summary>
        private static int MAX_WORLDS = Common.MAX_WORLD;
        /// <summary>
        /// Highest zero-based world index that is open: world i gets a lock overlay when i is
        /// greater than this. Read from Common at construction, forced to 0 in trial mode and
        /// raised by checkIfUnlocked.
        /// </summary>
        private int unlockedPlanets = Common.UNLOCKED_WORLDS;

        /// <summary>
        /// One spinning button per world; only the current one sits at x 240, the others wait 720
        /// units to either side.
        /// </summary>
        Button[] planet;
        Button nextButton, previousButton, back;

        /// <summary>
        /// Decoration sprites indexed [world, slot]; each world has 20 slots, of which the builders
        /// fill at most 16.
        /// </summary>
        Sprite[,] clouds;

        /// <summary>
        /// Page dots under the planets; the current world's dot shows "page1", every other dot
        /// "page2".
        /// </summary>
        Button[] indicators;

        Sprite planetNameSpr;
        /// <summary>
        /// Total-stars line near the bottom, written once in the constructor.
        /// </summary>
        StaticText lolipopsTotal;
        /// <summary>
        /// Per locked world: [i,0] the collect label, [i,1] the star cost, [i,2] the to-unlock
        /// label, all children of lockedSprite[i].
        /// </summary>
        StaticText[,] collectText;

        /// <summary>
        /// Reassigned for each locked world in the constructor, so it ends up holding the last icon
        /// created.
        /// </summary>
        Sprite candySprite;

        /// <summary>
        /// Root of the four background quarters; SetBackground swaps their image when the world
        /// changes.
        /// </summary>
        Sprite background;

        /// <summary>
        /// Zero-based index of the world on screen; goToPlanet passes it plus one to the level
        /// menu.
        /// </summary>
        int currentPlanet;

        /// <summary>
        /// Front decoration ring per world; it sits on its planet's position, moves with it and
        /// spins forever.
        /// </summary>
        Node[] cloudsNode;
        /// <summary>
        /// Back decoration ring per world, drawn behind the front ring and spun at half its rate.
        /// </summary>
        Node[] cloudsNode2;

        /// <summary>
        /// Lock overlay per world; it stays null for worlds already open when the scene is built,
        /// which is why the paging code checks for null.
        /// </summary>
        Sprite[] lockedSprite;
        /// <summary>
        /// True while a pulse, wobble or slide is running; taps and paging are ignored until
        /// unlockButton clears it.
        /// </summary>
        Boolean lockButton;

        /// <summary>
        /// currentPlanet is the zero-based world to show first; updatePlanet at the end moves every
        /// planet, ring and overlay so that world is centred.
        /// </summary>
        public SubMenuScene(int currentPlanet)
            : base(Vector2.Zero, Vector2.Zero, FILL_TYPE.FILL_SCREEN)
        {
            /* ACHIEVMENTS RELATED */ 
            Achiev.TrackAchievments();
            Achiev.TryToReportACHIEVMENT15();
            /* ACHIEVMENTS RELATED */

            Sprite.clearTextureSheet();

            Common.SCREEN_NAME = "SUB_MENU_SCENE";

            // In trial mode only the first world counts as open, so every other world gets an
            // overlay offering the full game.
            if (Guide.IsTrialMode)
            {
                unlockedPlanets = 0;
            }

            // Runs before this scene adds any action of its own, so the clear cannot drop the
            // rotations registered below.
            ActionManager.Instance.Clear();

            this.currentPlanet = currentPlanet;

            // Starts the fade-in handled in onDraw, which switches the screen to Active once
            // fadeOut passes 1.
            this.ScreenState = ScreenState.TransitionOn;

            planet = new Button[Common.MAX_WORLD];
            lockedSprite = new Sprite[Common.MAX_WORLD];
            // Sized by Common.MAX_WORLD; the switch statements further down name indices 0 to 4
            // one by one.
            collectText = new StaticText[Common.MAX_WORLD, 3];

            planetNameSpr = new Sprite("1-Valley", "Content/Sprites/menu_buttons.xml");
            // Centred horizontally from the window width and 60 units from the top; its sprite
            // name is swapped on every page change.
            planetNameSpr.Position = new Vector2(EngineManager.Instance.windowWidthHeight.X / 2, 60);

            this.AddChild(planetNameSpr);

            for (int i = 0; i < Common.MAX_WORLD; ++i)
            {
                planet[i] = new Button(new Vector2(240, 400));
                planet[i].setAnchor(new Vector2(0.5f, 0.5f));
                planet[i].setSprite(string.Format("planet{0}", i + 1), "Content/Sprites/menu_buttons.xml");
                planet[i].Clicked += new OnClickEventHandler(planet_Clicked);
                // First planet: 480 × 1 − 240 = 240, the on-screen slot. Every later planet is
                // moved to x 960, one page of 720 to the right, from where paging slides it in.
                planet[i].Position = new Vector2(480 * (i + 1) - 240, 400);
                if (i > 0)
                    planet[i].Position = new Vector2(960, 400);

                addControl(planet[i]);

                // Each planet turns slowly and endlessly; the action stays attached for the life
                // of the scene.
                ActionManager.Instance.AddAction(new RepeatForever(new RotateBy(20, -0.3926991f)), planet[i]);

                // A world is locked when its index is above unlockedPlanets; with unlockedPlanets
                // at 0, worlds 1 and up get overlays and world 0 never does.
                if (unlockedPlanets < i)
                {
                    lockedSprite[i] = new Sprite("unlock_world", "Content/Sprites/menu_buttons.xml");
                    // Starts at the off-screen x of 960 like the later planets, vertically centred
                    // on the window.
                    lockedSprite[i].Position = new Vector2(960, EngineManager.Instance.windowWidthHeight.Y / 2);
                    lockedSprite[i].Rotation = 0;
                    this.AddChild(lockedSprite[i], 0.899f);

                    String costText;
                    // Cost of world i is i times the per-world star price. Costs up to and
                    // including 100 get two leading spaces, larger ones a single space, keeping
                    // the digits roughly centred: 60 becomes "  60", 120 becomes " 120".
                    if (i * Common.UNLOCKWORLDSTARS > 100)
                        costText = string.Format(" {0}", i * Common.UNLOCKWORLDSTARS);
                    else
                        costText = string.Format("  {0}", i * Common.UNLOCKWORLDSTARS);

                    // The leading space shifts the collect label slightly to the right of its
                    // anchor.
                    String collectLabel = " " + Strings.Strings.Collect;
                    String unlockLabel = Strings.Strings.To_Unlock;

                    // The three texts are placed relative to the overlay and scaled to 0.45; as
                    // its children they move and scale with it.
                    collectText[i, 0] = new StaticText(new Vector2(-5, -15), Vector2.Zero);
                    collectText[i, 0].Visible = true;
                    collectText[i, 0].zOrder = 1f;
                    collectText[i, 0].setAnchor(0.5f, 0.5f);
                    collectText[i, 0].Text = collectLabel;
                    collectText[i, 0].setScale(0.45f);
                    lockedSprite[i].AddChild(collectText[i, 0]);

                    collectText[i, 1] = new StaticText(new Vector2(-40, 20), Vector2.Zero);
                    collectText[i, 1].Visible = true;
                    collectText[i, 1].zOrder = 1f;
                    collectText[i, 1].setAnchor(0.5f, 0.5f);
                    collectText[i, 1].Text = costText;
                    collectText[i, 1].setScale(0.45f);
                    lockedSprite[i].AddChild(collectText[i, 1]);

                    collectText[i, 2] = new StaticText(new Vector2(0, 65), Vector2.Zero);
                    collectText[i, 2].Visible = true;
                    collectText[i, 2].zOrder = 1f;
                    collectText[i, 2].setAnchor(0.5f, 0.5f);
                    collectText[i, 2].Text = unlockLabel;
                    collectText[i, 2].setScale(0.45f);
                    lockedSprite[i].AddChild(collectText[i, 2]);

                    // Trial overlays show a single line offering the full game, moved lower into
                    // the overlay, and hide the star cost and unlock label.
                    if (Guide.IsTrialMode)
                    {
                        collectText[i, 1].Visible = false;
                        collectText[i, 2].Visible = false;
                        collectText[i, 0].Text = Strings.Strings.Buy_Full_Game;
                        collectText[i, 0].Position = new Vector2(-3.0f, 35f);
                    }

                    candySprite = new Sprite("lollipopsTotal", "Content/Sprites/menu_buttons.xml");
                    // Offsets the lollipop icon from the overlay's origin by two-thirds of its own
                    // width and height.
                    candySprite.Position = new Vector2(candySprite.texture_.GetTextureRect().Width / 1.5f, candySprite.texture_.GetTextureRect().Height / 1.5f);
                    lockedSprite[i].AddChild(candySprite, 0.01f);
                    if (Guide.IsTrialMode)
                        candySprite.Visible = false;
                }
            }

            //Next Button
            nextButton = new Button(new Vector2(440, 750));
            nextButton.setAnchor(new Vector2(0.5f, 0.5f));
            nextButton.setSprite("btn-next", "Content/Sprites/menu_buttons.xml");
            // Constructed at (440, 750) but placed at (430, 740); the anchor centres the sprite on
            // that point.
            nextButton.Position = new Vector2(430, 740);
            nextButton.Clicked += new OnClickEventHandler(nextButton_Clicked);
            addControl(nextButton);

            //Previous Button
            previousButton = new Button(new Vector2(30, 750));
            previousButton.setAnchor(new Vector2(0.5f, 0.5f));
            previousButton.setSprite("btn-prev", "Content/Sprites/menu_buttons.xml");
            previousButton.Position = new Vector2(40, 740);
            previousButton.Clicked += new OnClickEventHandler(previousButton_Clicked);
            addControl(previousButton);


            // Hidden until updatePlanet shows it for a world with something before it.
            previousButton.Visible = false;


            //back Button
            back = new Button(new Vector2(20, 20));
            back.setAnchor(new Vector2(0.5f, 0.5f));
            back.setSprite("back", "Content/Sprites/menu_buttons.xml");
            // Returns to the main menu; the gamepad Back button does the same in onUpdate.
            back.Position = new Vector2(30, 30);
            back.Clicked += back_Clicked;
            addControl(back);

            // Two rings per world start on the planets' positions (240 for world 0, 960 for the
            // rest) so that paging can move them in step with their planet.
            cloudsNode = new Node[Common.MAX_WORLD];
            cloudsNode2 = new Node[Common.MAX_WORLD];

            for (int i = 0; i < Common.MAX_WORLD; ++i)
            {
                cloudsNode[i] = new Node();

                cloudsNode[i].Position = new Vector2(240, 400);
                if (i > 0)
                    cloudsNode[i].Position = new Vector2(960, 400);

                cloudsNode[i].setAnchor(0.5f, 0.5f);


                cloudsNode2[i] = new Node();


                cloudsNode2[i].Position = new Vector2(240, 400);
                if (i > 0)
                    cloudsNode2[i].Position = new Vector2(960, 400);

                cloudsNode2[i].setAnchor(0.5f, 0.5f);

                // Keeps the back ring below the front ring when drawn.
                cloudsNode2[i].zOrder = -0.1f;
            }

            clouds = new Sprite[Common.MAX_WORLD, 20];

            RepeatForever rotateBy1 = new RepeatForever(new RotateBy(150f, 1.5f));
            RepeatForever rotateBy2 = new RepeatForever(new RotateBy(150f, 0.75f));


            //Collect lollipops total
            lolipopsTotal = new StaticText(new Vector2(240, 700), Vector2.Zero);
            // Built by string.Format from the localised label, so that label must not contain
            // format braces of its own.
            lolipopsTotal.Text = string.Format(Strings.Strings.Total + ": {0}", Common.starsCollected);
            lolipopsTotal.setScale(0.5f);
            addControl(lolipopsTotal);
            Sprite lolipop = new Sprite("lollipopsTotal", "Content/Sprites/menu_buttons.xml");
            // Places the icon right of the screen centre by two-thirds of the text's measured
            // width times its scale, at the text's height: text 150 wide at scale 0.5 puts it 50
            // units right of centre.
            lolipop.Position = new Vector2(EngineManager.Instance.windowWidthHeight.X / 2 + lolipopsTotal.Font.MeasureString(lolipopsTotal.Text).X / 1.5f * lolipopsTotal.Scale.X, lolipopsTotal.Position.Y);
            lolipop.zOrder = 0.2f;
            this.AddChild(lolipop);


            // Empty root sprite at (240, 400) holding four copies of the world background at depth
            // 0, beneath everything else.
            background = new Sprite();
            background.anchor = new Vector2(0.5f, 0.5f);
            background.Position = new Vector2(240, 400);
            AddChild(background, 0f);

            // Background names are 1-based: world index 2 uses "gr3".
            String spriteName = string.Format("gr{0}", currentPlanet + 1);

            // The four copies are each anchored at a different corner and mirrored by a flip or a
            // half-turn, so the quarters meet symmetrically at the centre point.
            Sprite bg1 = new Sprite(spriteName, "Content\\Sprites\\menu_buttons.xml");
            bg1.anchor = new Vector2(1f, 1f);
            background.AddChild(bg1, 0f);

            Sprite bg2 = new Sprite(spriteName, "Content\\Sprites\\menu_buttons.xml");
            bg2.anchor = new Vector2(0f, 1f);
            bg2.effects = SpriteEffects.FlipHorizontally;
            background.AddChild(bg2, 0f);

            Sprite bg3 = new Sprite(spriteName, "Content\\Sprites\\menu_buttons.xml");
            bg3.anchor = new Vector2(1f, 1f);
            bg3.Rotation = MathHelper.Pi;
            background.AddChild(bg3, 0f);

            Sprite bg4 = new Sprite(spriteName, "Content\\Sprites\\menu_buttons.xml");
            bg4.anchor = new Vector2(1f, 0f);
            bg4.effects = SpriteEffects.FlipVertically;
            background.AddChild(bg4, 0f);

            indicators = new Button[Common.MAX_WORLD];

            for (int i = 0; i < Common.MAX_WORLD; ++i)
            {
                // Dots are spaced 20 units apart starting at x 200.
                indicators[i] = new Button(new Vector2(200 + i * 20, 750));
                indicators[i].setAnchor(new Vector2(0.5f, 0.5f));
                indicators[i].setSprite("page2", "Content/Sprites/menu_buttons.xml");
                indicators[i].Position = new Vector2(200 + i * 20, 750);
                addControl(indicators[i]);
            }

            // Builds every world's decorations once: worlds 0, 1 and 4 use clouds, worlds 2 and 3
            // their own sets. createDecorations rebuilds only the current world's set on later
            // page changes.
            createClouds(0);
            createClouds(1);
            createSpace();
            createRocks();
            createClouds(4);

            for (int i = 0; i < Common.MAX_WORLD; ++i)
            {
                // New action objects per node; the front ring turns twice as fast as the back
                // ring, in the same direction (1.5 against 0.75 per 150 time units).
                RepeatForever rf1 = new RepeatForever(new RotateBy(150f, 1.5f));
                RepeatForever rf2 = new RepeatForever(new RotateBy(150f, 0.75f));

                ActionManager.Instance.AddAction(rf1, cloudsNode[i]);
                ActionManager.Instance.AddAction(rf2, cloudsNode2[i]);
            }

            // Must run after planets, rings, overlays and buttons all exist, since it moves and
            // relabels them for the starting world.
            updatePlanet();
        }

        void goToPlanet()
        {
            // CURRENT_WORLD and the level menu both take the 1-based world number, so index 0
            // opens world 1.
            Common.CURRENT_WORLD = currentPlanet + 1;

            EngineManager.windowStack.ReplaceScene(new LevelMenuScene(currentPlanet + 1));
        }

        void planet_Clicked(object sender, EventArgs e)
        {
            // Stops any click sound still playing before a new one may start, including on taps
            // that are then ignored.
            EngineManager.Instance.musicManager.StopSoundEffevt("menu_clik");

            // Open world: pulse the planet and both rings, then leave for the level menu.
            // lockButton is never cleared here because the scene is replaced.
            if (currentPlanet <= unlockedPlanets)
            {
                if (lockButton == false)
                {
                    EngineManager.Instance.musicManager.PlaySoundEffect("menu_clik");
                    // Taps and paging wait while the planet pulses into its world.
                    lockButton = true;

                    CallFunc callFunc = new CallFunc(goToPlanet);
                    // Planet shrinks to 0.8 over 1 unit, returns to 1 over 1 unit, waits 0.5 and
                    // then calls goToPlanet, 2.5 units in all.
                    Sequence seq = Sequence.Construct(new ScaleTo(1, 0.8f), new ScaleTo(1, 1), new DelayTime(0.5f), callFunc);


                    // The rings get the same pulse without the callback, so only one scene change
                    // is started.
                    Sequence seqB = Sequence.Construct(new ScaleTo(1, 0.8f), new ScaleTo(1, 1), new DelayTime(0.5f));
                    Sequence seqC = Sequence.Construct(new ScaleTo(1, 0.8f), new ScaleTo(1, 1), new DelayTime(0.5f));


                    ActionManager.Instance.AddAction(seq, planet[currentPlanet]);
                    ActionManager.Instance.AddAction(seqB, cloudsNode[currentPlanet]);
                    ActionManager.Instance.AddAction(seqC, cloudsNode2[currentPlanet]);
                }
            }
            else
            {
                // Trial mode: a locked world opens the buy window instead of animating; lockButton
                // stays false, so the player can tap again.
                if (Guide.IsTrialMode)
                {
                    if (lockButton == false)
                    {
                        List<String> btnUnlockListTrial = new List<string>();
                        btnUnlockListTrial.Add(Strings.Strings.OK);
                        btnUnlockListTrial.Add(Strings.Strings.Cancel);
                        // Shows the shared buy window by raising the flag in Common and starting
                        // that window's fade-in.
                        Common.isBuyScreenShown = true;
                        WindowStack.buy.ScreenState = ScreenState.TransitionOn;
                    }
                }
                else
                {
                    // Full game with the world still locked: wobble the overlay and pulse the
                    // planet as a refusal, keeping input locked for 5 units.
                    if (lockButton == false)
                    {
                        EngineManager.Instance.musicManager.PlaySoundEffect("menu_clik");
                        lockButton = true;

                        // Saved so that every wobble step is relative to the overlay's current
                        // scale.
                        Vector2 scale = lockedSprite[currentPlanet].Scale;

                        int durationScale = 10;
                        // Squash and stretch: each step swaps which axis grows, with shrinking
                        // amplitude (20, 15, 10, 5 percent) and lengthening steps of 0.6, 0.7,
                        // 0.9, 1.0 and 1.2 units, 4.4 in total, ending at the saved scale.
                        Sequence sq = new Sequence(
                            new ScaleTo(0.06f * durationScale, scale.X * 1.2f, scale.Y * 0.8f),
                            new Sequence(new ScaleTo(0.07f * durationScale, scale.X * 0.85f, scale.Y * 1.15f),
                            new Sequence(new ScaleTo(0.09f * durationScale, scale.X * 1.1f, scale.Y * 0.9f),
                            new Sequence(new ScaleTo(0.1f * durationScale, scale.X * 0.95f, scale.Y * 1.05f),
                            new ScaleTo(0.12f * durationScale, scale.X * 1, scale.Y * 1)))));

                        ActionManager.Instance.AddAction(sq, lockedSprite[currentPlanet]);

                        // Planet and rings shrink to 80 percent of the planet's current scale over
                        // 1 unit, then return to exactly 1 rather than to that saved scale.
                        scale = planet[currentPlanet].Scale;

                        ActionManager.Instance.AddAction(new Sequence(new ScaleTo(0.1f * durationScale, scale.X * 0.8f, scale.Y * 0.8f), new ScaleTo(0.1f * durationScale, 1, 1)), planet[currentPlanet]);

                        ActionManager.Instance.AddAction(new Sequence(new ScaleTo(0.1f * durationScale, scale.X * 0.8f, scale.Y * 0.8f), new ScaleTo(0.1f * durationScale, 1, 1)), cloudsNode[currentPlanet]);

                        ActionManager.Instance.AddAction(new Sequence(new ScaleTo(0.1f * durationScale, scale.X * 0.8f, scale.Y * 0.8f), new ScaleTo(0.1f * durationScale, 1, 1)), cloudsNode2[currentPlanet]);

                        // Releases input after 5 units, longer than the 4.4-unit wobble, so a
                        // second tap cannot start another wobble on top of it.
                        ActionManager.Instance.AddAction(new Sequence(new DelayTime(5), new CallFunc(unlockButton)), this);
                    }
                }
            }
        }

        void back_Clicked(object sender, EventArgs e)
        {
            // Not guarded by lockButton, so it works even while an animation runs.
            EngineManager.Instance.musicManager.PlaySoundEffect("menu_clik");
            EngineManager.windowStack.ReplaceScene(new MenuScene());
        }

        private void updatePlanet()
        {
            // Sets title, dots and arrow visibility for currentPlanet, then moves earlier pages
            // off to the left and the current one to the centre without animation. Called only
            // from the constructor.
            switch (currentPlanet)
            {
                case 0:
                    previousButton.Visible = false;
                    planetNameSpr.setSprite("1-Valley", "Content/Sprites/menu_buttons.xml");

                    // Every dot is reset to the inactive sprite first, so only the current one
                    // ends up showing "page1".
                    foreach (Button btn in indicators)
                    {
                        btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                    }
                    indicators[0].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                    break;

                case 1:
                    previousButton.Visible = true;
                    planetNameSpr.setSprite("2-Ice", "Content/Sprites/menu_buttons.xml");

                    foreach (Button btn in indicators)
                    {
                        btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                    }
                    indicators[1].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                    break;

                case 2:
                    nextButton.Visible = true;
                    previousButton.Visible = true;
                    planetNameSpr.setSprite("3-Stars", "Content/Sprites/menu_buttons.xml");
                    foreach (Button btn in indicators)
                    {
                        btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                    }
                    indicators[2].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                    break;

                case 3:
                    nextButton.Visible = true;
                    previousButton.Visible = true;

                    planetNameSpr.setSprite("4-Rocks", "Content/Sprites/menu_buttons.xml");

                    foreach (Button btn in indicators)
                    {
                        btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                    }
                    indicators[3].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                    break;

                case 4:
                    nextButton.Visible = false;
                    previousButton.Visible = true;

                    planetNameSpr.setSprite("5-Cave", "Content/Sprites/menu_buttons.xml");

                    foreach (Button btn in indicators)
                    {
                        btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                    }
                    indicators[4].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                    break;
            }


            // Positions start at 240 for world 0 and 960 for the rest. Each earlier world moves
            // left 720 once, and worlds above 0 by a further 720, so all end at −480. For
            // currentPlanet 2: world 0 goes 240 to −480, world 1 goes 960 to −480, and world 2
            // goes 960 to 240 in the block below.
            for (int i = 0; i < currentPlanet; ++i)
            {
                planet[i].Position += new Vector2(-720, 0f);
                cloudsNode[i].Position += new Vector2(-720, 0);
                cloudsNode2[i].Position += new Vector2(-720, 0);

                if (i > 0)
                {
                    planet[i].Position += new Vector2(-720, 0f);
                    cloudsNode[i].Position += new Vector2(-720, 0);
                    cloudsNode2[i].Position += new Vector2(-720, 0);

                    // Overlays of earlier locked worlds take only this single 720 step.
                    if (unlockedPlanets < i)
                    {
                        lockedSprite[i].Position += new Vector2(-720, 0);
                    }
                }


                // Runs only in the last iteration: brings the current world's planet, rings and
                // overlay, if it has one, from 960 to 240.
                if (i == currentPlanet - 1)
                {
                    planet[i + 1].Position += new Vector2(-720, 0f);
                    cloudsNode[i + 1].Position += new Vector2(-720, 0);
                    cloudsNode2[i + 1].Position += new Vector2(-720, 0);
                    if (lockedSprite[i + 1] != null)
                        lockedSprite[i + 1].Position += new Vector2(-720, 0);
                }
            }
            // A scene opened on a locked world the player can already afford unlocks it
            // immediately.
            checkIfUnlocked();
        }


        /// <summary>
        /// checks if currentWorld is unlocked
        /// </summary>
        private void checkIfUnlocked()
        {
            // Trial mode never auto-unlocks a world.
            if (Guide.IsTrialMode)
                return;

            // Opens the current world when it lies beyond the open range and the star total covers
            // its cost; with a price of 30 per world, index 2 needs 60 stars. Each call raises
            // unlockedPlanets by one at most.
            if (currentPlanet > unlockedPlanets && Common.starsCollected >= currentPlanet * Common.UNLOCKWORLDSTARS)
            {
                int durationScale = 10;
                // durationScale stretches every timing tenfold: the overlay waits 5 units, grows
                // to 1.2 over 2, then shrinks to nothing over 8, with sine easing over the two
                // scale steps.
                Sequence sq = new Sequence(new DelayTime(0.5f * durationScale),
                                            new EaseSineOut(
                                                new Sequence(new ScaleTo(0.2f * durationScale, 1.2f), new ScaleTo(0.8f * durationScale, 0)
                                            )));


                ActionManager.Instance.AddAction(sq, lockedSprite[currentPlanet]);

                // The spin of 500 degrees starts at 7 units and lasts 10, so the overlay keeps
                // turning while it shrinks away.
                Sequence rotSq = new Sequence(new DelayTime(0.7f * durationScale),
                                                new EaseSineOut(new RotateBy(1f * durationScale, MathHelper.ToRadians(500f))));

                ActionManager.Instance.AddAction(rotSq, lockedSprite[currentPlanet]);

                // Keeps the count at or below MAX_WORLD.
                if (unlockedPlanets < Common.MAX_WORLD)
                    ++unlockedPlanets;

                // Passes the new count on straight away, before the unlock animation has finished.
                Common.DoSaveOpenWorldGame(unlockedPlanets);
                
            }
        }

        public void hideText()
        {
        }

        /// <summary>
        /// Steps one world back. With a non-null sender (the arrow button) it slides the pages
        /// itself and schedules the unlock after 3 units; moveToScene calls it with a null sender
        /// after starting the same slide, so only index, labels, background and decorations change
        /// here.
        /// </summary>
        void previousButton_Clicked(object sender, EventArgs e)
        {
            if (lockButton == false)
            {
                lockButton = true;
                if (sender != null)
                {
                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), planet[currentPlanet]);
                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), planet[currentPlanet - 1]);

                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), cloudsNode[currentPlanet]);
                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), cloudsNode[currentPlanet - 1]);

                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), cloudsNode2[currentPlanet]);
                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), cloudsNode2[currentPlanet - 1]);

                    // While the current world is at or beyond the open range the overlays slide
                    // too; worlds open at construction have none, hence the null checks.
                    if (currentPlanet + 1 > unlockedPlanets)
                    {
                        if (currentPlanet != 1 && lockedSprite[currentPlanet - 1] != null)
                            ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), lockedSprite[currentPlanet - 1]);

                        if (currentPlanet > 0 && lockedSprite[currentPlanet] != null)
                            ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), lockedSprite[currentPlanet]);
                    }

                    // Input reopens once the 3-unit slide has ended.
                    ActionManager.Instance.AddAction(new Sequence(new DelayTime(3), new CallFunc(unlockButton)), this);
                }

                // Keeps the index from going below 0.
                if (currentPlanet > 0)
                    --currentPlanet;
                // Only the buttons whose visibility can change when arriving from the right are
                // touched: reaching world 0 hides Previous, worlds 2 and 3 show Next again.
                switch (currentPlanet)
                {
                    case 0:
                        previousButton.Visible = false;

                        planetNameSpr.setSprite("1-Valley", "Content/Sprites/menu_buttons.xml");

                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[0].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;

                    case 1:
                        planetNameSpr.setSprite("2-Ice", "Content/Sprites/menu_buttons.xml");

                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[1].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;

                    case 2:

                        nextButton.Visible = true;

                        planetNameSpr.setSprite("3-Stars", "Content/Sprites/menu_buttons.xml");

                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[2].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;

                    case 3:

                        nextButton.Visible = true;

                        planetNameSpr.setSprite("4-Rocks", "Content/Sprites/menu_buttons.xml");

                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[3].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;

                    case 4:

                        nextButton.Visible = false;
                        planetNameSpr.setSprite("5-Cave", "Content/Sprites/menu_buttons.xml");
                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[4].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;
                }
                // Background names are 1-based, so world index 1 loads "gr2"; createDecorations
                // then rebuilds the new world's rings and runs the auto-unlock check.
                SetBackground(currentPlanet + 1);
                createDecorations();
            }
        }

        /// <summary>
        /// Paging entry that slides the pages itself and then calls the matching handler with a
        /// null sender to update index and labels. Ignored while locked and at either end of the
        /// world list.
        /// </summary>
        public void moveToScene(bool forward)
        {
            if (!lockButton)
                if (forward)
                {
                    if (currentPlanet + 1 < Common.MAX_WORLD)
                    {
                        // Only this path plays the page-change sound; the arrow-button handlers
                        // play none.
                        EngineManager.Instance.musicManager.PlaySoundEffect("menu_map_change_v1");
                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720, 0f)), planet[currentPlanet]);
                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720, 0f)), planet[currentPlanet + 1]);

                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720, 0f)), cloudsNode[currentPlanet]);
                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720, 0f)), cloudsNode[currentPlanet + 1]);

                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720, 0f)), cloudsNode2[currentPlanet]);
                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720, 0f)), cloudsNode2[currentPlanet + 1]);

                        // Overlays move only while the target world lies beyond the open range.
                        if (currentPlanet + 1 > unlockedPlanets)
                        {
                            ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720, 0f)), lockedSprite[currentPlanet + 1]);

                            if (lockedSprite[currentPlanet] != null)
                                ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720, 0)), lockedSprite[currentPlanet]);
                        }
                        // Must come after the moves above: the handler increments currentPlanet,
                        // while the moves index from the old value.
                        nextButton_Clicked(null, null);
                        // Input reopens after 3.5 units, half a unit after the 3-unit slide; the
                        // handler sets lockButton, but with a null sender schedules no unlock of
                        // its own.
                        ActionManager.Instance.AddAction(new Sequence(new DelayTime(3.5f), new CallFunc(unlockButton)), this);
                    }
                }
                else
                {
                    if (currentPlanet - 1 >= 0)
                    {
                        EngineManager.Instance.musicManager.PlaySoundEffect("menu_map_change_v1");

                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), planet[currentPlanet]);
                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), planet[currentPlanet - 1]);

                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), cloudsNode[currentPlanet]);
                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), cloudsNode[currentPlanet - 1]);

                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), cloudsNode2[currentPlanet]);
                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), cloudsNode2[currentPlanet - 1]);

                        if (currentPlanet + 1 > unlockedPlanets)
                        {
                            if (currentPlanet != 1 && lockedSprite[currentPlanet - 1] != null)
                                ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), lockedSprite[currentPlanet - 1]);

                            if (currentPlanet > 0 && lockedSprite[currentPlanet] != null)
                                ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(720, 0f)), lockedSprite[currentPlanet]);
                        }

                        // Decrements currentPlanet, so it runs after the moves that use the old
                        // index.
                        previousButton_Clicked(null, null);
                        ActionManager.Instance.AddAction(new Sequence(new DelayTime(3.5f), new CallFunc(unlockButton)), this);
                    }
                }
        }

        /// <summary>
        /// Called through CallFunc when an animation ends. Besides reopening input it zeroes the
        /// touch manager's press and release points and clears its valid flag, so the next gesture
        /// starts from a clean state.
        /// </summary>
        public void unlockButton()
        {
            lockButton = false;
            EngineManager.Instance.touchManager.clickPoint = Vector2.Zero;
            EngineManager.Instance.touchManager.releasedPoint = Vector2.Zero;
            EngineManager.Instance.touchManager.valid = false;
        }

        /// <summary>
        /// Mirror of previousButton_Clicked: steps one world forward, sliding the pages 720 units
        /// left itself only when sender is non-null.
        /// </summary>
        void nextButton_Clicked(object sender, EventArgs e)
        {
            if (lockButton == false)
            {
                lockButton = true;
                if (sender != null)
                {
                    // Uses currentPlanet + 1 before the increment below, so this branch expects a
                    // next world to exist.
                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720f, 0)), planet[currentPlanet]);
                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720f, 0)), planet[currentPlanet + 1]);

                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720f, 0)), cloudsNode[currentPlanet]);
                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720f, 0)), cloudsNode[currentPlanet + 1]);

                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720f, 0)), cloudsNode2[currentPlanet]);
                    ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720f, 0)), cloudsNode2[currentPlanet + 1]);


                    if (currentPlanet + 1 > unlockedPlanets && lockedSprite[currentPlanet + 1] != null)
                    {
                        ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720f, 0)), lockedSprite[currentPlanet + 1]);
                        if (currentPlanet > 0 && lockedSprite[currentPlanet] != null)
                            ActionManager.Instance.AddAction(new MoveBy(3, new Vector2(-720f, 0)), lockedSprite[currentPlanet]);
                    }

                    ActionManager.Instance.AddAction(new Sequence(new DelayTime(3), new CallFunc(unlockButton)), this);
                }

                // Keeps the index at or below the last world.
                if (currentPlanet < Common.MAX_WORLD - 1)
                    ++currentPlanet;
                
                // Arriving from the left, world 1 shows Previous and world 4 hides Next; worlds 2
                // and 3 leave both buttons as they are.
                switch (currentPlanet)
                {
                    case 0:
                        previousButton.Visible = false;

                        planetNameSpr.setSprite("1-Valley", "Content/Sprites/menu_buttons.xml");


                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[0].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;

                    case 1:

                        previousButton.Visible = true;

                        planetNameSpr.setSprite("2-Ice", "Content/Sprites/menu_buttons.xml");

                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[1].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;
                    case 2:

                        planetNameSpr.setSprite("3-Stars", "Content/Sprites/menu_buttons.xml");

                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[2].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;

                    case 3:

                        planetNameSpr.setSprite("4-Rocks", "Content/Sprites/menu_buttons.xml");


                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[3].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;
                    case 4:
                        nextButton.Visible = false;

                        planetNameSpr.setSprite("5-Cave", "Content/Sprites/menu_buttons.xml");

                        foreach (Button btn in indicators)
                        {
                            btn.setSprite("page2", "Content/Sprites/menu_buttons.xml");
                        }
                        indicators[4].setSprite("page1", "Content/Sprites/menu_buttons.xml");
                        break;
                }
                SetBackground(currentPlanet + 1);
                createDecorations();
            }
        }

        /// <summary>
        /// Runs the auto-unlock check and rebuilds only the current world's decorations; other
        /// worlds keep their sprites. An index outside 0 to 4 clears every ring instead.
        /// </summary>
        private void createDecorations()
        {
            switch (currentPlanet)
            {
                case 0:
                    checkIfUnlocked();
                    createClouds(0);
                    break;

                case 1:
                    checkIfUnlocked();
                    createClouds(1);
                    break;

                case 2:
                    checkIfUnlocked();
                    createSpace();
                    break;

                case 3:
                    checkIfUnlocked();
                    createRocks();
                    break;

                case 4:
                    checkIfUnlocked();
                    createClouds(4);
                    break;

                default:
                    for (int i = 0; i < MAX_WORLDS; i++)
                    {
                        cloudsNode[i].RemoveAllChildren();
                        cloudsNode2[i].RemoveAllChildren();
                    }
                    break;
            }
        }

        /// <summary>
        /// sceneNr is 1-based. Each background quarter keeps its place while its image changes; the
        /// foreach cast holds because the constructor adds only sprites to the background.
        /// </summary>
        public void SetBackground(int sceneNr)
        {
            foreach (Sprite child in background.Children)
            {
                child.setSpriteInPosition(string.Format("gr{0}", sceneNr), "Content\\Sprites\\menu_buttons.xml");
            }
        }

        /// <summary>
        /// Fills slots 0 to 7 on the front ring and 8 to 15 on the back ring of world 4 with the
        /// element sprites, laid out as in createRocks but with the first four front sprites at
        /// depth 1.
        /// </summary>
        private void createJaskinia()
        {
            // Clearing first replaces whatever sprites the rings already hold.
            cloudsNode[4].RemoveAllChildren();
            cloudsNode2[4].RemoveAllChildren();

            clouds[4, 0] = new Sprite("element01", "Content/Sprites/menu_buttons.xml");
            clouds[4, 0].Position = new Vector2(0, 180);
            clouds[4, 0].zOrder = 1f;
            cloudsNode[4].AddChild(clouds[4, 0]);

            clouds[4, 1] = new Sprite("element02", "Content/Sprites/menu_buttons.xml");
            clouds[4, 1].Position = new Vector2(-150, 0);
            clouds[4, 1].zOrder = 1f;
            cloudsNode[4].AddChild(clouds[4, 1]);

            clouds[4, 2] = new Sprite("element03", "Content/Sprites/menu_buttons.xml");
            clouds[4, 2].Position = new Vector2(-156, 120);
            clouds[4, 2].Rotation = MathHelper.ToRadians(-90f);
            clouds[4, 2].zOrder = 1f;
            cloudsNode[4].AddChild(clouds[4, 2]);

            clouds[4, 3] = new Sprite("element04", "Content/Sprites/menu_buttons.xml");
            clouds[4, 3].Position = new Vector2(150, 150);
            clouds[4, 3].zOrder = 1f;
            cloudsNode[4].AddChild(clouds[4, 3]);

            clouds[4, 4] = new Sprite("element05", "Content/Sprites/menu_buttons.xml");
            clouds[4, 4].Position = new Vector2(180, -60);
            clouds[4, 4].zOrder = 0.7f;
            cloudsNode[4].AddChild(clouds[4, 4]);

            clouds[4, 5] = new Sprite("element06", "Content/Sprites/menu_buttons.xml");
            clouds[4, 5].Position = new Vector2(-150, -150);
            clouds[4, 5].zOrder = 0.7f;
            cloudsNode[4].AddChild(clouds[4, 5]);

            clouds[4, 6] = new Sprite("element07", "Content/Sprites/menu_buttons.xml");
            clouds[4, 6].Position = new Vector2(165, 60);
            clouds[4, 6].Rotation = MathHelper.ToRadians(-40f);
            clouds[4, 6].zOrder = 0.7f;
            cloudsNode[4].AddChild(clouds[4, 6]);

            clouds[4, 7] = new Sprite("element08", "Content/Sprites/menu_buttons.xml");
            clouds[4, 7].Position = new Vector2(0, -180);
            clouds[4, 7].zOrder = 0.7f;
            cloudsNode[4].AddChild(clouds[4, 7]);

            clouds[4, 8] = new Sprite("element01", "Content/Sprites/menu_buttons.xml");
            clouds[4, 8].Position = new Vector2(-150, 85.5f);
            clouds[4, 8].zOrder = 0.7f;
            cloudsNode2[4].AddChild(clouds[4, 8]);

            clouds[4, 9] = new Sprite("element02", "Content/Sprites/menu_buttons.xml");
            clouds[4, 9].Position = new Vector2(156, 120);
            clouds[4, 9].zOrder = 0.7f;
            cloudsNode2[4].AddChild(clouds[4, 9]);

            clouds[4, 10] = new Sprite("element03", "Content/Sprites/menu_buttons.xml");
            clouds[4, 10].Position = new Vector2(-120, -142.5f);
            clouds[4, 10].zOrder = 0.7f;
            cloudsNode2[4].AddChild(clouds[4, 10]);

            clouds[4, 11] = new Sprite("element04", "Content/Sprites/menu_buttons.xml");
            clouds[4, 11].Position = new Vector2(195, -30);
            clouds[4, 11].zOrder = 0.7f;
            cloudsNode2[4].AddChild(clouds[4, 11]);

            clouds[4, 12] = new Sprite("element05", "Content/Sprites/menu_buttons.xml");
            clouds[4, 12].Position = new Vector2(156, -120);
            clouds[4, 12].zOrder = 0.7f;
            cloudsNode2[4].AddChild(clouds[4, 12]);

            clouds[4, 13] = new Sprite("element06", "Content/Sprites/menu_buttons.xml");
            clouds[4, 13].Position = new Vector2(-195, -30);
            clouds[4, 13].zOrder = 0.7f;
            cloudsNode2[4].AddChild(clouds[4, 13]);

            clouds[4, 14] = new Sprite("element07", "Content/Sprites/menu_buttons.xml");
            clouds[4, 14].Position = new Vector2(165, 60);
            clouds[4, 14].zOrder = 0.7f;
            cloudsNode2[4].AddChild(clouds[4, 14]);

            clouds[4, 15] = new Sprite("element08", "Content/Sprites/menu_buttons.xml");
            clouds[4, 15].Position = new Vector2(150, 150);
            clouds[4, 15].zOrder = 0.7f;
            cloudsNode2[4].AddChild(clouds[4, 15]);
        }

        /// <summary>
        /// Rebuilds world 3's rings: eight element sprites on the front ring, four at depth 0.9 and
        /// four at 0.7, and eight on the back ring. Positions are offsets from the ring's centre,
        /// so the sprites turn with the node.
        /// </summary>
        private void createRocks()
        {
            cloudsNode[3].RemoveAllChildren();
            cloudsNode2[3].RemoveAllChildren();

            clouds[3, 0] = new Sprite("element01", "Content/Sprites/menu_buttons.xml");
            clouds[3, 0].Position = new Vector2(0, 180);
            clouds[3, 0].zOrder = 0.9f;
            cloudsNode[3].AddChild(clouds[3, 0]);

            clouds[3, 1] = new Sprite("element02", "Content/Sprites/menu_buttons.xml");
            clouds[3, 1].Position = new Vector2(-150, 0);
            clouds[3, 1].zOrder = 0.9f;
            cloudsNode[3].AddChild(clouds[3, 1]);

            clouds[3, 2] = new Sprite("element03", "Content/Sprites/menu_buttons.xml");
            clouds[3, 2].Position = new Vector2(-156, 120);
            // Fixed tilt relative to the ring, added to the ring's own spin.
            clouds[3, 2].Rotation = MathHelper.ToRadians(-90f);
            clouds[3, 2].zOrder = 0.9f;
            cloudsNode[3].AddChild(clouds[3, 2]);

            clouds[3, 3] = new Sprite("element04", "Content/Sprites/menu_buttons.xml");
            clouds[3, 3].Position = new Vector2(150, 150);
            clouds[3, 3].zOrder = 0.9f;
            cloudsNode[3].AddChild(clouds[3, 3]);

            clouds[3, 4] = new Sprite("element05", "Content/Sprites/menu_buttons.xml");
            clouds[3, 4].Position = new Vector2(180, -60);
            clouds[3, 4].zOrder = 0.7f;
            cloudsNode[3].AddChild(clouds[3, 4]);

            clouds[3, 5] = new Sprite("element06", "Content/Sprites/menu_buttons.xml");
            clouds[3, 5].Position = new Vector2(-150, -150);
            clouds[3, 5].zOrder = 0.7f;
            cloudsNode[3].AddChild(clouds[3, 5]);

            clouds[3, 6] = new Sprite("element07", "Content/Sprites/menu_buttons.xml");
            clouds[3, 6].Position = new Vector2(165, 60);
            clouds[3, 6].Rotation = MathHelper.ToRadians(-40f);
            clouds[3, 6].zOrder = 0.7f;
            cloudsNode[3].AddChild(clouds[3, 6]);

            clouds[3, 7] = new Sprite("element08", "Content/Sprites/menu_buttons.xml");
            clouds[3, 7].Position = new Vector2(0, -180);
            clouds[3, 7].zOrder = 0.7f;
            cloudsNode[3].AddChild(clouds[3, 7]);

            clouds[3, 8] = new Sprite("element01", "Content/Sprites/menu_buttons.xml");
            clouds[3, 8].Position = new Vector2(-150, 85.5f);
            clouds[3, 8].zOrder = 0.7f;
            cloudsNode2[3].AddChild(clouds[3, 8]);

            clouds[3, 9] = new Sprite("element02", "Content/Sprites/menu_buttons.xml");
            clouds[3, 9].Position = new Vector2(156, 120);
            clouds[3, 9].zOrder = 0.7f;
            cloudsNode2[3].AddChild(clouds[3, 9]);

            clouds[3, 10] = new Sprite("element03", "Content/Sprites/menu_buttons.xml");
            clouds[3, 10].Position = new Vector2(-120, -142.5f);
            clouds[3, 10].zOrder = 0.7f;
            cloudsNode2[3].AddChild(clouds[3, 10]);

            clouds[3, 11] = new Sprite("element04", "Content/Sprites/menu_buttons.xml");
            clouds[3, 11].Position = new Vector2(195, -30);
            clouds[3, 11].zOrder = 0.7f;
            cloudsNode2[3].AddChild(clouds[3, 11]);

            clouds[3, 12] = new Sprite("element05", "Content/Sprites/menu_buttons.xml");
            clouds[3, 12].Position = new Vector2(156, -120);
            clouds[3, 12].zOrder = 0.7f;
            cloudsNode2[3].AddChild(clouds[3, 12]);

            clouds[3, 13] = new Sprite("element06", "Content/Sprites/menu_buttons.xml");
            clouds[3, 13].Position = new Vector2(-195, -30);
            clouds[3, 13].zOrder = 0.7f;
            cloudsNode2[3].AddChild(clouds[3, 13]);

            clouds[3, 14] = new Sprite("element07", "Content/Sprites/menu_buttons.xml");
            clouds[3, 14].Position = new Vector2(165, 60);
            clouds[3, 14].zOrder = 0.7f;
            cloudsNode2[3].AddChild(clouds[3, 14]);

            clouds[3, 15] = new Sprite("element08", "Content/Sprites/menu_buttons.xml");
            clouds[3, 15].Position = new Vector2(150, 150);
            clouds[3, 15].zOrder = 0.7f;
            cloudsNode2[3].AddChild(clouds[3, 15]);
        }

        /// <summary>
        /// Rebuilds world 2's rings with eight "b" sprites on the front ring and six "a" sprites on
        /// the back ring, leaving slots 14 to 19 empty for this world.
        /// </summary>
        private void createSpace()
        {
            cloudsNode[2].RemoveAllChildren();
            cloudsNode2[2].RemoveAllChildren();


            clouds[2, 0] = new Sprite("b001", "Content/Sprites/menu_buttons.xml");
            clouds[2, 0].Position = new Vector2(0, 180);
            clouds[2, 0].Tag = 101;
            clouds[2, 0].zOrder = 0.9f;
            cloudsNode[2].AddChild(clouds[2, 0]);

            clouds[2, 1] = new Sprite("b002", "Content/Sprites/menu_buttons.xml");
            clouds[2, 1].Position = new Vector2(-150, 0);
            clouds[2, 1].zOrder = 0.9f;

            cloudsNode[2].AddChild(clouds[2, 1]);

            clouds[2, 2] = new Sprite("b003", "Content/Sprites/menu_buttons.xml");
            clouds[2, 2].Position = new Vector2(-156, 120);
            clouds[2, 2].zOrder = 0.9f;

            cloudsNode[2].AddChild(clouds[2, 2]);

            clouds[2, 3] = new Sprite("b004", "Content/Sprites/menu_buttons.xml");
            clouds[2, 3].Position = new Vector2(0, -180);
            clouds[2, 3].zOrder = 0.9f;

            cloudsNode[2].AddChild(clouds[2, 3]);

            clouds[2, 4] = new Sprite("b005", "Content/Sprites/menu_buttons.xml");
            clouds[2, 4].Position = new Vector2(180, -60);
            clouds[2, 4].zOrder = 0.7f;
            cloudsNode[2].AddChild(clouds[2, 4]);

            clouds[2, 5] = new Sprite("b006", "Content/Sprites/menu_buttons.xml");
            clouds[2, 5].Position = new Vector2(-150, -150);
            clouds[2, 5].zOrder = 0.7f;
            cloudsNode[2].AddChild(clouds[2, 5]);

            clouds[2, 6] = new Sprite("b007", "Content/Sprites/menu_buttons.xml");
            clouds[2, 6].Position = new Vector2(165, 60);
            clouds[2, 6].zOrder = 0.7f;
            cloudsNode[2].AddChild(clouds[2, 6]);

            clouds[2, 7] = new Sprite("b008", "Content/Sprites/menu_buttons.xml");
            clouds[2, 7].Position = new Vector2(15, -180);
            clouds[2, 7].zOrder = 0.7f;
            cloudsNode[2].AddChild(clouds[2, 7]);

            clouds[2, 8] = new Sprite("a001", "Content/Sprites/menu_buttons.xml");
            clouds[2, 8].Position = new Vector2(-150, 85.5f);
            clouds[2, 8].zOrder = 0.7f;
            cloudsNode2[2].AddChild(clouds[2, 8]);

            clouds[2, 9] = new Sprite("a002", "Content/Sprites/menu_buttons.xml");
            clouds[2, 9].Position = new Vector2(156, 120);
            clouds[2, 9].zOrder = 0.7f;
            cloudsNode2[2].AddChild(clouds[2, 9]);

            clouds[2, 10] = new Sprite("a003", "Content/Sprites/menu_buttons.xml");
            clouds[2, 10].Position = new Vector2(-120, -142.5f);
            clouds[2, 10].zOrder = 0.7f;
            cloudsNode2[2].AddChild(clouds[2, 10]);

            clouds[2, 11] = new Sprite("a004", "Content/Sprites/menu_buttons.xml");
            clouds[2, 11].Position = new Vector2(195, -30);
            clouds[2, 11].zOrder = 0.7f;
            cloudsNode2[2].AddChild(clouds[2, 11]);

            clouds[2, 12] = new Sprite("a005", "Content/Sprites/menu_buttons.xml");
            clouds[2, 12].Position = new Vector2(156, -120);
            clouds[2, 12].zOrder = 0.7f;
            cloudsNode2[2].AddChild(clouds[2, 12]);

            clouds[2, 13] = new Sprite("a006", "Content/Sprites/menu_buttons.xml");
            clouds[2, 13].Position = new Vector2(-195, -30);
            clouds[2, 13].zOrder = 0.7f;
            cloudsNode2[2].AddChild(clouds[2, 13]);
        }

        /// <summary>
        /// Rebuilds the eight cloud sprites for worldIndex, four on each layer. Clearing first keeps
        /// repeated paging from piling up sprites.
        /// </summary>
        private void createClouds(int worldIndex)
        {
            // Slots 0 to 3 go on the front ring at depth 0.9 and slots 4 to 7 on the back ring at
            // 0.7, at fixed offsets from the ring's centre.
            cloudsNode[worldIndex].RemoveAllChildren();
            cloudsNode2[worldIndex].RemoveAllChildren();

            clouds[worldIndex, 0] = new Sprite("cloud5", "Content/Sprites/menu_buttons.xml");
            clouds[worldIndex, 0].Position = new Vector2(186, -105);
            clouds[worldIndex, 0].zOrder = 0.9f;
            cloudsNode[worldIndex].AddChild(clouds[worldIndex, 0]);

            clouds[worldIndex, 1] = new Sprite("cloud6", "Content/Sprites/menu_buttons.xml");
            clouds[worldIndex, 1].Position = new Vector2(-105, -204);
            clouds[worldIndex, 1].zOrder = 0.9f;
            cloudsNode[worldIndex].AddChild(clouds[worldIndex, 1]);

            clouds[worldIndex, 2] = new Sprite("cloud7", "Content/Sprites/menu_buttons.xml");
            clouds[worldIndex, 2].Position = new Vector2(-60, 180);
            clouds[worldIndex, 2].zOrder = 0.9f;
            cloudsNode[worldIndex].AddChild(clouds[worldIndex, 2]);

            clouds[worldIndex, 3] = new Sprite("cloud8", "Content/Sprites/menu_buttons.xml");
            clouds[worldIndex, 3].Position = new Vector2(112.5f, 195);
            clouds[worldIndex, 3].zOrder = 0.9f;
            cloudsNode[worldIndex].AddChild(clouds[worldIndex, 3]);

            clouds[worldIndex, 4] = new Sprite("cloud1", "Content/Sprites/menu_buttons.xml");
            clouds[worldIndex, 4].Position = new Vector2(-195, 115.5f);
            clouds[worldIndex, 4].zOrder = 0.7f;
            cloudsNode2[worldIndex].AddChild(clouds[worldIndex, 4]);

            clouds[worldIndex, 5] = new Sprite("cloud2", "Content/Sprites/menu_buttons.xml");
            clouds[worldIndex, 5].Position = new Vector2(-120, -142.5f);
            clouds[worldIndex, 5].zOrder = 0.7f;
            cloudsNode2[worldIndex].AddChild(clouds[worldIndex, 5]);

            clouds[worldIndex, 6] = new Sprite("cloud3", "Content/Sprites/menu_buttons.xml");
            clouds[worldIndex, 6].Position = new Vector2(156, 120);
            clouds[worldIndex, 6].zOrder = 0.7f;
            cloudsNode2[worldIndex].AddChild(clouds[worldIndex, 6]);

            clouds[worldIndex, 7] = new Sprite("cloud4", "Content/Sprites/menu_buttons.xml");
            clouds[worldIndex, 7].Position = new Vector2(195, -30);
            clouds[worldIndex, 7].zOrder = 0.7f;
            cloudsNode2[worldIndex].AddChild(clouds[worldIndex, 7]);

            // World 4 reuses the cloud set, with its four back-ring clouds tinted by a darker,
            // partly transparent colour.
            if (worldIndex == 4)
                for (int n = 4; n < 8; n++)
                    clouds[worldIndex, n].Color = new Color(120, 122, 120, 120);
        }


        /// <summary>
        /// Both fades count fadeOut up by 0.075 per draw, so each lasts 14 draws (0.075 × 14 =
        /// 1.05, the first value above 1). The rings are never added as children of the scene, so
        /// they are drawn here by hand before base.onDraw.
        /// </summary>
        public override void onDraw(GameTime gameTime)
        {
            if (ScreenState == ScreenState.TransitionOff)
            {
                fadeOut += 0.075f;

                // Each draw multiplies the current colour by (1 − fadeOut), so darkening
                // compounds: after two draws about 0.925 × 0.85 ≈ 0.79 of the start remains.
                Color = new Color((byte)(Color.R * (1f - fadeOut)), (byte)(Color.G * (1f - fadeOut)), (byte)(Color.B * (1f - fadeOut)), Color.A);
                for (int i = 0; i < MAX_WORLDS; i++)
                {
                    // The rings and background get the fading colour explicitly, as the rings sit
                    // outside the scene's children.
                    cloudsNode[i].setColor(Color);
                    cloudsNode2[i].setColor(Color);
                }
                this.setColor(Color);

                background.setColor(Color);

                // The fade-out ends by opening a new copy of this scene on the first world.
                if (fadeOut > 1f)
                    EngineManager.windowStack.ReplaceScene(new SubMenuScene(0));
            }

            if (ScreenState == ScreenState.TransitionOn)
            {
                fadeOut += 0.075f;

                // Draws the fade texture over the whole window with every channel at 255 × (1 −
                // fadeOut), at layer depth 1, fading as fadeOut grows.
                EngineManager.Instance.spriteBatch.Draw(fadeTex, EngineManager.Instance.windowSize, null, new Color((byte)(255f * (1f - fadeOut)), (byte)(255f * (1f - fadeOut)), (byte)(255f * (1f - fadeOut)), (byte)(255f * (1f - fadeOut))), 0f, Vector2.Zero, SpriteEffects.None, 1f);
                if (fadeOut > 1f)
                {
                    // Reset so a later fade starts from zero, and full colour is restored.
                    fadeOut = 0f;
                    Color = Color.White;
                    ScreenState = ScreenState.Active;
                }
            }

            for (int g = 0; g < MAX_WORLDS; g++)
            {
                cloudsNode[g].onDraw(gameTime);
                cloudsNode2[g].onDraw(gameTime);
            }


            base.onDraw(gameTime);
        }

        public override void onUpdate(GameTime gameTime)
        {
            // The hardware Back button returns to the main menu, skipping the lockButton check
            // just as the on-screen back button does.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                EngineManager.windowStack.ReplaceScene(new MenuScene());
            }

            base.onUpdate(gameTime);
        }
    }
}
