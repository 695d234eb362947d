using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NortaTec.GUI;

namespace NortaTec.InputMgr
{
    /// <summary>
    /// Singleton that reads the mouse (the touch screen on the phone) once a frame for the buttons,
    /// the skippable scenes and the hero's touch steering.
    /// </summary>
    public sealed class MouseMgr : IMgr
    {
        private static volatile MouseMgr instance;
        private static object syncRoot = new Object();

        /// <summary>
        /// X 240 is the screen centre, the point Heroround steers from, so it means no steering.
        /// </summary>
        static readonly Vector2 noSteering = new Vector2(240, 0);

        MouseMgr()
        {
            clickedPosition = noSteering;
        }

        public static MouseMgr Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new MouseMgr();
                    }
                }

                return instance;
            }
        }

        public MouseState currentMouseState { get; private set; }

        /// <summary>
        /// Where the button is held, or the centre while nothing is pressed.
        /// </summary>
        public Vector2 clickedPosition { get; private set; }

        public void onUpdate(GameTime gameTime)
        {
            onUpdate(Mouse.GetState());
        }

        /// <summary>
        /// A new press or release lets the next button click again; a click needs the button
        /// released, so one press still clicks only one button. The desktop's touch panel reports
        /// nothing, so the mouse gives the touch manager its press and release points.
        /// </summary>
        public void onUpdate(MouseState state)
        {
            Vector2 position = new Vector2(state.X, state.Y);
            if (state.LeftButton != currentMouseState.LeftButton)
            {
                Control.isClicked = false;
                if (state.LeftButton == ButtonState.Pressed)
                    TouchMgr.Instance.valid = true;
                else
                {
                    TouchMgr.Instance.released = true;
                    TouchMgr.Instance.releasedPoint = position;
                }
            }
            if (state.LeftButton == ButtonState.Pressed)
                TouchMgr.Instance.clickPoint = position;
            currentMouseState = state;
            clickedPosition = state.LeftButton == ButtonState.Pressed ? position : noSteering;
        }

        public void onHandleInput(GameTime gameTime)
        {
        }

        public void Init()
        {
        }
    }
}
