using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework.Input.Touch;
using NortaTec;
using NortaTec.GUI;
using NortaTec.Scenes;

namespace RollInTheHole.Tests
{
    /// <summary>
    /// The one game of the test run, created as Program creates it, on a thread of its own that
    /// owns the window and the GL context; tests hand it their work and frames.
    /// </summary>
    public sealed class GameHost
    {
        static readonly Lazy<GameHost> instance = new Lazy<GameHost>(() => new GameHost());
        public static GameHost Instance { get { return instance.Value; } }

        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public Main Game;
        /// <summary>The scenes the game showed, in order, from its first frame to the menu.</summary>
        public readonly List<Type> BootScenes = new List<Type>();

        GameHost()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action a in work.GetConsumingEnumerable())
                    a();
            });
            thread.IsBackground = true;
            thread.Start();
            Run(() =>
            {
                Game = new Main();
                TouchPanel.EnableMouseTouchPoint = true;
                TouchPanel.EnableMouseGestures = true;
                for (int i = 0; i < 600 && !(BootScenes.Count > 0 && Top is MenuScene); i++)
                {
                    Game.RunOneFrame();
                    if (BootScenes.Count == 0 || BootScenes[BootScenes.Count - 1] != Top.GetType())
                        BootScenes.Add(Top.GetType());
                }
            });
        }

        public static Window Top { get { return EngineManager.windowStack.get(); } }

        public void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
                error.Throw();
        }

        public T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// A tap as the player makes it with the mouse: pressed at the point, released there on the
        /// next frame.
        /// </summary>
        public void Tap(int x, int y)
        {
            Run(() =>
            {
                Microsoft.Xna.Framework.Input.Mouse.SetPosition(x, y);
                NortaTec.InputMgr.MouseMgr.Instance.onUpdate(new Microsoft.Xna.Framework.Input.MouseState(x, y, 0,
                    Microsoft.Xna.Framework.Input.ButtonState.Pressed, 0, 0, 0, 0));
            });
            Frames(2);
        }

        public void Frames(int count)
        {
            Run(() => { for (int i = 0; i < count; i++) Game.RunOneFrame(); });
        }

        /// <summary>Runs frames until the condition holds; false if it never did.</summary>
        public bool FramesUntil(Func<bool> condition, int maxFrames = 600)
        {
            return Run(() =>
            {
                for (int i = 0; i < maxFrames && !condition(); i++)
                    Game.RunOneFrame();
                return condition();
            });
        }

        public static object Field(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            FieldInfo field = null;
            for (; field == null && type != null; type = type.BaseType)
                field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            return field.GetValue(target is Type ? null : target);
        }
    }
}
