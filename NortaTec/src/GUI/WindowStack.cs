using System.Collections.Generic;
using Microsoft.Xna.Framework;
using NortaTec.BodyNodes;
using Microsoft.Xna.Framework.GamerServices;
using NortaTec.Scenes;
using Microsoft.Xna.Framework.Graphics;

namespace NortaTec.GUI
{
    // sluzy do przetrzymywania aktualnie ladowanych okien w grze 
    // w postaci stosu LIFO
    public class WindowStack : IDrawable
    {
        // lista przechowujaca aktualnie ladowane okna
        private List<Window> windows;
        /// <summary>
        /// Created only in trial mode, so it stays null in the full game while
        /// Common.isBuyScreenShown is false.
        /// </summary>
        static public BuyFullGameScene buy;

        public WindowStack()
        {
            windows = new List<Window>();
            if (Guide.IsTrialMode)
            {
                buy = new BuyFullGameScene();
            }
        }

        // zwraca pierwsze okno z listy
        public Window get()
        {
            // Index 0 is the bottom of the stack, the oldest window; an empty stack throws.
            return windows[0];
        }

        // usuwa pierwsze okno z listy
        public void RemoveFirst()
        {
            windows.RemoveAt(0);
        }

        public Window GetGameNodeWindow
        {
            set
            {
                for (int i = 0; i < windows.Count; i++)
                {
                    if (windows[i] is GameNode)
                    {
                        // Replaces every GameNode in the stack, not only the first.
                        windows[i] = value;
                    }
                }
            }
            get
            {
                for (int i = 0; i < windows.Count; i++)
                {
                    if (windows[i] is GameNode)
                    {
                        return windows[i];
                    }
                }

                return null;
            }
        }

        // wywyolwana z glownej petli gry, wywyluje zaladowane okna na wierzchu stosu
        public void onDraw(GameTime gameTime)
        {
            // Stops in the debugger when more than three windows are stacked.
            if (windows.Count > 3)
                System.Diagnostics.Debugger.Break();

            // The buy screen replaces every other window, which is neither drawn nor updated while
            // it is shown.
            if (Common.isBuyScreenShown)
            {
                // Prepared once on the first frame it is shown; cyclingStarted is cleared again when it is
                // hidden, so it is prepared anew the next time.
                if (!buy.cyclingStarted) buy.startCycling();
                EngineManager.Instance.spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
                buy.onDraw(gameTime);
                EngineManager.Instance.spriteBatch.End();
            }
            else
            {
                if (buy != null)
                    buy.cyclingStarted = false;
                // Drawn from the top window down to the bottom, each in its own sprite batch.
                for (int i = windows.Count - 1; i >= 0; i--)
                {
                    if (windows[i] is GameNode)
                    {
                        // The background is drawn in its own batch without the camera view, so it
                        // stays fixed while the level scrolls.
                        EngineManager.Instance.spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
                        ((GameNode)windows[i]).onDrawBackground(gameTime);
                        EngineManager.Instance.spriteBatch.End();

                        // The level is drawn in world space through the camera view.
                        EngineManager.Instance.spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, null, null, windows[i].Camera.View);

                        windows[i].onDraw(gameTime);

                        // stopping of updating is not needed, as there is nothing new to be updated
                        if (((GameNode)windows[i]).state == Common.GameState.Paused && !((GameNode)windows[i]).Camera.showLevel)
                        {
                            // A grey, half-transparent veil drawn in world space over a large area
                            // so it covers the screen wherever the camera is; depth 1 puts it in
                            // front in FrontToBack order.
                            Rectangle rect = new Rectangle(-800, -1600, 2880, 4800);
                            EngineManager.Instance.spriteBatch.Draw(((GameNode)windows[i]).fadeTex, rect, null, new Color(127, 127, 127, 127), 0.0f, Vector2.Zero, SpriteEffects.None, 1);
                        }
                        else if (((GameNode)windows[i]).hud.showedInGameMenu)
                        {
                            Rectangle rect = new Rectangle(-800, -1600, 2880, 4800);
                            EngineManager.Instance.spriteBatch.Draw(((GameNode)windows[i]).fadeTex, rect, null, new Color(127, 127, 127, 127), 0.0f, Vector2.Zero, SpriteEffects.None, 1);
                        }

                        EngineManager.Instance.spriteBatch.End();
                    }
                    else
                    {
                        EngineManager.Instance.spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend);
                        windows[i].onDraw(gameTime);
                        EngineManager.Instance.spriteBatch.End();
                    }
                }
            }
        }

        // wywolywana z glownej petli gry, wywoluje okna zaladowane na wierzchu stosu
        public void onUpdate(GameTime gameTime)
        {
            // While the buy screen is shown, no game window advances.
            if (Common.isBuyScreenShown)
                buy.onUpdate(gameTime);
            else
                for (int i = 0; i < windows.Count; i++)
                {
                    // Updated bottom to top, the reverse of the draw order.
                    windows[i].onUpdate(gameTime);
                }
        }

        // zamienia aktualnie wyswietlane okno na wierzchu stosu z nowym podanym za pomoca argumentu
        public void ReplaceScene(Window newScene)
        {
            // usuwa clickpoint
            EngineManager.Instance.touchManager.clickPoint = Vector2.Zero;
            // Cleared so a tap on the old screen is not seen as a tap on the new one.
            EngineManager.Instance.touchManager.releasedPoint = Vector2.Zero;

            // pobranie rozmiaru stosu windows (aktualnie uzywanych okien)
            int numOfWin = windows.Count;
            // Walks from the top down because Remove shifts the windows above the removed index.
            for (int i = numOfWin; i > 0; i--)
            {
                // Dirty hack:
                // if Screen is GameNode
                if (newScene is GameNode)
                {
                    // If this window is not the HUD of the new game scene:
                    if (((GameNode)newScene).hud != windows[i - 1])
                        // Remove window
                        Remove(windows[i - 1]);
                }
                // else remove every window
                else
                    Remove(windows[i - 1]);
            }

            // A GameNode passes false to IdleDetection while a level plays; any other screen
            // passes true.
            if (newScene is GameNode)
                EngineManager.Instance.IdleDetection(false);
            else
                EngineManager.Instance.IdleDetection(true);

            // dodanie nowego okna
            Add(newScene);
        }


        // dodaje nowe aktywne okno
        public void Add(Window window)
        {
            // usuwa clickpoint
            EngineManager.Instance.touchManager.clickPoint = Vector2.Zero;
            EngineManager.Instance.touchManager.releasedPoint = Vector2.Zero;

            // dodaje okno na wierzch stosu aktywnych okien
            windows.Add(window);
        }

        // usuwa okno ze stosu
        public void Remove(Window window)
        {
            windows.Remove(window);
            // Clears only the local parameter; the caller's reference is untouched.
            window = null;
        }
    }

}
