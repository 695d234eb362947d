namespace NortaTec.Actions
{
    using System;

    /// <summary>
    /// Runs two actions one after the other on the same target. The first owns the share
    /// one.Duration / Duration of the progress; each action is started when its share is reached,
    /// so an instant action (CallFunc) inside fires exactly once.
    /// </summary>
    public class Sequence : IntervalAction
    {
        private readonly FiniteTimeAction[] _actions;

        private float _split;

        /// <summary>
        /// Index of the action running now, -1 before the first Update.
        /// </summary>
        private int _last;

        public Sequence(FiniteTimeAction one, FiniteTimeAction two) : base(one.Duration + two.Duration)
        {
            _actions = new[] {one, two};
        }

        /// <summary>
        /// Chains any number of actions: (a, b, c) becomes Sequence(Sequence(a, b), c).
        /// </summary>
        public static Sequence Construct(params FiniteTimeAction[] actions)
        {
            FiniteTimeAction prev = actions[0];
            for (int i = 1; i < actions.Length; i++)
            {
                prev = new Sequence(prev, actions[i]);
            }
            return (Sequence) prev;
        }

        public override Action Clone()
        {
            return new Sequence(_actions[0].Clone() as FiniteTimeAction, _actions[1].Clone() as FiniteTimeAction);
        }

        public override void Start()
        {
            base.Start();
            _split = _actions[0].Duration/Duration;
            _last = -1;
        }

        public override void Stop()
        {
            if (_last != -1)
            {
                _actions[_last].Stop();
            }
            base.Stop();
        }

        public override void Update(float t)
        {
            int found = t < _split ? 0 : 1;
            float newT = found == 0 ? t/_split : (_split == 1 ? 1 : (t - _split)/(1 - _split));

            // Entering the second action finishes the first at 1, even when a long frame (or an
            // instant first action) skipped it, so its end value is always reached.
            if (found == 1 && _last != 1)
            {
                if (_last == -1)
                {
                    _actions[0].Target = Target;
                    _actions[0].Start();
                }
                _actions[0].Update(1);
                _actions[0].Stop();
            }
            if (found != _last)
            {
                _actions[found].Target = Target;
                _actions[found].Start();
            }
            _actions[found].Update(newT);
            _last = found;
        }
    }

    /// <summary>
    /// Runs two actions at the same time on the same target; it lasts as long as the longer one,
    /// and the shorter one holds its end from its own duration on.
    /// </summary>
    public class Spawn : IntervalAction
    {
        private readonly FiniteTimeAction _one;

        private readonly FiniteTimeAction _two;

        public Spawn(FiniteTimeAction one, FiniteTimeAction two) : base(Math.Max(one.Duration, two.Duration))
        {
            _one = one;
            _two = two;
        }

        public override Action Clone()
        {
            return new Spawn(_one.Clone() as FiniteTimeAction, _two.Clone() as FiniteTimeAction);
        }

        public override void Start()
        {
            base.Start();
            _one.Target = Target;
            _one.Start();
            _two.Target = Target;
            _two.Start();
        }

        public override void Stop()
        {
            _one.Stop();
            _two.Stop();
            base.Stop();
        }

        public override void Update(float t)
        {
            _one.Update(Part(_one, t));
            _two.Update(Part(_two, t));
        }

        private float Part(FiniteTimeAction action, float t)
        {
            return action.Duration == 0 ? 1 : Math.Min(1, t*Duration/action.Duration);
        }
    }

    /// <summary>
    /// Repeats an action until it is removed: it is never done, and the inner action is started
    /// again each time it finishes.
    /// </summary>
    public class RepeatForever : Action
    {
        private readonly FiniteTimeAction _other;

        public RepeatForever(FiniteTimeAction other)
        {
            _other = other;
        }

        public override bool IsDone
        {
            get { return false; }
        }

        public override Action Clone()
        {
            return new RepeatForever(_other.Clone() as FiniteTimeAction);
        }

        public override void Start()
        {
            _other.Target = Target;
            _other.Start();
        }

        public override void Stop()
        {
            _other.Stop();
        }

        public override void Step(float dt)
        {
            _other.Step(dt);
            if (_other.IsDone)
            {
                // The restarted action takes its t = 0 tick now, so the next frame's dt counts
                // and no frame is lost between two passes.
                _other.Stop();
                _other.Start();
                _other.Step(0);
            }
        }
    }
}
