/*
 * A bubble projectile that flies sideways with gravity off and bursts either after timeToLive
 * milliseconds of Playing time or when the hero touches it. A burst plays a three-frame animation
 * and then removes the physics body. dead_ makes sure the burst happens at most once, whichever
 * trigger comes first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using NortaTec.Actions;

namespace NortaTec.BodyNodes
{
	class Alienbullet : BadGuy
	{
		public Alienbullet(Body body, GameNode game, int direction)
		: base(body, game)
		{
			setSprite("babelek", "Content/Sprites/sprites.xml");
            zOrder = 0.85f;
			reportContacts = 0;

			body_.BodyType = BodyType.Dynamic;
			dead_ = false;
			elapsedTime_ = 0.0f;
			// Every branch sets the same values: no gravity, speed 7 scaled and signed by
			// direction, and mass 1.25.
			if (game.currentLevel == 3)
			{
				body_.IgnoreGravity = true;
				body_.LinearVelocity = new Vector2((float) 7*direction,0);
				body_.Mass = 1.25f;
			}
			else if (game.currentLevel == 6)
			{
				body_.IgnoreGravity = true;
				body_.LinearVelocity = new Vector2((float) 7*direction,0);
				body_.Mass = 1.25f;
			}
			else
			{
				body_.IgnoreGravity = true;
				body_.LinearVelocity = new Vector2((float) 7*direction,0);
				body_.Mass = 1.25f;
			}
							
		}

		public override void Update(GameTime gameTime)
        {
            // Age only grows while the game is Playing, so pausing does not shorten the bubble's
            // life.
            if (game_.state == Common.GameState.Playing)
			{
                elapsedTime_ += gameTime.ElapsedGameTime.Milliseconds;
				// The lifetime is 200 ms; a bubble that has burst already (by age or on the hero) is
				// not burst again.
				if (elapsedTime_ > timeToLive && !dead_)
				{			
					elapsedTime_ = 0.0f;
					dead_ = true;
					blowAnim();
				}
            }
            base.Update(gameTime);
            
        }

		private void blowAnim()
		{
            List<TextureFromXML> texList = new List<TextureFromXML>();
            // Builds the frames babelek_peka_0001 to babelek_peka_0003.
            for (int i = 1; i <= 3; i++)
            {
                string frameName = String.Format("babelek_peka_000{0}", i);
                texList.Add(new TextureFromXML(frameName,"Content/Sprites/sprites.xml"));
            }

            Animation animate = new Animation(3, texList);

            // The sequence runs the animation first and calls removeBullet only after it ends, so
            // the body stays in the world while the burst is visible.
            ActionManager.Instance.AddAction(Sequence.Construct(animate, new CallFunc(removeBullet)), this);
		}

		public void removeBullet()
		{
			game_.removeB2Body(body_);
		}

		public override void touchedByHero()
		{
			if (!dead_)
			{
				blowAnim();
				// Shows pain on the hero's face, and dead_ stops a later timeout or contact from
				// bursting the bubble again.
				game_.hero.changeFacePain();
				dead_ = true;
			}
		}

		public override void onEnterTransitionDidFinish()
		{
			// The shot sound plays when the bubble enters the scene.
			EngineManager.Instance.musicManager.PlaySoundEffect("humanoid_shoot_bubble_1");												
			base.onEnterTransitionDidFinish();
		}

		bool dead_;
		float elapsedTime_;
		float timeToLive = 200.0f;
	}
}
