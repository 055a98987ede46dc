using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cubicle
{
    /// <summary>
    /// A popup that asks a yes or no question.
    /// </summary>
    public class MessageBox : GameScreen
    {
        /// <summary>
        /// The background image.
        /// </summary>
        private Texture2D background;

        /// <summary>
        /// The selected yes image.
        /// </summary>
        private Texture2D yesSelected;

        /// <summary>
        /// The selected no image.
        /// </summary>
        private Texture2D noSelected;

        /// <summary>
        /// The unselected yes image.
        /// </summary>
        private Texture2D yesUnselected;

        /// <summary>
        /// The unselected no image.
        /// </summary>
        private Texture2D noUnselected;

        /// <summary>
        /// The yes position.
        /// </summary>
        private Vector2 yesPosition;

        /// <summary>
        /// The no position.
        /// </summary>
        private Vector2 noPosition;

        /// <summary>
        /// The current selected index.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// The background image name.
        /// </summary>
        private string backgroundName;

        /// <summary>
        /// The event handler to call after accepting Yes/No.
        /// </summary>
        private EventHandler<MenuEntryEventArgs> targetEvent;

        public MessageBox(EventHandler<MenuEntryEventArgs> targetEvent, string backgroundName)
        {
            /// <summary>
            /// Assign the background image name.
            /// </summary>
            this.backgroundName = backgroundName;
            
            /// <summary>
            /// Save the target event.
            /// </summary>
            this.targetEvent = targetEvent;

            /// <summary>
            /// Indicate that this is a popup screen.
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
            this.background = Content.Load<Texture2D>("Textures/Backgrounds/" + this.backgroundName);
            
            /// <summary>
            /// Load the texture contents.
            /// </summary>
            this.yesSelected = Content.Load<Texture2D>("Textures/Menu/Yes_S");
            this.noSelected = Content.Load<Texture2D>("Textures/Menu/No_S");
            this.yesUnselected = Content.Load<Texture2D>("Textures/Menu/Yes_U");
            this.noUnselected = Content.Load<Texture2D>("Textures/Menu/No_U");

            /// <summary>
            /// Set up the locations.
            /// </summary>
            this.yesPosition = new Vector2(539, 363);
            this.noPosition = new Vector2(674, 364);
        }

        /// <summary>
        /// Respond to user input, choosing that action.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Update.</param>
        public override void HandleInput(GameTime gameTime)
        {
            /// <summary>
            /// Cancel the message.
            /// </summary>
            if(Input.MenuCancel)
            {
                // Cancel always reports "No", whatever is highlighted. The handler receives this
                // box as sender and the choice as the string "Yes" or "No".
                this.targetEvent(this, new MenuEntryEventArgs("No"));
                this.ExitScreen();
            }

            /// <summary>
            /// Select the choice.
            /// </summary>
            else if(Input.MenuSelect)
            {
                if(selectedIndex == 0)
                    this.targetEvent(this, new MenuEntryEventArgs("Yes"));
                else
                    this.targetEvent(this, new MenuEntryEventArgs("No"));
                this.ExitScreen();
            }

            /// <summary>
            /// Toggle the selection.
            /// </summary>
            else if(Input.MenuLeft || Input.MenuRight)
            {
                // There are only two choices, so Left and Right both toggle between index 0 (Yes)
                // and index 1 (No). selectedIndex starts at 0, so Yes is highlighted first.
                this.selectedIndex = (this.selectedIndex + 1) % 2;
            }
        }

        /// <summary>
        /// Draw the message box.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            /// <summary>
            /// Draw the background and options.
            /// </summary>
            spriteBatch.Begin();

            // TransitionWhite is used on every sprite, so the whole box fades in and out together
            // with the screen transition.
            spriteBatch.Draw(this.background, Vector2.Zero, TransitionWhite);
            spriteBatch.Draw((this.selectedIndex == 0) ? this.yesSelected : this.yesUnselected, this.yesPosition, TransitionWhite);
            spriteBatch.Draw((this.selectedIndex == 1) ? this.noSelected : this.noUnselected, this.noPosition, TransitionWhite);

            spriteBatch.End();
        }
    }
}
