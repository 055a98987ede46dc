using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Cubicle
{
    /// <summary>
    /// The main menu, offering single player, split screen, high scores,
    /// options and exit. Split screen and high scores are disabled in trial mode.
    /// </summary>
    public class MainMenu : MenuScreen
    {
        #region Fields / Constructors
        Texture2D background;

        #endregion

        #region Initializaion


        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenu()
            : base(new Vector2(325, 190), false)
        {
            // Create our menu entries.
            MenuEntries.Add(new MenuEntry("Single Player", OnSingle));
            // Entries 1 and 2 are disabled by index in trial mode, so reordering this list changes
            // which entries are locked.
            MenuEntries.Add(new MenuEntry("Split Screen", OnSplit));
            MenuEntries.Add(new MenuEntry("High Scores", OnHighScores));
            MenuEntries.Add(new MenuEntry("Options", OnOptions));
            MenuEntries.Add(new MenuEntry("Exit", OnExit));

            // Checked once at construction; a purchase while this screen is open does not
            // re-enable the entries.
            if (Guide.IsTrialMode)
            {
                MenuEntries[1].IsDisabled = true;
                MenuEntries[2].IsDisabled = true;
            }
        }//end MainMenu()

        #endregion

        #region Event Handlers / Responders


        /// <summary>
        /// Event handler for when the Single Player menu entry is selected.
        /// </summary>
        void OnSingle(object sender, EventArgs e)
        {
            //New Screen!
            ScreenManager.AddScreen(this, new SinglePlayer());

        }//end OnSingle()


        /// <summary>
        /// Event handler for when the Split Screen menu entry is selected.
        /// </summary>
        void OnSplit(object sender, EventArgs e)
        {

            // Passes null as controlling player so any pad can join the player select.
            ScreenManager.AddScreen(null, new PlayerSelect());
		}//end OnSplit()

        void OnHighScores(object sender, EventArgs e)
        {
            // Show the high scores.
            ScreenManager.AddScreen(null, new HighScoreScreen());

        }//end OnHighScores()


        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OnOptions(object sender, EventArgs e)
        {
            // Add Options Screen.
            ScreenManager.AddScreen(this, new OptionsScreen(this));

        }//end OnOptions()


        /// <summary>
        /// When the user selects Exit, ask if they want to exit the game.
        /// </summary>
        void OnExit(object sender, EventArgs e)
        {
            // Exit needs confirmation; OnExitConfirm only quits on the "Yes" entry.
            ScreenManager.AddScreen(null, new MessageBox(OnExitConfirm, "MessageBox"));

        }//end OnExit()


        /// <summary>
        /// Compares the entry text, so renaming the "Yes" entry in MessageBox stops exit from
        /// working.
        /// </summary>
        void OnExitConfirm(object sender, MenuEntryEventArgs e)
        {
            // See if the user click yes.
            if (e.Text == "Yes")
                ScreenManager.Game.Exit();

        }//end OnExitConfirm()

        #endregion

        #region Updates / Draws

        public override void LoadContent()
        {
            base.LoadContent();

            // Base content loads first so the menu entries are ready before the background.
            background = Content.Load<Texture2D>("Textures/Backgrounds/Menu");

        }//end LoadContent()


        /// <summary>
        /// Respond to user input, changing the selected entry and/or activating it.
        /// </summary>
        public override void HandleInput(GameTime gameTime)
        {
            // Base handles navigation and selection first; cancel then returns to the title
            // screen.
            base.HandleInput(gameTime);

            if (Input.MenuCancel)
            {
                ScreenManager.AddScreen(this, new Title());
            }

        }//end HandleInput()


        /// <summary>
        /// Draws the background screen then the base class
        /// screen on top of it.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // Background is drawn in its own batch before the base so the menu entries appear on
            // top.
            spriteBatch.Begin();

            spriteBatch.Draw(background, Vector2.Zero, Color.White);

            spriteBatch.End();

            base.Draw(spriteBatch);

        }//end Draw()

        #endregion

    }//end CLASS MainMenu

}//end NAMESPACE Cubicle
