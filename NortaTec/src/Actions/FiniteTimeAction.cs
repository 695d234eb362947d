using Microsoft.Xna.Framework;

namespace NortaTec.Actions
{
    using System;

    /// <summary>
    /// Base class encapsulating finite lifetimes.
    /// </summary>
    public abstract class FiniteTimeAction : Action
    {
        /// <summary>
        /// Get the total duration of the action.
        /// </summary>
        public float Duration { get; set; }

        /// <summary>
        /// Needed to explicitly call the base class constructors
        /// </summary>
        protected FiniteTimeAction()
        {
        }
    }

    /// <summary>
    /// Base class encapsulating pausable time-limited actions. An action is deemed complete when its elapsed property is
    /// equal to or greater than the action's duration property. Only checks for elapsed time when the scene is running.
    /// </summary>
    public abstract class PausableIntervalAction : FiniteTimeAction
    {
        /// <summary>
        /// Float used to denote elapsed time in the action
        /// </summary>
        private float _elapsed;

        /// <summary>
        /// Boolean to denote whether or not the action has been started.
        /// </summary>
        private bool _firstTick;

        /// <summary>
        /// Constructs a Pausable Interval Action
        /// </summary>
        /// <param name="duration">Float indicating duration in seconds for the action</param>
        public PausableIntervalAction(float duration)
        {
            // Prevent division by 0
            if (duration == 0)
            {
                // Keeps Elapsed / Duration finite. Such an action reports Update(0) on its first
                // tick and is done after the second.
                duration = 0.00000001f;
            }

            Duration = duration;
        }

        /// <summary>
        /// Gets whether the elapsed time has reached the duration.
        /// </summary>
        /// <value><c>true</c> if this instance is done; otherwise, <c>false</c>.</value>
        public override bool IsDone
        {
            get { return _elapsed >= Duration; }
        }

        #region Properties

        /// <summary>
        /// Property for elapsed time
        /// </summary>
        public float Elapsed
        {
            get { return _elapsed; }
        }

        #endregion

        /// <summary>
        /// Called every frame with it's delta time. DON'T override unless you call base
        /// </summary>
        public override void Step(float dt)
        {
            // While paused, elapsed time is frozen and Update is not called, so progress picks up
            // where it stopped.
            if (Common.GameNodeState == Common.GameState.Paused)
            {
                // while paused, do nothing
            }
            else
            {
                // The first tick after Start leaves elapsed at 0 and drops its dt, so every action
                // begins exactly at t = 0.
                if (_firstTick)
                {
                    _firstTick = false;
                    _elapsed = 0f;
                }
                else
                {
                    _elapsed += dt;
                }

                // The clamp keeps the last frame from passing the end. For example, Duration 2 and
                // elapsed 2.1 give Update(1), not 1.05.
                Update(Math.Min(1, Elapsed / Duration));
            }
        }

        /// <summary>
        /// Starts the action
        /// </summary>
        public override void Start()
        {
            _elapsed = 0.0f;
            _firstTick = true;
        }
    }

    /// <summary>
    /// Instant actions are immediate actions. They don't have a duration like the FiniteTimeAction actions. 
    /// </summary>
    public abstract class InstantAction : FiniteTimeAction
    {
        /// <summary>
        /// Needed to call the base class constructor from inheriting classes.
        /// </summary>
        public InstantAction()
        {
            // Duration 0 with IsDone always true makes an instant action finish on its first Step.
            // Its work is done in Start.
            Duration = 0;
        }

        /// <summary>
        /// Instant actions are always done.
        /// </summary>
        /// <value>Always <c>true</c>.</value>
        public override bool IsDone
        {
            get { return true; }
        }

        /// <summary>
        /// Called every frame with it's delta time. DON'T override unless you call base
        /// </summary>
        /// <param name="dt">time in seconds since the last frame</param>
        public override void Step(float dt)
        {
            // Progress is always full, so the frame's dt is ignored.
            Update(1);
        }

        /// <summary>
        /// This method is called at every frame. Time is the percentage of how far the action has progressed. It ranges from
        /// 0 to 1.
        /// </summary>
        /// <param Name="time">Float containing the percentage of how much the action has progressed. Ranges from 0 to 1.</param>
        public override void Update(float t)
        {
        }
    }

    /// <summary>
    /// Instant action to place any object at the position set.
    /// </summary>
    public class Place : InstantAction
    {
        /// <summary>
        /// Destination for the translation
        /// </summary>
        private readonly Vector2 _position;

        /// <summary>
        /// Constructor for the action
        /// </summary>
        /// <param Name="position">The Vector2 position to set</param>
        public Place(Vector2 position)
        {
            _position = position;
        }

        /// <summary>
        /// Clone method. This methods clones an action, by making a new object.
        /// </summary>
        /// <returns>The cloned object</returns>
        public override Action Clone()
        {
            return new Place(_position);
        }

        /// <summary>
        /// Called before the action is executed. This method is useful to setup any values
        /// </summary>
        public override void Start()
        {
            Target.SetPosition(_position.X, _position.Y);
        }
    }

    public class ToggleVisibility : InstantAction
    {
        public override void Start()
        {
            Target.Visible = !Target.Visible;
        }

        public override Action Clone()
        {
            return new ToggleVisibility();
        }

        /// <summary>
        /// A toggle undoes itself, so the reverse is another toggle.
        /// </summary>
        public override Action Reverse()
        {
            return new ToggleVisibility();
        }
    }
}
