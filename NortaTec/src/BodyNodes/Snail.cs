/*
 * Implements a hazard that walks back and forth horizontally on a kinematic sensor body,
 * restarting the level on hero contact as BadGuy does. setParameters reads duration, translation
 * and locked, then onEnter turns them into a velocity. Update alternates two phases: while
 * unlocked it counts time on the current leg, and when the duration passes it stops the body,
 * starts a half-turn on snailBody_ and locks. While locked, the body's velocity and rotation
 * follow the sprite's rotation until it reaches exactly -π or -2π, then walking resumes in the
 * other direction. The body's position and the sprite's turn are linked through these rotation
 * values.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using NortaTec.Actions;
using NortaTec.FlashParser;

namespace NortaTec.BodyNodes
{
	public class Snail : BadGuy
	{
		private Sprite snailBody_ = null;
        private ECCSpriteXML snailAnim_ = null;
        private Vector2 velocity_;
        private float duration_;
        private bool locked_;
        private float translationInPixels_;
        private bool goingForward_;
        private Vector2 origPosition_;
        private Vector2 finalPosition_;
        /// <summary>
        /// Time spent on the current leg or turn.
        /// </summary>
        TimeSpan timePast;
        /// <summary>
        /// Divides pixel values into physics units at 100 pixels per unit.
        /// </summary>
        float kPhysicsPTMRatio = 100;

        public Snail(Body body, GameNode game)
            : base(body, game)
		{
			// A 0.3 radius sensor circle; the kinematic body moves only by the velocity set in
			// Update, and fixed rotation leaves rotation to the code.
			this.DestroyAllFixturesFromBody(body);
			Fixture heroFixture = body.CreateFixture(new CircleShape(0.3f, 1));
			heroFixture.Body.BodyType = BodyType.Kinematic;
			heroFixture.IsSensor = true;
			body.FixedRotation = true;
			body.BodyType = BodyType.Kinematic;
            this.reportContacts = 1;

            string pathToFile = "Content/Sprites/sprites.xml";
            // The node's own sprite is empty; the visible snail is snailAnim_ under snailBody_,
            // the child that rotates during turns.
            this.setSprite("empty", pathToFile);

            this.snailBody_ = new Sprite("empty", pathToFile);
            this.snailBody_.Position = new Vector2(0, 0);
            this.snailBody_.anchor = new Vector2(0.5f, 0);
            this.AddChild(snailBody_);

            this.snailAnim_ = new ECCSpriteXML("Content\\XMLAnimations\\cave_snail_walk.xml", "empty", pathToFile, 1.0f);
            this.snailBody_.AddChild(this.snailAnim_);
            this.snailAnim_.runAnimation();
		}

        public override void setParameters(Dictionary<string, string> parameters)
		{
			base.setParameters(parameters);
			string snailDuration;
			// TryParse sets the field to 0 when the text is not a valid number; a missing key
			// leaves the previous value.
			if (parameters.TryGetValue("duration", out snailDuration))
			{
				float.TryParse(snailDuration, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.duration_);
			}

			string translation;
			if (parameters.TryGetValue("translation", out translation))
			{
				float.TryParse(translation, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out this.translationInPixels_);
			}

			string locked;
			if (parameters.TryGetValue("locked", out locked))
			{
				// Convert.ToBoolean accepts only "true" or "false" in any case and throws
				// FormatException otherwise.
				this.locked_ = Convert.ToBoolean(locked);
			}

			this.onEnter();
		}

		private void onEnter()
		{
			this.goingForward_ = true;

            // Speed is pixels per second in physics units: a translation of 300 over a duration of
            // 3 gives 1; float division means a duration of 0 yields infinity or NaN instead of an
            // exception.
            float speed = (this.translationInPixels_ / this.duration_) / kPhysicsPTMRatio;
            this.velocity_ = new Vector2(speed, 0);
            this.finalPosition_ = origPosition_ + new Vector2((this.translationInPixels_ / kPhysicsPTMRatio), 0);
			// A negative translation is stored as a positive speed with goingForward_ false and
			// the endpoints swapped.
			if (this.velocity_.X < 0)
			{
			    this.velocity_ = -this.velocity_;
				this.goingForward_ = false;
			    Vector2 swap = this.origPosition_;
				this.origPosition_ = this.finalPosition_;
				this.finalPosition_ = swap;
			}

			// Starting the timer at the full duration makes the first unlocked, unpaused Update
			// begin a turn immediately.
			this.timePast = new TimeSpan((long)(this.duration_ * TimeSpan.TicksPerSecond));
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// Copies the game state to Common.GameNodeState on every frame.
			Common.GameNodeState = game_.state;
			if (game_.state != Common.GameState.Paused)
			{
				this.snailAnim_.Update(gameTime);
				if (!this.locked_)
				{
					this.timePast += gameTime.ElapsedGameTime;
					// At the end of a leg the body stops and locks; from goingForward_ the sprite
					// turns to -π, and the next walk uses velocity_.
					if (this.timePast.Ticks >= this.duration_ * TimeSpan.TicksPerSecond)
					{
						this.timePast = new TimeSpan(0);
						if (this.goingForward_)
						{
                            NortaTec.Actions.ActionManager.Instance.AddAction(new PausableRotateTo(15, -(float)Math.PI), this.snailBody_);
							this.body_.LinearVelocity = new Vector2(0, 0);
							this.locked_ = true;
							this.goingForward_ = false;
						}
						else
						{
                            this.body_.LinearVelocity = new Vector2(0, 0);
                            // From rotation 0, the reversed start, the sprite jumps straight to
                            // -2π instead of animating, so the next locked frames send it out with
                            // -velocity_.
                            if (snailBody_.Rotation != 0)
                            {
                                NortaTec.Actions.ActionManager.Instance.AddAction(new PausableRotateBy(15, -(float)Math.PI), this.snailBody_);
                            }
                            else
                            {
                                snailBody_.Rotation = -(float)(2 * Math.PI);
                            }
                            this.locked_ = true;
							this.goingForward_ = true;
						}
					}
				}
				else
				{

					// A turn ends on exact matches: -2π resets both rotations to 0 and walks with
					// -velocity_, and -π walks with velocity_.
					if (goingForward_ && body_.Rotation == -(float)(2 * Math.PI))
					{
                        snailBody_.Rotation = body_.Rotation = 0;
						this.locked_ = false;
                        body_.LinearVelocity = -velocity_;
						return;
					}

                    if (!goingForward_ && body_.Rotation == -(float)Math.PI)
                    {
                        this.locked_ = false;
                        body_.LinearVelocity = velocity_;
                        return;
                    }

                    // During a turn the body moves along the unit vector (cos(π-r), -sin(π-r)) for
                    // sprite rotation r, so r=0 gives (-1, 0) and r=-π/2 gives (0, 1); the body's
                    // rotation copies the sprite's, which the end checks read.
                    body_.LinearVelocity = new Vector2((float)Math.Cos((Math.PI - snailBody_.Rotation)), -(float)Math.Sin(Math.PI - snailBody_.Rotation));
                    body_.Rotation = snailBody_.Rotation;
				}
			}
		}
	}
}
