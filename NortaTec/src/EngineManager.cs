/*
 * Holds the engine-wide graphics, content, input and window-stack objects in one lazily created
 * instance and drives them each frame. Init must run first. It stores the device and content
 * manager, creates the sprite batch, fixes a 480x800 back buffer, and creates the input managers
 * and the static window stack that onDraw and onUpdate use. onUpdate advances input, the window
 * stack and the shared Scheduler. ToggleAccelerometr and IdleDetection keep the accelerometer and
 * the phone's idle detection in step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;

using NortaTec;
using NortaTec.InputMgr;
using NortaTec.GUI;
using NortaTec.Base;

using FarseerPhysics.Common;
using FarseerPhysics.Factories;
using Microsoft.Phone.Shell;

namespace NortaTec
{
    public sealed class EngineManager : IMgr
    {

        public GraphicsDeviceManager graphics;
        public GraphicsDevice device;

        public ContentManager Content { get; set; }
        public SpriteBatch spriteBatch { get; set; }

        public Rectangle windowSize { get; set; }

        public Vector2 windowWidthHeight { get; set; }

        public BackgroundMusicManager musicManager { get; set; }

        public MouseMgr mouseManager { get; set; }
        public TouchMgr touchManager { get; set; }

        static private int WINDOW_WIDTH = 480;
        static private int WINDOW_HEIGHT = 800;

        public static WindowStack windowStack { get; set; }

        /// <summary>
        /// Marked volatile so that the unlocked null check in Instance sees a fully constructed
        /// object written by another thread.
        /// </summary>
        private static volatile EngineManager instance;



        private static object syncRoot = new Object();

        // Single ton pattern
        private EngineManager() { }

        public static EngineManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // building an instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new EngineManager();
                        }
                    }
                }

                return instance;
            }
        }



        public void Init(GraphicsDeviceManager graphics, GraphicsDevice device, ContentManager content)
        {
            this.graphics = graphics;
            this.device = device;
            this.Content = content;

            spriteBatch = new SpriteBatch(device);

            graphics.PreferredBackBufferWidth = WINDOW_WIDTH;
            graphics.PreferredBackBufferHeight = WINDOW_HEIGHT;
            graphics.SynchronizeWithVerticalRetrace = false;// True - 60 fps
             graphics.ApplyChanges();

            // windowSize is built from the preferred values just applied, so it matches the
            // 480x800 back buffer and serves as the full-window rectangle for drawing.
            windowSize = new Rectangle(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);
            windowWidthHeight = new Vector2(WINDOW_WIDTH, WINDOW_HEIGHT);

            mouseManager = MouseMgr.Instance;
            touchManager = TouchMgr.Instance;
            // windowStack is static, so scenes reach it as EngineManager.windowStack; calling Init
            // again replaces it with a new stack.
            windowStack = new WindowStack();

        }

        public void onDraw(GameTime gameTime)
        {
            windowStack.onDraw(gameTime);
        }

        public void onUpdate(GameTime gameTime)
        {
            if (!isAccelActive)
            {
                this.mouseManager.onUpdate(gameTime);
            }
            else
            {
                this.mouseManager.onUpdate(gameTime);
            }
            windowStack.onUpdate(gameTime);
            this.touchManager.onUpdate(gameTime);
            
            // Scheduler time is in tenths of a second: Milliseconds is the millisecond part of the
            // frame time, so a 16 ms frame passes 0.16.
            Scheduler.Instance.OnTick((float)gameTime.ElapsedGameTime.Milliseconds / 100);
        }

        public void onHandleInput(GameTime gameTime)
        {
        }

        public void Init()
        {
        }
        public bool isAccelActive = false;

        public void ToggleAccelerometr()
        {

            if (isAccelActive)
            {
                IdleDetection(true);

                isAccelActive = false;
                AccelerometrMgr.Instance.stopReading();
            }
            else
            {
                // isAccelActive is set first, since IdleDetection(false) only disables detection
                // while the accelerometer is active.
                isAccelActive = true;
                IdleDetection(false);
                AccelerometrMgr.Instance.startReading();
            }
           
        }

        public bool isIdleDetectionActive = true;
        public void IdleDetection(bool detect)
        {
            // Acts only when the requested state differs from the tracked one, so repeated calls
            // leave the phone setting alone. Enabling is always honoured, but disabling happens
            // only while the accelerometer is active; otherwise the request is ignored and
            // isIdleDetectionActive stays true.
            if (isIdleDetectionActive != (detect))
            {
                if ((detect))
                {
                    isIdleDetectionActive = true;
                    PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                }
                else
                {
                    if (isAccelActive)
                    {
                        isIdleDetectionActive = false;
                        PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                    }
                }
            }
        }
    }
}
