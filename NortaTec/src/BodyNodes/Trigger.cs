/*
 * A sensor body that fires once when the hero touches it. The touch unlocks a moving platform,
 * spinner or swinging platform that carries the configured object id, and it starts a delay timer.
 * Update advances that timer only while the game isn't paused. Once the delay in milliseconds has
 * passed, Update queues a call to the game's updateTutorial through ActionManager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using NortaTec.Actions;
using NortaTec.BodyNodes;

using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision;
using System.Globalization;

namespace NortaTec.BodyNodes
{
	public class Trigger : BodyNode
	{
		public int textId { get; set; }
		float delayTime;
		private int lockTriggerId;

		public Trigger (Body body, GameNode game) : base (body, game)
		{
			// Sensors report contacts without a collision response, so the hero passes through.
			body.IsSensor = true;
			reportContacts = 0;
			lockTriggerId = -1;
            foreginObjectId = -1;

            triggered_ = false;
            triggerActivated_ = false;
		}
        int foreginObjectId;

		private bool triggered_ { get; set; }
		public override void setParameters (Dictionary<string, string> parameters)
		{
			base.setParameters (parameters);
			string delayStr;
			if (parameters.TryGetValue ("delay", out delayStr)) {
				// Uses the invariant culture, so "1.5" reads the same under every locale. A failed
				// parse leaves delayTime at 0, which fires on the first unpaused frame.
				float.TryParse(delayStr, NumberStyles.Float, CultureInfo.InvariantCulture , out delayTime);
			}
			
			
			string textIdStr;
			textId = -1;
			if (parameters.TryGetValue ("text_id", out textIdStr)) {
				// int.Parse throws on a non-numeric value; a missing key leaves textId at -1.
				textId = int.Parse (textIdStr);
			}

			string foreginObjectIdStr;
			if (parameters.TryGetValue ("foregin_object_id", out foreginObjectIdStr)) {
                foreginObjectId = int.Parse(foreginObjectIdStr);
			}

		}

        bool triggerActivated_;
        System.TimeSpan delayDT_;

		public override void touchedByHero ()
		{
			base.touchedByHero ();
			// triggered_ is never cleared in this class, so each trigger fires once.
			if (triggered_)
				return;
			triggered_ = true;
			triggerActivated_ = true;

           

      
			// lockTriggerId stays -1 in this class, so the scan runs only when foregin_object_id
			// was set above 0.
			if (lockTriggerId > 0 ||
                foreginObjectId>0) {
				foreach (Body body in game_.world.BodyList) {
					// UserData may be null; nodes that are not one of the three platform types are
					// left alone.
					BodyNode target = (BodyNode)body.UserData;
					if (target != null && target.objectId_ == foreginObjectId) {
						if (target is Movingplatform) {
							Movingplatform target_ = (Movingplatform)target;
							target_.locked_ = false;
							
                        }
                        else if (target is Spinner)
                        {
							Spinner target_ = (Spinner)target;
							target_.locked_ = false;
                        }
                        else if (target is Swingingplatform)
                        {
							Swingingplatform target_ = (Swingingplatform)target;
							target_.locked_ = false;
                        }
					}
				}
			}
		}

		public override void Update (GameTime gameTime)
		{


			if (game_.state != Common.GameState.Paused && triggerActivated_) {
				
	
					delayDT_ += gameTime.ElapsedGameTime;
					// With a delay of 1500, the call is queued on the first frame where the
					// accumulated time reaches 1500 ms.
					if (delayDT_.TotalMilliseconds >= delayTime) {
							
						ActionManager.Instance.AddAction (new CallFuncN (game_.updateTutorial), this);
							
						// Clearing the flag stops the timer, so the action is queued only once.
						triggerActivated_ = false;
					}

				
			}
		

			base.onUpdate (gameTime);
		}



	}
}
