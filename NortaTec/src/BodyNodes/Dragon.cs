/*
 * Drives a kinematic sensor body that slides horizontally at constant speed while its layered
 * sprites bob, flap wings and blink. The constructor builds the sprite tree and welds on a small
 * dynamic sensor body for contacts. setParameters reads duration and translation, then onEnter
 * turns them into a velocity and a facing. When a contact involves a Star, the Star is notified
 * and the head plays an eating sequence followed by an endless chewing loop.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Factories;
using NortaTec.Actions;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics.Contacts;

namespace NortaTec.BodyNodes
{
    
    public class Dragon : BodyNode
    {
        /// <summary>
        /// Pixels per physics unit; pixel translations are divided by it before reaching the body.
        /// </summary>
        private float kPhysicsPTMRatio = 100.0f;
        
        private Sprite dragon_, wings_, head_, eyes_;
        private Sprite empty_;
        private Sprite tail_;
        
        private Microsoft.Xna.Framework.Vector2 velocity_;
		private float duration_;
		private bool locked_;
		private float translationInPixels_;
        private bool goingForward_;
        private Vector2 origPosition_;
        private Vector2 finalPosition_;

        /// <summary>
        /// Once set it is never cleared here, so the eating sequence starts at most once per
        /// Dragon.
        /// </summary>
        private bool eatingAnimRunning_;

        private List<TextureFromXML> headChewFrames = new List<TextureFromXML>();
        private List<TextureFromXML> headEatFrames = new List<TextureFromXML>();
        private List<TextureFromXML> eyesFrames = new List<TextureFromXML>();
        private List<TextureFromXML> wingsFrame = new List<TextureFromXML>();
        public Dragon(Body body, GameNode game) :
            base(body, game)
        {
			body.FixedRotation = true;
			body.BodyType = BodyType.Kinematic;
			body.IsSensor = true;
			// Only the start of a contact is requested, which is what BeginContact below handles.
			reportContacts = (int)bn_contact.BN_CONTACT_BEGIN;
			
			// A second, dynamic body carries the sensor circle, since a kinematic body gets no
			// contacts with static or other kinematic bodies; its UserData points back here so
			// contacts can be traced to this Dragon.
			Body sensorBody = new Body(game.world);
			sensorBody.Position = body.Position;
			sensorBody.UserData = this;
			Fixture sensorFixture = sensorBody.CreateFixture(new FarseerPhysics.Collision.Shapes.CircleShape(0.2f, 1.0f));
			sensorFixture.Body.BodyType = BodyType.Dynamic;
			sensorFixture.IsSensor = true;
			
			// The weld keeps the sensor body at the kinematic body's position as it moves.
			JointFactory.CreateWeldJoint(game.world, body, sensorBody, body.Position );
			
            string xmlPath = "Content/Sprites/sprites.xml";

            empty_ = new Sprite("empty", xmlPath);
            AddChild(empty_);

            dragon_ = new Sprite("smok-body", xmlPath);
            // Must run before any Animation is built, because Animation divides by the frame count
            // and reads frame 0.
            prepareAnims();

            wings_ = new Sprite("smok-wings-1", xmlPath);
            // 16 wing frames over 6 seconds gives 0.375 seconds per frame, repeated without end.
            ActionManager.Instance.AddAction(new RepeatForever(new Animation(6f, wingsFrame)), wings_);

            head_ = new Sprite("smok-glowa", xmlPath);
            tail_ = new Sprite("smok-ogon", xmlPath);
            eyes_ = new Sprite("smok-oczka-2", xmlPath);

            empty_.AddChild(wings_);
            empty_.AddChild(tail_);
            empty_.AddChild(dragon_);
            empty_.AddChild(head_);
            empty_.AddChild(eyes_);

            // Only the empty parent is bobbed, not the five part sprites added to it.
            moveCall(empty_);
        }

		/// <summary>
		/// Every key is optional and a missing one keeps its current value; numbers are parsed with
		/// the invariant culture, so "1.5" reads the same on any locale.
		/// </summary>
		public override void setParameters(Dictionary<string,string> parameters)
		{
            base.setParameters(parameters);
			string stringDuration, stringTranslation, stringLocked;
			if(parameters.TryGetValue("duration", out stringDuration ))
			{
				duration_ = Convert.ToSingle(stringDuration, System.Globalization.CultureInfo.InvariantCulture);
			}
			if(parameters.TryGetValue("translation", out stringTranslation ))
			{
				translationInPixels_ = Convert.ToSingle(stringTranslation, System.Globalization.CultureInfo.InvariantCulture);
			}
			if(parameters.TryGetValue("locked", out stringLocked))
			{
				locked_ = Convert.ToBoolean(stringLocked);
			}
			onEnter();
		}
		
		private void onEnter()
		{


            goingForward_ = true;
            // Converts pixels to physics units per second; translation 300 with duration 3 gives
            // 300 / 3 / 100 = 1.
            float speed = translationInPixels_/duration_/kPhysicsPTMRatio;
		    velocity_ = new Vector2(speed, 0);
            finalPosition_ = origPosition_ + new Vector2(translationInPixels_ / kPhysicsPTMRatio, 0);


            // A negative translation is stored as a positive speed with goingForward_ false, and
            // the endpoints are swapped so origPosition_ holds the smaller x. Only a positive
            // translation flips the six sprites horizontally.
            if (velocity_.X < 0)
            {
                velocity_ = -velocity_;
                goingForward_ = false;
                Vector2 temp = origPosition_;
                origPosition_ = finalPosition_;
                finalPosition_ = temp;
            }
            else
            {
                empty_.effects = SpriteEffects.FlipHorizontally;
                wings_.effects = SpriteEffects.FlipHorizontally;
                tail_.effects = SpriteEffects.FlipHorizontally;
                dragon_.effects = SpriteEffects.FlipHorizontally;
                head_.effects = SpriteEffects.FlipHorizontally;
                eyes_.effects = SpriteEffects.FlipHorizontally;
            }

		    // Restores the sign; translation -300 over 3 seconds gives velocity_ (1, 0),
		    // goingForward_ false, and a body velocity of (-1, 0).
		    body_.LinearVelocity = goingForward_ ? velocity_ : -velocity_;

            eyesAnim();

		}
		

		public override void Update(GameTime gameTime)
		{
            base.Update(gameTime);
        }

        public override bool BeginContact(Contact contact)
        {
            Fixture fixtureA = contact.FixtureA;
            Fixture fixtureB = contact.FixtureB;
            Object userDataA = fixtureA.Body.UserData;
            Object userDataB = fixtureB.Body.UserData;

            // Contacts with bodies that have no UserData are ignored.
            if (userDataA == null || userDataB == null)
            {
                return true;
            }

            // B is tested first, so when both fixtures hold Stars only B's is notified.
            if (userDataB is Star)
            {
                ((Star)userDataB).touchedByDragon();
                headEatAnim();
            }
            else if (userDataA is Star)
            {
                ((Star)userDataA).touchedByDragon();
                headEatAnim();
            }
            return true;
        }

        private void prepareAnims()
        {
            string smokKey;
            for (int i = 1; i <= 11; i++)
            {
                smokKey = String.Format("smok-glowa-zuje-{0}", i);
                headChewFrames.Add(Sprite.getTexture(smokKey));
            }

            // Ten eat frames over 3 seconds last 0.3 seconds each; repeating a key holds that pose
            // longer, so smok-glowa-3 shows for 1.5 seconds.
            headEatFrames.Add(Sprite.getTexture("smok-glowa-1"));
            headEatFrames.Add(Sprite.getTexture("smok-glowa-2"));
            headEatFrames.Add(Sprite.getTexture("smok-glowa-2"));
            headEatFrames.Add(Sprite.getTexture("smok-glowa-3"));
            headEatFrames.Add(Sprite.getTexture("smok-glowa-3"));
            headEatFrames.Add(Sprite.getTexture("smok-glowa-3"));
            headEatFrames.Add(Sprite.getTexture("smok-glowa-3"));
            headEatFrames.Add(Sprite.getTexture("smok-glowa-3"));
            headEatFrames.Add(Sprite.getTexture("smok-glowa-1"));
            headEatFrames.Add(Sprite.getTexture("smok-glowa-1"));
            
            eyesFrames.Add(Sprite.getTexture("smok-oczka-1"));
            eyesFrames.Add(Sprite.getTexture("smok-oczka-2"));
            eyesFrames.Add(Sprite.getTexture("smok-oczka-3"));
            eyesFrames.Add(Sprite.getTexture("smok-oczka-1"));

            for (int i = 1; i <= 16; i++)
            {
                smokKey = String.Format("smok-wings-{0}", i);
                wingsFrame.Add(Sprite.getTexture(smokKey));
            }
        }

        /// <summary>
        /// Loops through the trailing CallFunc that calls this method again: show eyes, play 4
        /// frames over 2.5 seconds, hide them, then wait.
        /// </summary>
        public void eyesAnim()
        {
            eyes_.Visible = true;
            Animation eyesEye = new Animation(2.5f, eyesFrames);
            CallFunc hideEye = new CallFunc(hideEyes);
            CallFunc loopEyeAnim = new CallFunc(eyesAnim);
            Random random = new Random();
            // Next() is non-negative, so the wait is 0 to 19 plus 5, i.e. 5 to 24 seconds.
            int randomValue = (random.Next() % 20) + 5;
            ActionManager.Instance.AddAction(Sequence.Construct(new FiniteTimeAction[] 
                {eyesEye, hideEye, new DelayTime(randomValue), loopEyeAnim}), eyes_);
        }
        public void hideEyes()
        {
            eyes_.Visible = false;
        }

        public void headEatAnim()
        {
            if (eatingAnimRunning_) return;
            eatingAnimRunning_ = true;
            eyes_.Visible = false;
            // Removing the pending sequence also drops its self-calling CallFunc, so blinking does
            // not resume.
            ActionManager.Instance.RemoveAllActionsForTarget(eyes_);
            Animation headEat = new Animation(3f, headEatFrames);
            CallFunc loopHeadChew = new CallFunc(headChewAnim);
            // After the eat sequence the chew loop runs for good: 11 frames over 5.5 seconds, 0.5
            // seconds each.
            ActionManager.Instance.AddAction(Sequence.Construct(new FiniteTimeAction[]{headEat, loopHeadChew}), head_);
        }
        public void headChewAnim()
        {
            Animation headChew = new Animation(5.5f, headChewFrames);
            ActionManager.Instance.AddAction(new RepeatForever(headChew), head_);
        }
		/// <summary>
		/// The sender must be a Sprite; each cycle eases it up by 15 over 10 seconds and back down,
		/// for no net drift.
		/// </summary>
		public void moveCall(Object sender)
		{
            RepeatForever repeat = new RepeatForever(new Sequence(new EaseSineInOut(new MoveBy(10, new Vector2(0, -15))),
                    new EaseSineInOut(new MoveBy(10, new Vector2(0, 15)))));
            ActionManager.Instance.AddAction(repeat, (Sprite)sender);
		}
    }
}
