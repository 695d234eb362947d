/*
 * Runs a crater enemy whose alien pops up on a timer, plays peek animations and, while visible,
 * fires a gun at a hero standing at medium range on about the same height. Update drives
 * everything: its millisecond timer starts lookAround, whose action sequence marks the alien
 * visible and later calls hideAlien. A visible alien with shoot_ clear then calls shootLeft or
 * shootRight, which run a gun action sequence that calls shootBullet to spawn a physics bullet.
 * shoot_ is set by the shoot methods and cleared by lookAround, and alienVisible_ is set by
 * alienVisible and cleared by hideAlien.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;

using NortaTec.Actions;

namespace NortaTec.BodyNodes
{
	class Alien : BodyNode
	{
		Sprite gun_;
		Boolean shootingActivated_;
		float shootingRate_;
		TimeSpan timerDT_;
		float timer;
		Boolean alienVisible_;
		Boolean shoot_;

		/// <summary>
		/// Texture frame lists filled by prepareAnims; lookAround plays frame1 to frame4 in order
		/// and hideAlien plays frame5.
		/// </summary>
		List<TextureFromXML> frame1 = new List<TextureFromXML>();
		List<TextureFromXML> frame2 = new List<TextureFromXML>();
		List<TextureFromXML> frame3 = new List<TextureFromXML>();
		List<TextureFromXML> frame4 = new List<TextureFromXML>();
		List<TextureFromXML> frame5 = new List<TextureFromXML>();

		Sprite alien;

		public Alien(Body body, GameNode game)
			: base(body, game)
		{
			// Runs first so the frame lists are filled before any animation action can read them.
			prepareAnims();

			string textureFile = "Content/Sprites/sprites.xml";
			setSprite("krater", textureFile);

			alien = new Sprite("alien_0001", textureFile);
			alien.Position = alien.Position - new Vector2(-1.0f, 25);
			AddChild(alien);
			gun_ = new Sprite("pistolet", textureFile);
			gun_.Position = new Vector2(0, 0);
			gun_.anchor = new Vector2(1.0f, 0);
			gun_.Rotation = MathHelper.ToRadians(-90);		
			// Alpha 0 keeps the gun invisible until a shot sequence's FadeIn; touchedByHero sets
			// it back to this.
			gun_.Color = new Color(0, 0, 0, 0);
			AddChild(gun_);

			// With no bits set, ContactListner forwards no contact callbacks to this node.
			reportContacts = (int)bn_contact.BN_CONTACT_NONE;

			shootingRate_ = 4.0f;
			timerDT_ = new TimeSpan((long)shootingRate_*100);
			timer = 400;

			shootingActivated_ = true;
			alienVisible_ = false;
			shoot_ = false;
			// With the default rate of 4 the timer starts at 3600 ms, so the first lookAround
			// check comes after about 400 ms of unpaused play.
			timer = shootingRate_ * 900;
		}

		private void shootLeft()
		{
			shoot_ = true;
			// Stops the peek animation so it does not replace the shooting frame set next.
			ActionManager.Instance.RemoveAllActionsForTarget(alien);
			alien.setSprite("alien_0024", "Content/Sprites/sprites.xml");
			CallFunc call = new CallFunc(hideAlien);
			CallFuncND gunShoot = new CallFuncND(shootBullet, -1);

			int time = 1;

			gun_.effects = SpriteEffects.None;
			gun_.Position = new Vector2(-20, -20);
			gun_.Rotation = MathHelper.ToRadians(-90);		
			gun_.anchor = new Vector2(1, 0);

			// Each Sequence holds two actions, so they run in order: instant fade-in, rotate over
			// 1.5 s, fire with direction -1, wait 5 s, then rotate while moving up 10 and calling
			// hideAlien, and finally an instant fade-out plus a zero-time rotation and 10-unit
			// move down that return the gun to its start pose.
			Sequence act = new Sequence(
				new FadeIn(0*time),
					new Sequence(new RotateTo(1.5f*time,MathHelper.ToDegrees(0)),
																 new Sequence(gunShoot,
																			  new Sequence(new DelayTime(5f*time),
																							new Sequence(new Spawn(new RotateTo(1.5f*time,(MathHelper.ToRadians(90))),
																														 new Sequence(new MoveBy(1.5f*time, new Vector2(0,-10)),call)),
																										 new Sequence(new FadeOut(0*time),
																													  new Sequence(new RotateTo(0*time, MathHelper.ToRadians(90)),
																																	new MoveBy(0*time,new Vector2(0,10)))))))));
			ActionManager.Instance.AddAction(act, gun_);
		}

		private void shootRight()
		{
			shoot_ = true;
			ActionManager.Instance.RemoveAllActionsForTarget(alien);

			alien.setSprite("alien_0031", "Content/Sprites/sprites.xml");

			CallFunc call = new CallFunc(hideAlien);
			CallFuncND gunShoot = new CallFuncND(shootBullet, 1);
			// Mirror of shootLeft: the gun is flipped, placed on the right, and the bullet
			// direction is +1.
			gun_.effects = SpriteEffects.FlipHorizontally;

			gun_.Position = new Vector2(20, -20);
			gun_.Rotation = MathHelper.ToRadians(90);
			gun_.anchor = new Vector2(0, 0);
			int time = 1;

			Sequence act = new Sequence(
				new FadeIn(0*time),
					new Sequence(new RotateTo(1.5f*time,MathHelper.ToDegrees(0)),
																 new Sequence(gunShoot,
																			  new Sequence(new DelayTime(5f*time),
																							new Sequence(new Spawn(new RotateTo(1.5f*time,-MathHelper.ToRadians(-90)),
																														 new Sequence(new MoveBy(1.5f*time, new Vector2(0,-10)),call)),
																										 new Sequence(new FadeOut(0*time),
																													  new Sequence(new RotateTo(0*time, MathHelper.ToRadians(90)),
																																	new MoveBy(0*time,new Vector2(0,10)))))))));
			ActionManager.Instance.AddAction(act, gun_);
		}

		public void shootBullet(object sender, object data)
		{
			// data is the boxed -1 or +1 given to CallFuncND; a body rotation below -2 rad flips
			// it, the same test Update uses when choosing a side.
			int dir = (int)data;
			float angle = body_.Rotation;
			if (angle < -2.00f)
			{
				dir = -dir;
			}

			// The bullet body starts at this node's body position as a 0.15-radius circle of mass
			// 0.5, dynamic and gravity-free, and is handed to Alienbullet with the direction.
			Body bulletBody = BodyFactory.CreateBody(game_.world, body_.Position);
			CircleShape circleShape = new CircleShape(0.15f, 1f);
			bulletBody.Mass = 0.5f;
			Fixture f = bulletBody.CreateFixture(circleShape);
			f.Body.BodyType = BodyType.Dynamic;
			f.Body.IgnoreGravity = true;
			game_.AddChild(new Alienbullet(bulletBody, game_,dir));
		}

		public void hideAlien()
		{
			alienVisible_ = false;
			// frame5 plays over 5 s; alienVisible_ is already false, so Update starts no shot
			// during it.
			ActionManager.Instance.AddAction(new NortaTec.Actions.Animation(5f,frame5), alien);
		}

		public void lookAround()
		{
			ActionManager.Instance.RemoveAllActionsForTarget(alien);
			shoot_ = false;
			NortaTec.Actions.Animation animation = new NortaTec.Actions.Animation(3.5f, frame1);
			NortaTec.Actions.Animation animation1 = new NortaTec.Actions.Animation(4f, frame2);
			NortaTec.Actions.Animation animation2 = new NortaTec.Actions.Animation(4f, frame3);
			NortaTec.Actions.Animation animation3 = new NortaTec.Actions.Animation(4f, frame4);
			CallFunc hideCall = new CallFunc(hideAlien);
			CallFunc show = new CallFunc(alienVisible);
			// The chain plays frame1 for 3.5 s, marks the alien visible, then frames 2, 3 and 4
			// for 4 s each with 1 s pauses between, and after a last 1 s pause calls hideAlien.
			Sequence act = new Sequence(animation,
									   new Sequence(show,
													new Sequence(new DelayTime(1f),
																 new Sequence(animation1,
																			  new Sequence(new DelayTime(1f),
																						   new Sequence(animation2,
																										new Sequence(new DelayTime(1f),
																													 new Sequence(animation3,
																																  new Sequence(new DelayTime(1f),
																															                   hideCall)
																															 )
																													 )
																											)
																						   )
																			 )
															)
									   )
								);
			ActionManager.Instance.AddAction(act, alien);
		}

		public void alienVisible()
		{
			alienVisible_ = true;
		}

		public override void Update(GameTime gameTime)
		{
			// Elapsed milliseconds accumulate even while paused; only the checks below are
			// skipped.
			timer += gameTime.ElapsedGameTime.Milliseconds;

            if (game_.state != Common.GameState.Paused)
            { 
				if (shootingActivated_)
				{
					// With the default rate of 4 this passes every 4000 ms; the timer resets even
					// when the hero is within 150 units and no peek starts.
					if (timer >= shootingRate_*1000)
					{
						timer = 0;
						if (Vector2.Distance(game_.hero.Position,this.Position) > 150)
						{
							lookAround();
						}
					}
					if (alienVisible_ && shoot_ == false)
					{
						Vector2 heroPosition =game_.hero.Position;
						float dist = Vector2.Distance(heroPosition,Position);
						float bodyAngle = body_.Rotation;
						// Shoots only when the hero is 150 to 300 units away and within 50 units
						// vertically; a hero 200 units to the left at the same height leads to
						// shootLeft.
						if (dist > 150 && dist < 300 && heroPosition.Y > Position.Y - 50 && heroPosition.Y < Position.Y + 50)
						{
							if (heroPosition.X < Position.X || bodyAngle < -2.00f)
							{
								shootLeft();
							}
							else
							{
								shootRight();
							}
						}
						else if (dist < 150)
						{
							ActionManager.Instance.RemoveAllActionsForTarget(alien);
							hideAlien();
						}
					}
				}
				// Set back to true after the checks on every unpaused tick, so a false stored by
				// touchedByHero or setParameters suppresses only the next unpaused tick's checks.
				shootingActivated_ = true;
		    }
			base.Update(gameTime);
		}

		public override void setParameters(Dictionary<string, string> parameters)
		{
			base.setParameters(parameters);

			String str;
			if (parameters.TryGetValue("shoot_rate", out str))
			{
				// Parsed with the invariant culture so "2.5" reads the same everywhere; a failed
				// parse leaves shootingRate_ at 0.
				float.TryParse(str, System.Globalization.NumberStyles.Float,
							   System.Globalization.CultureInfo.InvariantCulture, out shootingRate_);
				// Resets the timer to rate × 190 ms; rate 4 gives 760, so the first check comes
				// 3240 ms later.
				timer = shootingRate_ * 190;
			}
			if (parameters.TryGetValue("locked", out str))
			{
				// bool.Parse accepts only true or false, ignoring case, and throws on any other
				// text.
				shootingActivated_ = bool.Parse(str);
			}
		}
		public override void touchedByHero()
		{
            // If the alien is out, its animation and the gun's sequence are stopped, it hides, and
            // the gun turns transparent again.
            shootingActivated_ = false;
			if (alienVisible_)
			{
				ActionManager.Instance.RemoveAllActionsForTarget(alien);
				ActionManager.Instance.RemoveAllActionsForTarget(gun_);
				hideAlien();
				gun_.Color = new Color(0, 0, 0, 0);
			}
		}

		private void prepareAnims()
		{
			string spriteName = "";
			// Names are zero-padded to four digits: i = 1 gives "alien_0001" and i = 15 gives
			// "alien_0015"; the later loops use only two-digit i.
			for (int i = 1; i <= 15; i++)
			{
				if (i < 10)
				{
					spriteName = String.Format("alien_000{0}",i);
				}
				else { spriteName = String.Format("alien_00{0}",i); }

				frame1.Add(Sprite.getTexture(spriteName));
			}

			for (int i = 16; i <= 24; i++)
			{
				spriteName = String.Format("alien_00{0}", i);
				frame2.Add(Sprite.getTexture(spriteName));
			}

			for (int i = 25; i <= 31; i++)
			{
				spriteName = String.Format("alien_00{0}", i);
				frame3.Add(Sprite.getTexture(spriteName));
			}

			for (int i = 32; i <= 40; i++)
			{
				spriteName = String.Format("alien_00{0}", i);
				frame4.Add(Sprite.getTexture(spriteName));
			}

			for (int i = 41; i <= 49; i++)
			{
				String _spriteName = String.Format("alien_00{0}", i);
				frame5.Add(Sprite.getTexture(_spriteName));
			}
		}
	}
}
