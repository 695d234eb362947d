using System;

using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using NortaTec.Base;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;
using System.Runtime.Serialization.Json;
using NortaTec.Scenes;

namespace NortaTec.InputMgr
{
    /// <summary>
    /// Lazily created singleton; all access goes through Instance.
    /// </summary>
    public sealed class KeyboardMgr : IMgr
    {
        //-------------------------------------------------------------------------
        // Singleton instance and lazy evaluation
        //-------------------------------------------------------------------------

        /// <summary>
        /// Synchronization object
        /// </summary>
        private static object syncRoot = new Object();
        /// <summary>
        /// volatile keeps the unlocked first null check from seeing a half-built instance on
        /// another thread.
        /// </summary>
        private static volatile KeyboardMgr instance;
 
        /// <summary>
        /// Private constructor.
        /// This way we can guarantee that we can instantiate this class only inside our class
        /// </summary>
        private KeyboardMgr()
        {
         
        }

        /// <summary>
        /// Property with null checking that implements on-demand instantion of class and handles
        /// preemtpive threading using simple thread lock
        /// </summary>
        public static KeyboardMgr Instance
        {
            get
            {
                // The outer check avoids taking the lock on every access once the instance exists.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // Checked again under the lock so two threads racing past the outer check
                        // create only one instance.
                        if (instance == null)
                        {
                            instance =new KeyboardMgr();
                        }
                    }
        }
                return instance;
            }
        }

        public KeyboardState previousKeyboardState { get; private set; }

        /// <summary>
        /// Reads the keyboard each frame; W is tested before S, so when both are held only the W
        /// branch runs.
        /// </summary>
        public void onUpdate(GameTime gameTime)
        {

            KeyboardState currentKeyboardState = Keyboard.GetState();
            if (currentKeyboardState.IsKeyDown(Keys.W))
            {

            }
            else if (currentKeyboardState.IsKeyDown(Keys.S))
            {
                
            }
            
        }

        public void onHandleInput(GameTime gameTime)
        {
        }
        public void Init()
        {
        }
    }
}
