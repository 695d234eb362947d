/*
 * Drives a kinematic platform back and forth along one axis. setParameters reads direction,
 * duration, translation, locked and one_way from the level data and derives a constant speed; it
 * must run before Update, which otherwise has no velocity to apply. Each Update advances a timer,
 * and whenever a full duration has passed it reverses the body's linear velocity. A one-way
 * platform stops and locks itself after one leg.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using System.Globalization;
using NortaTec.Base;

namespace NortaTec.BodyNodes
{
    public class Movingplatform : PlatfromNode
    {
        public enum direction
        {
            kPlatformDirectionHorizontal,
            kPlatformDirectionVertical
        };

        /// <summary>
        /// Pixels per physics meter, the same 100 that BodyNode's unit conversions use.
        /// </summary>
        const float kPhysicsPTMRatio = 100f;
        
        private direction direction_;
        private float duration_, translationInPixels_;
        private Vector2 velocity_;

        public bool locked_
        {
            get;
            set;
        }
        private bool goingForward_, oneWay_, running;

        private TimeSpan timePast;


        public Movingplatform(FarseerPhysics.Dynamics.Body body, GameNode game)
            :base(body, game)
        {
            // A kinematic body moves only by the velocity set on it and is not pushed by gravity
            // or by collisions.
            this.body_.BodyType = BodyType.Kinematic;
            timePast = new TimeSpan(0, 0, 0);
        }


        /// <summary>
        /// Устанавливает параметры для подвижных платформ
        /// </summary>
        public override void setParameters(System.Collections.Generic.Dictionary<string, string> parameters)
        {
            base.setParameters(parameters);

            String directionValue; parameters.TryGetValue("direction", out directionValue);

            // Any other value, including a missing key, selects vertical.
            if (directionValue == "horizontal")
            {
                this.direction_ = direction.kPlatformDirectionHorizontal;
            }
            else
            {
                this.direction_ = direction.kPlatformDirectionVertical;  
            }

            //  Setting params for default
            this.duration_ = (this.direction_ == direction.kPlatformDirectionHorizontal) ? 4.0f : 1.5f;
            // Defaults are 250 px over 4 s horizontally and 150 px over 1.5 s vertically.
            this.translationInPixels_ = (this.direction_ == direction.kPlatformDirectionHorizontal) ? 250 : 150;
            
            //  Чтение из конфигурационного файла duration of a movement
            String cDur; parameters.TryGetValue("duration", out cDur);
            if (cDur != null)
            {
                // A value that fails to parse keeps the default duration.
                float parsed;
                if (Single.TryParse(cDur, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                    duration_ = parsed;
            }
            //  Чтение расстояния от левого края до правого трансфера платформы в зависимости от направления move
            String cTrans; parameters.TryGetValue("translation", out cTrans);
            if (cTrans != null)
            {
                // A value that does not parse leaves translation at 0, because TryParse writes 0
                // to its out argument on failure.
                Single.TryParse(cTrans, NumberStyles.Float, CultureInfo.InvariantCulture, out translationInPixels_);
            }
            //  Is platform locked
            String isLocked; parameters.TryGetValue("locked", out isLocked);
            if (isLocked != null)
            {
                // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
                // FormatException for other text.
                locked_ = Convert.ToBoolean(isLocked);
            }
            //  Is platform one-way <- -> or inf <- ->
            String oneWayValue; parameters.TryGetValue("one_way", out oneWayValue);
            if (oneWayValue != null)
            {
                oneWay_ = Convert.ToBoolean(oneWayValue);
            }

            goingForward_ = true;

            //  Вычисляем скорость движения платформы
            var velocity = translationInPixels_ / duration_ / kPhysicsPTMRatio;

            //  Setting the velocity by direction
            if (this.direction_ == direction.kPlatformDirectionHorizontal)
            {
                
                // With the defaults the speed is 250 / 4 / 100 = 0.625 m/s horizontally and 150 /
                // 1.5 / 100 = 1.0 m/s vertically; the horizontal vector is stored with a negative
                // X.
                velocity_ = new Vector2(-velocity, 0.0f);
            }
            else
            {
                velocity_ = new Vector2(0.0f, velocity);
            }
            

            //  Timespan settings
            timePast = new TimeSpan((long)(duration_ * TimeSpan.TicksPerSecond)); 
            // Primes the first cycle: timePast already equals duration_ and goingForward_ ends
            // false, so the first Update applies -velocity_ at once, sending a horizontal platform
            // toward +X.
            goingForward_ = goingForward_ ? false : true;
        }

        /// <summary>
        /// Логика подвижных платформ - скорость, движение по направлению
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);

            // While paused the timer does not advance and the current velocity is left as it is.
            if (game_.state != Common.GameState.Paused)
            {
                if (locked_)
                {
                    // A locked platform is held still on every frame and its timer is frozen.
                    body_.LinearVelocity = new Vector2(0, 0);

                    running = false;
                    return;
                }

                this.timePast += gameTime.ElapsedGameTime;
                
                if (timePast.Ticks >= this.duration_ * TimeSpan.TicksPerSecond)
                {
                    // The timer restarts at zero, so any time past the threshold is dropped.
                    this.timePast = new TimeSpan(0);

                    if (this.goingForward_)
                    {
                        this.body_.LinearVelocity = this.velocity_;
                        this.goingForward_ = false;
                    }
                    else
                    {
                        this.body_.LinearVelocity = -(this.velocity_);
                        this.goingForward_ = true;
                    }

                    // running stays false until the first reversal, so a one-way platform stops at
                    // the second reversal, after one full leg. timePast is primed again so that
                    // motion resumes on the first Update after locked_ is cleared.
                    if (this.oneWay_ && this.running)
                    {
                        this.body_.LinearVelocity = new Vector2(0, 0);

                        this.locked_ = true;
                        this.running = false;
                        this.timePast = new TimeSpan((long)(this.duration_ * TimeSpan.TicksPerSecond));
                        return;
                    }
                   running = true;     
                }
                
            }
        }
    }
}
