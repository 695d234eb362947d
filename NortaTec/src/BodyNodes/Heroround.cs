/*
 * Drives the player's round body and its separately animated head. The constructor replaces the
 * body's fixtures with one dynamic circle, loads the face frames and schedules the first
 * faceChangeTimer. Each Update tilts the head smoothly, clamps spin, shows fear when falling fast,
 * and at intervals turns input from mouse or accelerometer into torque through move. On contact,
 * BeginContact invokes touchedByHero on the other body by reflection, and PostSolve reacts to hard
 * hits with a squash animation, a sound and surface particles. All expressions share the head_
 * action queue: each change clears it and reschedules faceChangeTimer, which returns the face to
 * normal.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NortaTec.Actions;
using NortaTec.FlashParser;
using NortaTec.Particles;
using System.Windows;

namespace NortaTec.BodyNodes
{
	public class Heroround : BodyNode
	{
        /// <summary>
        /// Current expression; the changeFace methods skip restarting an expression already shown,
        /// and faceChangeTimer plays a blink only while it is eye_normal.
        /// </summary>
        private actualEyesState actualState;
        /// <summary>
        /// Set when a Touch sound starts and cleared by ulockPlaySound three seconds later; while
        /// set, playSound plays nothing new.
        /// </summary>
        private bool playSoundLocked;
        public Sprite head_;
        /// <summary>
        /// Smoothed head tilt in degrees, an exponential average of the target tilt computed in
        /// Update.
        /// </summary>
        private float rotationOld;
        /// <summary>
        /// False while the squash animation runs, so hits during it do not start another one.
        /// </summary>
        private bool canBounce;
        /// <summary>
        /// Id of the last Touch sound, kept so an Exit sound can stop it.
        /// </summary>
        private string soundId_;
        /// <summary>
        /// Accumulates elapsed milliseconds divided by 100 and is compared against
        /// kPhysicsHeroForceInterval; with 16 ms frames it reaches 0.16, then 0.32, so torque is
        /// applied about every second frame.
        /// </summary>
        private float lastTimeForceApplied_;
        private static float kPhysicsHeroForceInterval = 0.3f;
        /// <summary>
        /// Frame list for the random blink; prepareAnims fills it with four copies of frame 0, and
        /// faceChangeTimer clears and refills it.
        /// </summary>
        private List<TextureFromXML> anims = new List<TextureFromXML>(10);
        private List<TextureFromXML> frameSmile1 = new List<TextureFromXML>();
        private List<TextureFromXML> frameSmile2 = new List<TextureFromXML>();
        private List<TextureFromXML> frameFear = new List<TextureFromXML>();
        private List<TextureFromXML> framePain = new List<TextureFromXML>();
        /// <summary>
        /// Holds panda-ship-01 to panda-ship-15 at indices 0 to 14.
        /// </summary>
        private List<TextureFromXML> frameAll = new List<TextureFromXML>();
        private List<TextureFromXML> animList = new List<TextureFromXML>(40);
        
		public Heroround(Body body, GameNode game) : base(body, game)
		{
			// Asks for every kind of contact callback on this body.
			reportContacts = (int)bn_contact.BN_CONTACT_ALL;
			// Whatever fixtures the level gave the body are dropped, so the hero collides only
			// through a circle of radius 0.32 with density 10.
			DestroyAllFixturesFromBody(body);
			CircleShape kCircle1 = new CircleShape(0.32f, 10.0f);
			Fixture heroFixture = body.CreateFixture(kCircle1);
			heroFixture.Body.BodyType = BodyType.Dynamic;
			body.BodyType = BodyType.Dynamic;
			// Zero restitution keeps the body from rebounding; the visible bounce is the scale
			// animation in bounceBody.
			body.Restitution = 0;
			body.Friction = 1;
			canBounce = true;
			// Body and head come from the same sprite sheet; the head is a child placed at the
			// body's origin so it can be rotated on its own.
			this.setSprite("panda-ship-01", "Content/Sprites/sprites.xml");
			this.head_ = new Sprite("panda-ship-02", "Content/Sprites/sprites.xml");
			this.head_.SetPosition(0f, 0f);
			this.AddChild(this.head_);
			this.prepareAnims();
			// First expression change after 15 seconds; faceChangeTimer then keeps scheduling
			// itself.
			NortaTec.Actions.ActionManager.Instance.AddAction(new Sequence(new DelayTime(15.0f), new CallFunc(new CallFuncNoArgs(this.faceChangeTimer))), this);
			// In world 3 an extra sprite is attached to the head, so it tilts with the head.
			if (game_.currentWorld == 3)
			{
				Sprite sprite = new Sprite("klosz", "Content/Sprites/sprites.xml");
				this.head_.AddChild(sprite);
			}
		}

		public override bool BeginContact(Contact contact)
		{
			bool heroIsA = false;
			Fixture fixtureA = contact.FixtureA;
			Fixture fixtureB = contact.FixtureB;
			object userDataA = fixtureA.Body.UserData;
			object userDataB = fixtureB.Body.UserData;
			// Contacts with a body lacking UserData are ignored.
			if (null == userDataA || null == userDataB)
			{
				return false;
			}
			Type typeA = userDataA.GetType();
			Type typeB = userDataB.GetType();
			// Exact type check, so a subclass of Heroround would not count as the hero.
			if (typeA.Equals(typeof(Heroround)))
			{
				heroIsA = true;
			}
			if (heroIsA)
			{
				// Reflection runs touchedByHero on the runtime type of the other body, so
				// overrides such as BadGuy's level restart take effect.
				typeB.InvokeMember("touchedByHero", System.Reflection.BindingFlags.InvokeMethod, null, userDataB, null);
			}
			else
			{
				typeA.InvokeMember("touchedByHero", System.Reflection.BindingFlags.InvokeMethod, null, userDataA, null);
			}
			return true;
		}

		public override void EndContact(Contact contact)
		{
		}

		public override void PreSolve(Contact contact, ref Manifold oldManifold)
		{
		}

		public override void PostSolve(Contact contact, ContactConstraint impulse)
		{
			// Finds the largest normal impulse over the contact points.
			float maxImpulse = 0;
			for (int i = 0; i < impulse.PointCount; i++)
			{
                maxImpulse = Math.Max(maxImpulse, impulse.Points[i].NormalImpulse);
                float tangentImpulse = maxImpulse;
                tangentImpulse = impulse.Points[i].NormalImpulse;
			}
			// Impulses above 12 count as a hard hit and also get the pain face above 20; an
			// impulse of 15 bounces and plays a sound but keeps the face.
			if (maxImpulse > 12)
			{
                if (maxImpulse > 20)
                {
                    this.changeFacePain();
                }

				// Only fixture A is checked for being a sensor.
				if (!contact.FixtureA.IsSensor)
				{
					// The restitution of the surface the hero hit, not the hero's own, picks the sound.
					float surfaceRestitution = (contact.FixtureA.Body == body_ ? contact.FixtureB : contact.FixtureA).Restitution;
					this.bounceBody();
					// Surface restitution picks the sound: below 0.2 dull, above 1 strong,
					// otherwise normal; 0.5 plays the normal sound and emits particles, while
					// exactly 1.0 plays the normal sound without particles.
					if (surfaceRestitution < 0.2f)
					{
						EngineManager.Instance.musicManager.PlaySoundEffect("bez_odbicia");
					}
					else if (surfaceRestitution > 1)
					{
						EngineManager.Instance.musicManager.PlaySoundEffect("duze_odbicie");
					}
					else
					{
						EngineManager.Instance.musicManager.PlaySoundEffect("zwykle_odbicie");
					}

					// Particles are emitted only for surfaces with restitution below 1.
					if (surfaceRestitution < 1)
					{
						this.emitterCallback(contact);
					}
				}
			}
		}

		public void bounceBody()
		{
			if (canBounce)
			{
				canBounce = false;
				Vector2 baseScale = new Vector2(1, 1);
				// Durations scale by time, giving 0.6, 0.7 and 1.2: squash to 1.1 by 0.9, stretch
				// to 0.95 by 1.05, back to 1, then bounceUnlock allows the next bounce.
				int time = 10;
				Sequence action = new Sequence(new ScaleTo(0.06f * time, baseScale.X * 1.1f, baseScale.Y * 0.9f), new Sequence(new ScaleTo(0.07f * time, baseScale.X * 0.95f, baseScale.Y * 1.05f), new Sequence(new ScaleTo(0.12f * time, baseScale.X * 1, baseScale.Y * 1), new CallFuncN(new CallFuncSender(bounceUnlock)))));
				NortaTec.Actions.ActionManager.Instance.AddAction(action, this);
			}
		}

		/// <summary>
		/// Last step of the squash sequence; re-enables bounceBody.
		/// </summary>
		public void bounceUnlock(object sender)
		{
			this.canBounce = true;
		}

		public void move(Vector2 direction)
		{
			// Only dynamic bodies get torque; scaleHero makes the body kinematic and removeHero
			// makes it static, which stops input.
			if (this.body_.BodyType == BodyType.Dynamic)
			{
				Vector2 vec = Vector2.Zero;
				float currentAngularVel = this.body_.AngularVelocity;
				float kMult = 1.0f;
				// Accelerometer mode: a tilt of at least 0.1 against the current spin gives full
				// counter torque of 2, otherwise the tilt scales it, and tilts within 0.05 of zero
				// give none; a tilt of 0.3 while spinning positively gives 0.6.
				if (EngineManager.Instance.isAccelActive)
				{
					if (currentAngularVel < 0 && direction.X >= 0.1f)
					{
						vec = new Vector2(2, 0);
					}
					else if (currentAngularVel > 0 && direction.X <= -0.1f)
					{
						vec = new Vector2(-2, 0);
					}
					else if (direction.X <= -0.05f)
					{
						vec = new Vector2(direction.X * 2, 0);
					}
					else if (direction.X >= 0.05f)
					{
						vec = new Vector2(direction.X * 2, 0);
					}
				}
				else
				{
					// Touch mode uses only the sign of the input: 2 to reverse the current spin, 1
					// to push in the same sense, nothing at exactly 0.
					if (currentAngularVel < 0 && direction.X > 0)
					{
						vec = new Vector2(kMult * 2, 0);
					}
					else if (currentAngularVel > 0 && direction.X < 0)
					{
						vec = new Vector2(-kMult * 2, 0);
					}
					else if (direction.X < 0)
					{
						vec = new Vector2(-kMult, 0);
					}
					else if (direction.X > 0)
					{
						vec = new Vector2(kMult, 0);
					}
				}
				// Torque is the horizontal component times 5.3, so touch mode applies 10.6 when
				// reversing spin and 5.3 otherwise.
				this.body_.ApplyTorque(vec.X * 5.3f);
			}
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
            // Target head tilt is 8 times the angular velocity, clamped to 45 degrees either way.
            float rot = 8 * body_.AngularVelocity;
            if (rot > 45)
            {
                rot = 45;
            }
            else if (rot < -45)
            {
                rot = -45;
            }

            float rotDecay = 0.05f;
            // Moves 5 percent of the way to the target each frame; from 0 toward 45 the tilt is
            // 2.25 after one frame.
            rotationOld = rot * rotDecay + rotationOld * (1.0f - rotDecay);
            // Subtracting the node's own Rotation offsets the body's spin, leaving the head at the
            // smoothed tilt.
            head_.Rotation = -Rotation + MathHelper.ToRadians(rotationOld);
			Vector2 clickedPosition;
			if (!EngineManager.Instance.isAccelActive)
			{
				// The click is shifted left by 240 so clicks left of x=240 give a negative
				// direction and clicks right of it a positive one; move reads only X.
				clickedPosition = EngineManager.Instance.mouseManager.clickedPosition;
				clickedPosition -= new Vector2(240, 0);
			}
			else
			{
				// Accelerometer reading with Y negated; move still uses only X.
				clickedPosition = new Vector2(InputMgr.AccelerometrMgr.Instance.accelReading.X, -InputMgr.AccelerometrMgr.Instance.accelReading.Y);
			}

            if (this.body_ != null)
			{
				Vector2 velocity = this.body_.LinearVelocity;
				float angularVelocity = this.body_.AngularVelocity;
				// Angular velocity is clamped to 25 either way; the local copy keeps the value
				// from before the clamp.
				float kMaxAngularSpeed = 25f;
				if (angularVelocity > kMaxAngularSpeed)
				{
					this.body_.AngularVelocity = kMaxAngularSpeed;
				}

				if (angularVelocity < -kMaxAngularSpeed)
				{
					this.body_.AngularVelocity = -kMaxAngularSpeed;
				}

				Vector2 gravity = game_.world.Gravity;
				// Moving along gravity at a speed above 6 shows fear; a velocity of (3, 6) under
				// downward gravity has speed about 6.7 and triggers it.
				if ((gravity.Y > 0 && velocity.Y > 0) || (gravity.Y < 0 && velocity.Y < 0))
				{
					if (Math.Sqrt(Math.Pow(velocity.X, 2) + Math.Pow(velocity.Y, 2)) > 6)
					{
                        this.changeFaceFear();
					}
				}

				this.lastTimeForceApplied_ += gameTime.ElapsedGameTime.Milliseconds / 100f;
				// While paused no torque is applied but the accumulator keeps growing, so the
				// first frame after a pause applies torque at once.
				if ((this.lastTimeForceApplied_ > kPhysicsHeroForceInterval) && (game_.state != Common.GameState.Paused))
				{
					this.lastTimeForceApplied_ = 0;
					this.move(clickedPosition);
				}
			}
		}

		protected override void emitterCallback(Contact contact)
		{
			// Both bodies' UserData are cast to BodyNode; other user data types throw
			// InvalidCastException here.
			BodyNode bodyA = (BodyNode)contact.FixtureA.Body.UserData;
			BodyNode bodyB = (BodyNode)contact.FixtureB.Body.UserData;
			PlatfromNode platform = null;
			// Finds the platform on the side opposite the hero; if neither body is a Heroround
			// nothing is emitted.
			if (bodyA is Heroround)
			{
				if (bodyB is PlatfromNode)
				{
					platform = (PlatfromNode)bodyB;
				}
			}
			else if (bodyB is Heroround)
			{
				if (bodyA is PlatfromNode)
				{
					platform = (PlatfromNode)bodyA;
				}
			}
			else
			{
				return;
			}

			if (platform != null)
			{
                string platforType = platform.platformType;
                // A missing platform type is treated as empty, which matches no case and emits
                // nothing.
                if (platforType == null) platforType = "";

                // Spikes produce no particles.
                if (platforType.Equals("spikes"))
				{
					return;
				}

                // The first matching platform type picks the particle class and returns; particles
                // spawn at the hero's bottom edge, its position plus half its texture height.
                if (platforType.Equals("grass"))
                {
                    GrassParticle particle = new GrassParticle(1);
                    particle.AddParticles(new Vector2(Position.X, Position.Y + ((texture_.GetTextureRect().Height / 2))));
                    game_.particles.Add(particle);
                    return;
                }

                if (platforType.Equals("red_wood") || platforType.Equals("sand"))
                {
                    SandParticle particle = new SandParticle(1);
                    particle.AddParticles(new Vector2(Position.X, Position.Y + ((texture_.GetTextureRect().Height / 2))));
                    game_.particles.Add(particle);
                    return;
                }

                if (platforType.Equals("sucha") || platforType.Equals("skala") || platforType.Equals("fallingPlatform"))
                {
                    World4Particle particle = new World4Particle(1);
                    particle.AddParticles(new Vector2(Position.X, Position.Y + ((texture_.GetTextureRect().Height / 2))));
                    game_.particles.Add(particle);
                    return;
                }

                if (platforType.Equals("winter") || platforType.Equals("snow") || platforType.Equals("snow_wood"))
                {
                    SnowParticle particle = new SnowParticle(1);
                    particle.AddParticles(new Vector2(Position.X, Position.Y + ((texture_.GetTextureRect().Height / 2))));
                    game_.particles.Add(particle);
                    return;
                }

                // Ice reuses the snow particles.
                if (platforType.Equals("ice"))
                {
                    SnowParticle particle = new SnowParticle(1);
                    particle.AddParticles(new Vector2(Position.X, Position.Y + ((texture_.GetTextureRect().Height / 2))));
                    game_.particles.Add(particle);
                    return;
                }

                if (platforType.Equals("star_normal"))
                {
					StarParticle particle = new StarParticle(1);
                    particle.AddParticles(new Vector2(Position.X, Position.Y + ((texture_.GetTextureRect().Height / 2))));
                    game_.particles.Add(particle);
                    return;
                }

                if (platforType.Equals("star_hard") || platforType.Equals("platforma-krzyzowa"))
                {
                    Particles.ParticleStarHard particle = new Particles.ParticleStarHard(1);
                    particle.AddParticles(new Vector2(Position.X, Position.Y + ((texture_.GetTextureRect().Height / 2))));
                    game_.particles.Add(particle);
                    return;
                }

                if (platforType.Equals("cave_01_") || platforType.Equals("cave_02_"))
                {
                    World5Particle particle = new World5Particle(1);
                    particle.AddParticles(new Vector2(Position.X, Position.Y + ((texture_.GetTextureRect().Height / 2))));
                    game_.particles.Add(particle);
                    return;
                }
			}
		}

		/// <summary>
		/// Exit animation toward pos: velocity is the offset divided by 0.5, so a target 1 unit to
		/// the right gives a velocity of 2; contacts are switched off and the body becomes a
		/// kinematic sensor so nothing pushes it.
		/// </summary>
		public void scaleHero(Vector2 pos)
		{
			Vector2 bodyPosition = this.body_.Position;
			Vector2 direction = new Vector2((pos.X - bodyPosition.X) / 0.5f, (pos.Y - bodyPosition.Y) / 0.5f);
			this.reportContacts = 0;
			this.body_.IsSensor = true;
			this.body_.BodyType = BodyType.Kinematic;
			this.body_.LinearVelocity = direction;
			// Shrinks to 0.01 over 5, then removeHero runs.
			ScaleTo shrink = new ScaleTo(5 * 1, 0.01f);
			CallFunc finish = new CallFunc(new CallFuncNoArgs(this.removeHero));
			Sequence seq = new Sequence(shrink, finish);
            NortaTec.Actions.ActionManager.Instance.AddAction(seq, this);
		}

		/// <summary>
		/// Hides the hero and makes the body static, which stops the motion scaleHero set.
		/// </summary>
		private void removeHero()
		{
			this.Visible = false;
			this.body_.BodyType = BodyType.Static;
		}

		private void faceChangeTimer()
		{
			// A new Random is created on every call.
			Random rand = new Random();
			this.anims.Clear();
			GC.Collect();
            // While paused nothing runs and nothing is rescheduled, so the chain waits until a
            // changeFace method or another caller schedules it again.
            if (game_.state != Common.GameState.Paused)
            {
                // A blink is built only from the normal state; other expressions simply return to
                // normal with the next scheduled call.
                if (this.actualState == actualEyesState.eye_normal)
                {
                    // Clearing the head's actions also drops any pending faceChangeTimer call
                    // scheduled on head_.
                    NortaTec.Actions.ActionManager.Instance.RemoveAllActionsForTarget(this.head_);
                    // Two blink variants: frames 2 and 3 or frames 9 and 10, with the second frame
                    // sometimes doubled, then an end frame from a roll of 0 to 9: 0 gives 4, 1 to
                    // 2 give 5, 3 to 5 give 6, 6 gives 7 and 7 to 9 give 1; the second variant
                    // uses 11 to 14 and 8 instead.
                    if (rand.Next() % 2 == 0)
                    {
                        this.anims.Add(frameAll[2]);
                        this.anims.Add(frameAll[3]);
                        if (rand.Next() % 2 == 0)
                        {
                            this.anims.Add(frameAll[3]);
                        }

                        int roll = rand.Next() % 10;
                        if (roll < 1)
                        {
                            this.anims.Add(frameAll[4]);
                        }
                        else if (roll < 3)
                        {
                            this.anims.Add(frameAll[5]);
                        }
                        else if (roll < 6)
                        {
                            this.anims.Add(frameAll[6]);
                        }
                        else if (roll < 7)
                        {
                            this.anims.Add(frameAll[7]);
                        }
                        else
                        {
                            this.anims.Add(frameAll[1]);
                        }
                    }
                    else
                    {
                        this.anims.Add(frameAll[9]);
                        this.anims.Add(frameAll[10]);
                        if (rand.Next() % 2 == 0)
                        {
                            this.anims.Add(frameAll[10]);
                        }

                        int roll = rand.Next() % 10;
                        if (roll < 1)
                        {
                            this.anims.Add(frameAll[11]);
                        }
                        else if (roll < 3)
                        {
                            this.anims.Add(frameAll[12]);
                        }
                        else if (roll < 6)
                        {
                            this.anims.Add(frameAll[13]);
                        }
                        else if (roll < 7)
                        {
                            this.anims.Add(frameAll[14]);
                        }
                        else
                        {
                            this.anims.Add(frameAll[8]);
                        }
                    }

                    Animation blink = new Animation(2, this.anims);
                    NortaTec.Actions.ActionManager.Instance.AddAction(blink, this.head_);
                }

                // Whatever expression was showing, the face state returns to normal here.
                this.actualState = actualEyesState.eye_normal;
                int idle = rand.Next() % 2;
                if (game_.state != Common.GameState.GameOver)
                {
                    // The next change comes after 5 to 24 seconds; it is scheduled on head_, so
                    // changeFace methods cancel it, and it is skipped once the game is over.
                    NortaTec.Actions.ActionManager.Instance.AddAction(new Sequence(new DelayTime(5.0f + (rand.Next() % 20)), new CallFunc(new CallFuncNoArgs(this.faceChangeTimer))), this.head_);
                }
            }
		}

		private void prepareAnims()
		{
            // Each expression is a pair of frames: the expression, then the face it settles on;
            // smiles settle on frame 09 and fear and pain on frame 02, the head's default.
            this.frameSmile1.Add(new TextureFromXML("panda-ship-17", "Content/Sprites/sprites.xml"));
            this.frameSmile1.Add(new TextureFromXML("panda-ship-09", "Content/Sprites/sprites.xml"));

            this.frameSmile2.Add(new TextureFromXML("panda-ship-18", "Content/Sprites/sprites.xml"));
            this.frameSmile2.Add(new TextureFromXML("panda-ship-09", "Content/Sprites/sprites.xml"));

            this.frameFear.Add(new TextureFromXML("panda-ship-16", "Content/Sprites/sprites.xml"));
            this.frameFear.Add(new TextureFromXML("panda-ship-02", "Content/Sprites/sprites.xml"));

            this.framePain.Add(new TextureFromXML("panda-ship-19", "Content/Sprites/sprites.xml"));
            this.framePain.Add(new TextureFromXML("panda-ship-02", "Content/Sprites/sprites.xml"));

			string name;
            // Builds zero-padded names for numbers 1 to 15, so panda-ship-07 lands at index 6 and
            // panda-ship-12 at index 11.
            for (int i = 1; i <= 15; i++)
            {
                if (i < 10)
                {
                    name = string.Format("panda-ship-0{0}", i);
                }
                else
                {
                    name = string.Format("panda-ship-{0}", i);
                }

                this.frameAll.Add(new TextureFromXML(name, "Content/Sprites/sprites.xml"));
            }

            // Starting blink list of four copies of frame 0; the first faceChangeTimer call
            // replaces it.
            this.anims.Add(frameAll[0]);
            this.anims.Add(frameAll[0]);
            this.anims.Add(frameAll[0]);
			this.anims.Add(frameAll[0]);
		}

        /// <summary>
        /// Unless already in pain, clears the head's actions, plays the pain frames and brings back
        /// normal faces through faceChangeTimer after 10.
        /// </summary>
        internal void changeFacePain()
        {
            if (actualState != actualEyesState.eye_pain)
            {
                NortaTec.Actions.ActionManager.Instance.RemoveAllActionsForTarget(head_);
                actualState = actualEyesState.eye_pain;
                Animation blink = new Animation(10, framePain);
                NortaTec.Actions.ActionManager.Instance.AddAction(blink, head_);
                NortaTec.Actions.ActionManager.Instance.AddAction(new Sequence(new DelayTime(10), new CallFunc(faceChangeTimer)), head_);
            }
        }

        /// <summary>
        /// Same as changeFacePain with the fear frames.
        /// </summary>
        internal void changeFaceFear()
        {
            if (actualState != actualEyesState.eye_fear)
            {
                NortaTec.Actions.ActionManager.Instance.RemoveAllActionsForTarget(head_);
                actualState = actualEyesState.eye_fear;
                Animation blink = new Animation(10, frameFear);
                NortaTec.Actions.ActionManager.Instance.AddAction(blink, head_);
                NortaTec.Actions.ActionManager.Instance.AddAction(new Sequence(new DelayTime(10), new CallFunc(faceChangeTimer)), head_);
            }
        }

        /// <summary>
        /// Same pattern with one of two smile sets chosen at random.
        /// </summary>
        internal void changeFaceSmile()
        {
            Random rand = new Random();
            if (actualState != actualEyesState.eye_smile)
            {
                NortaTec.Actions.ActionManager.Instance.RemoveAllActionsForTarget(head_);
                actualState = actualEyesState.eye_smile;
                if (rand.Next() % 2 == 0)
                {
                    Animation blink = new Animation(10, frameSmile1);
                    NortaTec.Actions.ActionManager.Instance.AddAction(blink, head_);
                }
                else
                {
                    Animation blink = new Animation(10, frameSmile2);
                    NortaTec.Actions.ActionManager.Instance.AddAction(blink, head_);
                }

                NortaTec.Actions.ActionManager.Instance.AddAction(new Sequence(new DelayTime(10), new CallFunc(faceChangeTimer)), head_);
            }
        }

        public void playSound(sounds sound)
        {
            // Exit stops the current Touch sound and plays the end sound, even while the lock is
            // set.
            if (sound == sounds.Exit)
            {
                EngineManager.Instance.musicManager.StopSoundEffevt(soundId_);
                EngineManager.Instance.musicManager.PlaySoundEffect("yuhu_end");
            }

            if (playSoundLocked) return;
            if (sound == sounds.Touch)
            {
                Random rand = new Random();
                // A Touch plays a sound two times in three; a roll of 0 to 6 picks yuhu_02 for 0
                // to 2, yuhu_03 for 3 to 5 and yuhu_09 for 6.
                if (rand.Next() % 3 > 0)
                {
                    playSoundLocked = true;
                    int roll = rand.Next() % 7;
                    if (roll < 3)
                    {
                        soundId_ = "yuhu_02";
                    }
                    else if (roll < 6)
                    {
                        soundId_ = "yuhu_03";
                    }
                    else if (roll < 7)
                    {
                        soundId_ = "yuhu_09";
                    }

                    EngineManager.Instance.musicManager.PlaySoundEffect(soundId_);
                }
            }
            // odblokowanie za 3 sec
            if (playSoundLocked)
            {
                // Reached with the lock set only right after a Touch sound starts, since a locked
                // call returns earlier, so each sound schedules one unlock.
                DelayTime delay = new DelayTime(3.0f);
                CallFunc fun = new CallFunc(new CallFuncNoArgs(ulockPlaySound));
                NortaTec.Actions.ActionManager.Instance.AddAction(Sequence.Construct(delay, fun), this);
            }
        }

        /// <summary>
        /// Called by the delayed action from playSound.
        /// </summary>
        public void ulockPlaySound()
        {
            playSoundLocked = false;
        }
	}
}
