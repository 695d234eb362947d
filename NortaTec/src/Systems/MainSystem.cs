/*
 * Holds global system settings. A lazily created MainSystem singleton's Init writes PC hardware,
 * an input value of 0 and 1024x768 into the static settings struct. Its update and input hooks do
 * nothing.
 */
using Microsoft.Xna.Framework;

namespace NortaTec.Systems
{
    using InputMgr;

    public sealed class MainSystem:IMgr
    {
        private MainSystem()
        {
        }
        private static volatile MainSystem instance;
        private static object syncRoot = new object();
        public static MainSystem Instance
    {
          get { 
      // Double-checked locking: the outer check skips the lock once created, the inner one stops
      // two threads both constructing. The volatile field keeps the outer read current.
      if (instance == null) 
         {
            lock (syncRoot) 
            {
               if (instance == null) 
                  instance = new MainSystem();
            }
         }

         return instance;
      }
   }
        public void onUpdate(GameTime gameTime) { }

        public void onHandleInput(GameTime gameTime) { }

        public void Init()
        {
            settings.hardware = _system.HARDWARE.PC;
            // 0 matches no INPUT_TYPE member, so no input flag is set.
            settings.input = 0;
            settings.resolution = _system.RESOLUTION._1024x768;
        }

        /// <summary>
        /// settings is a struct in a static field. Writing through settings changes it in place, but a copy
        /// held elsewhere won't see the change.
        /// </summary>
        internal static _system settings = new _system();

        public struct _system
        {
            /// <summary>
            /// Members are powers of two so several can be combined with |; RESOLUTION follows the
            /// same pattern.
            /// </summary>
            public enum INPUT_TYPE
            {
                MOUSE = 1 << 0,
                KEYBOARD = 1 << 1,
                PAD = 1 << 2,
                PHONE_SCREEN = 1 << 3,
            }

            public INPUT_TYPE input;

            public enum HARDWARE
            {
                PC,
                XBOX,
                PHONE
            }

            public HARDWARE hardware;

            public enum RESOLUTION
            {
                _480x800 = 1 << 0,
                _320x480 = 1 << 1,
                _800x600 = 1 << 2,
                _1024x768 = 1 << 3,
                _1280x800 = 1 << 4,
                _1280x1024 = 1 << 5
            }

            public RESOLUTION resolution;
        }
    }
}
