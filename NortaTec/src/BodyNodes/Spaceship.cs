/*
 * Moves a kinematic physics body back and forth along X and builds its sprite tree: the ship,
 * looping lights, a head, a glow, a ray sprite and a looping gwint animation. setParameters must
 * run after construction and before play. It computes the speed and the end points from
 * origPosition_, and it creates the SpaceshipRay that the ray cycle switches on and off. Update
 * counts elapsed milliseconds and calls updateShip every duration_ seconds to reverse direction.
 * Each time play starts again, Update resets the velocity, the head and the tilt, and restarts the
 * repeating showRay cycle, whose callbacks reach shootBullet.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Common;
using NortaTec;
using NortaTec.Actions;
using FarseerPhysics.Dynamics.Contacts;

namespace NortaTec.BodyNodes
{
    public class Spaceship : BodyNode
    {
        public Spaceship(Body body, GameNode game)
            : base(body, game)
        {
            // origPosition_ is read from the body here, so the body must already be placed;
            // setParameters later builds the travel range from it.
            reportContacts = 0;
            spaceShip = new Sprite("spodek", "Content/Sprites/sprites.xml");
            spaceShip.zOrder = 0.5f;
            this.AddChild(spaceShip);
            origPosition_ = body.Position;
            

            //animacja swiatelek
            lights_ = new Sprite("swiatelka_0001", "Content/Sprites/sprites.xml");
            
            // The loop builds four-digit suffixes, so 9 gives swiatelka_0009 and 14 gives
            // swiatelka_0014; the 14 frames then loop forever on lights_.
            List<TextureFromXML> lights_frames = new List<TextureFromXML>();
            string sprite_name;
            for (int i = 1; i <= 14; i++)
            {
                if (i < 10)
                    sprite_name = String.Format("swiatelka_000{0}", i);
                else
                    sprite_name = String.Format("swiatelka_00{0}", i);

                lights_frames.Add(Sprite.getTexture(sprite_name));
            }
            ActionManager.Instance.AddAction(new RepeatForever(new Animation(14.0f, lights_frames)), lights_);
            spaceShip.AddChild(lights_, 0.02f);
           
            head_ = new Sprite("alien_0005", "Content/Sprites/sprites.xml");
            head_.anchor = new Vector2(0.5f, 0f);
            // Anchor Y 0 hangs the head from its top edge, at minus 1.5 ship-texture heights on Y.
            head_.Position = new Vector2(0, -spaceShip.texture_.GetTextureRect().Height * 1.5f);

            spaceShip.AddChild(head_, -0.02f);
            Sprite spodek_glow = new Sprite("spodek_glow", "Content/Sprites/sprites.xml");
            spodek_glow.anchor = new Vector2(0.5f, 0f);
            spodek_glow.Position = new Vector2(0, spodek_glow.texture_.GetTextureRect().Height);
            spaceShip.AddChild(spodek_glow, -0.02f);

            ray_ = new Sprite("snop", "Content/Sprites/sprites.xml");
            ray_.anchor = new Vector2(0.5f, 1f);
            // The ray starts at Opacity 0 and only shows once the fade-in in showRay runs.
            ray_.Position = new Vector2(0, ray_.texture_.GetTextureRect().Height / 2 + 75);
            spaceShip.AddChild(ray_, -0.02f);
            ray_.Tag = 999;
            ray_.doNotInheritColor = true;
            ray_.Opacity = 0;



            Sprite gwint = new Sprite("gwint_0001", "Content/Sprites/sprites.xml");
            gwint.anchor = new Vector2(0.5f, 1f);
            gwint.Position = new Vector2(0, gwint.texture_.GetTextureRect().Height / 2 + 16);

            List<TextureFromXML> gwint_frames = new List<TextureFromXML>();
            string gwint_sprite_name;
            // Four frames, gwint_0001 to gwint_0004, loop forever on the gwint sprite.
            for (int i = 1; i <= 4; i++)
            {
                gwint_sprite_name = String.Format("gwint_000{0}", i);

                gwint_frames.Add(new TextureFromXML(gwint_sprite_name, "Content/Sprites/sprites.xml"));
            }
            ActionManager.Instance.AddAction(new RepeatForever(new Animation(5.0f, gwint_frames)), gwint);
            spaceShip.AddChild(gwint, 0.01f);
           
            

            reportContacts = 3;
            // A kinematic body ignores forces and moves only by the LinearVelocity that Update and
            // updateShip set.
            body_.BodyType = BodyType.Kinematic;
            prepareAnims();
        }

        /// <summary>
        /// Fills frames1 with alien_0024 to alien_0031 and frames2 with the same eight frames
        /// reversed; the two-digit loop values complete the names directly.
        /// </summary>
        void prepareAnims()
        {
            string sprite_name;
            for (int i = 24; i <= 31; i++)
            {
                sprite_name = String.Format("alien_00{0}", i);

                frames1.Add(Sprite.getTexture(sprite_name));
            }

            for (int i = 31; i >= 24; i--)
            {
                sprite_name = String.Format("alien_00{0}", i);

                frames2.Add(Sprite.getTexture(sprite_name));
            }
        }

        /// <summary>
        /// Only the order of start and end matters: start &lt; end plays frames1 (24 up to 31) with
        /// dur1, otherwise frames2 (31 down to 24) with dur2. The Animation is not wrapped in
        /// RepeatForever, so head_ plays it once per turn.
        /// </summary>
        public void animFrames(int start, int end)
        {
            if (start < end)
            {
                ActionManager.Instance.AddAction(new Animation(dur1, frames1), head_);
            }
            else
            {
                ActionManager.Instance.AddAction(new Animation(dur2, frames2), head_);
            }
            
        }

        /// <summary>
        /// Builds one endless cycle on ray_ from a base of 10. Show runs fade-in then scale-in (5
        /// each) while shootBullet(1) fires after 5.5. It then waits 5 * rayDuration_ and hides
        /// with scale-out then fade-out, with shootBullet(0) after 2.5, and finally waits 5 *
        /// rayFrequency_. The defaults 2 and 1 give waits of 10 and 5. Earlier ray_ actions must be
        /// removed first, as Update does.
        /// </summary>
        public void showRay()
        {
            float RayShowDurationTotal = 10.0f;

            FadeIn fadeIn = new FadeIn(RayShowDurationTotal * 0.5f);
            FadeOut fadeOut = new FadeOut(RayShowDurationTotal * 0.5f);
            // Only X is scaled, to 1 on show and to 0 on hide; Y keeps the scale read when showRay
            // is called.
            ScaleTo scaleIn = new ScaleTo(RayShowDurationTotal * 0.5f, 1.0f, ray_.Scale.Y);
            ScaleTo scaleOut = new ScaleTo(RayShowDurationTotal * 0.5f, 0.0f, ray_.Scale.Y);

            DelayTime delay_frequency = new DelayTime(RayShowDurationTotal / 2 * rayFrequency_);
            DelayTime delay_duration = new DelayTime(RayShowDurationTotal / 2 * rayDuration_);

            CallFuncND show_ray = new CallFuncND(shootBullet, 1);
            CallFuncND hide_ray = new CallFuncND(shootBullet, 0);

            Spawn show = new Spawn(Sequence.Construct(fadeIn, scaleIn),
                            Sequence.Construct(new DelayTime(RayShowDurationTotal * 0.55f), show_ray));
            
            Spawn hide = new Spawn(Sequence.Construct(scaleOut, fadeOut),
                            Sequence.Construct(new DelayTime(RayShowDurationTotal * 0.25f), hide_ray));



            ActionManager.Instance.AddAction(new RepeatForever(new Sequence(show, new Sequence(delay_duration, new Sequence(hide, delay_frequency)))), ray_);
        }

        /// <summary>
        /// data must be a boxed int, as showRay passes 1 or 0. Any positive value turns the ray
        /// body on and enables the flicker in Update, and zero or less turns them off. It relies on
        /// the rayBody_ created in setParameters.
        /// </summary>
        public void shootBullet(object sender, object data)
        {
            int showing = (int)data;

            rayVisible_ = (showing > 0);

            if (rayVisible_)
            {
                createRay();
            }
            else
            {
                destroyRay();
            }
        }

        private void createRay()
        {
            rayBody_.createRay();
        }

        private void destroyRay()
        {
            rayBody_.destroyRay();
        }

        Sprite lights_;
        Sprite head_;
        Sprite ray_;
#region flags
        bool rayVisible_ = false;
        bool rayOpacity_ = false;
#endregion

        float opacityDT_ = 0.0f;

#region move_properties
        /// <summary>
        /// A missing key keeps the field's current value, except ray_frequency and ray_duration,
        /// which reset to 1 and 2. Numbers parse with the invariant culture, and malformed text
        /// throws from float.Parse or bool.Parse. duration_ must end up positive, since it divides
        /// the speed here and the turn interval in Update. Each call adds another SpaceshipRay to
        /// game_.
        /// </summary>
        public override void setParameters(Dictionary<string, string> parameters)
        {
            string durationString;
            parameters.TryGetValue("duration", out durationString);
            if (durationString != null)
                duration_ = float.Parse(durationString, System.Globalization.CultureInfo.InvariantCulture);

            string translationString;
            parameters.TryGetValue("translation", out translationString);
            if (translationString != null)
                translationInPixels_ = float.Parse(translationString, System.Globalization.CultureInfo.InvariantCulture);

            // Positive translations lose 30 and others gain 20: 330 becomes 300, -200 becomes
            // -180, and 0 becomes 20.
            if (translationInPixels_ > 0)
                translationInPixels_ -= 30;
            else
                translationInPixels_ += 20;
           
            string lockedString;
            parameters.TryGetValue("locked", out lockedString);
            if (lockedString != null)
                locked_ = bool.Parse(lockedString);

            string one_wayString;
            parameters.TryGetValue("one_way", out one_wayString);
            if (one_wayString != null)
                oneWay_ = bool.Parse(one_wayString);

            rayFrequency_ = 1.0f;
            string rayFrequencyString;
            parameters.TryGetValue("ray_frequency", out rayFrequencyString);
            if (rayFrequencyString != null)
                rayFrequency_ = float.Parse(rayFrequencyString, System.Globalization.CultureInfo.InvariantCulture);

            rayDuration_ = 2.0f;
            string rayDurationString;
            parameters.TryGetValue("ray_duration", out rayDurationString);
            if (rayDurationString != null)
                rayDuration_ = float.Parse(rayDurationString, System.Globalization.CultureInfo.InvariantCulture);

            

            float moveX = 0.0f;
            float moveY = 0.0f;
            string moveToString;
            parameters.TryGetValue("moveToX", out moveToString);
            if (moveToString != null)
                moveX = float.Parse(moveToString, System.Globalization.CultureInfo.InvariantCulture);

            moveToString = null;
            parameters.TryGetValue("moveToY", out moveToString);
            if (moveToString != null)
                moveY = float.Parse(moveToString, System.Globalization.CultureInfo.InvariantCulture);

            // teleportPosition_ is stored only when both coordinates are nonzero; a zero on either
            // axis leaves it unchanged.
            if (moveX != 0.0f && moveY != 0.0f)
                teleportPosition_ = new Vector2(moveX, moveY);

            goingForward_ = true;
            // For example, translation 300 over duration 5 is 60 pixels per second, and dividing
            // by 80 gives 0.75 along X.
            float movingSpeed = translationInPixels_ / duration_ / kPhysicsPTMRatio;
            velocity_ = new Vector2(movingSpeed, 0.0f);

            finalPosition_ = origPosition_ + new Vector2(translationInPixels_ / kPhysicsPTMRatio, 0);
            // A leftward translation becomes a positive velocity with goingForward_ false, and the
            // end points swap, so origPosition_ is the left end and finalPosition_ the right.
            if (velocity_.X < 0)
            {
                velocity_ = -velocity_;
                goingForward_ = false;
                Vector2 temp = origPosition_;
                origPosition_ = finalPosition_;
                finalPosition_ = temp;
            }
            running = false;

            // The ray body is built on this ship's body and added to the game; createRay and
            // destroyRay reach it.
            rayBody_ = SpaceshipRay.initWithBody(this.body_, game_, this);

            game_.AddChild(rayBody_);
        }

        public bool locked_;
        bool paused = false;
        bool oneWay_ = false;
        #region flags
        bool goingForward_ = false;
        bool running = false;
        #endregion

        float rayFrequency_;
        float rayDuration_;

        bool updatingSpeed_ = false;
        Vector2 oldVelocity_;
        Vector2 teleportPosition_;

        SpaceshipRay rayBody_;
        Sprite spaceShip;
        float updateShipInterval = 0.0f;

        float duration_;
        float translationInPixels_;
        Vector2 origPosition_;
        Vector2 finalPosition_;
        Vector2 velocity_;
        List<TextureFromXML> frames1 = new List<TextureFromXML>();
        List<TextureFromXML> frames2 = new List<TextureFromXML>();
        int dur1 = 7;
        int dur2 = 7;
        float durMultip = 1.0f;

        #endregion

#region helper classes
        /// <summary>
        /// Pixel distances are divided by this before they are applied to the body.
        /// </summary>
        private static float kPhysicsPTMRatio = 80;
#endregion

        /// <summary>
        /// Outside Playing, clearing running and removing the ray_ actions makes the first Playing
        /// frame restart the motion and a fresh ray cycle.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (game_.state != Common.GameState.Playing)
            {
                running = false;
                ActionManager.Instance.RemoveAllActionsForTarget(ray_);
                return;
            }
            // The millisecond part of each frame is added, also while locked; the turn threshold
            // is duration_ / durMultip seconds in milliseconds, so 4 gives 4000.
            updateShipInterval += gameTime.ElapsedGameTime.Milliseconds;
            if (locked_)
            {
                // Clearing running makes unlocking restart the ship through the !running branch.
                body_.LinearVelocity = Vector2.Zero;
                running = false;
            }
            else
            {
                if (updateShipInterval > duration_ / (durMultip) * 1000.0f)
                {
                    updateShip();
                    updateShipInterval = 0.0f;
                }
                if (!running)
                {
                    // A restart sets the full base speed in the current direction and snaps the
                    // head frame and the tilt (+7 degrees forward, -7 back) without animation.
                    body_.LinearVelocity = goingForward_ ? velocity_ : -velocity_;
                    if (goingForward_)
                    {
                        head_.setSprite("alien_0031", "Content/Sprites/sprites.xml");
                        head_.anchor = new Vector2(0.5f, 0f);
                        spaceShip.Rotation = MathHelper.ToRadians(7);
                    }
                    else
                    {
                        head_.setSprite("alien_0024", "Content/Sprites/sprites.xml");
                        head_.anchor = new Vector2(0.5f, 0f);
                        spaceShip.Rotation = MathHelper.ToRadians(-7);
                    }
                    if (!updatingSpeed_)
                    {
                        oldVelocity_ = velocity_;
                        if (goingForward_ && updateShipInterval > duration_ / (durMultip) * 1000.0f)
                        {
                            ActionManager.Instance.AddAction(new RotateTo(5.0f, MathHelper.ToRadians(-7)), spaceShip);
                            animFrames(31, 24);
                            goingForward_ = false;
                            updateShipInterval = 0;
                            updateSpeed();
                        }
                        else
                            if (!goingForward_ && updateShipInterval > duration_ / (durMultip) * 1000.0f)
                            {
                                animFrames(24, 31);
                                ActionManager.Instance.AddAction(new RotateTo(5.0f, MathHelper.ToRadians(7)), spaceShip);
                                goingForward_ = true;
                                updateShipInterval = 0;
                                updateSpeed();
                            }
                    }
                    // A one-way ship is held in place while its animations and ray keep
                    // running, also when it starts again after a pause or a lock.
                    if (oneWay_)
                    {
                        body_.LinearVelocity = Vector2.Zero;
                    }

                    // running stays true until a pause or a lock, so this block runs once per
                    // start.
                    running = true;

                    // A cycle still running from before a lock is dropped, so only one runs.
                    ActionManager.Instance.RemoveAllActionsForTarget(ray_);
                    showRay();
                }
            }

            if (rayVisible_)
            {
                // While the ray is on, its opacity swaps between 180 and 255 each time more than
                // 48 ms have built up, overriding the fade values.
                opacityDT_ += gameTime.ElapsedGameTime.Milliseconds;

                if (opacityDT_ > 48.0f)
                {
                    opacityDT_ = 0.0f;

                    if (rayOpacity_)
                        ray_.Opacity = 180;
                    else
                        ray_.Opacity = 255;

                    rayOpacity_ = !rayOpacity_;
                }
            }
        }

        /// <summary>
        /// Callers set oldVelocity_ to velocity_ first, so X becomes 0.9 of the base speed, for
        /// example 0.75 becomes 0.675, with its sign following the new goingForward_. It does
        /// nothing outside Playing.
        /// </summary>
        private void updateSpeed()
        {
            if (game_.state != Common.GameState.Playing)
                return;

            updatingSpeed_ = true;
            Vector2 newVelocity = Vector2.Zero;
            newVelocity.X = oldVelocity_.X - (velocity_.X * 0.1f);
            oldVelocity_ = newVelocity;
            if (newVelocity.X <= -velocity_.X)
                updatingSpeed_ = false;
            if (goingForward_)
                body_.LinearVelocity = newVelocity;
            else
                body_.LinearVelocity = -newVelocity;
        }

        /// <summary>
        /// Flips goingForward_, starts a RotateTo of 5 to the new tilt, plays the matching head
        /// frames once, resets the interval and applies updateSpeed; a one-way ship is then held at
        /// zero.
        /// </summary>
        private void updateShip()
        {
            oldVelocity_ = velocity_;
            if (goingForward_)
            {
                ActionManager.Instance.AddAction(new RotateTo(5.0f, MathHelper.ToRadians(-7)), spaceShip);
                animFrames(31, 24);
                goingForward_ = false;
                updateShipInterval = 0;
                updateSpeed();
            }
            else
                if (!goingForward_)
                {
                    animFrames(24, 31);
                    ActionManager.Instance.AddAction(new RotateTo(5.0f, MathHelper.ToRadians(7)), spaceShip);
                    goingForward_ = true;
                    updateShipInterval = 0;
                    updateSpeed();
                }

            if (oneWay_)
            {
                body_.LinearVelocity = new Vector2(0, 0);
            }
        }
    }
}
