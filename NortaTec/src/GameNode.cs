/*
 * Runs one level as a full-screen window: it builds a Farseer physics World, loads the background
 * and the level's bodies from an SVG file, adds decoration that depends on the world number
 * (parallax clouds, falling snow, drifting rocks, a dotted guide line), and drives update and draw
 * every frame. Construction goes through InitGameNode, which leaves the game Paused; the fade-in
 * in onDraw calls onEnterTransitionDidFinish, and play then starts unless the HUD tutorial or the
 * camera's level preview is up. onUpdate steps physics only when not paused, updates each body's
 * BodyNode, and then drains the removal queue filled by removeB2Body. Moving to another level or
 * menu always replaces this scene through windowStack.ReplaceScene. Trigger objects call
 * updateTutorial with a text id to show hints or the credits.
 */
using System;
using System.Xml.Serialization;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using NortaTec.Base;
using NortaTec.BodyNodes;
using NortaTec.GUI;
using NortaTec.Scenes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision;
using System.Globalization;
using Microsoft.Xna.Framework.GamerServices;
using System.Windows;
using Microsoft.Phone.Shell;
using NortaTec.Strings;
using NortaTec.Particles;

namespace NortaTec
{
	/// <summary>
	/// Enumerating a GameNode walks its Children as Node items, through GetEnumerator below.
	/// </summary>
	public class GameNode : Window, IEnumerable
	{
		/// <summary>
		/// Each rock spawned by runRocks takes the next tag from here, starting at 10000. runRocks
		/// finds existing rocks by Tag &gt;= 10000, so other children must keep tags below that.
		/// </summary>
		private int rockTAG = 10000;
		/// <summary>
		/// Bodies queued by removeB2Body, with no duplicates. The queue is drained in
		/// removeB2Bodies, once per onUpdate, after the physics step and the body updates.
		/// </summary>
		List<Body> bodiesToRemove;
		public ParticleList particles;

		public struct ObjectData
		{
			public Vector2 position;
			public int flags;
		}
	
		public struct Session
		{
			public ushort levelNum;
			public ushort worldNum;
			public Dictionary<string, ObjectData> objectPositions;
			public Vector2 cameraPosition;
		}

		Texture2D background;
		
		public int Score { get; set; }
		/// <summary>
		/// Starts at 10 in InitGameNode and grows by each clamped physics step in onUpdate.
		/// </summary>
		public float Time { get; set; }
		/// <summary>
		/// Path of the level's SVG file. A path containing "credits" switches several branches in
		/// this class to credits behaviour.
		/// </summary>
		public String levelName="Content/levels/level2_2.svg";
		public int currentLevel=1;
		public int currentWorld=1;
		
		/// <summary>
		/// Set in InitGameNode and cleared on the first onUpdate, which opens the tutorial for
		/// level 1 of world 1.
		/// </summary>
		private bool firstRun = false;
		/// <summary>
		/// Becomes true the first time onUpdate moves the game to Playing after the transition.
		/// From then on onUpdate no longer forces the state to Playing or Paused.
		/// </summary>
		private bool playingGame = false;
		/// <summary>
		/// Grows while the hero stays in exactly the same position during frames that are not
		/// paused. Past 10 seconds it opens the in-game menu and starts again from zero.
		/// </summary>
		TimeSpan idleTime = new TimeSpan();

		Snowing snowing;
		
		public World world;
		public HUD hud;
		/// <summary>
		/// Grey tint applied to this node and the parallax while the game is paused.
		/// </summary>
		Color pausedColor = new Color(180, 180, 180, 255);
		
		public Common.GameState state
		{
			get { return actualState; }
			// Idle detection is turned off only while Playing and turned back on for every other
			// state, so assign through this property rather than actualState.
			set
			{
				if (value == Common.GameState.Playing) {
					EngineManager.Instance.IdleDetection(false);
				} else {
					EngineManager.Instance.IdleDetection(true);
				}
				this.actualState = value;
				
			}
		}

		protected Common.GameState actualState;
		private Vector2 idleHeroPosition;
		StaticText tutorialText;

		Line line;
		Rectangle levelRect;
		SnowFalling snowFalling;
		
		public Heroround hero;
		public ParallaxNode parallax;

		/// <summary>
		/// Gravity at the last rock re-aim. runRocks compares it with the world's gravity to notice
		/// a flip.
		/// </summary>
		Vector2 previousGrav;

		/// <summary>
		/// Clears every pending action in ActionManager before building, so actions queued by an
		/// earlier scene, such as a repeating rock spawner, are dropped.
		/// </summary>
		public GameNode (string levelName, int lvl, int cworld)
		              : base (Vector2.Zero, EngineManager.Instance.windowWidthHeight, FILL_TYPE.FILL_SCREEN)
		{
			NortaTec.Actions.ActionManager.Instance.Clear ();
			InitGameNode (levelName, lvl, cworld);
		}

		/// <summary>
		/// Loads the fixed level 11 of world 2.
		/// </summary>
		public GameNode ()
		              : base (Vector2.Zero, EngineManager.Instance.windowWidthHeight, FILL_TYPE.FILL_SCREEN)
		{
			int world = 2;
			int level = 11;
			
			InitGameNode (String.Format ("Content/levels/level{0}_{1}.svg", world, level), level, world);
		}
		Sprite backgroundS;
		/// <summary>
		/// Pass -1 for lvl or cworld to keep the current values (both default to 1). initPhysics
		/// must run before initLevel because the SVG parser is handed the World, and levelRect is
		/// read from the Camera only after the level is loaded.
		/// </summary>
		public void InitGameNode (string levelName, int lvl, int cworld)
		{
			Achievments.LiveSupport.CollectScore ();
			this.ScreenState = ScreenState.TransitionOn;
			Common.SCREEN_NAME = "GAME_SCENE";
			firstRun = true;

			if (lvl > -1) {
				this.currentLevel = lvl;
			}
			
			if (cworld > -1) {
				this.currentWorld = cworld;
			}
			Random r = new Random ();
			// The displacement is in the range 0 to 198. A new displacement and a reset of
			// showLevel happen only when the level differs from Common.CURRENT_LEVEL, so
			// restarting the same level keeps both and skips the camera preview.
			int displacement = r.Next () % 199;
			
			if (currentLevel != Common.CURRENT_LEVEL) {
				Common.levelDisplacement = new Vector2 (displacement, displacement);
				Common.showLevel = 0;
			}
			
			Common.CURRENT_LEVEL = currentLevel;
			Time = 10;
			this.levelName = levelName;
			if (levelName.Contains ("credits")) {
				Common.SCREEN_NAME = "CREDITS";
			}
			
			tutorialText = new StaticText (new Vector2( 240, 100), Vector2.Zero);
			tutorialText.setScale (.35f);
			// Italian text gets a smaller scale, .3 instead of .35.
			if (CultureInfo.CurrentCulture.EnglishName == "Italian (Italy)") {
				tutorialText.setScale (.3f);
			}
			tutorialText.zOrder = 1;
			tutorialText.Text = "";
			tutorialText.Color = Color.Black;
			
			
			bodiesToRemove = new List<Body> ();
			parallax = new ParallaxNode ();
			particles = new ParticleList ();

			// World 3 gets a never-ending action on this node: call updateRocks, then wait
			// DelayTime(20), repeated.
			if (currentWorld == 3) {
				NortaTec.Actions.ActionManager.Instance.AddAction (new NortaTec.Actions.RepeatForever (
				new NortaTec.Actions.Sequence (
					new NortaTec.Actions.CallFunc (updateRocks),
					new NortaTec.Actions.DelayTime (20)
				)), this);
				
			}
			// Clouds go only in worlds below 3 and never in credits. snowFalling stays null
			// outside world 2, and onDrawBackground checks for that null.
			if (currentWorld < 3 && !levelName.Contains("credits")) {
				initClouds2 ();
			}
			if (currentWorld == 2) {
				snowFalling = new SnowFalling ();
			}
			// The dotted line exists only for world 1, levels 1 to 3, the same levels onDraw draws
			// it for.
			if (currentWorld == 1 && currentLevel <= 3) {
				line = new Line ();
			}
			
			hud = new HUD (this);
			EngineManager.windowStack.Add (hud);
			initPhysics ();
			// Paused is set before initLevel so that the level preview logic in initLevel starts
			// from a paused game.
			state = Common.GameState.Paused;
			initLevel ();
			// Spans from the camera's centre offset to MaxPosition plus that offset. For example,
			// a TranslateCenter of (240, 400) and a MaxPosition of (480, 800) give the rectangle
			// (0, 0, 720, 1200).
			levelRect = new Rectangle ((int)Camera.TranslateCenter.X - 240, (int)Camera.TranslateCenter.Y - 400, (int)Camera.MaxPosition.X + (int)Camera.TranslateCenter.X, (int)Camera.MaxPosition.Y + (int)Camera.TranslateCenter.Y);
			
			
			
		}

		public void initPhysics ()
		{
			// Positive Y points down. The sign of gravity.Y decides where rocks spawn and which
			// way they move.
			Vector2 gravity = new Vector2 (0.0f, 10.0f);
			world = new World (gravity);
			
			// All four contact callbacks are routed to a single ContactListner instance.
			ContactListner contactListener = new ContactListner ();
			world.ContactManager.PreSolve += contactListener.PreSolve;
			world.ContactManager.PostSolve += contactListener.PostSolve;
			world.ContactManager.BeginContact += contactListener.BeginContact;
			world.ContactManager.EndContact += contactListener.EndContact;
			previousGrav = world.Gravity;
		}

		public void initLevel ()
		{
			// The background texture name is formatted from the world number. Credits instead take
			// the texture of the main-menu sprite, which onDrawBackground draws through
			// backgroundS.
			string bg = String.Format ("Backgrounds\\swiat_tlo{0}-hd", currentWorld);
			if (!levelName.Contains ("credits")) {
				background = EngineManager.Instance.Content.Load<Texture2D> (bg);
			} else {
				backgroundS = new Sprite ("main_menu_background", "Content/Sprites/menu_buttons.xml");
				background = backgroundS.texture;
			}
				
			
			
			
			// The level is built by constructing SVGParser with the path, this node and the
			// physics world.
			SVGParser parser = new SVGParser (levelName, this, world);
			// On the first showing of a level, showLevel becomes 1 and the game stays paused if
			// the camera preview is on. Later loads of the same level force Camera.showLevel off,
			// so no preview runs.
			if (Common.showLevel == 0) {
				Common.showLevel++;
				if (Camera.showLevel) {
					state = Common.GameState.Paused;
				}
			} else {
				Camera.showLevel = false;
			}
			// One fixed 1/60 s physics step runs right after loading, while the game is still
			// paused.
			world.Step (1 / 60f);
		}

		public void initClouds2 ()
		{
			parallax.SetPosition (0, 0);
			Random rnd = new Random ();
			int cloudCount = 4;
			// firstCloud picks which of the three cloud sprites comes first. Sprite names cycle
			// through chmura01 to chmura03.
			int firstCloud = rnd.Next (int.MaxValue) % 3;
			// The starting height is in the range 0 to height/4 - 1.
			int cloudY = rnd.Next (int.MaxValue) % (int)(EngineManager.Instance.windowWidthHeight.Y / cloudCount);
			for (int i = 0; i < cloudCount; i++) {
				Sprite cloud = new Sprite (String.Format ("chmura0{0}", ((firstCloud + i) % 3) + 1), "Content/Sprites/menu_buttons.xml");
				// The cast applies to the sum before the modulo. With a height of 800, the step is
				// about 114.29 and the modulus is 160: a cloudY of 50 becomes 164 % 160 = 4, and
				// the next cloud gets 118.
				cloudY = (int)(cloudY + EngineManager.Instance.windowWidthHeight.Y / (cloudCount + 3)) % (int)(EngineManager.Instance.windowWidthHeight.Y / (cloudCount + 1));
				// Clouds are spread evenly across the width: at a width of 480 they sit at x = 0,
				// 120, 240 and 360.
				cloud.Position = new Vector2 ((EngineManager.Instance.windowWidthHeight.X / cloudCount) * i, cloudY);
				cloud.Color = new Color (255, 255, 255, 245);
				cloud.isControl = true;
				if (this.currentWorld == 2) {
					// In world 2 each cloud gets a slight tint: shade 0 to 6 gives red and green
					// of 244 to 250, with blue at 255.
					int shade = (rnd.Next () % 7);
					cloud.Color = new Color ((byte)(244 + shade), (byte)(244 + shade), (byte)255, (byte)245);
				}
				rnd = new Random ();
				float ratioX = (
					(rnd.Next (2) + 1) / 10.0f
				);
				float ratioY = (rnd.Next (2) + 1) / 10.0f;
				// ratioX and ratioY are each 0.1 or 0.2. The depth value is (i/10 + 1 + ratioX +
				// ratioY) / 1000, so i = 2 with ratios 0.1 and 0.2 gives 1.5 / 1000 = 0.0015.
				parallax.AddChild (cloud, ((i / 10.0f) + 1 + ratioX + ratioY) / 1000.0f, ratioX, ratioY, 0, 0);
			}
		}


		/// <summary>
		/// sender must be a Trigger, or the cast throws. A fresh pointer sprite replaces the field
		/// on every call, but only cases 5, 5444 and 17 add it as a child. Dark text fades with
		/// FadeOutToAlpha after DelayTime(60). The white texts (ids 26, 27 and 25) use FadeOut
		/// instead. An id not listed here changes no text.
		/// </summary>
		public void updateTutorial (object sender)
		{
			pointer = new Sprite ("toutorial_arrow", "Content/Sprites/menu_buttons.xml");
			pointer.Color = Color.Black;
			Trigger tr = (Trigger)sender;
			NortaTec.Actions.Sequence textFade = new NortaTec.Actions.Sequence (
                new NortaTec.Actions.DelayTime (60f), 
                new NortaTec.Actions.FadeOutToAlpha (30f)
			);
			NortaTec.Actions.Sequence pointerFade = new NortaTec.Actions.Sequence (
                new NortaTec.Actions.DelayTime (60f),
                new NortaTec.Actions.FadeOutToAlpha (30f)
			);
			NortaTec.Actions.Sequence whiteTextFade = new NortaTec.Actions.Sequence (
	                new NortaTec.Actions.DelayTime (60f),
	                new NortaTec.Actions.FadeOut (30f)
			);
			
			// Polish text is scaled down further, to .275. This scale carries into later tutorial
			// texts because it is never reset.
			if (CultureInfo.CurrentCulture.EnglishName.Contains ("Polish")) {
				tutorialText.setScale (.275f);
			}
			
			switch (tr.textId) {
			case 5:
				tutorialText.Text = Strings.Strings.Tutorial_1_2;
				tutorialText.Position = new Vector2 (350, 50);
				tutorialText.Visible = true;
				pointer.Position = new Vector2 (250, 100);
				pointer.Rotation = MathHelper.ToRadians (-45);
				AddChild (pointer, 0.9f);
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				NortaTec.Actions.ActionManager.Instance.AddAction (pointerFade, pointer);
				break;
			case 9:
				tutorialText.Text = Strings.Strings.Tutorial_1_1;
				tutorialText.Position = new Vector2 (240, 300);
				tutorialText.Visible = true;
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				break;
			
			case 12:
				tutorialText.Text = Strings.Strings.Tutorial_2_6;
				tutorialText.Position = new Vector2 (250, 100);
				tutorialText.Visible = true;
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				
				break;
			case 776:
				tutorialText.Text = Strings.Strings.Tutorial_1_4;
				tutorialText.Position = new Vector2 (100, -50);
				// Italian text is placed 50 higher than other languages.
				if (CultureInfo.CurrentCulture.EnglishName == "Italian (Italy)") {
					tutorialText.Position = new Vector2 (100, -100);
				}
				tutorialText.Visible = true;
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				
				break;
			case 5444:
				tutorialText.Text = Strings.Strings.Tutorial_1_6;
				tutorialText.Position = new Vector2 (350, -100);
				tutorialText.Visible = true;
				pointer.Position = new Vector2 (430, -150);
				pointer.Rotation = MathHelper.ToRadians (15);
				AddChild (pointer, 0.9f);
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				NortaTec.Actions.ActionManager.Instance.AddAction (pointerFade, pointer);
				break;
			case 17:
				tutorialText.Text = Strings.Strings.Tutorial_1_7;
				tutorialText.Position = new Vector2 (125, -100);
				tutorialText.Visible = true;
				pointer.Position = new Vector2 (125, -50);
				pointer.Rotation = MathHelper.ToRadians (180);
				AddChild (pointer, 0.9f);
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				NortaTec.Actions.ActionManager.Instance.AddAction (pointerFade, pointer);
				break;
			case 8:
				tutorialText.Text = Strings.Strings.Tutorial_1_10;
				tutorialText.Position = new Vector2 (250, 400);
				tutorialText.Visible = true;
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				break;
			
			case 14:
				tutorialText.Text = Strings.Strings.Tutorial_2_15;
				tutorialText.Position = new Vector2 (250, 50);
				tutorialText.Visible = true;
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				break;
			case 24:
				tutorialText.Text = Strings.Strings.Tutorial_2_13;
				tutorialText.Position = new Vector2 (300, 150);
				tutorialText.Visible = true;
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				break;
			case 26:
				tutorialText.Text = Strings.Strings.Tutorial_3_1;
				tutorialText.Position = new Vector2 (250, 380);
				tutorialText.Visible = true;
				// White text matters later: onUpdate reads the red channel (0 or 255) to choose
				// which game-over fade to run.
				tutorialText.Color = Color.White;
				NortaTec.Actions.ActionManager.Instance.AddAction (whiteTextFade, tutorialText);
				break;
			case 27:
				tutorialText.Text = Strings.Strings.Tutorial_3_4;
				tutorialText.Position = new Vector2 (250, -100);
				tutorialText.Visible = true;
				tutorialText.Color = Color.White;
				NortaTec.Actions.ActionManager.Instance.AddAction (whiteTextFade, tutorialText);
				break;
			case 25:
				tutorialText.Text = Strings.Strings.Tutorial_3_7;
				tutorialText.Position = new Vector2 (250, 160);
				tutorialText.Visible = true;
				tutorialText.Color = Color.White;
				NortaTec.Actions.ActionManager.Instance.AddAction (whiteTextFade, tutorialText);
				break;
			case 333:
				tutorialText.Text = Strings.Strings.Tutorial_4_1;
				tutorialText.Position = new Vector2 (250, 160);
				tutorialText.Visible = true;
				NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
				break;
			// Builds the credits screen: eleven StaticText controls anchored at their centres on x
			// = 240, with role labels from Strings and name lines below them, stepping down from y
			// = 40 to y = 440.
			case 118:
				StaticText studio = new StaticText (new Vector2 (240, 200), Vector2.Zero);

				studio.Position = new Vector2 (240, 40);
				studio.setScale (.35f);
				studio.Font.Spacing = 1;
				studio.zOrder = 1;
				studio.anchor = new Vector2 (.5f, .5f);
				studio.Text = "Sample Studio";
				studio.Color = Color.Black;
				addControl (studio);
				
				StaticText producer = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				producer.Position = new Vector2 (240, 90);
				producer.setScale (.35f);
				producer.Font.Spacing = 1;
				producer.zOrder = 1;
				producer.anchor = new Vector2 (.5f, .5f);
				producer.Text = Strings.Strings.Producer;
				producer.Color = Color.Black;
				addControl (producer);

				StaticText producer1 = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				producer1.Position = new Vector2 (240, 120);
				producer1.setScale (.35f);
				producer1.Font.Spacing = 1;
				producer1.zOrder = 1;
				producer1.anchor = new Vector2 (.5f, .5f);
				producer1.Text = "Alex Sample";
				producer1.Color = Color.Black;
				addControl (producer1);

				StaticText artd = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				artd.Position = new Vector2 (240, 170);
				artd.setScale (.35f);
				artd.Font.Spacing = 1;
				artd.zOrder = 1;
				artd.anchor = new Vector2 (.5f, .5f);
				artd.Text = Strings.Strings.Art_Director;
				artd.Color = Color.Black;
				addControl (artd);

				StaticText artd1 = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				artd1.Position = new Vector2 (240, 200);
				artd1.setScale (.35f);
				artd1.Font.Spacing = 1;
				artd1.zOrder = 1;
				artd1.anchor = new Vector2 (.5f, .5f);
				artd1.Text = "Chris Sample";
				artd1.Color = Color.Black;
				addControl (artd1);

				StaticText leadProgrammer = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				leadProgrammer.Position = new Vector2 (240, 250);
				leadProgrammer.setScale (.35f);
				leadProgrammer.Font.Spacing = 1;
				leadProgrammer.zOrder = 1;
				leadProgrammer.anchor = new Vector2 (.5f, .5f);
				leadProgrammer.Text = Strings.Strings.Lead_Programmer;
				leadProgrammer.Color = Color.Black;
				addControl (leadProgrammer);

				StaticText leadProgrammer2 = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				leadProgrammer2.Position = new Vector2 (240, 280);
				leadProgrammer2.setScale (.35f);
				leadProgrammer2.Font.Spacing = 1;
				leadProgrammer2.zOrder = 1;
				leadProgrammer2.anchor = new Vector2 (.5f, .5f);
				leadProgrammer2.Text = "Jordan Sample";
				leadProgrammer2.Color = Color.Black;
				addControl (leadProgrammer2);

				StaticText juniorProgrammer = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				juniorProgrammer.Position = new Vector2 (240, 330);
				juniorProgrammer.setScale (.35f);
				juniorProgrammer.Font.Spacing = 1;
				juniorProgrammer.zOrder = 1;
				juniorProgrammer.anchor = new Vector2 (.5f, .5f);
				juniorProgrammer.Text = Strings.Strings.Junior_Programmer;
				juniorProgrammer.Color = Color.Black;
				addControl (juniorProgrammer);

				StaticText juniorProgrammer1 = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				juniorProgrammer1.Position = new Vector2 (240, 360);
				juniorProgrammer1.setScale (.35f);
				juniorProgrammer1.Font.Spacing = 1;
				juniorProgrammer1.zOrder = 1;
				juniorProgrammer1.anchor = new Vector2 (.5f, .5f);
				juniorProgrammer1.Text = "Sam Sample";
				juniorProgrammer1.Color = Color.Black;
				addControl (juniorProgrammer1);

				StaticText sound = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				sound.Position = new Vector2 (240, 410);
				sound.setScale (.35f);
				sound.Font.Spacing = 1;
				sound.zOrder = 1;
				sound.anchor = new Vector2 (.5f, .5f);
				sound.Text = Strings.Strings.Sound;
				sound.Color = Color.Black;
				addControl (sound);

				StaticText sound1 = new StaticText (new Vector2 (240, 400), Vector2.Zero);

				sound1.Position = new Vector2 (240, 440);
				sound1.setScale (.35f);
				sound1.Font.Spacing = 1;
				sound1.zOrder = 1;
				sound1.anchor = new Vector2 (.5f, .5f);
				sound1.Text = "Taylor Sample";
				sound1.Color = Color.Black;
				addControl (sound1);
				break;
			}
		}

		/// <summary>
		/// Does nothing once the game is over. Otherwise it loads a new GameNode for the same path,
		/// level and world. Because CURRENT_LEVEL still matches, the level keeps its displacement
		/// and skips the preview.
		/// </summary>
		public void restartLevel ()
		{
			
			if (state != Common.GameState.GameOver) {
				EngineManager.windowStack.ReplaceScene (new GameNode (levelName, currentLevel, currentWorld));
			}
		}
		
		
	
		/// <summary>
		/// Below MAX_LEVELS, the level number is increased and the next path is built from the
		/// world and that number. In trial mode from level 8 onward, the buy screen is flagged and
		/// started, and the next level still loads. At or past MAX_LEVELS, the game goes to the
		/// world's sub-menu, or to the Outro when this is the last world.
		/// </summary>
		public void startNextLevel ()
		{
			if (currentLevel < Common.MAX_LEVELS) {
				if (Guide.IsTrialMode &  currentLevel >= 8) {
	
					List<string> list = new List<string> ();
					list.Add (Strings.Strings.OK);
					list.Add (Strings.Strings.Cancel);
					Common.isBuyScreenShown = true;
					WindowStack.buy.ScreenState = ScreenState.TransitionOn;
					levelName = String.Format ("Content/levels/level{0}_{1}.svg", currentWorld, ++currentLevel);
					hud.RemoveAllChildren ();
					EngineManager.windowStack.ReplaceScene (new GameNode (levelName, (currentLevel), currentWorld));
				} else {
					levelName = String.Format ("Content/levels/level{0}_{1}.svg", currentWorld, ++currentLevel);
					hud.hideInGameMenu ();
					hud.RemoveAllChildren ();
					EngineManager.windowStack.ReplaceScene (new GameNode (levelName, (currentLevel), currentWorld));
				}
			
			} else {
				if (this.currentLevel >= Common.MAX_LEVELS && currentWorld != Common.MAX_WORLD) {
					EngineManager.windowStack.ReplaceScene (new SubMenuScene (this.currentWorld));
				} else {
					EngineManager.windowStack.ReplaceScene (new Outro ());
				}
			}
		}

		/// <summary>
		/// Any state other than Paused, GameOver included, becomes Paused.
		/// </summary>
		public void TogglePause ()
		{
			if (state == Common.GameState.Paused)
				state = Common.GameState.Playing;
			else
				state = Common.GameState.Paused;
		}
		
		public override void onUpdate (GameTime gameTime)
		{
			base.onUpdate (gameTime);
			// Adds only the Milliseconds part of the elapsed frame time (0 to 999).
			Common.leaderBoardTime += gameTime.ElapsedGameTime.Milliseconds;
			
			// Runs once per game over, and only when tutorial text is showing. Running fades are
			// replaced with quick ones: dark text (red 0) and its pointer fade to alpha, while
			// white text (red 255) fades out.
			if (state == Common.GameState.GameOver && !didGameOver && tutorialText.Visible) {
				didGameOver = true;
				NortaTec.Actions.Sequence textFade = new NortaTec.Actions.Sequence (
	                new NortaTec.Actions.DelayTime (0f), 
	                new NortaTec.Actions.FadeOutToAlpha2 (4)
				);
				NortaTec.Actions.Sequence pointerFade = new NortaTec.Actions.Sequence (
	                new NortaTec.Actions.DelayTime (0f),
	                new NortaTec.Actions.FadeOutToAlpha2 (4)
				);
				NortaTec.Actions.Sequence whiteTextFade = new NortaTec.Actions.Sequence (
		                new NortaTec.Actions.DelayTime (0f),
		                new NortaTec.Actions.FadeOut (4)
				);
				
				if (tutorialText.Color.R == 0) {
					NortaTec.Actions.ActionManager.Instance.RemoveAllActionsForTarget (tutorialText);
					NortaTec.Actions.ActionManager.Instance.AddAction (textFade, tutorialText);
					if (pointer != null) {
						NortaTec.Actions.ActionManager.Instance.RemoveAllActionsForTarget (pointer);
						NortaTec.Actions.ActionManager.Instance.AddAction (pointerFade, pointer);
					}
				}
				if (tutorialText.Color.R == 255) {
					NortaTec.Actions.ActionManager.Instance.RemoveAllActionsForTarget (tutorialText);
					NortaTec.Actions.ActionManager.Instance.AddAction (whiteTextFade, tutorialText);
				}
			}
			// After the fade-in, the game enters Playing once, provided there is no camera
			// preview, tutorial or in-game menu. While the preview is still running it stays
			// paused.
			if (!playingGame && !Camera.showLevel && didFinish && !hud.tutorialShowed && !hud.showedInGameMenu) {
				state = Common.GameState.Playing;
				playingGame = true;
			} else if (!playingGame && Camera.showLevel && didFinish && !hud.tutorialShowed) {
				state = Common.GameState.Paused;
			}
			// The Back button is checked in this order: credits, summary open, game over, then
			// open the menu, and otherwise close the tutorial or menu and toggle pause. The early
			// return skips physics and drawing updates for that frame.
			if (Microsoft.Xna.Framework.Input.GamePad.GetState (PlayerIndex.One).Buttons.Back == Microsoft.Xna.Framework.Input.ButtonState.Pressed) {
				if (levelName.Contains ("credits")) {
					hud.back_Clicked (null, null);
				} else if (hud.summaryShowed) {
					returnToLevelSelect ();
				} else if (state == Common.GameState.GameOver && !hud.summaryShowed) {
					hud.showLevelSummary ();
				} else if (!hud.showedInGameMenu && !hud.summaryShowed && !hud.tutorialShowed && !levelName.Contains ("credits")) {
					if (hud.showedAreYouSure) {
						hud.destroyMessageBox ();
					}
					if (didFinish) {
						hud.showInGameMenu ();
					}
					
					
				} else {
					if (hud.tutorialShowed) {
						hud.hideTutorial ();
						TogglePause ();
					} else {
						hud.hideInGameMenu ();
						TogglePause ();
					}
				}
				return;
			}
			
			// The tint is switched only on a change. Entering Playing restores white, hides the
			// level label by making it fully transparent, and gives a white pointer the tutorial
			// text's colour. Entering Paused tints the scene once, while the parallax is still
			// white.
			if (state == Common.GameState.Playing && parallax.Color != Color.White) {
				parallax.setColor (Color.White);
				setColor (Color.White);
				if (pointer != null) {
					if (pointer.Color.R == 255) {
						pointer.Color = tutorialText.Color;
					}
				}
				hud.levelLabel.Color = new Color (0, 0, 0, 0);
			} else if (state == Common.GameState.Paused) {
				if (parallax.Color.Equals (Color.White)) {
					setColor (pausedColor);
					parallax.setColor (pausedColor);
					hud.levelLabel.Color = Color.White;
				}
			}
			if (state != Common.GameState.Paused) {
				float dt = (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0f;
				// The step is capped at 0.1 s. A 250 ms frame advances physics by 0.1 s, while a
				// 16 ms frame advances it by 0.016 s.
				float timeStep = Math.Min (dt, (1.0f / 10.0f));
				world.Step (timeStep);
				Time += timeStep;
				// This compares exact Vector2 equality, so any movement at all resets the idle
				// timer.
				if (hero.Position == idleHeroPosition) {
					idleTime += gameTime.ElapsedGameTime;
				} else {
					idleTime = new TimeSpan ();
					idleHeroPosition = hero.Position;
				}
				if (idleTime.TotalSeconds > 10) {
					hud.showInGameMenu ();
					idleTime = new TimeSpan ();
				}
			}
			updateSprites (gameTime);
			// Queued bodies are removed only here, after the physics step and after every BodyNode
			// has been updated.
			removeB2Bodies ();
			particles.onUpdate (gameTime);
			if (particles != null && particles.Count > 0) {
				for (int i = 0; i < particles.Count; i++) {
					particles [i].Update (gameTime);
				}

			}
			// The parallax follows the camera only while the game is playing.
			if (state == Common.GameState.Playing) {
				parallax.lastPosition = Camera.Position;
				parallax.onUpdate (gameTime);
			}
			// Opens the tutorial on the first frame of level 1, world 1, and pauses the game if it
			// was playing.
			if (firstRun) {
				firstRun = false;
				if (currentLevel == 1 && currentWorld == 1 && !levelName.Contains ("credits")) {
					hud.createTutorial ();
					if (state == Common.GameState.Playing) {
						TogglePause ();
					}
				}
			}
			
			
			
		}
		private void updateSprites (GameTime gameTime)
		{
			
						
			foreach (Body currentBody in world.BodyList) {
				// Every body's UserData must be a BodyNode or null, or this cast throws.
				BodyNode userData = (BodyNode)currentBody.UserData;
				if (userData != null) {
					userData.Update (gameTime);
				}
			}
			
		}
		
		private Sprite pointer;
		bool didGameOver;

		/// <summary>
		/// Called from onDraw when the fade-in completes. It notifies every BodyNode, restores
		/// white, and sets didFinish, which onUpdate waits for before starting play.
		/// </summary>
		public void onEnterTransitionDidFinish ()
		{
			foreach (Body currentBody in world.BodyList) {
				BodyNode userData = (BodyNode)currentBody.UserData;
				if (userData != null) {
					userData.onEnterTransitionDidFinish ();
				}
			}
			setColor (Color.White);
			didFinish = true;
			if (!hud.tutorialShowed && !Camera.showLevel) {
				state = Common.GameState.Playing;
			}
			
		}
		bool didFinish;
		public override void onDraw (GameTime gameTime)
		{	
			
			if (currentWorld == 1 && currentLevel <= 3 && !levelName.Contains ("credits")) {
				// Alpha is 255 divided by the level, using integer division: 255, 127 and 85 for
				// levels 1, 2 and 3.
				Color lineColor = new Color (0, 0, 0, 255 / (currentLevel));
				line.DrawDottedLine (3, lineColor, new Vector2 (240, -200), new Vector2 (240, 800), 20);
			}
			
			if (this.ScreenState == ScreenState.TransitionOff) {
				// During the fade-out, each draw adds 0.075 and multiplies the current RGB by (1 -
				// fadeOut), so the darkening compounds from frame to frame.
				this.fadeOut += 0.075f;
				
				Color = new Color ((byte)(Color.R * (1 - fadeOut)), (byte)(Color.G * (1 - fadeOut)), (byte)(Color.B * (1 - fadeOut)), Color.A);
				this.setColor (Color);
			}
			
			// A fadeTex overlay covers the scene with white that fades to transparent as fadeOut
			// grows. After 14 draws, 14 × 0.075 = 1.05 passes 1, so the screen goes Active and
			// onEnterTransitionDidFinish runs.
			if (this.ScreenState == ScreenState.TransitionOn) {
				this.fadeOut += 0.075f;
				
				
				EngineManager.Instance.spriteBatch.Draw (
					this.fadeTex,
					new Rectangle (-3000, -3000, 9000, 9000),
					null,
					new Color ((byte)(255 * (1 - fadeOut)), (byte)(255 * (1 - fadeOut)), (byte)(255 * (1 - fadeOut)), (byte)(255 * (1 - fadeOut))),
					0,
					Vector2.Zero,
					SpriteEffects.None,
					1
					);
				
				if (this.fadeOut > 1.0f) {
					this.fadeOut = 0.0f;
					Color = Color.White;
					this.ScreenState = ScreenState.Active;
					this.onEnterTransitionDidFinish ();
				}
			}

			// The tutorial text is drawn directly here rather than as a child of this node.
			tutorialText.onDraw (gameTime);

			if (particles != null) {
				for (int i = 0; i < particles.Count; i++) {
					particles [i].Draw (gameTime);
				}
			}

			
			base.onDraw (gameTime);
			
		}
		
		public void OnDrawDebugPhysics (GameTime gameTime)
		{
			
		}
		public void onDrawBackground (GameTime gameTime)
		{
			if (levelName.Contains ("credits")) {
				EngineManager.Instance.spriteBatch.Draw (
			    	backgroundS.texture,
			    	new Vector2 (0, 0),
			    	backgroundS.texture_.GetTextureRect (),
			    	Color
				);
			} else {
				SpriteEffects eff = SpriteEffects.None;
				Vector2 pos = new Vector2 (0, 0);
				// Even levels draw the background mirrored. The 1024 by 1024 source area is scaled
				// by .8 to about 819 px.
				if (currentLevel % 2 == 0) {
					eff = SpriteEffects.FlipHorizontally;
				}
				EngineManager.Instance.spriteBatch.Draw (
			    	background,
			    	pos,
			    	new Rectangle (0, 0, 1024, 1024),
			    	Color.White,
			    	0.0f,
			    	Vector2.Zero,
			    	.8f,
			    	eff,
			    	0f
				);
				if (snowFalling != null) {
					snowFalling.Draw (gameTime);
				}
				parallax.onDraw (gameTime);
			}
			
		}

		public IEnumerator GetEnumerator ()
		{
			return (Children as IEnumerable<Node>).GetEnumerator ();
		}

		internal void returnToLevelSelect ()
		{
			EngineManager.windowStack.ReplaceScene (new LevelMenuScene (this.currentWorld));
		}

		/// <summary>
		/// Queues a body for removal, ignoring a body that is already queued by reference. The body
		/// stays in the world until removeB2Bodies runs.
		/// </summary>
		public void removeB2Body (Body body)
		{
			for (int i = 0; i < bodiesToRemove.Count; i++) {
				if (bodiesToRemove [i] == body) {
					return;
				}
			}
			bodiesToRemove.Add (body);
		}
		
		/// <summary>
		/// For each queued body, this removes it from the world, clears its BodyNode's body_,
		/// detaches the node from its parent and drops it from the queue. UserData must be a
		/// BodyNode with a parent.
		/// </summary>
		public void removeB2Bodies ()
		{
			for (int i = 0; i < bodiesToRemove.Count; i++) {
				if (bodiesToRemove [i] != null) {
					BodyNode bn = (BodyNode)bodiesToRemove [i].UserData;
					world.RemoveBody (bodiesToRemove [i]);
					bn.body_ = null;
					bn.Parent.RemoveChild (bn);
					bodiesToRemove.Remove (bodiesToRemove [i]);
				}
			}
		}

		/// <summary>
		/// Adds one point and pushes the new total to the HUD.
		/// </summary>
		public void increaseScore ()
		{
			Score += 1;
			
			hud.onUpdateScore (Score);
		}

		public void snowEmitterCall ()
		{
			// emitterY always ends up at -600 from the fixed values set here, whatever the camera
			// gives.
			int emitterY = (int)Camera.MinPosition.Y;
			emitterY = -400;
			if (emitterY != 170) {
				emitterY = -600;
			}
			
			// A MaxPosition.X of 240 means a level one screen wide: four emitters go at x = 80,
			// 160, 240 and 320.
			if (Convert.ToInt32 (Camera.MaxPosition.X) == 240) {
				snowing = new Snowing (4);
				
				snowing.AddParticles (new Vector2 (80, emitterY));
				snowing.AddParticles (new Vector2 (160, emitterY));
				snowing.AddParticles (new Vector2 (240, emitterY));
				snowing.AddParticles (new Vector2 (320, emitterY));
				particles.Add (snowing);
				return;
			}
			snowing = new Snowing (Convert.ToInt32 (Camera.MaxPosition.X + 80) / 80);
			// Emitters are placed every 80 px. With a MaxPosition.X of 480, the loop runs while ii
			// < 560 and adds emitters at 80, 160 and so on up to 480.
			for (int ii = 80; ii < Convert.ToInt32 (Camera.MaxPosition.X + 80); ii += 80) {
				snowing.AddParticles (new Vector2 (ii, emitterY));
			}
			particles.Add (snowing);
		}



		
		/// <summary>
		/// Called by the world 3 repeating action. No rock spawns while the game is paused.
		/// </summary>
		public void updateRocks ()
		{
			if (state != Common.GameState.Paused) {
				runRocks (false);
			}
		}
		
		public void runRocks (bool firstTime)
		{
			// When gravity has changed since the last call, every existing rock (Tag >= 10000) is
			// re-aimed for the new direction before a new rock spawns. The loop casts every child
			// to Sprite.
			if (!previousGrav.Equals (world.Gravity)) {
				foreach (Sprite child in Children) {
					if (child.Tag >= 10000) {
						setMoveRocks (child);
					}
				}
				previousGrav = world.Gravity;
			}
			Vector2 screenSize = EngineManager.Instance.windowWidthHeight;
			Random rnd = new Random ();
			// Picks one of six rock sprites (0 to 5) and flips half of them vertically at random.
			Sprite rock = new Sprite (String.Format ("rock{0}", ((rnd.Next ()) % 6)), "Content/Sprites/menu_buttons.xml");
			rock.Tag = rockTAG++;
			AddChild (rock);
			if (rnd.Next () % 2 == 0) {
				rock.effects = SpriteEffects.FlipVertically;
			}
			Vector2 gravity = world.Gravity;
			Vector2 size = EngineManager.Instance.windowWidthHeight;
			if (gravity.Y > 0) {
				// The X position falls between 80 and MaxPosition.X + 79. Rocks start at y = -600
				// when gravity points down, and at the screen height when it points up.
				rock.Position = new Vector2 ((rnd.Next () % (int)Camera.MaxPosition.X) + 80, -600);
			}
			if (gravity.Y < 0) {
				rock.Position = new Vector2 ((rnd.Next () % (int)Camera.MaxPosition.X) + 80, screenSize.Y);
			}
			setMoveRocks (rock);
			
			
		
		}
		
		/// <summary>
		/// Clears the sprite's actions, then adds two: an endless spin (one full turn either way
		/// over a duration of 30 to 59), and a move lasting 160 to 239 toward the screen height
		/// (gravity down) or y = -400 (gravity up), followed by removeRocks.
		/// </summary>
		public void setMoveRocks (Sprite sprite)
		{
			Vector2 gravity = world.Gravity;
			
			NortaTec.Actions.ActionManager.Instance.RemoveAllActionsForTarget (sprite);
			Random rnd = new Random ();
			NortaTec.Actions.MoveTo move = null;
			if (gravity.Y > 0) {
				move = new NortaTec.Actions.MoveTo (
					(160 + (rnd.Next () % 80)),
				new Vector2 (sprite.Position.X, EngineManager.Instance.windowWidthHeight.Y)
				);
			}
			if (gravity.Y < 0) {
				move = new NortaTec.Actions.MoveTo (
						(160 + (rnd.Next () % 80)),
				new Vector2 (sprite.Position.X, -400 + 0)
				);
			}
			NortaTec.Actions.CallFuncN call = new NortaTec.Actions.CallFuncN (removeRocks);
			NortaTec.Actions.ActionManager.Instance.AddAction (new NortaTec.Actions.RepeatForever (
			new NortaTec.Actions.RotateBy (
					30 + (rnd.Next () % 30), 
				MathHelper.TwoPi * (rnd.Next () % 2 == 0 ? 1 : -1)
			)), sprite);
			NortaTec.Actions.ActionManager.Instance.AddAction (NortaTec.Actions.Sequence.Construct (
			move,
			call
			), sprite);
		}

		/// <summary>
		/// Called with the rock as the sender once its move ends. It removes the rock from Children
		/// directly.
		/// </summary>
		public void removeRocks (Object sender)
		{
			Children.Remove ((Sprite)sender);
		}
	}
}
