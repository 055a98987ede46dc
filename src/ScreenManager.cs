using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Cubicle
{
    /// <summary>
    /// The screen manager is a component which makes a stack of screens to allow for easy interaction between game screens and kill game screens 
    /// and make them popups
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields
        
        /// <summary>
        /// Index 0 is the bottom of the stack and the last index is the top. Drawing walks up the
        /// list and updating walks down.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();

        List<GameScreen> screensToUpdate = new List<GameScreen>();

        ContentManager content;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        bool isInitialized;

        #endregion

        public ScreenManager(Game game, GraphicsDeviceManager graphics)
            : base(game)
        {
            this.content = game.Content;
            this.graphics = graphics;
            spriteBatch = new SpriteBatch(graphics.GraphicsDevice);
        }

        public override void Initialize()
        {
            base.Initialize();
            isInitialized = true;
        }

        public override void Update(GameTime gameTime)
        {
            // Updates run on a copy, so screens can add or remove screens during their own update
            // without breaking the loop.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            
            // An inactive game window counts as focus taken, so no screen handles input while the
            // game is in the background.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Hidden screens and screens with SkipInput neither take input nor block focus or
                // cover the screens below.
                if (screen.ScreenState == ScreenState.Hidden || screen.SkipInput)
                    continue;

                // Only the topmost screen that reaches this point handles input; it then takes
                // focus from every screen beneath it.
                if (!otherScreenHasFocus)
                {
                    if (screen.ScreenState != ScreenState.TransitionOff)
                        screen.HandleInput(gameTime);

                    otherScreenHasFocus = true;
                }


                // Only a non-popup screen covers the screens beneath it; a popup leaves them
                // updating as uncovered.
                if (!screen.IsPopup)
                    coveredByOtherScreen = true;
            }
        }


        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            //draw the screens from bottom to top
            for (int i = 0; i < screens.Count; i++)
            {
                // AlwaysDraw keeps a hidden screen drawn, for example as a backdrop.
                if (screens[i].ScreenState != ScreenState.Hidden || screens[i].AlwaysDraw)
                {
                    screens[i].Draw(spriteBatch);
                }
            }
        }

        /// <summary>
        /// Adds a screen to the given screenManager
        /// </summary>
        /// <param name="currentScreen">The current screen</param>
        /// <param name="screen">The Screen</param>
        public void AddScreen(GameScreen currentScreen, GameScreen screen)
        {
            screen.ScreenManager = this;
            screen.IsExiting = false;

            screens.Add(screen);

            // Each screen gets its own ContentManager, so unloading one screen frees only that
            // screen's assets.
            screen.Content = new ContentManager(content.ServiceProvider);
            screen.Content.RootDirectory = "Content";

            // The current screen is moved to the top and told to exit, so its transition-off runs
            // above the newly added screen.
            if (currentScreen != null)
            {
                screens.Remove(currentScreen);
                screens.Add(currentScreen);

                currentScreen.ExitScreen();
            }
            // Before Initialize, content is not loaded here, so screens added that early must load
            // it some other way.
            if (isInitialized)
                screen.LoadContent();
        }

        /// <summary>
        /// Removes a screen from the screen manager. 
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
                screen.UnloadContent();

            screens.Remove(screen);
            // Also dropped from the pending update list, so a screen removed mid-frame is not
            // updated later in the same loop.
            screensToUpdate.Remove(screen);

            screen = null;
        }

        public void RemoveAll()
        {
            // Every screen's content is unloaded before the list is cleared, and the pending
            // update list is emptied so the current frame stops.
            foreach(GameScreen screen in screens)
            {
                if (isInitialized)
                    screen.UnloadContent();
            }
            screens.Clear();
            screensToUpdate.Clear();
        }



        public GameScreen GetScreen(Type type)
        {
            // Matches the exact runtime type, so subclasses do not match, and the bottom-most
            // match is returned.
            foreach(GameScreen screen in screens)
                if(screen.GetType() == type)
                    return screen;
            return null;
        }

        /// <summary>
        /// Pushes a screen to the top of the list of screens
        /// </summary>
        /// <param name="screen"></param>
        public void PushToTop(GameScreen screen)
        {
            screens.Remove(screen);
            screens.Add(screen);
        }
    }
}
