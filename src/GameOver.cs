/*
 * Shows the final score and the name it will be saved under as a popup screen. Start or A saves
 * the score and replaces every screen with a new SinglePlayer game, B saves and goes back to
 * MainMenu, and Y opens the on-screen keyboard, whose callback may replace the name. Saving
 * inserts the score into the fixed-length HighScores array held by Options and writes the options
 * out, except in trial mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Cubicle
{
    /// <summary>
    /// The Game Over screen tells a user their score and allows them to save it if it's a highscore
    /// </summary>
    public class GameOver : GameScreen
    {
        #region Fields
        
        SpriteFont font;

        string name;

        int score;

        string scoreString;

        Texture2D background;

        #endregion

        public GameOver(int score)
        {
            // The last name saved is offered again, with "Player" when none is stored yet.
            name = Options.Instance.LastNameSaved;

            if (name == null)
                name = "Player";

            this.score = score;
            // The text is built once here because the score does not change while the screen is
            // open.
            scoreString = score.ToString();

            IsPopup = true;
        }

        public override void LoadContent()
        {
            font = Content.Load<SpriteFont>("Fonts/mediumFont");
            background = Content.Load<Texture2D>("Textures/Backgrounds/GameOver");
        }


        public override void HandleInput(GameTime gameTime)
        {
            if (Input.ButtonPressed(Input.ControllingPlayer, Buttons.Start) || Input.ButtonPressed(Input.ControllingPlayer, Buttons.A))
            {
                SaveScore();
                this.ScreenManager.RemoveAll();
                this.ScreenManager.AddScreen(null, new SinglePlayer());
            }
            else if (Input.ButtonPressed(Input.ControllingPlayer, Buttons.Y))
            {
                Guide.BeginShowKeyboardInput(Input.ControllingPlayer, "Enter your name", "Enter the your name to be saved into the high scores list", name, OnEndChangeName, null);
            }
            else if (Input.ButtonPressed(Input.ControllingPlayer, Buttons.B))
            {
                SaveScore();
                this.ScreenManager.RemoveAll();
                this.ScreenManager.AddScreen(null, new MainMenu());
            }
        }

        private void SaveScore()
        {
            if (!Guide.IsTrialMode)
            {
                HighScore scoreToAdd = new HighScore();
                scoreToAdd.Name = name;
                scoreToAdd.Score = score;

                // The name is remembered for next time even if the score does not make the table.
                Options.Instance.LastNameSaved = name;
                // Find where the score they got fits in the scoreboard
                for (int p = 0; p < Options.scores_count; p++)
                {
                    // The first empty slot takes the score; an equal score stays ahead of the new
                    // one because only a strictly lower score gives way.
                    if (Options.Instance.HighScores[p] == null)
                    {
                        Options.Instance.HighScores[p] = scoreToAdd;
                        break;
                    }
                    else if (Options.Instance.HighScores[p].Score < score)
                    {
                        // Shifts entries p through count minus two down one slot, so the last
                        // entry drops off; with slots 50, 30, 10 and a new 40, p stops at 1, 30
                        // moves to slot 2, 40 takes slot 1 and 10 is lost.
                        for (int k = Options.scores_count - 2; k >= p; k--)
                            Options.Instance.HighScores[k + 1] = Options.Instance.HighScores[k];

                        Options.Instance.HighScores[p] = scoreToAdd;
                        break;
                    }
                }
                Options.Instance.SaveOptions();
                
            }
        }


        private void OnEndChangeName(IAsyncResult result)
        {
            string ret = Guide.EndShowKeyboardInput(result);
            // A null result from the keyboard leaves the current name as it is.
            if (ret == null)
                return;
            //This is to try to prevent people from putting inappropriate names in the high score board
            if (ret.Length <= 15)
            {
                foreach(char c in ret)
                {
                    // Every character must be one the font holds, since Draw renders the name with
                    // it; the first missing one shows an error and the old name is kept.
                    if(!font.Characters.Contains(c))
                    {
                        while (Guide.IsVisible) ;
                        Guide.BeginShowMessageBox("Error", "Invalid Character", new string[]{"Ok"}, 0, MessageBoxIcon.Error, null, null);
                        return;
                    }
                }
                name = ret;
            }
            else
            {
                while (Guide.IsVisible) ;
                Guide.BeginShowMessageBox("Error", "Name is too long, please enter a name no more than 15 characters", new string[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
            }

        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(background, Vector2.Zero, TransitionWhite);
            spriteBatch.DrawString(font, name, new Vector2(575, 312), Color.Black);
            spriteBatch.DrawString(font, scoreString, new Vector2(575, 362), Color.Black);
            spriteBatch.End();
        }
    }
}
