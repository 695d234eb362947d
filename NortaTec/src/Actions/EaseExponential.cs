using System;

using System.Windows;
using Microsoft.Xna.Framework;

namespace NortaTec.Actions
{
    /// <summary>
    /// Exponential ease-in; Clone and reverse are unsupported and throw.
    /// </summary>
    public class EaseExponentialIn : EaseAction
    {
        /// <summary>
        /// Create a new EaseExponentialIn action
        /// </summary>
        /// <param name="action">Action to be eased</param>
        /// <returns>EaseExponentialIn action</returns>
        public static EaseExponentialIn action(IntervalAction action)
        {
            return new EaseExponentialIn(action);
        }

        /// <summary>
        /// Create a new EaseExponentialIn action
        /// </summary>
        /// <param name="action">Action to be eased</param>
        public EaseExponentialIn(IntervalAction action)
            : base(action)
        { }

        /// <summary>
        /// Unsupported CloneMethod
        /// </summary>
        public override Action Clone()
        { throw new InvalidOperationException("Can't reverse a " + ToString()); }

        public override void Update(float t)
        {
            // 2^(10(t-1)) is about 0.001 at t=0, so t=0 is special-cased to start exactly at 0.
            other.Update(t == 0 ? 0 : (float)(Math.Pow(2, 10 * (t / 1 - 1)) - 1 * 0.001f));
        }
        public IntervalAction reverse()
        { throw new InvalidOperationException("Can't reverse a " + ToString()); }
    }

    /// <summary>
    /// Exponential ease-out; Clone and reverse are unsupported and throw.
    /// </summary>
    public class EaseExponentialOut : EaseAction
    {
        /// <summary>
        /// Create a new EaseExponentialOut action
        /// </summary>
        /// <param name="action">Action to be eased</param>
        /// <returns>EaseExponentialOut action</returns>
        public static EaseExponentialOut action(IntervalAction action)
        {
            return new EaseExponentialOut(action);
        }


        /// <summary>
        /// Create a new EaseExponentialOut action
        /// </summary>
        /// <param name="action">Action to be eased</param>
        public EaseExponentialOut(IntervalAction action)
            : base(action)
        { }

        /// <summary>
        /// Unsupported CloneMethod
        /// </summary>
        public override Action Clone()
        { throw new InvalidOperationException("Can't reverse a " + ToString()); }

        public override void Update(float t)
        {
            // 1-2^(-10t) is about 0.999 at t=1, so t=1 is special-cased to end exactly at 1.
            other.Update(t == 1 ? 1 : (float)((-Math.Pow(2, -10 * (t / 1))) + 1));
        }
        public IntervalAction reverse()
        { throw new InvalidOperationException("Can't reverse a " + ToString()); }
    }
}
