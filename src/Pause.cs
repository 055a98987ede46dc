using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using System.Collections.Generic;

namespace Cubicle
{
    /// <summary>
    /// The pause menu allows the game to pause.
    /// </summary>
    public class Pause : GameScreen
    {
        /// <summary>
        /// The background.
        /// </summary>
        private Texture2D background;

        /// <summary>
        /// The unselected entries.
        /// </summary>
        private List<Texture2D> unselectedEntries;

        /// <summary>
        /// The selected entries.
        /// </summary>
        private List<Texture2D> selectedEntries;

        /// <summary>
        /// The position of each entry.
        /// </summary>
        private List<Vector2> positions;

        /// <summary>
        /// The event to call for each entry.
        /// </summary>
        private List<EventHandler<EventArgs>> selectedEvents;

        /// <summary>
        /// The selected index.
        /// </summary>
        private int selectedIndex = 0;

        /// <summary>
        /// The index of the player controlling the menu.
        /// </summary>
        private PlayerIndex controllingIndex;

        /// <summary>
        /// The game screen.
        /// </summary>
        private GameScreen gameplay;

        public Pause(GameScreen gameplay, PlayerIndex controllingIndex)
        {
            /// <summary>
            /// Assign the screen.
            /// </summary>
            this.gameplay = gameplay;

            /// <summary>
            /// Assign the player index.
            /// </summary>
            this.controllingIndex = controllingIndex;

            /// <summary>
            /// Announce that this is a popup screen.
            /// </summary>
            this.IsPopup = true;
        }

        /// <summary>
        /// Load the screen's content.
        /// </summary>
        public override void LoadContent()
        {
            /// <summary>
            /// Load the background.
            /// </summary>
            this.background = this.Content.Load<Texture2D>("Textures/Backgrounds/PauseMenu");

            /// <summary>
            /// Create the lists.
            /// </summary>
            this.unselectedEntries = new List<Texture2D>();
            this.selectedEntries = new List<Texture2D>();
            this.positions = new List<Vector2>();
            this.selectedEvents = new List<EventHandler<EventArgs>>();

            /// <summary>
            /// Set up the resume entry.
            /// </summary>
            this.unselectedEntries.Add(this.Content.Load<Texture2D>("Textures/Menu/Resume_U"));
            this.selectedEntries.Add(this.Content.Load<Texture2D>("Textures/Menu/Resume_S"));
            // Each entry is centred horizontally at x = 640 and vertically on its row centre.
            // Example: a 200 by 50 texture on the 290 row is placed at (540, 265).
            this.positions.Add(new Vector2(640 - selectedEntries.Last().Width / 2, 290 - selectedEntries.Last().Height / 2));
            this.selectedEvents.Add(OnResume);

            /// <summary>
            /// Set up the restart entry.
            /// </summary>
            this.unselectedEntries.Add(this.Content.Load<Texture2D>("Textures/Menu/Restart_U"));
            this.selectedEntries.Add(this.Content.Load<Texture2D>("Textures/Menu/Restart_S"));
            this.positions.Add(new Vector2(640 - selectedEntries.Last().Width / 2, 357 - selectedEntries.Last().Height / 2));
            this.selectedEvents.Add(OnRestart);

            /// <summary>
            /// Set up the quit entry.
            /// </summary>
            this.unselectedEntries.Add(this.Content.Load<Texture2D>("Textures/Menu/Quit_U"));
            this.selectedEntries.Add(this.Content.Load<Texture2D>("Textures/Menu/Quit_S"));
            this.positions.Add(new Vector2(640 - selectedEntries.Last().Width / 2, 424 - selectedEntries.Last().Height / 2));
            this.selectedEvents.Add(OnQuit);

        }

        /// <summary>
        /// Respond to user input, updating the entries and selections.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Update.</param>
        public override void HandleInput(GameTime gameTime)
        {
            /// <summary>
            /// Go up a selected entry.
            /// </summary>
            if(Input.ButtonPressed(this.controllingIndex, Buttons.DPadUp) || Input.ThumbstickThreshold(this.controllingIndex, Thumbsticks.Left, Directions.Up))
            {
                // Adding Count before subtracting keeps the value non-negative, so Up from index 0
                // wraps to the last entry, 2.
                this.selectedIndex = (this.selectedIndex + this.selectedEntries.Count - 1) % this.selectedEntries.Count;
            }

            /// <summary>
            /// Go down a selected entry.
            /// </summary>
            else if(Input.ButtonPressed(this.controllingIndex, Buttons.DPadDown) || Input.ThumbstickThreshold(this.controllingIndex, Thumbsticks.Left, Directions.Down))
            {
                this.selectedIndex = (this.selectedIndex + 1) % this.selectedEntries.Count;
            }

            /// <summary>
            /// Select an action.
            /// </summary>
            else if(Input.ButtonPressed(this.controllingIndex, Buttons.A) || Input.ButtonPressed(this.controllingIndex, Buttons.Start))
            {
                // The four lists run in parallel, and index i in each describes the same entry.
                // Handlers are called with null sender and args, and none of them read those
                // arguments.
                this.selectedEvents[selectedIndex].Invoke(null, null);
            }

            /// <summary>
            /// Resume action.
            /// </summary>
            else if(Input.ButtonPressed(this.controllingIndex, Buttons.B) || Input.ButtonPressed(this.controllingIndex, Buttons.Back))
            {
                // B and Back always resume, whichever entry is highlighted.
                this.OnResume(null, null);
            }
        }

        /// <summary>
        /// Draw the menu.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            /// <summary>
            /// Draw the sprites.
            /// </summary>
            spriteBatch.Begin();

            spriteBatch.Draw(background, Vector2.Zero, Color.White);
            for (int i = 0; i < this.selectedEntries.Count; ++i)
            {
                if (i == this.selectedIndex)
                {
                    spriteBatch.Draw(this.selectedEntries[i], this.positions[i], Color.White);
                }
                else
                {
                    spriteBatch.Draw(this.unselectedEntries[i], this.positions[i], Color.White);
                }
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Resume the game after paused.
        /// </summary>
        private void OnResume(object sender, EventArgs e)
        {
            this.ExitScreen();
        }

        /// <summary>
        /// Restart the game.
        /// </summary>
        private void OnRestart(object sender, EventArgs e)
        {
            /// <summary>
            /// Determine the correct player mode to create.
            /// </summary>
            if(this.gameplay is SinglePlayer)
            {
                // Restart builds a fresh screen instead of calling SinglePlayer.Restart, and
                // RemoveAll drops the old gameplay along with this menu. Any gameplay screen that
                // is not SinglePlayer is treated as Split.
                this.ScreenManager.RemoveAll();
                this.ScreenManager.AddScreen(null, new SinglePlayer());
            }
            else
            {
                // SecondPlayer is read before RemoveAll clears the screens, so the new Split keeps
                // the same second controller.
                PlayerIndex secondPlayer = (this.gameplay as Split).SecondPlayer; 
                this.ScreenManager.RemoveAll();
                this.ScreenManager.AddScreen(null, new Split(secondPlayer));
            }
        }

        /// <summary>
        /// Quit the game.
        /// </summary>
        private void OnQuit(object sender, EventArgs e)
        {
            this.ScreenManager.RemoveAll();
            this.ScreenManager.AddScreen(null, new MainMenu());
        }
    }
}
