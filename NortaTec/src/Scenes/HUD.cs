/*
 * Runs the on-screen layer that sits above a level. It builds the top-corner pause and restart
 * buttons, or a single back button on credits levels, along with the level and score labels, the
 * three-star indicator, and four overlays: the in-game menu, the tutorial, a yes/no confirmation
 * box and the end-of-level summary. Four public flags record which overlay is open, and onDraw
 * checks them in a fixed order so that only one button group takes input per frame. The
 * confirmation box records in fromWhere which button opened it, and yes_Clicked reads that record
 * to choose its action. Animations and delayed callbacks all go through the ActionManager
 * singleton, keyed by target node.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NortaTec.GUI;
using NortaTec.Base;
using NortaTec.Actions;
using NortaTec.Achievments;
using System.Globalization;
using NortaTec.Strings;

namespace NortaTec.Scenes
{
    /// <summary>
    /// A full-screen Window whose enumerator walks its Children, so a foreach over the HUD visits
    /// every node added to it.
    /// </summary>
    public class HUD : Window, System.Collections.IEnumerable
    {
        #region Fields

        private Button pauseButton, restartButton;
        /// <summary>
        /// Records which button opened the confirmation box. Restart sets index 0, next sets 1 and
        /// level select sets 2. yes_Clicked tests them in that order, and every close of the box
        /// clears all four entries.
        /// </summary>
        private bool[] fromWhere;
        private Sprite pandaBodySprite, pandaHeadSprite, leftFingerSprite,rightFingerSprite;
        private Button tut;

        /// <summary>
        /// The overlay state flags. onDraw routes input by the first one that is true, in this
        /// order: menu, summary, tutorial, then confirmation.
        /// </summary>
        public bool showedInGameMenu, summaryShowed, tutorialShowed, showedAreYouSure;
        private GameNode gameNode;

        private StaticText summaryText, summaryScoreText;

        private Sprite tiltSprite, touchSprite;

        public StaticText levelLabel, scoreLabel;
        public StaticText debugText;

        /// <summary>
        /// Static, so the touch/tilt choice is shared by every HUD instance. true means touch
        /// control and false means tilt. It is reloaded from the saved options whenever the menu or
        /// tutorial is built, and controlButton_Clicked flips it.
        /// </summary>
        private static bool touch = true;
        /// <summary>
        /// The running total shown during the summary. showPopup sets it to 700 per star, and
        /// summaryTime adds the time-bonus increments on top.
        /// </summary>
        private int levelScore;

        #region Summary
        private Button back;

        private Sprite backgroundNode1, backgroundNode2;

        private Sprite playTexture;
        private Button nextButton;
        private Sprite nextLevelTexture;

        private Button controlButton,playButton,backButton;
        private Sprite backTexture;
        private Button restartButton2;

        private StaticText tutorialText;

        private Node backgroundNode, messageBoxNode;

        private Button yes, no;
        private Sprite bgNode_1, bgNode_2;
        private StaticText yesText, noText, progressLostText;
        /// <summary>
        /// Kept so that startTutorialTiltControl can remove exactly these two finger animations.
        /// </summary>
        private RepeatForever rightFingerSeq, leftFingerSeq;

        /// <summary>
        /// The level time copied from gameNode.Time when the summary opens. The time-bonus target
        /// is 3000 / time.
        /// </summary>
        private float time;
        private Sprite medal;
        /// <summary>
        /// The time-bonus counter and its increment. The step is one twentieth of the 3000 / time
        /// target, so the count reaches the target in about twenty steps.
        /// </summary>
        private float timeSprCurrentTime, timeSumaryStep;
        /// <summary>
        /// score is the container of the three star sprites and is rebuilt on every onUpdateScore.
        /// oldScore holds the filled count from the previous update, so only newly filled stars get
        /// the pop animation.
        /// </summary>
        private Node score;
        private int oldScore;
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// gameNode is assigned before onUpdateScore and initLabels because both read from it.
        /// Setting ScreenState to TransitionOn starts the fade in onDraw, and that fade ends in
        /// onEnterTransitionDidFinish. On credits levels pauseButton and restartButton stay null,
        /// so the code that touches them checks the level name first.
        /// </summary>
        public HUD(GameNode node) : base(Vector2.Zero, EngineManager.Instance.windowWidthHeight, NortaTec.GUI.FILL_TYPE.FILL_SCREEN)
        {
            fromWhere = new bool[4];
            for (int i = 0; i < 4; i++)
                fromWhere[i] = false;

            gameNode = node;
            this.zOrder = 0.09f;
            // With zero stars this builds the three empty star slots. It also runs the achievement
            // check against Common.starsCollected alone.
            this.onUpdateScore(0);
            ScreenState = ScreenState.TransitionOn;
            initLabels();
        
            // The labels stay hidden until onEnterTransitionDidFinish shows them and starts their
            // fade.
            levelLabel.Visible = false;
            scoreLabel.Visible = false;

            // A level counts as a credits level whenever its name contains the substring
            // "credits".
            if (!gameNode.levelName.Contains("credits"))
            {
                pauseButton = new Button(new Vector2(10,10));
                pauseButton.Tag = 102;
                pauseButton.setAnchor(new Vector2(0.5f,0.5f));
                pauseButton.setSprite("menu_hud", "Content/Sprites/menu_buttons.xml");
                pauseButton.Position = new Vector2(30, 30);
                pauseButton.Clicked += new OnClickEventHandler(pauseButton_Clicked);
                pauseButton.isControl = true;
                AddChild(pauseButton,0.1f);

                // The constructor position is replaced two lines later. The final placement is
                // (width - 30, 30), which mirrors the pause button's (30, 30).
                restartButton = new Button(new Vector2(EngineManager.Instance.windowWidthHeight.X - 10 - 30, 10));
                restartButton.setAnchor(new Vector2(0.5f, 0.5f));
                restartButton.setSprite("reset", "Content/Sprites/menu_buttons.xml");
                restartButton.Position = new Vector2(EngineManager.Instance.windowWidthHeight.X - 30, 30);
                restartButton.Clicked += new OnClickEventHandler(restartButton_Clicked);
                restartButton.isControl = true;
                AddChild(restartButton,0.1f);
            }
            else
            {
                back = new Button(new Vector2(30, 30));
                back.setAnchor(new Vector2(0.5f, 0.5f));
                back.setSprite("back", "Content/Sprites/menu_buttons.xml");
                back.Clicked += new OnClickEventHandler(back_Clicked);
                back.Position = new Vector2(30, 30);
                addControl(back);
            }
            initDebugText();
        }

        /// <summary>
        /// The TransitionOff guard lets only the first click act, so repeated clicks during the
        /// transition cannot replace the scene twice. The handler saves option 3 with the current
        /// score and swaps in SettingsScene. showInGameMenu also calls it with null arguments on
        /// credits levels.
        /// </summary>
        public void back_Clicked(object sender, EventArgs e)
        {
            if (ScreenState != ScreenState.TransitionOff)
            {
                ScreenState = ScreenState.TransitionOff;
                Common.DoSaveGameOptions(3, gameNode.Score);
                EngineManager.windowStack.ReplaceScene(new SettingsScene());
            }
        }

        #endregion

        #region Methods
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Children is cast to IEnumerable<Node> to reach its generic enumerator, which is
            // returned as the non-generic IEnumerator.
            return ((IEnumerable<Node>)Children).GetEnumerator();
        }

        /// <summary>
        /// Looks up this level's saved score in a flat array indexed by CURRENT_WORLD * MAX_LEVELS
        /// + currentLevel - 1, which treats currentLevel as 1-based: world 0, level 1 maps to index
        /// 0. A stored value of 1 is displayed as 0.
        /// </summary>
        private void initLabels()
        {
            int score = Common.savedGameTEMP.scores[Common.CURRENT_WORLD*Common.MAX_LEVELS + gameNode.currentLevel - 1];
            if (score == 1)
                score = 0;

			// The labels sit 45 px above the window bottom, or 50 px when the current culture is
			// Polish.
			int bottomOffset = 45;

			if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("pl"))
				bottomOffset = 50;

            levelLabel = new StaticText(new Vector2(30, EngineManager.Instance.windowWidthHeight.Y - bottomOffset), new Vector2(0, 0));
            levelLabel.Visible = false;
            levelLabel.setAnchor(new Vector2(0.0f, 0.5f));
            // Displays the world and level joined by a dash, for example "2-5".
            levelLabel.Text = String.Format("{0}-{1}", gameNode.currentWorld, gameNode.currentLevel);
            levelLabel.Color = Color.White;
            levelLabel.zOrder = 1;
            levelLabel.setScale(0.4f);
            addControl(levelLabel);

            scoreLabel = new StaticText(new Vector2(280, EngineManager.Instance.windowWidthHeight.Y - bottomOffset), new Vector2(0, 0));
            scoreLabel.Visible = false;
			scoreLabel.setAnchor(new Vector2(0.0f, 0.5f));
			scoreLabel.Text = String.Format(Strings.Strings.Score + ": {0}", score);
            scoreLabel.Color = Color.White;
            scoreLabel.zOrder = 1;
            scoreLabel.setScale(0.4f);
            addControl(scoreLabel);
        }

        /// <summary>
        /// Builds a hidden magenta label that starts at "Debug:0". It is public so that other code
        /// can set its text and make it visible.
        /// </summary>
        private void initDebugText()
        {
            debugText = new StaticText(new Vector2(0, 45), new Vector2(0, 0));
            debugText.anchor = new Vector2(0.0f, 0.5f);
            debugText.Text = String.Format("Debug:{0}", 0f);
            debugText.Color = Color.Magenta;
            debugText.zOrder = 1;
            debugText.setScale(0.4f);
            debugText.Visible = false;
            addControl(debugText);
        }
        
        /// <summary>
        /// This handler is wired to both the top restart button and the summary's restartButton2.
        /// During play it asks for confirmation and marks fromWhere[0]. Once the summary is
        /// showing, it restarts the level directly.
        /// </summary>
        private void restartButton_Clicked(object sender, EventArgs e)
        {
            if (!summaryShowed)
            {
                createMessageBox();
                fromWhere[0] = true;
            }
            else
            {
                gameNode.restartLevel();
            }
        }

        private void pauseButton_Clicked(object sender, EventArgs e)
        {
            showInGameMenu();
        }

        /// <summary>
        /// Only one group of buttons gets onHandleInput each frame, chosen by the first true flag.
        /// That keeps the buttons of any overlay not on top from reacting. The summary texts are
        /// drawn here explicitly before the fade overlay and the base draw.
        /// </summary>
        public override void onDraw(GameTime gameTime)
        {
            if (showedInGameMenu)
            {
                playButton.onHandleInput(gameTime);
                backButton.onHandleInput(gameTime);
                nextButton.onHandleInput(gameTime);
                controlButton.onHandleInput(gameTime);
            }
            else
			if (summaryShowed)
			{

				summaryText.onDraw(gameTime);
				summaryScoreText.onDraw(gameTime);

				nextButton.onHandleInput(gameTime);
				backButton.onHandleInput(gameTime);
				restartButton2.onHandleInput(gameTime);
			}
			else
				if (tutorialShowed)
					{
						controlButton.onHandleInput(gameTime);
						playButton.onHandleInput(gameTime);
						tutorialText.onDraw(gameTime);
					}
					else
						if (showedAreYouSure)
						{
							yes.onHandleInput(gameTime);
							no.onHandleInput(gameTime);
						}
						else
							if (!gameNode.levelName.Contains("credits"))
							{
								restartButton.onHandleInput(gameTime);
								pauseButton.onHandleInput(gameTime);
							}


            // fadeOut grows by 0.075 per draw, and every channel of the oversized overlay is 255 ×
            // (1 - fadeOut). The first frame gives 235, and the fourteenth frame gives fadeOut
            // 1.05, which draws 0 and passes the > 1 test.
            if (ScreenState == ScreenState.TransitionOn)
            {
                // Fade Screen Out
                fadeOut += .075f;
                Rectangle rect = new Rectangle(-240, -400, 960, 1600);
                EngineManager.Instance.spriteBatch.Draw(fadeTex,rect,null,new Color((byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut)), (byte)(255 * MathHelper.Max(0, 1 - fadeOut))),0,Vector2.Zero,SpriteEffects.None,1);

                // If fade complete, Game's Screen State resets to Active
                if (fadeOut > 1)
                {
                    // Resetting fadeOut and switching to Active makes onEnterTransitionDidFinish
                    // run exactly once per transition.
                    fadeOut = 0;
                    Color = Color.White;
                    ScreenState = ScreenState.Active;
                    onEnterTransitionDidFinish();
                }
            }
            base.onDraw(gameTime);
        }
        /// <summary>
        /// On credits levels this leaves through back_Clicked instead of opening the menu.
        /// Otherwise the menu opens only if it is not already open and the game is not over. The
        /// touch manager's click and release points are zeroed before the menu buttons are built.
        /// The label fade actions are stopped and the labels reset to opaque white so they stay
        /// visible behind the menu.
        /// </summary>
        public void showInGameMenu()
        {
            if (gameNode.levelName.Contains("credits"))
            {
                this.back_Clicked(null, null);
            }
            else
                if (!showedInGameMenu && gameNode.state != Common.GameState.GameOver)
                {
                    EngineManager.Instance.touchManager.clickPoint = Vector2.Zero;
                    EngineManager.Instance.touchManager.releasedPoint = Vector2.Zero;
                    createInGameMenu();
                    gameNode.TogglePause();
                    ActionManager.Instance.RemoveAllActionsForTarget(levelLabel);
                    ActionManager.Instance.RemoveAllActionsForTarget(scoreLabel);
                    levelLabel.Color = Color.White;
                    scoreLabel.Color = Color.White;
                }
        }

        #region New Tutorial and Menu

        /// <summary>
        /// Builds one symmetric panel from two copies of the same "tut" half-image. The left copy
        /// is anchored at (1, 0.5), so it ends at the screen centre. The right copy is anchored at
        /// (0, 0.5) and flipped horizontally, so it starts at the centre.
        /// </summary>
        private void createTutorialBackground()
        {
            backgroundNode1 = new Sprite("tut", "Content/Sprites/menu_buttons.xml");
            backgroundNode1.isControl = true;
            backgroundNode1.anchor = new Vector2(1, 0.5f);
            backgroundNode1.Position = EngineManager.Instance.windowWidthHeight / 2;
            backgroundNode1.zOrder = 0.50f;
            backgroundNode1.Color = Color.White;
            AddChild(backgroundNode1);

            backgroundNode2 = new Sprite("tut", "Content/Sprites/menu_buttons.xml");
            backgroundNode2.isControl = true;
            backgroundNode2.anchor = new Vector2(0.0f, 0.5f);
            backgroundNode2.Position = EngineManager.Instance.windowWidthHeight / 2;
            backgroundNode2.zOrder = 0.50f;
            backgroundNode2.effects = SpriteEffects.FlipHorizontally;
            backgroundNode2.Color = Color.White;
            AddChild(backgroundNode2);
        }
        /// <summary>
        /// The in-game menu is hidden first so that its input branch, which comes earlier in
        /// onDraw, no longer wins over the confirmation box. Only a Playing game is moved to
        /// Paused. After the first call, the box's nodes are reused by making them visible again.
        /// </summary>
        private void createMessageBox()
        {
            if (showedInGameMenu)
                hideInGameMenu();

            showedAreYouSure = true;

            if (gameNode.state == Common.GameState.Playing)
                gameNode.state = Common.GameState.Paused;

            if (messageBoxNode != null)
            {
                messageBoxNode.Visible = true;
                bgNode_1.Visible = true;
                bgNode_2.Visible = true;
                yes.Visible = true;
                no.Visible = true;
                yesText.Visible = true;
                noText.Visible = true;
                progressLostText.Visible = true;
            }
            else
            {
                messageBoxNode = new Node();

                messageBoxNode.Position = EngineManager.Instance.windowWidthHeight / 2;

                bgNode_1 = new Sprite("small_bg", "Content/Sprites/menu_buttons.xml");
                bgNode_1.isControl = true;
                bgNode_1.anchor = new Vector2(1, 0.5f);
                bgNode_1.zOrder = 0.42f;
                bgNode_1.Color = Color.White;

                messageBoxNode.AddChild(bgNode_1);

				bgNode_2 = new Sprite("small_bg", "Content/Sprites/menu_buttons.xml");
                bgNode_2.isControl = true;
                bgNode_2.anchor = new Vector2(0.0f, 0.5f);
                bgNode_2.zOrder = 0.42f;
                bgNode_2.effects = SpriteEffects.FlipHorizontally;
                bgNode_2.Color = Color.White;
                messageBoxNode.AddChild(bgNode_2);
                
                // The box node is rotated +90°. The yes/no buttons and the warning text are each
                // rotated -90° to cancel that, and the button labels turn a full -360°, so they
                // end up at the same angle as their buttons. The (50, ±73) offsets are in the
                // rotated parent's space.
                messageBoxNode.Rotation = (float)(Math.PI / 2);
                AddChild(messageBoxNode, 0.29f);

                yes = new Button(50, 73);
                yes.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
                yes.zOrder = 0.60f;
                yes.Color = Color.White;
                yes.Rotation = (float)-(Math.PI / 2);
                yes.Clicked += new OnClickEventHandler(yes_Clicked);

                yesText = new StaticText(new Vector2(0, 5), new Vector2(0, 0));
                yesText.Text =Strings.Strings.UI_Button_Yes;
                yesText.setScale(0.45f);
                yesText.Rotation = (float)-(4 * Math.PI / 2);
                yes.AddChild(yesText, 1);

                no = new Button(50, -73);
                no.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
                no.zOrder = 0.60f;
                no.Color = Color.White;
                no.Rotation = (float)-(Math.PI / 2);
                no.Clicked += new OnClickEventHandler(no_Clicked);

                noText = new StaticText(new Vector2(0, 5), new Vector2(0, 0));
                noText.Text  =Strings.Strings.UI_Button_No;
                noText.setScale(0.45f);
                noText.Rotation = (float)-(4 * Math.PI / 2);
                no.AddChild(noText, 1);

                messageBoxNode.AddChild(yes);
                messageBoxNode.AddChild(no);

				progressLostText = new StaticText(new Vector2(-40, 0), new Vector2(0, 0));
				progressLostText.Text = Strings.Strings.UI_LevelProgresswillbeLost;
				progressLostText.setScale(0.40f);
                progressLostText.Font.LineSpacing = 100;
				progressLostText.Rotation = (float)-(Math.PI / 2);

                messageBoxNode.AddChild(progressLostText,1);
            }
        }
        /// <summary>
        /// Requires that createMessageBox has run at least once, since it dereferences the box
        /// nodes. Besides hiding the box, it clears all fromWhere flags and moves a Paused game
        /// back to Playing.
        /// </summary>
        public void destroyMessageBox()
        {
            messageBoxNode.Visible = false;
            bgNode_1.Visible = false;
            bgNode_2.Visible = false;
            yes.Visible = false;
            no.Visible = false;
            yesText.Visible = false;
            noText.Visible = false;
            progressLostText.Visible = false;
            showedAreYouSure = false;
            for (int i = 0; i < 4; i++)
                fromWhere[i] = false;

            if (gameNode.state == Common.GameState.Paused)
                gameNode.state = Common.GameState.Playing;
            
        }
        private void no_Clicked(object sender, EventArgs e)
        {
            destroyMessageBox();

            showedAreYouSure = false;
            fromWhere[0] = false;
            fromWhere[1] = false;
            fromWhere[2] = false;
        }
        /// <summary>
        /// The first set flag picks the action: restart, then save and start the next level, then
        /// level select. If none is set, the box simply closes.
        /// </summary>
        private void yes_Clicked(object sender, EventArgs e)
        {

            if (fromWhere[0])
            {
                // restart
                gameNode.restartLevel();
            }
            else
                if (fromWhere[1])
                {
                    //next level
                    Common.DoSaveGame(gameNode.currentLevel, true);
                    gameNode.startNextLevel();
                }
                else
                    if (fromWhere[2])
                    {
                        // level select
                        gameNode.returnToLevelSelect();
                    }
            for (int i = 0; i < 4; i++)
                fromWhere[i] = false;

            destroyMessageBox();

            showedAreYouSure = false;
        }
        /// <summary>
        /// Uses the same two-half technique as the tutorial background, but with "small_bg". Every
        /// call creates a fresh backgroundNode centred on screen at z 0.11.
        /// </summary>
        private void createBackground()
        {
            backgroundNode = new Node();

            backgroundNode.Position = EngineManager.Instance.windowWidthHeight / 2;

            backgroundNode1 = new Sprite("small_bg", "Content/Sprites/menu_buttons.xml");
            backgroundNode1.isControl = true;
            backgroundNode1.anchor = new Vector2(1, 0.5f);
            backgroundNode1.zOrder = 0.41f;
            backgroundNode1.Color = Color.White;
            backgroundNode.AddChild(backgroundNode1);

            backgroundNode2 = new Sprite("small_bg", "Content/Sprites/menu_buttons.xml");
            backgroundNode2.isControl = true;
            backgroundNode2.anchor = new Vector2(0.0f, 0.5f);
            backgroundNode2.zOrder = 0.41f;
            backgroundNode2.effects = SpriteEffects.FlipHorizontally;
            backgroundNode2.Color = Color.White;
            backgroundNode.AddChild(backgroundNode2);

            AddChild(backgroundNode, 0.11f);
        }
        /// <summary>
        /// Every call builds new buttons, and hideInGameMenu removes them. The four buttons are
        /// stacked 70 px apart, at y = -105, -35, 35 and 105 relative to the centred background.
        /// The top HUD buttons are dimmed to grey 180, and the background pops in through
        /// showPopupWindow. The touch and tilt icons are then tinted from the saved touchOn value:
        /// the selected mode is white and the other is grey at alpha 180.
        /// </summary>
        public void createInGameMenu()
        {
            showedInGameMenu = true;
            createBackground();
			playButton = new Button(0, -105);
			playButton.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
			playButton.zOrder = 0.6f;
			playButton.Color = Color.White;
			playButton.Clicked += new OnClickEventHandler(playButton_Clicked);

			Sprite continueTexture = new Sprite("continue", "Content/Sprites/menu_buttons.xml");
			continueTexture.zOrder = 0.1f;
			continueTexture.Tag = 109;
			continueTexture.isControl = true;
			continueTexture.Color = Color.White;
			playButton.AddChild(continueTexture);

			backgroundNode.AddChild(playButton);
           
			nextButton = new Button(0, -35);
            nextButton.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
            nextButton.zOrder = 0.6f;
			nextButton.Color = Color.White;
            nextButton.Clicked += new OnClickEventHandler(nextButton_Clicked);

            nextLevelTexture = new Sprite("next_level", "Content/Sprites/menu_buttons.xml");
            nextLevelTexture.zOrder = 0.95f;
            nextLevelTexture.isControl = true;
            nextLevelTexture.Color = Color.White;
            nextButton.AddChild(nextLevelTexture);

            backgroundNode.AddChild(nextButton);

			controlButton = new Button(0, 35);
			controlButton.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
			controlButton.zOrder = 0.6f;
			controlButton.Color = Color.White;
			controlButton.Clicked += new OnClickEventHandler(controlButton_Clicked);

			touchSprite = new Sprite("touch", "Content/Sprites/menu_buttons.xml");
			// The icons sit symmetrically at ± the touch texture's width / 1.25. A 50 px texture
			// would place them at -40 and +40.
			touchSprite.Position = new Vector2(-touchSprite.texture_.GetTextureRect().Width / 1.25f, 0);
			touchSprite.zOrder = 0.02f;
			touchSprite.Color = Color.White;
			touchSprite.isControl = true;
			controlButton.AddChild(touchSprite);

			tiltSprite = new Sprite("tilt", "Content/Sprites/menu_buttons.xml");
			tiltSprite.Position = new Vector2(touchSprite.texture_.GetTextureRect().Width / 1.25f, 0);
			tiltSprite.zOrder = 0.01f;
			tiltSprite.Color = Color.White;
			tiltSprite.isControl = true;
			tiltSprite.Color = new Color(180, 180, 180, 180);
			controlButton.AddChild(tiltSprite);

			backgroundNode.AddChild(controlButton);


			backButton = new Button(0, 105);
			backButton.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
			backButton.zOrder = 0.6f;
			backButton.Color = Color.White;
			backButton.Clicked += new OnClickEventHandler(backButton_Clicked);

			backTexture = new Sprite("level_select", "Content/Sprites/menu_buttons.xml");
			backTexture.zOrder = 1f;
			backTexture.isControl = true;
			backTexture.Color = Color.White;
			backButton.AddChild(backTexture);

			backgroundNode.AddChild(backButton);

			if (!gameNode.levelName.Contains("credits"))
			{
				restartButton.Color = new Color(180, 180, 180, 255);
				restartButton.setColor(new Color(180, 180, 180, 255));
				pauseButton.Color = new Color(180, 180, 180, 255);
			}

			ActionManager.Instance.AddAction(new CallFuncN(new NortaTec.Actions.CallFuncSender(showPopupWindow)), backgroundNode);

            if (Common.DoLoadGame().touchOn == 1)
            {
                touch = true;
                tiltSprite.Color = new Color(180, 180, 180, 180);
                touchSprite.Color = Color.White;
            }
            else
            {
                touch = false;
                touchSprite.Color = new Color(180, 180, 180, 180);
                tiltSprite.Color = Color.White;
            }

        }

        /// <summary>
        /// Shared by the menu's next button and the summary's. During play it asks for confirmation
        /// and marks fromWhere[1]. After the summary, it saves and moves on immediately.
        /// </summary>
        private void nextButton_Clicked(object sender, EventArgs e)
        {
            if (!summaryShowed)
            {
                // wyswietl napis czy na pewno,dalej grasz i tyle (zdjecie tla)
                this.createMessageBox();
                fromWhere[1] = true;
            }
            else
            {
                Common.DoSaveGame(gameNode.currentLevel, true);
                gameNode.startNextLevel();
            }
        }
        /// <summary>
        /// Shared by the menu and the summary. During play it confirms through fromWhere[2]. After
        /// the summary, it returns to level select directly.
        /// </summary>
        private void backButton_Clicked(object sender, EventArgs e)
        {
            if (!summaryShowed)
            {
                // wyswietl napis czy na pewno,dalej grasz i tyle (zdjecie tla)
                this.createMessageBox();
                fromWhere[2] = true;
            }
            else
            {
                gameNode.returnToLevelSelect();
            }
        }

        /// <summary>
        /// Flips between touch and tilt, toggles the accelerometer and saves option 2, with 0
        /// meaning tilt and 1 meaning touch. While the tutorial is open, switching to tilt starts
        /// the device-swing demo. Switching back to touch first stops every action on tut and the
        /// panda sprites, because the swing leaves tut rotated. It then resets their positions and
        /// rotation and restarts the panda and finger animations.
        /// </summary>
        private void controlButton_Clicked(object sender, EventArgs e)
        {
            if (touch)
            {
                touch = false;
                touchSprite.Color = new Color(180, 180, 180, 180);
                tiltSprite.Color = Color.White;
                if (tutorialShowed)
                {
                    this.startTutorialTiltControl();
					tutorialText.Text = Strings.Strings.Tilt_Tutorial;                
                }
                EngineManager.Instance.ToggleAccelerometr();
                Common.DoSaveGameOptions(2, 0);
            }
            else
            {
                touch = true;
                tiltSprite.Color = new Color(180, 180, 180, 255);
                touchSprite.Color = Color.White;

                if (tutorialShowed)
                {
                    ActionManager.Instance.RemoveAllActionsForTarget(tut);
                    ActionManager.Instance.RemoveAllActionsForTarget(pandaBodySprite);
                    ActionManager.Instance.RemoveAllActionsForTarget(pandaHeadSprite);

                    tut.Position = EngineManager.Instance.windowWidthHeight / 2;
                    tut.Position += new Vector2(0, -20);
                    tut.Rotation = 0;

                    pandaBodySprite.Position = new Vector2(-60, -45);
                    pandaHeadSprite.Position = new Vector2(-60, -45);

                    this.leftFingerSprite.Visible = true;
                    this.rightFingerSprite.Visible = true;

					tutorialText.Text = Strings.Strings.Touch_Tutorial;       
                    this.startTutorialPandaBody();
                    this.startTutorialTouchControl();
                }
                EngineManager.Instance.ToggleAccelerometr();
                Common.DoSaveGameOptions(2, 1);
            }
        }

        /// <summary>
        /// Shared by the in-game menu and the tutorial. It closes whichever is open and then
        /// toggles the pause.
        /// </summary>
        private void playButton_Clicked(object sender, EventArgs e)
        {
            if (tutorialShowed)
                this.hideTutorial();
            else
                this.hideInGameMenu();

            gameNode.TogglePause();
        }
        /// <summary>
        /// Removing backgroundNode also takes away the buttons parented to it. Afterwards the
        /// labels are set to fully transparent, so they stay hidden once play resumes.
        /// </summary>
        public void hideInGameMenu()
        {
            RemoveChild(backgroundNode);
            RemoveChild(backgroundNode1);
            RemoveChild(backgroundNode2);
            RemoveChild(playTexture);
            RemoveChild(nextButton);
            RemoveChild(nextLevelTexture);
            RemoveChild(controlButton);
            RemoveChild(playButton);
            RemoveChild(backButton);
            RemoveChild(backTexture);
            
            showedInGameMenu = false;

            ActionManager.Instance.RemoveAllActionsForTarget(levelLabel);
            ActionManager.Instance.RemoveAllActionsForTarget(scoreLabel);
            levelLabel.Color = new Color(0,0,0,0);
            scoreLabel.Color = new Color(0,0,0,0);
        }
        /// <summary>
        /// Removes every tutorial node added directly to the HUD, then clears the flag so onDraw
        /// stops routing input to the tutorial buttons.
        /// </summary>
        public void hideTutorial()
        {
            RemoveChild(controlButton);
            RemoveChild(playButton);

            RemoveChild(backgroundNode1);
            RemoveChild(backgroundNode2);
            RemoveChild(tut);
            RemoveChild(leftFingerSprite);
            RemoveChild(rightFingerSprite);
            RemoveChild(pandaBodySprite);
            RemoveChild(pandaHeadSprite);
            RemoveChild(tutorialText);
            tutorialShowed = false;
        }
        /// <summary>
        /// The control and play buttons use absolute y positions of 590 and 660, centred
        /// horizontally. The panda sprites are children of tut, so they follow its rotation in the
        /// tilt demo. The text scale is 0.45 by default, 0.33 for Spanish (Spain) and 0.65 for
        /// Chinese. The starting demo and text follow the saved touchOn value.
        /// </summary>
        public void createTutorial()
        {
            this.createTutorialBackground();
            tutorialShowed = true;

            controlButton = new Button(EngineManager.Instance.windowWidthHeight.X/2, 590);
            controlButton.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
            controlButton.zOrder = 0.6f;
            controlButton.Color = Color.White;
            controlButton.Clicked += new OnClickEventHandler(controlButton_Clicked);

            touchSprite = new Sprite("touch", "Content/Sprites/menu_buttons.xml");
            touchSprite.Position = new Vector2(-touchSprite.texture_.GetTextureRect().Width / 1.25f, 0);
            touchSprite.zOrder = 0.01f;
            touchSprite.isControl = true;
            controlButton.AddChild(touchSprite);

            tiltSprite = new Sprite("tilt", "Content/Sprites/menu_buttons.xml");
            tiltSprite.Position = new Vector2(touchSprite.texture_.GetTextureRect().Width / 1.25f, 0);
            tiltSprite.zOrder = 0.01f;
            tiltSprite.Color = new Color(180, 180, 180, 255);
            tiltSprite.isControl = true;
            controlButton.AddChild(tiltSprite);
            AddChild(controlButton);

            playButton = new Button(EngineManager.Instance.windowWidthHeight.X / 2, 660);
            playButton.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
            playButton.zOrder = 0.6f;
            playButton.Clicked += new OnClickEventHandler(playButton_Clicked);

            playTexture = new Sprite("continue", "Content/Sprites/menu_buttons.xml");
            playTexture.zOrder = 0.01f;
            playTexture.isControl = true;
            playButton.AddChild(playTexture) ;
            AddChild(playButton);

            tut = new Button(EngineManager.Instance.windowWidthHeight / 2);
            tut.setSprite("tut_ipod", "Content/Sprites/menu_buttons.xml");
            tut.zOrder = 0.55f;
            tut.Position += new Vector2(0, -20);
            tut.isControl = true;
            AddChild(tut);

			tutorialText = new StaticText(new Vector2(EngineManager.Instance.windowWidthHeight.X/2, 160), new Vector2(0, 0));
			tutorialText.Text = Strings.Strings.Touch_Tutorial;
            tutorialText.zOrder = 1f;
            tutorialText.setScale(0.45f);
			if (System.Globalization.CultureInfo.CurrentCulture.EnglishName == "Spanish (Spain)") {
				tutorialText.setScale (0.33f);
			}
			if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("zh"))
			{
				tutorialText.setScale(0.65f);
			}
            tutorialText.isControl = true;
            AddChild(tutorialText);

			pandaBodySprite = new Sprite("panda-ship-01", "Content/Sprites/sprites.xml");
            pandaBodySprite.Position = new Vector2(-60, -45);
            pandaBodySprite.zOrder = 0.14f;
            pandaBodySprite.isControl = true;
            pandaBodySprite.SetScale(0.5f,0.5f);
            tut.AddChild(pandaBodySprite);

			pandaHeadSprite = new Sprite("panda-ship-02", "Content/Sprites/sprites.xml");
            pandaHeadSprite.zOrder = 0.145f;
            pandaHeadSprite.Tag = 999;
            pandaHeadSprite.SetScale(0.5f, 0.5f);
            pandaHeadSprite.isControl = true;
            pandaHeadSprite.Position = new Vector2(-60, -45);
            tut.AddChild(pandaHeadSprite);

            leftFingerSprite = new Sprite("tut_finger", "Content/Sprites/menu_buttons.xml");
            leftFingerSprite.SetPosition(EngineManager.Instance.windowWidthHeight.X / 2 - 100, 520);
			leftFingerSprite.zOrder = 1f;
            leftFingerSprite.Rotation = (float)( Math.PI / 4);
            // The left finger starts fully transparent and the right finger opaque. The touch
            // animation fades them in turn.
            leftFingerSprite.Color = new Color(leftFingerSprite.Color.R, leftFingerSprite.Color.G, leftFingerSprite.Color.B, (byte)0);
            leftFingerSprite.isControl = true;
            AddChild(leftFingerSprite);

            rightFingerSprite = new Sprite("tut_finger", "Content/Sprites/menu_buttons.xml");
            rightFingerSprite.SetPosition(EngineManager.Instance.windowWidthHeight.X / 2 + 100, 520);
			rightFingerSprite.zOrder = 1f;
            rightFingerSprite.Rotation = (float)-(Math.PI / 4);
            AddChild(rightFingerSprite);

            SavaGameData sData = Common.DoLoadGame();
            if (sData.touchOn == 1)
            {
                touch = true;
                tiltSprite.Color = new Color(180, 180, 180, 180);
                touchSprite.Color = Color.White;

                this.startTutorialPandaBody();
                this.startTutorialTouchControl();
				tutorialText.Text = Strings.Strings.Touch_Tutorial;
            }
            else
            {
                touch = false;
                touchSprite.Color = new Color(180, 180, 180, 180);
                tiltSprite.Color = Color.White;

                this.startTutorialPandaBody();
                this.startTutorialTiltControl();
				tutorialText.Text = Strings.Strings.Tilt_Tutorial;
            }
        }
        /// <summary>
        /// The body slides 120 px right and back, 30 units per leg, while spinning a full turn and
        /// back. The head makes the same slide without spinning, so the two stay aligned. Each
        /// animation repeats 1000 times.
        /// </summary>
        private void startTutorialPandaBody()
        {
            Repeat bodyMove = new Repeat(Sequence.Construct(new EaseSineInOut(new MoveBy(30, new Vector2(120, 0))), new EaseSineInOut(new MoveBy(30, new Vector2(-120, 0)))),1000);
            Repeat bodySpin = new Repeat(Sequence.Construct(new EaseSineInOut(new RotateBy(30, (float)(2*Math.PI))), new EaseSineInOut(new RotateBy(30, (float)(-2* Math.PI)))), 1000);
            Repeat headMove = new Repeat(Sequence.Construct(new EaseSineInOut(new MoveBy(30, new Vector2(120, 0))),new EaseSineInOut(new MoveBy(30, new Vector2(-120, 0)))),1000);
            

            ActionManager.Instance.AddAction(bodyMove, this.pandaBodySprite);
            ActionManager.Instance.AddAction(bodySpin, this.pandaBodySprite);
            ActionManager.Instance.AddAction(headMove, this.pandaHeadSprite);
        }
        private void startTutorialTouchControl()
        {
            rightFingerSprite.Color = Color.White;
            // Each finger cycle is 28 + 5 + 22 + 5 = 60 units, which matches the panda's 30 + 30
            // slide. The right finger fades out while the left fades in, so they alternate.
            rightFingerSeq = new RepeatForever(new Sequence(new DelayTime(28), new Sequence(new FadeOut(5), new Sequence(new DelayTime(22), new FadeIn(5)))));
            leftFingerSeq = new RepeatForever(new Sequence(new DelayTime(28), new Sequence(new FadeIn(5), new Sequence(new DelayTime(22), new FadeOut(5)))));

            ActionManager.Instance.AddAction(leftFingerSeq, this.leftFingerSprite);
            ActionManager.Instance.AddAction(rightFingerSeq, this.rightFingerSprite);
            leftFingerSprite.Opacity = 0;
            
        }
        /// <summary>
        /// The panda actions are cleared and re-added so the demo restarts from (-60, -45). The
        /// finger loops are removed and the fingers hidden. The device image then tilts +15°, then
        /// -30° down to -15°, and after that repeats +30° and -30° between ±15°. Each cycle is 10 +
        /// 20 + 10 + 20 = 60 units, matching the panda's cycle.
        /// </summary>
        private void startTutorialTiltControl()
        {
            ActionManager.Instance.RemoveAllActionsForTarget(this.pandaBodySprite);
            ActionManager.Instance.RemoveAllActionsForTarget(this.pandaHeadSprite);

            Repeat bodyMove = new Repeat(Sequence.Construct(new EaseSineInOut(new MoveBy(30, new Vector2(120, 0))), new EaseSineInOut(new MoveBy(30, new Vector2(-120, 0)))),1000);
            Repeat bodySpin = new Repeat(Sequence.Construct(new EaseSineInOut(new RotateBy(30, (float)(2* Math.PI))), new EaseSineInOut(new RotateBy(30, (float)(-2* Math.PI)))),1000);
            Repeat headMove = new Repeat(Sequence.Construct(new EaseSineInOut(new MoveBy(30, new Vector2(120, 0))), new EaseSineInOut(new MoveBy(30, new Vector2(-120, 0)))),1000);
            
            ActionManager.Instance.AddAction(bodyMove, this.pandaBodySprite);
            ActionManager.Instance.AddAction(bodySpin, this.pandaBodySprite);
            ActionManager.Instance.AddAction(headMove, this.pandaHeadSprite);

            this.pandaBodySprite.Position = new Vector2(-60, -45);
            this.pandaHeadSprite.Position = new Vector2(-60, -45);

            ActionManager.Instance.RemoveAction(rightFingerSeq);
            ActionManager.Instance.RemoveAction(leftFingerSeq);

            this.leftFingerSprite.Visible = false;
            this.rightFingerSprite.Visible = false;

            Sequence deviceSwing = new Sequence(new RotateBy(10, MathHelper.ToRadians(15)),
                        new Sequence(new DelayTime(20),
                        new Sequence(new RotateBy(10, MathHelper.ToRadians(-30)),
                        new Sequence(new DelayTime(20),
                        new Repeat(new Sequence(new RotateBy(10, MathHelper.ToRadians(30)),
                        new Sequence(new DelayTime(20),
                        new Sequence(new RotateBy(10, MathHelper.ToRadians(-30)),
                        new DelayTime(20)))),1000)))));
            ActionManager.Instance.AddAction(deviceSwing, this.tut);
        }
        /// <summary>
        /// The summaryShowed guard lets the summary be built only once. The touch points are
        /// zeroed, the game is paused, and the labels are made transparent after their fade actions
        /// are stopped.
        /// </summary>
        public void showLevelSummary()
        {
            if (!this.summaryShowed)
            {
                EngineManager.Instance.touchManager.clickPoint = Vector2.Zero;
                EngineManager.Instance.touchManager.releasedPoint = Vector2.Zero;

                gameNode.TogglePause();
                this.levelSummary();
                ActionManager.Instance.RemoveAllActionsForTarget(levelLabel);
				levelLabel.Color = new Color(0,0,0,0);
                ActionManager.Instance.RemoveAllActionsForTarget(scoreLabel);
				scoreLabel.Color = new Color(0,0,0,0);
            }
        }
        public void levelSummary()
        {
            levelLabel.Visible = false;
            scoreLabel.Visible = false;
            // The stored score is 700 per star plus a time bonus, and the loop reproduces
            // summaryTime's count. With time 60, the target is 50 and the step 2.5. The loop adds
            // 2, 5, 7, …, 50 for a total of 520, and then removes the final 50, because
            // summaryTime shows the final score on that step instead of adding it. Three stars
            // therefore give 2100 + 470 = 2570.
            int newLevelScore = 700 * gameNode.Score;
            int storedScore = Common.savedGameTEMP.scores[Common.CURRENT_WORLD*Common.MAX_LEVELS + gameNode.currentLevel - 1];

            time = gameNode.Time;
            timeSprCurrentTime = 0;
            timeSumaryStep = 3000 / time / 20f;

            while (timeSprCurrentTime < (3000 / time))
            {
                timeSprCurrentTime += timeSumaryStep;
                newLevelScore += (int)timeSprCurrentTime;
            }
            newLevelScore -= (int)timeSprCurrentTime;

            // The save happens only when the new score beats the stored one. The same comparison
            // later decides whether the new-highscore medal is created.
            if(newLevelScore >Common.savedGameTEMP.scores[Common.CURRENT_WORLD*Common.MAX_LEVELS + gameNode.currentLevel - 1])
                Common.DoSaveGame(gameNode.currentLevel, gameNode.Score, newLevelScore);
			summaryShowed = true;
            Scale = Vector2.One;
            
			Sprite summaryPanel = new Sprite("menu plansza 01", "Content/Sprites/menu_buttons.xml");
			summaryPanel.Position = EngineManager.Instance.windowWidthHeight / 2;
			summaryPanel.Color = Color.White;
			AddChild(summaryPanel, 0.5f, 25);

			// The three summary buttons sit at y = 0, 75 and 150 relative to the panel's centre.
			backButton = new Button(0, 0);
			backButton.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
			backButton.zOrder = 0.1f;
			backButton.Position = new Vector2(0, 0);
			backButton.Clicked += new OnClickEventHandler(backButton_Clicked);
			backButton.Color = Color.White;

			backTexture = new Sprite("level_select", "Content/Sprites/menu_buttons.xml");
			backTexture.zOrder = 0.7f;
			backTexture.isControl = true;
			backButton.AddChild(backTexture);
			backTexture.Color = Color.White;

			summaryPanel.AddChild(backButton);

			restartButton2 = new Button(0, 75);
			restartButton2.setAnchor(new Vector2(0.5f,0.5f));
			restartButton2.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
			restartButton2.zOrder = 0.1f;
			restartButton2.Color = Color.White;
			restartButton2.Clicked += new OnClickEventHandler(restartButton_Clicked);

			Sprite replayTexture = new Sprite("replay", "Content/Sprites/menu_buttons.xml");
			replayTexture.zOrder = 1f;
			replayTexture.isControl = true;
			replayTexture.Color = Color.White;
			restartButton2.AddChild(replayTexture);

            summaryPanel.AddChild(restartButton2);

			nextButton = new Button(0, 150);
            nextButton.setAnchor(new Vector2(0.5f,0.5f));
            nextButton.setSprite("small_button", "Content/Sprites/menu_buttons.xml");
			nextButton.zOrder = 0.1f;
			nextButton.Color = Color.White;
            nextButton.Clicked += new OnClickEventHandler(nextButton_Clicked);

            nextLevelTexture = new Sprite("next_level", "Content/Sprites/menu_buttons.xml");
			nextLevelTexture.zOrder = 1f;
			nextLevelTexture.isControl = true;
            nextLevelTexture.Color = Color.White;
            nextButton.AddChild(nextLevelTexture);

            summaryPanel.AddChild(nextButton);

            summaryText = new StaticText(new Vector2(0, -80), new Vector2(0, 0));
            summaryText.setAnchor(0.5f, 0.5f);
            summaryText.setScale(0.4f);
            summaryText.Text = Strings.Strings.Ice_Bonus;
            summaryText.zOrder = 0.9f;
            summaryText.Color = Color.White;
            summaryPanel.AddChild(summaryText);

            summaryScoreText = new StaticText(new Vector2(0, -50), new Vector2(0, 0));
            summaryScoreText.setAnchor(0.5f, 0.5f);
            summaryScoreText.setScale(0.4f);
            summaryScoreText.Text = "";
            summaryScoreText.zOrder = 0.9f;
            summaryScoreText.Color = Color.White;
            summaryPanel.AddChild(summaryScoreText);

            if(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("pl")){
                summaryText.Font.LineSpacing = 80;
                summaryScoreText.Font.LineSpacing = 80;
            }
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("es"))
            {
                summaryText.Font.LineSpacing = 80;
                summaryScoreText.Font.LineSpacing = 80;
            }
            if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr"))
            {
                summaryText.Font.LineSpacing = 80;
                summaryScoreText.Font.LineSpacing = 80;
            }

            ActionManager.Instance.AddAction(new CallFuncN(new NortaTec.Actions.CallFuncSender(showPopupWindow)), summaryPanel);

			EngineManager.Instance.musicManager.PlaySoundEffect("score");
            // Stars are added to the HUD itself at absolute x = 167 + 68i, y = 263. Both branches
            // work out to a delay of 5i + 5, giving 5, 10 and 15 for three stars. Each star starts
            // hidden and is revealed by showPopup.
            for (int i = 0; i < gameNode.Score; i++)
            {
				Sprite gwiazdki = new Sprite("menu plansza gwiazdka", "Content/Sprites/menu_buttons.xml");
				gwiazdki.zOrder = 0.9f;
                gwiazdki.Color = Color.White;
                gwiazdki.Visible = false;
                gwiazdki.Tag = i;
                gwiazdki.isControl = true;
                gwiazdki.Position = new Vector2(167 + i * 68,  263);


                AddChild(gwiazdki);
                CallFuncN actionGwiazdki = new CallFuncN(new NortaTec.Actions.CallFuncSender(showPopup));
				if (i == 0) {
					ActionManager.Instance.AddAction (new Sequence (new DelayTime (10f*i+5), actionGwiazdki), gwiazdki);
				} else {
					ActionManager.Instance.AddAction (new Sequence (new DelayTime (5f*i+5), actionGwiazdki), gwiazdki);
				}
            }
            // Resets the counter that the simulation loop above left at the target. The counting
            // animation then starts after 5.4 × Score, which is 16.2 for three stars, just after
            // the last star at 15.
            this.timeSprCurrentTime = 0;
            this.timeSumaryStep = 3000 / gameNode.Time / 20f;

			ActionManager.Instance.AddAction(new Sequence(new DelayTime(5.4f*gameNode.Score), new CallFuncN(new NortaTec.Actions.CallFuncSender(summaryTime))), this);



			if (newLevelScore > storedScore)
			{
				medal = new Sprite("new_highscore", "Content/Sprites/menu_buttons.xml");
				medal.Visible = false;
				medal.Position = new Vector2(summaryPanel.texture_.GetTextureRect().Width / 2 -12, -summaryPanel.texture_.GetTextureRect().Height / 2 + 18);
				medal.Scale = Vector2.One * 0.75f;
				summaryPanel.AddChild(medal, 0.1f);
			}

			this.setColor(Color.White);

			restartButton.Color = new Color(180, 180, 180, 255);
			restartButton.setColor(new Color(180, 180, 180, 255));
			pauseButton.Color = new Color(180, 180, 180, 255);


        }
        /// <summary>
        /// Reschedules itself every 0.5 units, adding one step to the displayed score each time. On
        /// the step that reaches 3000 / time, it shows the final score instead, and, if a medal was
        /// created, pops it in after a delay of 1. A counter sound plays on every call.
        /// </summary>
        private void summaryTime(object sender)
        {
			EngineManager.Instance.musicManager.PlaySoundEffect("counter -");
			// wyliczanie czasu
			this.timeSprCurrentTime += timeSumaryStep;
			if (this.timeSprCurrentTime >= 3000 / this.time)
			{
                summaryText.Text = Strings.Strings.Final_Score;
                summaryScoreText.Text = this.levelScore.ToString();

                if (medal != null)
                {
                    ActionManager.Instance.AddAction(new Sequence(new DelayTime(1), new CallFuncN(new NortaTec.Actions.CallFuncSender(showPopupMedal))), this.medal);
                }
			}
			else
			{
				levelScore += (int)this.timeSprCurrentTime;
                if (System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("pl"))
                {
                    summaryText.Text = Strings.Strings.Time_Bonus;
                    summaryScoreText.Text =  levelScore.ToString();
                }
                else
                {
                    summaryText.Text = Strings.Strings.Time_Bonus;
                    summaryScoreText.Text = levelScore.ToString();
                }
				ActionManager.Instance.AddAction(new Sequence(new DelayTime(0.5f), new CallFuncN(new NortaTec.Actions.CallFuncSender(summaryTime))), this);
			}
        }
		private void showPopupMedal(object sender) {
			EngineManager.Instance.musicManager.PlaySoundEffect("pucharek -");
			this.showPopupWindow (sender);
		}
        /// <summary>
        /// Bounces the star with squash-and-stretch. The durations are 0.9, 1.05, 1.35, 1.5 and
        /// 1.8, ending at the original scale. levelScore is set to 700 × (Tag + 1), so the time
        /// count starts from the last star's total: 2100 for Tag 2.
        /// </summary>
        private void showPopup(object sender)
        {
			EngineManager.Instance.musicManager.PlaySoundEffect("star");
            Sprite star = (Sprite)sender;
            star.Visible = true;
            Vector2 oldScale = star.Scale;
            int step = 15;
            Sequence action = new Sequence(new ScaleTo(0.06f * step,oldScale.X* 1.2f, oldScale.Y * 0.8f),
						new Sequence(new ScaleTo(0.07f * step, oldScale.X * 0.85f, oldScale.Y * 1.15f),
						new Sequence(new ScaleTo(0.09f * step,oldScale.X* 1.10f, oldScale.Y * 0.9f),
						new Sequence(new ScaleTo(0.1f * step, oldScale.X * 0.95f, oldScale.Y * 1.05f), new ScaleTo(0.12f * step, oldScale.X * 1, oldScale.Y * 1)))));

            this.summaryText.Text = Strings.Strings.Ice_Bonus;
            this.summaryScoreText.Text = ((star.Tag +1)*700).ToString();
            this.levelScore = (1 + star.Tag) * 700;
            ActionManager.Instance.AddAction(action, star);
        }
        private void totalScore(object sender)
        {
            levelScore += (int)(3000 / gameNode.Time);
            summaryText.Text = Strings.Strings.Final_Score;
            summaryScoreText.Text = levelScore.ToString();
        }
        /// <summary>
        /// Makes the node visible, then plays the same squash-and-stretch bounce with step 10,
        /// giving durations 0.6, 0.7, 0.9, 1.0 and 1.2. Menu backgrounds, the summary panel, the
        /// medal and newly filled stars all pop in through it.
        /// </summary>
        private void showPopupWindow(object sender)
        {
            Node node = (Node)sender;
            node.Visible = true;
            Vector2 oldScale = node.Scale;
            int step = 10;
            Sequence action = new Sequence(new ScaleTo(0.06f * step, oldScale.X * 1.2f, oldScale.Y * 0.8f),
						new Sequence(new ScaleTo(0.07f * step, oldScale.X * 0.85f, oldScale.Y * 1.15f),
						new Sequence(new ScaleTo(0.09f * step, oldScale.X * 1.10f, oldScale.Y * 0.9f),
						new Sequence(new ScaleTo(0.1f * step, oldScale.X * 0.95f, oldScale.Y * 1.05f), new ScaleTo(0.12f * step, oldScale.X * 1, oldScale.Y * 1)))));
            ActionManager.Instance.AddAction(action, node);
        }
        public void onUpdateScore(int newScore)
        {
            // Achievements use equality, not >=. Each one is awarded only on a call where
            // starsCollected + newScore lands exactly on 15, 40, 80, 160, 240 or 363.
            int totalStars = Common.starsCollected + newScore;

            if (totalStars == 15)
                LiveSupport.AwardAchivement(LiveSupport.LOLLIPOPS_15);
            else
                if (totalStars == 40)
                    LiveSupport.AwardAchivement(LiveSupport.LOLLIPOPS_40);
                else
                    if (totalStars == 80)
                        LiveSupport.AwardAchivement(LiveSupport.LOLLIPOPS_80);
                    else
                        if (totalStars == 160)
                            LiveSupport.AwardAchivement(LiveSupport.LOLLIPOPS_160);
                        else
                            if (totalStars == 240)
                                LiveSupport.AwardAchivement(LiveSupport.LOLLIPOPS_240);
                            else
                                if (totalStars == 363)
                                    LiveSupport.AwardAchivement(LiveSupport.LOLLIPOPS_ALL);
                
            // World 1, level 0 skips the star indicator entirely.
            if (gameNode.currentWorld == 1 && gameNode.currentLevel == 0)
                return;

            Vector2 windowSize = EngineManager.Instance.windowWidthHeight;
            // The previous star container is detached before a new one is built, so only one set
            // of three stars exists at a time.
            if (score != null)
            {
                this.Children.Remove(score);
                score.Parent = null;
            }
            score = new Node();
            for (int i = 0; i < 3; i++)
            {
                Sprite scoreSprite;
                if (i < newScore)
                {
                    scoreSprite = new Sprite("gwiazdka-off", "Content/Sprites/menu_buttons.xml");
                    scoreSprite.Color = Color.White;
                    scoreSprite.isControl = true;
                    // Only stars filled since the last update pop. Going from 1 to 2 animates only
                    // the second star.
                    if (i >= oldScore)
                        ActionManager.Instance.AddAction(new CallFuncN(new NortaTec.Actions.CallFuncSender(showPopupWindow)), scoreSprite);
                }
                else { 
                    scoreSprite = new Sprite("gwiazdka-off", "Content/Sprites/menu_buttons.xml"); 
                    scoreSprite.Color = new Color(50,50,50,50);
                    scoreSprite.isControl = true;
                }
                // The stars end 40 px left of the right edge. With a 480 px window and 30 px
                // stars, they sit at x = 350, 380 and 410, and y = 15 + 10 = 25.
                scoreSprite.Position = new Vector2(
                                            windowSize.X + scoreSprite.texture_.GetTextureRect().Width * i - 3 * scoreSprite.texture_.GetTextureRect().Width - 40,
                                            scoreSprite.texture_.GetTextureRect().Height / 2 + 10);
                score.AddChild(scoreSprite);
            }

            this.oldScore = newScore;
            this.AddChild(score);
        }
        /// <summary>
        /// Runs once when the fade-in completes. It syncs the accelerometer with the saved touchOn
        /// option, toggling only when the two disagree, and refreshes the menu icon tints if the
        /// menu is open. Outside credits levels, it shows both labels and fades them out over 40
        /// after a delay of 1.
        /// </summary>
        public void onEnterTransitionDidFinish()
        {
            if (tutorialShowed)
            {
                leftFingerSprite.Opacity = 0;
            }

            SavaGameData sData = Common.DoLoadGame();

            if (sData.touchOn == 1)
            {
                if (showedInGameMenu)
                {
                    tiltSprite.Color = new Color(180, 180, 180, 180);
                    touchSprite.Color = Color.White;
                }

                if (EngineManager.Instance.isAccelActive)
                {
                    touch = true;
                    EngineManager.Instance.ToggleAccelerometr();
                }
            }
            else
            {
                if (showedInGameMenu)
                {
                    touchSprite.Color = new Color(180, 180, 180, 180);
                    tiltSprite.Color = Color.White;
                }
                if (!EngineManager.Instance.isAccelActive)
                {
                    touch = false;
                    EngineManager.Instance.ToggleAccelerometr();
                }
            }
            if (!gameNode.levelName.Contains("credits"))
            {
                levelLabel.Visible = true;
                ActionManager.Instance.AddAction(new Sequence(new DelayTime(1.0f), new FadeOut(40)), levelLabel);

                scoreLabel.Visible = true;
                ActionManager.Instance.AddAction(new Sequence(new DelayTime(1.0f), new FadeOut(40)), scoreLabel);
            }
        }

        #endregion

        #endregion

    }
}
