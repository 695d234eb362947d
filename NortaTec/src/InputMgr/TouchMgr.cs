/*
 * A lazily created singleton that polls the touch panel on each update. It stores the latest press
 * or move position in clickPoint and marks it valid, and stores the release position while setting
 * released. It then drains the queued gestures: while the top window is a SubMenuScene, a
 * horizontal drag that comes after a release moves that scene one way or the other. released works
 * as a latch that a drag consumes, so each lift of the finger allows one scene change.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using NortaTec.Scenes;

namespace NortaTec.InputMgr
{
    public sealed class TouchMgr : IMgr
    {
        /// <summary>
        /// Volatile together with the double-checked lock in Instance means only one instance is
        /// ever built, even when several threads race on first access.
        /// </summary>
        private static volatile TouchMgr instance;
        private static object syncRoot = new Object();

        public Vector2 clickPoint = new Vector2();
        public Vector2 releasedPoint = new Vector2();
        public bool released { get; set; }
        TouchMgr()
        {
            // Only these two gesture types are queued; ReadGesture never returns the others.
            Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = GestureType.HorizontalDrag | GestureType.Flick;
        }

        public static TouchMgr Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new TouchMgr();
                    }
                }

                return instance;
            }
        }

        #region Properties

        /// <summary>
        /// Set to true on every press and cleared only by invalidate.
        /// </summary>
        public bool valid { get; set;}

        #endregion Properties

        #region Methods

        public void invalidate()
        {
            valid = false;
        }

        public void onUpdate(GameTime gameTime)
        {
            // This is a local, so it resets to one second on every update and only carries drag
            // times within a single call.
            TimeSpan lastDragTime = new TimeSpan(0, 0, 1);
            
            {
                TouchCollection tcol = TouchPanel.GetState();

                foreach (TouchLocation t in tcol)
                {
                    if (t.State == TouchLocationState.Released)
                    {
                        released = true;
                        releasedPoint = t.Position;
                    }
                    else if (t.State == TouchLocationState.Pressed)
                    {
                        clickPoint = t.Position;
                        valid = true;
                    }
                    else if (t.State == TouchLocationState.Moved)
                        clickPoint = t.Position;
                    
                }
                GestureSample gs;
                while (TouchPanel.IsGestureAvailable)
                {

                    gs = TouchPanel.ReadGesture();
                    // Both tests use the Seconds component (0 to 59), not total seconds. With
                    // lastDragTime at 10 s, a gesture at 7 s gives 9 <= 10 and a gap of 3 <= 5, so
                    // that gesture is skipped.
                    if(gs.Timestamp.Seconds + 2 <= lastDragTime.Seconds)
                        if(Math.Abs(gs.Timestamp.Seconds - lastDragTime.Seconds) <=5)
                            continue;
                    switch (gs.GestureType)
                    {
                        case GestureType.HorizontalDrag:
                            if (EngineManager.windowStack.get() is SubMenuScene)
                            {
                                lastDragTime = gs.Timestamp;
                                // For a one-finger drag the panel leaves Delta2 at zero, so this
                                // compares with zero: a leftward drag (negative Delta.X) calls
                                // moveToScene(true) and a rightward one calls moveToScene(false).
                                if (gs.Delta2.X > gs.Delta.X && released)
                                {
                                    ((SubMenuScene)EngineManager.windowStack.get()).moveToScene(true);
                                    released = false;
                                    gs = new GestureSample();
                                }
                                else
                                    if (released && gs.Delta2.X < gs.Delta.X )
                                    {
                                        
                                        ((SubMenuScene)EngineManager.windowStack.get()).moveToScene(false);
                                        released = false;
                                    }
                            }
                            break;
                        case GestureType.Flick:

                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Does nothing; all touch work happens in onUpdate.
        /// </summary>
        public void onHandleInput(GameTime gameTime)
        {
        }

        public void Init()
        {

        }


        #endregion Methods
    }
}
