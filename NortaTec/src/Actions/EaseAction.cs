/*
 * Wraps an IntervalAction in a decorator that runs for the same duration and passes Start, Stop
 * and Update on to the wrapped action, so subclasses can reshape the progress value before it
 * arrives. The base wrapper passes t through unchanged. EaseSineOut maps it onto a quarter sine
 * and EaseSineInOut onto a half cosine, so the inner action keeps its linear interpolation while
 * its timing is eased. On Start the wrapper copies its Target to the inner action, so the inner
 * action works on whatever node the wrapper was started on.
 */
using Microsoft.Xna.Framework;
using System;
using NortaTec.Base;

namespace NortaTec.Actions
{
    public class EaseAction : IntervalAction
    {
       
        /// <summary>
        /// The wrapped action, which receives every lifecycle call and every remapped progress
        /// value.
        /// </summary>
        protected IntervalAction other;

        public static EaseAction action(IntervalAction action)
        {
            return new EaseAction(action);
        }

        /// <summary>
        /// Takes the inner action's duration, so the eased action ends when the inner one would
        /// have.
        /// </summary>
        protected EaseAction(IntervalAction action)
            : base(action.Duration)
        {
            this.other = action;
            Target = action.Target;
        }

        public override void Start()
        {
            base.Start();

            Target = this.Target;
            other.Target = this.Target;
            other.Start();
        }
        public override void Stop()
        {
            // The inner action is stopped before the wrapper's own base Stop runs.
            other.Stop();
            base.Stop();
        }

        public override void Update(float t)
        {
            other.Update(t);
        }

        public override Action Reverse()
        {
            throw new InvalidOperationException("Can't reverse a " + ToString());
        }

        public static float M_PI_X_2 = (float)(Math.PI * 2.0f);
    }

    public class EaseSineOut : EaseAction
    {
        public EaseSineOut action(IntervalAction action)
        {
            return new EaseSineOut(action);
        }

        public EaseSineOut(IntervalAction action):
            base(action)
        {
            other = action;
            Target = action.Target;
            other.Target = action.Target;
        }

        public override Action Clone()
        {
            throw new InvalidOperationException("Can't reverse a " + ToString());
        }

        public override void Update(float t)
        {
            // Sine-out starts fast and finishes slowly: t 0.5 becomes about 0.707, while 0 and 1
            // still map to 0 and 1.
            other.Update((float)Math.Sin(t * Math.PI / 2.0));
        }

        public IntervalAction reverse()
        {
            throw new InvalidOperationException("Can't reverse a " + ToString());
        }
    }

    public class EaseSineInOut : EaseAction
    {
        public EaseSineInOut(IntervalAction action) :
            base(action)
        {
        }

        public override Action Clone()
        {
            // The clone wraps a clone of the inner action, so the copy and the original never
            // drive the same inner action.
            return new EaseSineInOut(other.Clone() as IntervalAction);
        }

        public override void Update(float t)
        {
            // Sine-in-out starts and ends slowly and is fastest at the middle; t 0 and 1 stay 0
            // and 1, and t 0.25 becomes about 0.15.
            other.Update(-0.5f*((float)Math.Cos(Math.PI*t) - 1));
        }
    }
}
