namespace NortaTec.Actions
{
    using System;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Base of the timed actions: Step adds the frame's dt to the elapsed time and calls
    /// Update(elapsed / Duration), and the action is done when elapsed reaches Duration. Like
    /// PausableIntervalAction, but it runs while the game is paused too.
    /// </summary>
    public class IntervalAction : FiniteTimeAction
    {
        private float _elapsed;

        private bool _firstTick;

        public IntervalAction(float duration)
        {
            // Keeps Elapsed / Duration finite: a zero-length action ends on its first tick.
            if (duration == 0)
            {
                duration = 0.00000001f;
            }

            Duration = duration;
        }

        public override bool IsDone
        {
            get { return _elapsed >= Duration; }
        }

        public override void Step(float dt)
        {
            // The first tick after Start stays at 0, so every action begins exactly at t = 0.
            if (_firstTick)
            {
                _firstTick = false;
                _elapsed = 0f;
            }
            else
            {
                _elapsed += dt;
            }

            // The clamp makes the last frame Update(1), so the end value is reached exactly.
            Update(Math.Min(1, _elapsed / Duration));
        }

        public override void Start()
        {
            _elapsed = 0.0f;
            _firstTick = true;
        }
    }

    public class Repeat : IntervalAction
    {
        /// <summary>
        /// Store off times to repeat.
        /// </summary>
        private readonly int _times;

        /// <summary>
        /// Store sequence to repeat.
        /// </summary>
        private FiniteTimeAction _other;

        /// <summary>
        /// Total number of repeats.
        /// </summary>
        private int _total;

        /// <summary>
        /// Constructor which requires the action to repeat and how many times to repeat it.
        /// </summary>
        /// <param Name="action">The action to repeat.</param>
        /// <param Name="times">How many times to repeat.</param>
        public Repeat(FiniteTimeAction other, int times) : base((other == null ? 0f : other.Duration * times))
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }
            _times = times;
            _other = other;
            _total = 0;
        }

        /// <summary>
        /// Clone implementation.
        /// </summary>
        /// <returns>The cloned repeat object.</returns>
        public override Action Clone()
        {
            return new Repeat(_other.Clone() as FiniteTimeAction, _times);
        }


        /// <summary>
        /// Start repetition
        /// </summary>
        public override void Start()
        {
            // Reset so a reused Repeat counts passes from zero. The target is set before the inner
            // Start, because Start reads Target.
            _total = 0;
            base.Start();
            _other.Target = Target;
            _other.Start();
        }


        /// <summary>
        /// Handles updating the action.
        /// </summary>
        /// <param Name="t">Progress from 0 to 1.</param>
        public override void Update(float t)
        {
            // t is overall progress from 0 to 1. With times 3 and t 0.5, val is 1.5: the inner
            // action is on pass 2 at 0.5.
            float val = t*_times;
            float updateTime = val%1;

            // Crossing into the next pass finishes the inner action at 1, restarts it and places
            // it at 0; the same progress is then taken again, so a frame that spans several
            // passes finishes each of them and the last frame ends the inner action at 1.
            if (val > _total + 1)
            {
                _other.Update(1);
                _total += 1;
                _other.Stop();
                _other.Start();
                _other.Update(0);
                Update(t);
            }
            else
            {
                // on completion, use the full update
                if (t == 1.0f)
                {
                    updateTime = 1.0f;
                    _total += 1;
                }
                _other.Update(Math.Min(updateTime, 1));
            }
        }
    }

    /// <summary>
    /// Moves a object to the absolute position you specify by absolute position, I mean that wherever the object
    /// is it will move to where you say.
    /// This action should be used to move objects around that already exist in the world and have moved around.
    /// </summary>
    public class MoveTo : IntervalAction
    {
        /// <summary>
        /// protected Vector2 that stores the travel change
        /// </summary>
        protected Vector2 _delta;

        /// <summary>
        /// Ending position for the move
        /// </summary>
        protected Vector2 _endPosition;

        /// <summary>
        /// Starting position for the move
        /// </summary>
        protected Vector2 _startPosition;

        /// <summary>
        /// Constructor for the action. Takes a time in seconds and a position to move to.
        /// </summary>
        /// <param Name="duration">Time in seconds for the move</param>
        /// <param Name="position">Vector2 position to move to</param>
        public MoveTo(float duration, Vector2 position)
            : base(duration)
        {
            _endPosition = position;
            _delta = Vector2.Zero;
        }

        /// <summary>
        /// Starts the action. This method is for doing calculations before the action is executed. Always calls base.Start() first.
        /// </summary>
        public override void Start()
        {
            base.Start();
            // The delta is taken from wherever the target is at Start, so reusing the action
            // always ends at _endPosition.
            _startPosition = Target.Position;
            _delta = new Vector2(_endPosition.X - _startPosition.X, _endPosition.Y - _startPosition.Y);
        }

        /// <summary>
        /// Called every frame to update the action
        /// </summary>
        /// <param name="t">Float for time since last update, 0 to 1</param>
        public override void Update(float t)
        {
            var pos = Target.Position;

            // This is an absolute interpolation, so frames don't add up. Start (10,0), end (30,0),
            // t 0.25 gives (15,0).
            pos.X = _startPosition.X + _delta.X*t;
            pos.Y = _startPosition.Y + _delta.Y*t;
            Target.SetPosition(pos.X, pos.Y);
        }

        /// <summary>
        /// Clones the move to action.
        /// </summary>
        /// <returns>A cloned move to action</returns>
        public override Action Clone()
        {
            var action = new MoveTo(Duration, _endPosition);
            // Start recomputes _delta, so the copied value only matters before the clone starts.
            action._delta = _delta;
            return action;
        }


        /// <summary>
        /// Moves a object to its original position.  Overrides the Reverse 
        /// </summary>
        /// <returns></returns>
        public override Action Reverse()
        {
            // The reverse goes back to the position captured by the last Start. Before any Start
            // that is Vector2.Zero.
            return new MoveTo(Duration, _startPosition) {_endPosition = _startPosition};
        }
    }

    /// <summary>
    /// Moves a object to the relative position you specify by moving the object, where ever it is.
    /// This action should be mostly used to move objects that are created when the level starts.
    /// So you can move them around for various reasons and after those reasons are completed you want
    /// them to go back to their original starting position.
    /// </summary>
    public class MoveBy : MoveTo
    {
        /// <summary>
        /// Constructor that takes the amount of time the actions should take to complete and the amount you want to change the objects position.
        /// </summary>
        /// <param, Name="duration">amount of time the actions should take to complete</param>, <param, Name="moveByAmount">move amount</param>
        public MoveBy(float duration, Vector2 moveByAmount) : base(duration, Vector2.Zero)
        {
            _delta = moveByAmount;
        }

        /// <summary>
        /// Session method is called once before the action is called. used to do new calculations before the action is executed.
        /// always call base first or you will not get your action to work and it will not move.
        /// </summary>
        public override void Start()
        {
            // The base Start would overwrite _delta with (0 - start), so the given offset is saved
            // and restored. The move is then relative to the position at Start.
            Vector2 offset = _delta;
            base.Start();
            _delta = offset;
        }

        /// <summary>
        /// Clone the move by action.
        /// </summary>
        /// <returns>a cloned move by action</returns>
        public override Action Clone()
        {
            return new MoveBy(Duration, _delta);
        }


        /// <summary>
        /// Reversed a move action
        /// </summary>
        /// <returns>a reverserd move action</returns>
        public override Action Reverse()
        {
            return new MoveBy(Duration, new Vector2(-_delta.X, -_delta.Y));
        }
    }

    public class MoveBy2 : MoveTo
    {
        private float _lastT;

        /// <summary>
        /// Constructor that takes the amount of time the actions should take to complete and the amount you want to change the objects position.
        /// </summary>
        /// <param, Name="duration">amount of time the actions should take to complete</param>, <param, Name="moveByAmount">move amount</param>
        public MoveBy2(float duration, Vector2 moveByAmount) : base(duration, Vector2.Zero)
        {
            _delta = moveByAmount;
        }

        /// <summary>
        /// Session method is called once before the action is called. used to do new calculations before the action is executed.
        /// always call base first or you will not get your action to work and it will not move.
        /// </summary>
        public override void Start()
        {
            Vector2 offset = _delta;
            base.Start();
            _delta = offset;
            _lastT = 0;
        }

        /// <summary>
        /// Clone the move by action.
        /// </summary>
        /// <returns>a cloned move by action</returns>
        public override Action Clone()
        {
            return new MoveBy2(Duration, _delta);
        }


        /// <summary>
        /// Reversed a move action
        /// </summary>
        /// <returns>a reverserd move action</returns>
        public override Action Reverse()
        {
            return new MoveBy(Duration, new Vector2(-_delta.X, -_delta.Y));
        }

        public override void Update(float t)
        {
            var pos = Target.Position;

            // Only this frame's share of the offset is added to the current position, so moves
            // made by others in between are kept. Delta (0,10) stepped at t 0.5 then 1 moves 10.
            pos.X = pos.X + _delta.X*(t - _lastT);
            pos.Y = pos.Y + _delta.Y*(t - _lastT);
            _lastT = t;
            Target.SetPosition(pos.X, pos.Y);
        }
    }

    /// <summary>
    /// Rotates a object in clockwise or counter clockwise depending on if the angle is positive or
    /// negative. Angle is in radians.
    /// </summary>
    public class PausableRotateBy : PausableIntervalAction
    {
        /// <summary>
        /// Angle property stores the amount of angle in radians for rotation.
        /// </summary>
        private readonly float _angle;

        /// <summary>
        /// This property is used to indicate the starting angle of the object rotation. This is to ensure that 
        /// just because the action gets repeated, the object will not rotate off and away because the
        /// delta will change.
        /// </summary>
        private float _startAngle;


        /// <summary>
        /// Constructor method for RotateBy Action. Performs a rotation by an angle.
        /// </summary>
        /// <param Name="duration">float indicating how long the action should take to complete.</param>
        /// <param Name="angle">amount of radians to rotate by</param>
        public PausableRotateBy(float duration, float angle) : base(duration)
        {
            _angle = angle;
        }

        /// <summary>
        /// Clones the rotate by action.
        /// </summary>
        /// <returns>A copy of the object</returns>
        public override Action Clone()
        {
            return new PausableRotateBy(Duration, _angle);
        }

        /// <summary>
        /// Reverses a rotate by action.
        /// </summary>
        /// <returns>a reverserd rotate by action</returns>
        public override Action Reverse()
        {
            return new PausableRotateBy(Duration, -_angle);
        }

        /// <summary>
        /// Session method is called once before the action is called. used to do new calculations before the action is executed.
        /// always call base first or you will not get your action to work.
        /// </summary>
        public override void Start()
        {
            base.Start();

            // Store off the objects start angle in radians.
            _startAngle = Target.Rotation;
        }

        /// <summary>
        /// Called with each frame update and modifies the objects angle stored by the Target get property.
        /// </summary>
        /// <param, Name="t"></param>
        public override void Update(float t)
        {
            Target.Rotation = _startAngle + (_angle*t);
        }
    }

    /// <summary>
    /// Rotates to an absolute angle in radians, with the pause check of PausableIntervalAction.
    /// The end angle is set exactly, so callers may compare Rotation with it.
    /// </summary>
    public class PausableRotateTo : PausableIntervalAction
    {
        private readonly float _angle;

        private float _startAngle;

        public PausableRotateTo(float duration, float angle) : base(duration)
        {
            _angle = angle;
        }

        public override Action Clone()
        {
            return new PausableRotateTo(Duration, _angle);
        }

        public override void Start()
        {
            base.Start();
            _startAngle = Target.Rotation;
        }

        public override void Update(float t)
        {
            // Weighted this way t = 0 and t = 1 give the start and end angles exactly.
            Target.Rotation = _startAngle*(1 - t) + _angle*t;
        }
    }

    /// <summary>
    /// Action that causes a object to jump for a specified amount of tiems over a specified amount of time.
    /// Height is the amount in pixels that the jump should move up.    
    /// </summary>
    public class JumpBy : IntervalAction
    {
        /// <summary>
        /// How high the jump should be
        /// </summary>
        private readonly float _height;

        /// <summary>
        /// How many jumps to perform
        /// </summary>
        private readonly int _jumps;

        /// <summary>
        /// Starting position of the target
        /// </summary>
        protected Vector2 _startPosition;

        /// <summary>
        /// Protected Vector2 that stores the travel change
        /// </summary>
        protected Vector2 _delta;

        /// <summary>
        /// Constructor for the JumpBy action
        /// </summary>
        /// <param Name="duration">How long the action should take to complete.</param>
        /// <param Name="position">How much the object should move in the x and y movement</param>
        /// <param Name="height">How high the jump should be.</param>
        /// <param Name="jumps">How many times to jump.</param>
        public JumpBy(float duration, Vector2 position, float height, int jumps) : base(duration)
        {
            _delta = position;
            _height = height;
            _jumps = jumps;
        }

        /// <summary>
        /// Clones the jump by action.
        /// </summary>
        /// <returns>A copy of the action.</returns>
        public override Action Clone()
        {
            return new JumpBy(Duration, _delta, _height, _jumps);
        }


        /// <summary>
        /// Start method is called once before the action is called. used to do new calculations before the action is executed.
        /// always call base first or you will not get your action to work.
        /// </summary>
        public override void Start()
        {
            base.Start();
            _startPosition = Target.Position;
        }

        /// <summary>
        /// Called with each frame update and modifies the objects position stored by the Target get property.
        /// </summary>
        /// <param, Name="t"></param>
        public override void Update(float t)
        {
            // Equation for moving an object in the Sin pattern.
            float y = _height*(float) Math.Abs(Math.Sin(t*(MathHelper.Pi)*_jumps));
            y += _delta.Y*t;

            float x = _delta.X*t;
            Target.SetPosition(_startPosition.X + x, _startPosition.Y + y);
        }


        /// <summary>
        /// Gets the reversed move by action.
        /// </summary>
        /// <returns>the reversed move by action</returns>
        public override Action Reverse()
        {
            return new JumpBy(Duration, new Vector2(-_delta.X, -_delta.Y), _height, _jumps);
        }
    }

    public class Blink : IntervalAction
    {
        private readonly uint _times;

        public Blink(float duration, uint times) : base(duration)
        {
            _times = times;
        }


        public override Action Clone()
        {
            return new Blink(Duration, _times);
        }

        public override void Update(float t)
        {
            // Each of the times slices is hidden in its first half and visible in its second. With
            // times 4, t 0.3 is hidden (m 0.05) and t 0.4 is visible (m 0.15 > 0.125). With times
            // 0 the slice is infinite, so the target stays hidden.
            float slice = 1f/_times;
            float m = t%slice;
            Target.Visible = (m > slice/2);
        }

        public override Action Reverse()
        {
            // A blink is the same forwards and backwards, so the reverse is a copy.
            return Clone() as Blink;
        }
    }

    /// <summary>
    /// Does nothing for its duration; used to wait inside a Sequence.
    /// </summary>
    public class DelayTime : IntervalAction
    {
        public DelayTime(float duration) : base(duration)
        {
        }

        public override Action Clone()
        {
            return new DelayTime(Duration);
        }

        public override void Update(float t)
        {
        }
    }

    /// <summary>
    /// Scales the target from its scale at Start to the given scale, per axis.
    /// </summary>
    public class ScaleTo : IntervalAction
    {
        private readonly float _endScaleX;

        private readonly float _endScaleY;

        private float _startScaleX;

        private float _startScaleY;

        public ScaleTo(float duration, float scale) : this(duration, scale, scale)
        {
        }

        public ScaleTo(float duration, float scaleX, float scaleY) : base(duration)
        {
            _endScaleX = scaleX;
            _endScaleY = scaleY;
        }

        public override Action Clone()
        {
            return new ScaleTo(Duration, _endScaleX, _endScaleY);
        }

        public override void Start()
        {
            base.Start();
            _startScaleX = Target.ScaleX;
            _startScaleY = Target.ScaleY;
        }

        public override void Update(float t)
        {
            // ScaleX/ScaleY are set directly: SetScale would also multiply ContentSize. Weighted
            // this way t = 0 and t = 1 give the start and end scales exactly.
            Target.ScaleX = _startScaleX*(1 - t) + _endScaleX*t;
            Target.ScaleY = _startScaleY*(1 - t) + _endScaleY*t;
        }
    }

    /// <summary>
    /// Rotates the target by an angle in radians, relative to its rotation at Start.
    /// </summary>
    public class RotateBy : IntervalAction
    {
        private readonly float _angle;

        private float _startAngle;

        public RotateBy(float duration, float angle) : base(duration)
        {
            _angle = angle;
        }

        public override Action Clone()
        {
            return new RotateBy(Duration, _angle);
        }

        public override void Start()
        {
            base.Start();
            _startAngle = Target.Rotation;
        }

        public override void Update(float t)
        {
            Target.Rotation = _startAngle + _angle*t;
        }
    }

    /// <summary>
    /// Rotates the target to an absolute angle in radians, straight from its rotation at Start.
    /// </summary>
    public class RotateTo : IntervalAction
    {
        private readonly float _angle;

        private float _startAngle;

        public RotateTo(float duration, float angle) : base(duration)
        {
            _angle = angle;
        }

        public override Action Clone()
        {
            return new RotateTo(Duration, _angle);
        }

        public override void Start()
        {
            base.Start();
            _startAngle = Target.Rotation;
        }

        public override void Update(float t)
        {
            Target.Rotation = _startAngle*(1 - t) + _angle*t;
        }
    }

    /// <summary>
    /// Fades the target in from opacity 0 to 255. Opacity sets all four channels, which is a
    /// fade of white (premultiplied) colour.
    /// </summary>
    public class FadeIn : IntervalAction
    {
        public FadeIn(float duration) : base(duration)
        {
        }

        public override Action Clone()
        {
            return new FadeIn(Duration);
        }

        public override void Update(float t)
        {
            Target.Opacity = (byte) (255*t);
        }
    }

    /// <summary>
    /// Fades the target out from opacity 255 to 0. For white targets: Opacity sets the colour
    /// channels too, so black text would turn grey (black text uses FadeOutToAlpha).
    /// </summary>
    public class FadeOut : IntervalAction
    {
        public FadeOut(float duration) : base(duration)
        {
        }

        public override Action Clone()
        {
            return new FadeOut(Duration);
        }

        public override void Update(float t)
        {
            Target.Opacity = (byte) (255*(1 - t));
        }
    }

    /// <summary>
    /// Fades the target out by its alpha only, from 255 to 0, keeping R, G and B, so black stays
    /// black while it fades. Starting at 255 shows a reused, already faded label again.
    /// </summary>
    public class FadeOutToAlpha : IntervalAction
    {
        public FadeOutToAlpha(float duration) : base(duration)
        {
        }

        public override Action Clone()
        {
            return new FadeOutToAlpha(Duration);
        }

        public override void Update(float t)
        {
            Color color = Target.Color;
            color.A = (byte) (255*(1 - t));
            Target.Color = color;
        }
    }

    /// <summary>
    /// Like FadeOutToAlpha but from the alpha the target has at Start, so a target that is
    /// already faded, or half faded, does not flash back before it goes.
    /// </summary>
    public class FadeOutToAlpha2 : IntervalAction
    {
        private byte _startAlpha;

        public FadeOutToAlpha2(float duration) : base(duration)
        {
        }

        public override Action Clone()
        {
            return new FadeOutToAlpha2(Duration);
        }

        public override void Start()
        {
            base.Start();
            _startAlpha = Target.Color.A;
        }

        public override void Update(float t)
        {
            Color color = Target.Color;
            color.A = (byte) (_startAlpha*(1 - t));
            Target.Color = color;
        }
    }
}
